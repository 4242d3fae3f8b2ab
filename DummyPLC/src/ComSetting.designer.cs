namespace DummyPLC
{
	public partial class ComSetting
	{
		private System.ComponentModel.IContainer components=null;

		private System.Windows.Forms.ComboBox cmbProtocol;
		private System.Windows.Forms.Label label1;
		private CommonLib.UpDownTextBox txtPort;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton rdoAscii;
		private System.Windows.Forms.GroupBox grpIp;
		private System.Windows.Forms.RadioButton rdoBinary;
		private System.Windows.Forms.GroupBox grpFormat;
		private System.Windows.Forms.RadioButton rdoTcp;
		private System.Windows.Forms.RadioButton rdoUdp;
		private System.Windows.Forms.CheckBox chkLogging;
		private System.Windows.Forms.CheckBox chkError;
		private System.Windows.Forms.Label label3;
		private CommonLib.UpDownTextBox txtMemIndex;

		protected override void Dispose(bool disposing)
		{
			if(disposing&&(components!=null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.cmbProtocol = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.rdoAscii = new System.Windows.Forms.RadioButton();
            this.grpIp = new System.Windows.Forms.GroupBox();
            this.rdoTcp = new System.Windows.Forms.RadioButton();
            this.rdoUdp = new System.Windows.Forms.RadioButton();
            this.rdoBinary = new System.Windows.Forms.RadioButton();
            this.grpFormat = new System.Windows.Forms.GroupBox();
            this.chkLogging = new System.Windows.Forms.CheckBox();
            this.txtPort = new CommonLib.UpDownTextBox();
            this.chkError = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtMemIndex = new CommonLib.UpDownTextBox();
            this.grpIp.SuspendLayout();
            this.grpFormat.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmbProtocol
            // 
            this.cmbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProtocol.FormattingEnabled = true;
            this.cmbProtocol.Location = new System.Drawing.Point(8, 20);
            this.cmbProtocol.Name = "cmbProtocol";
            this.cmbProtocol.Size = new System.Drawing.Size(140, 20);
            this.cmbProtocol.TabIndex = 0;
            this.cmbProtocol.SelectedIndexChanged += new System.EventHandler(this.cmbProtocol_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "通信プロトコル";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 88);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "ポート番号";
            // 
            // rdoAscii
            // 
            this.rdoAscii.AutoSize = true;
            this.rdoAscii.Location = new System.Drawing.Point(16, 12);
            this.rdoAscii.Name = "rdoAscii";
            this.rdoAscii.Size = new System.Drawing.Size(49, 16);
            this.rdoAscii.TabIndex = 4;
            this.rdoAscii.TabStop = true;
            this.rdoAscii.Text = "Ascii";
            this.rdoAscii.UseVisualStyleBackColor = true;
            // 
            // grpIp
            // 
            this.grpIp.Controls.Add(this.rdoTcp);
            this.grpIp.Controls.Add(this.rdoUdp);
            this.grpIp.Location = new System.Drawing.Point(8, 44);
            this.grpIp.Name = "grpIp";
            this.grpIp.Size = new System.Drawing.Size(140, 36);
            this.grpIp.TabIndex = 0;
            this.grpIp.TabStop = false;
            // 
            // rdoTcp
            // 
            this.rdoTcp.AutoSize = true;
            this.rdoTcp.Location = new System.Drawing.Point(16, 12);
            this.rdoTcp.Name = "rdoTcp";
            this.rdoTcp.Size = new System.Drawing.Size(45, 16);
            this.rdoTcp.TabIndex = 1;
            this.rdoTcp.TabStop = true;
            this.rdoTcp.Text = "TCP";
            this.rdoTcp.UseVisualStyleBackColor = true;
            // 
            // rdoUdp
            // 
            this.rdoUdp.AutoSize = true;
            this.rdoUdp.Location = new System.Drawing.Point(84, 12);
            this.rdoUdp.Name = "rdoUdp";
            this.rdoUdp.Size = new System.Drawing.Size(46, 16);
            this.rdoUdp.TabIndex = 2;
            this.rdoUdp.TabStop = true;
            this.rdoUdp.Text = "UDP";
            this.rdoUdp.UseVisualStyleBackColor = true;
            // 
            // rdoBinary
            // 
            this.rdoBinary.AutoSize = true;
            this.rdoBinary.Location = new System.Drawing.Point(76, 12);
            this.rdoBinary.Name = "rdoBinary";
            this.rdoBinary.Size = new System.Drawing.Size(56, 16);
            this.rdoBinary.TabIndex = 5;
            this.rdoBinary.TabStop = true;
            this.rdoBinary.Text = "Binary";
            this.rdoBinary.UseVisualStyleBackColor = true;
            // 
            // grpFormat
            // 
            this.grpFormat.Controls.Add(this.rdoAscii);
            this.grpFormat.Controls.Add(this.rdoBinary);
            this.grpFormat.Location = new System.Drawing.Point(8, 104);
            this.grpFormat.Name = "grpFormat";
            this.grpFormat.Size = new System.Drawing.Size(140, 36);
            this.grpFormat.TabIndex = 0;
            this.grpFormat.TabStop = false;
            // 
            // chkLogging
            // 
            this.chkLogging.AutoSize = true;
            this.chkLogging.Location = new System.Drawing.Point(12, 148);
            this.chkLogging.Name = "chkLogging";
            this.chkLogging.Size = new System.Drawing.Size(99, 16);
            this.chkLogging.TabIndex = 6;
            this.chkLogging.Text = "通信ログを保存";
            this.chkLogging.UseVisualStyleBackColor = true;
            this.chkLogging.CheckedChanged += new System.EventHandler(this.chkLogging_CheckedChanged);
            // 
            // txtPort
            // 
            this.txtPort.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtPort.IMinimum = 1025;
            this.txtPort.IMaximum = 65535;
            this.txtPort.Location = new System.Drawing.Point(80, 84);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(68, 19);
            this.txtPort.TabIndex = 3;
            this.txtPort.Text = "5000";
            this.txtPort.UMinimum = 0ul;
            // 
            // chkError
            // 
            this.chkError.AutoSize = true;
            this.chkError.Location = new System.Drawing.Point(12, 168);
            this.chkError.Name = "chkError";
            this.chkError.Size = new System.Drawing.Size(75, 16);
            this.chkError.TabIndex = 7;
            this.chkError.Text = "エラー応答";
            this.chkError.UseVisualStyleBackColor = true;
            this.chkError.CheckedChanged += new System.EventHandler(this.chkLogging_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 192);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "共有メモリIndex";
            // 
            // txtMemIndex
            // 
            this.txtMemIndex.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtMemIndex.IMinimum = 0;
            this.txtMemIndex.IMaximum = 3;
            this.txtMemIndex.Location = new System.Drawing.Point(104, 188);
            this.txtMemIndex.Name = "txtMemIndex";
            this.txtMemIndex.Size = new System.Drawing.Size(44, 19);
            this.txtMemIndex.TabIndex = 8;
            this.txtMemIndex.Text = "0";
            this.txtMemIndex.UMinimum = 0ul;
            // 
            // ComSetting
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtMemIndex);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.chkError);
            this.Controls.Add(this.chkLogging);
            this.Controls.Add(this.grpFormat);
            this.Controls.Add(this.grpIp);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbProtocol);
            this.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.Name = "ComSetting";
            this.Size = new System.Drawing.Size(156, 212);
            this.grpIp.ResumeLayout(false);
            this.grpIp.PerformLayout();
            this.grpFormat.ResumeLayout(false);
            this.grpFormat.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
    }
}
