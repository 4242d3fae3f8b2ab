namespace CommonLib
{
    partial class InputAscii
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox grpData;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private UpDownTextBox txtInput;
        private System.Windows.Forms.Label lblCurrent;
        private System.Windows.Forms.GroupBox grpChar;
        private UnselectButton btnChar11;
        private UnselectButton btnChar0;
        private UnselectButton btnChar1;
        private UnselectButton btnChar2;
        private UnselectButton btnChar3;
        private UnselectButton btnChar4;
        private UnselectButton btnChar5;
        private UnselectButton btnChar6;
        private UnselectButton btnChar7;
        private UnselectButton btnChar8;
        private UnselectButton btnChar9;
        private UnselectButton btnChar10;
        private UnselectButton btnChar12;
        private UnselectButton btnChar13;
        private UnselectButton btnChar14;
        private UnselectButton btnChar15;
        private UnselectButton btnChar16;
        private UnselectButton btnChar17;
        private UnselectButton btnChar18;
        private UnselectButton btnChar19;
        private UnselectButton btnChar20;
        private UnselectButton btnChar21;
        private UnselectButton btnChar22;
        private UnselectButton btnChar23;
        private UnselectButton btnChar24;
        private UnselectButton btnChar25;
        private UnselectButton btnChar26;
        private UnselectButton btnChar27;
        private UnselectButton btnChar28;
        private UnselectButton btnChar29;
        private UnselectButton btnChar30;
        private UnselectButton btnChar31;
        private UnselectButton btnChar32;
        private UnselectButton btnChar33;
        private UnselectButton btnChar34;
        private UnselectButton btnChar35;
        private UnselectButton btnChar36;
        private UnselectButton btnChar37;
        private UnselectButton btnChar38;
        private UnselectButton btnChar39;
        private UnselectButton btnChar40;
        private UnselectButton btnChar41;
        private UnselectButton btnChar42;
        private UnselectButton btnChar43;
        private UnselectButton btnChar44;
        private UnselectButton btnChar45;
        private UnselectButton btnChar46;
        private UnselectButton btnChar47;
        private UnselectButton btnSpace;
        private UnselectButton btnCapsLock;
        private UnselectButton btnShiftL;
        private UnselectButton btnShiftR;
        private UnselectButton btnClear;
        private UnselectButton btnBack;
        private UnselectButton btnCancel;
        private UnselectButton btnOK;
        private System.Windows.Forms.Timer tmrCaps;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            grpData = new System.Windows.Forms.GroupBox();
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            txtInput = new UpDownTextBox();
            lblCurrent = new System.Windows.Forms.Label();
            btnChar11 = new UnselectButton();
            btnChar0 = new UnselectButton();
            grpChar = new System.Windows.Forms.GroupBox();
            btnCancel = new UnselectButton();
            btnSpace = new UnselectButton();
            btnOK = new UnselectButton();
            btnChar1 = new UnselectButton();
            btnBack = new UnselectButton();
            btnChar2 = new UnselectButton();
            btnClear = new UnselectButton();
            btnChar3 = new UnselectButton();
            btnShiftR = new UnselectButton();
            btnChar4 = new UnselectButton();
            btnShiftL = new UnselectButton();
            btnChar5 = new UnselectButton();
            btnCapsLock = new UnselectButton();
            btnChar6 = new UnselectButton();
            btnChar7 = new UnselectButton();
            btnChar47 = new UnselectButton();
            btnChar8 = new UnselectButton();
            btnChar46 = new UnselectButton();
            btnChar9 = new UnselectButton();
            btnChar45 = new UnselectButton();
            btnChar10 = new UnselectButton();
            btnChar44 = new UnselectButton();
            btnChar43 = new UnselectButton();
            btnChar12 = new UnselectButton();
            btnChar42 = new UnselectButton();
            btnChar13 = new UnselectButton();
            btnChar41 = new UnselectButton();
            btnChar14 = new UnselectButton();
            btnChar40 = new UnselectButton();
            btnChar15 = new UnselectButton();
            btnChar39 = new UnselectButton();
            btnChar16 = new UnselectButton();
            btnChar38 = new UnselectButton();
            btnChar17 = new UnselectButton();
            btnChar37 = new UnselectButton();
            btnChar18 = new UnselectButton();
            btnChar36 = new UnselectButton();
            btnChar19 = new UnselectButton();
            btnChar35 = new UnselectButton();
            btnChar20 = new UnselectButton();
            btnChar34 = new UnselectButton();
            btnChar21 = new UnselectButton();
            btnChar33 = new UnselectButton();
            btnChar22 = new UnselectButton();
            btnChar32 = new UnselectButton();
            btnChar23 = new UnselectButton();
            btnChar31 = new UnselectButton();
            btnChar24 = new UnselectButton();
            btnChar30 = new UnselectButton();
            btnChar25 = new UnselectButton();
            btnChar29 = new UnselectButton();
            btnChar26 = new UnselectButton();
            btnChar28 = new UnselectButton();
            btnChar27 = new UnselectButton();
            tmrCaps = new System.Windows.Forms.Timer(this.components);
            grpData.SuspendLayout();
            grpChar.SuspendLayout();
            SuspendLayout();
            // 
            // grpData
            // 
            grpData.Controls.Add(label2);
            grpData.Controls.Add(label1);
            grpData.Controls.Add(txtInput);
            grpData.Controls.Add(lblCurrent);
            grpData.Location = new System.Drawing.Point(8, 4);
            grpData.Name = "grpData";
            grpData.Size = new System.Drawing.Size(576, 76);
            grpData.TabIndex = 0;
            grpData.TabStop = false;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(4, 49);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(41, 12);
            label2.TabIndex = 0;
            label2.Text = "入力値";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(4, 22);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(41, 12);
            label1.TabIndex = 0;
            label1.Text = "現在値";
            // 
            // txtInput
            // 
            txtInput.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            txtInput.IMaximum = 32767L;
            txtInput.ImeMode = System.Windows.Forms.ImeMode.Disable;
            txtInput.IMinimum = 0L;
            txtInput.Location = new System.Drawing.Point(52, 44);
            txtInput.Name = "txtInput";
            txtInput.Size = new System.Drawing.Size(516, 23);
            txtInput.TabIndex = 0;
            txtInput.UMinimum = 0UL;
            txtInput.TextChanged += this.TxtInput_TextChanged;
            txtInput.KeyDown += this.TxtInput_KeyDown;
            txtInput.KeyPress += this.TxtInput_KeyPress;
            // 
            // lblCurrent
            // 
            lblCurrent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblCurrent.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            lblCurrent.Location = new System.Drawing.Point(52, 16);
            lblCurrent.Name = "lblCurrent";
            lblCurrent.Size = new System.Drawing.Size(516, 24);
            lblCurrent.TabIndex = 0;
            lblCurrent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnChar11
            // 
            btnChar11.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar11.Location = new System.Drawing.Point(356, 76);
            btnChar11.Name = "btnChar11";
            btnChar11.Size = new System.Drawing.Size(36, 32);
            btnChar11.TabIndex = 43;
            btnChar11.Text = "l";
            btnChar11.UseVisualStyleBackColor = true;
            btnChar11.Click += this.BtnChar0_Click;
            // 
            // btnChar0
            // 
            btnChar0.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar0.Location = new System.Drawing.Point(68, 76);
            btnChar0.Name = "btnChar0";
            btnChar0.Size = new System.Drawing.Size(36, 32);
            btnChar0.TabIndex = 35;
            btnChar0.Text = "a";
            btnChar0.UseVisualStyleBackColor = true;
            btnChar0.Click += this.BtnChar0_Click;
            // 
            // grpChar
            // 
            grpChar.Controls.Add(btnCancel);
            grpChar.Controls.Add(btnSpace);
            grpChar.Controls.Add(btnOK);
            grpChar.Controls.Add(btnChar0);
            grpChar.Controls.Add(btnChar1);
            grpChar.Controls.Add(btnBack);
            grpChar.Controls.Add(btnChar2);
            grpChar.Controls.Add(btnClear);
            grpChar.Controls.Add(btnChar3);
            grpChar.Controls.Add(btnShiftR);
            grpChar.Controls.Add(btnChar4);
            grpChar.Controls.Add(btnShiftL);
            grpChar.Controls.Add(btnChar5);
            grpChar.Controls.Add(btnCapsLock);
            grpChar.Controls.Add(btnChar6);
            grpChar.Controls.Add(btnChar7);
            grpChar.Controls.Add(btnChar47);
            grpChar.Controls.Add(btnChar8);
            grpChar.Controls.Add(btnChar46);
            grpChar.Controls.Add(btnChar9);
            grpChar.Controls.Add(btnChar45);
            grpChar.Controls.Add(btnChar10);
            grpChar.Controls.Add(btnChar44);
            grpChar.Controls.Add(btnChar11);
            grpChar.Controls.Add(btnChar43);
            grpChar.Controls.Add(btnChar12);
            grpChar.Controls.Add(btnChar42);
            grpChar.Controls.Add(btnChar13);
            grpChar.Controls.Add(btnChar41);
            grpChar.Controls.Add(btnChar14);
            grpChar.Controls.Add(btnChar40);
            grpChar.Controls.Add(btnChar15);
            grpChar.Controls.Add(btnChar39);
            grpChar.Controls.Add(btnChar16);
            grpChar.Controls.Add(btnChar38);
            grpChar.Controls.Add(btnChar17);
            grpChar.Controls.Add(btnChar37);
            grpChar.Controls.Add(btnChar18);
            grpChar.Controls.Add(btnChar36);
            grpChar.Controls.Add(btnChar19);
            grpChar.Controls.Add(btnChar35);
            grpChar.Controls.Add(btnChar20);
            grpChar.Controls.Add(btnChar34);
            grpChar.Controls.Add(btnChar21);
            grpChar.Controls.Add(btnChar33);
            grpChar.Controls.Add(btnChar22);
            grpChar.Controls.Add(btnChar32);
            grpChar.Controls.Add(btnChar23);
            grpChar.Controls.Add(btnChar31);
            grpChar.Controls.Add(btnChar24);
            grpChar.Controls.Add(btnChar30);
            grpChar.Controls.Add(btnChar25);
            grpChar.Controls.Add(btnChar29);
            grpChar.Controls.Add(btnChar26);
            grpChar.Controls.Add(btnChar28);
            grpChar.Controls.Add(btnChar27);
            grpChar.Location = new System.Drawing.Point(8, 80);
            grpChar.Name = "grpChar";
            grpChar.Size = new System.Drawing.Size(576, 180);
            grpChar.TabIndex = 10;
            grpChar.TabStop = false;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            btnCancel.Location = new System.Drawing.Point(448, 140);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(120, 32);
            btnCancel.TabIndex = 121;
            btnCancel.Text = "キャンセル";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnSpace
            // 
            btnSpace.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnSpace.Location = new System.Drawing.Point(8, 140);
            btnSpace.Name = "btnSpace";
            btnSpace.Size = new System.Drawing.Size(340, 32);
            btnSpace.TabIndex = 58;
            btnSpace.Text = "Space";
            btnSpace.UseVisualStyleBackColor = true;
            btnSpace.Click += this.BtnSpace_Click;
            // 
            // btnOK
            // 
            btnOK.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            btnOK.Location = new System.Drawing.Point(500, 44);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(68, 64);
            btnOK.TabIndex = 120;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += this.BtnOK_Click;
            // 
            // btnChar1
            // 
            btnChar1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar1.Location = new System.Drawing.Point(228, 108);
            btnChar1.Name = "btnChar1";
            btnChar1.Size = new System.Drawing.Size(36, 32);
            btnChar1.TabIndex = 51;
            btnChar1.Text = "b";
            btnChar1.UseVisualStyleBackColor = true;
            btnChar1.Click += this.BtnChar0_Click;
            // 
            // btnBack
            // 
            btnBack.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnBack.Location = new System.Drawing.Point(508, 12);
            btnBack.Name = "btnBack";
            btnBack.Size = new System.Drawing.Size(60, 32);
            btnBack.TabIndex = 110;
            btnBack.Text = "BS";
            btnBack.UseVisualStyleBackColor = true;
            btnBack.Click += this.BtnBack_Click;
            // 
            // btnChar2
            // 
            btnChar2.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar2.Location = new System.Drawing.Point(156, 108);
            btnChar2.Name = "btnChar2";
            btnChar2.Size = new System.Drawing.Size(36, 32);
            btnChar2.TabIndex = 49;
            btnChar2.Text = "c";
            btnChar2.UseVisualStyleBackColor = true;
            btnChar2.Click += this.BtnChar0_Click;
            // 
            // btnClear
            // 
            btnClear.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnClear.Location = new System.Drawing.Point(348, 140);
            btnClear.Name = "btnClear";
            btnClear.Size = new System.Drawing.Size(100, 32);
            btnClear.TabIndex = 111;
            btnClear.Text = "Clear";
            btnClear.UseVisualStyleBackColor = true;
            btnClear.Click += this.BtnClear_Click;
            // 
            // btnChar3
            // 
            btnChar3.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar3.Location = new System.Drawing.Point(140, 76);
            btnChar3.Name = "btnChar3";
            btnChar3.Size = new System.Drawing.Size(36, 32);
            btnChar3.TabIndex = 37;
            btnChar3.Text = "d";
            btnChar3.UseVisualStyleBackColor = true;
            btnChar3.Click += this.BtnChar0_Click;
            // 
            // btnShiftR
            // 
            btnShiftR.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnShiftR.Location = new System.Drawing.Point(480, 108);
            btnShiftR.Name = "btnShiftR";
            btnShiftR.Size = new System.Drawing.Size(88, 32);
            btnShiftR.TabIndex = 102;
            btnShiftR.Text = "Shift";
            btnShiftR.UseVisualStyleBackColor = true;
            btnShiftR.Click += this.BtnShift_Click;
            // 
            // btnChar4
            // 
            btnChar4.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar4.Location = new System.Drawing.Point(132, 44);
            btnChar4.Name = "btnChar4";
            btnChar4.Size = new System.Drawing.Size(36, 32);
            btnChar4.TabIndex = 25;
            btnChar4.Text = "e";
            btnChar4.UseVisualStyleBackColor = true;
            btnChar4.Click += this.BtnChar0_Click;
            // 
            // btnShiftL
            // 
            btnShiftL.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnShiftL.Location = new System.Drawing.Point(8, 108);
            btnShiftL.Name = "btnShiftL";
            btnShiftL.Size = new System.Drawing.Size(76, 32);
            btnShiftL.TabIndex = 101;
            btnShiftL.Text = "Shift";
            btnShiftL.UseVisualStyleBackColor = true;
            btnShiftL.Click += this.BtnShift_Click;
            // 
            // btnChar5
            // 
            btnChar5.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar5.Location = new System.Drawing.Point(176, 76);
            btnChar5.Name = "btnChar5";
            btnChar5.Size = new System.Drawing.Size(36, 32);
            btnChar5.TabIndex = 38;
            btnChar5.Text = "f";
            btnChar5.UseVisualStyleBackColor = true;
            btnChar5.Click += this.BtnChar0_Click;
            // 
            // btnCapsLock
            // 
            btnCapsLock.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnCapsLock.Location = new System.Drawing.Point(8, 76);
            btnCapsLock.Name = "btnCapsLock";
            btnCapsLock.Size = new System.Drawing.Size(60, 32);
            btnCapsLock.TabIndex = 100;
            btnCapsLock.Text = "Caps";
            btnCapsLock.UseVisualStyleBackColor = true;
            btnCapsLock.Click += this.BtnCapsLock_Click;
            // 
            // btnChar6
            // 
            btnChar6.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar6.Location = new System.Drawing.Point(212, 76);
            btnChar6.Name = "btnChar6";
            btnChar6.Size = new System.Drawing.Size(36, 32);
            btnChar6.TabIndex = 39;
            btnChar6.Text = "g";
            btnChar6.UseVisualStyleBackColor = true;
            btnChar6.Click += this.BtnChar0_Click;
            // 
            // btnChar7
            // 
            btnChar7.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar7.Location = new System.Drawing.Point(248, 76);
            btnChar7.Name = "btnChar7";
            btnChar7.Size = new System.Drawing.Size(36, 32);
            btnChar7.TabIndex = 40;
            btnChar7.Text = "h";
            btnChar7.UseVisualStyleBackColor = true;
            btnChar7.Click += this.BtnChar0_Click;
            // 
            // btnChar47
            // 
            btnChar47.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar47.Location = new System.Drawing.Point(444, 108);
            btnChar47.Name = "btnChar47";
            btnChar47.Size = new System.Drawing.Size(36, 32);
            btnChar47.TabIndex = 57;
            btnChar47.Text = "\\";
            btnChar47.UseVisualStyleBackColor = true;
            btnChar47.Click += this.BtnChar0_Click;
            // 
            // btnChar8
            // 
            btnChar8.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar8.Location = new System.Drawing.Point(312, 44);
            btnChar8.Name = "btnChar8";
            btnChar8.Size = new System.Drawing.Size(36, 32);
            btnChar8.TabIndex = 30;
            btnChar8.Text = "i";
            btnChar8.UseVisualStyleBackColor = true;
            btnChar8.Click += this.BtnChar0_Click;
            // 
            // btnChar46
            // 
            btnChar46.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar46.Location = new System.Drawing.Point(408, 108);
            btnChar46.Name = "btnChar46";
            btnChar46.Size = new System.Drawing.Size(36, 32);
            btnChar46.TabIndex = 56;
            btnChar46.Text = "/";
            btnChar46.UseVisualStyleBackColor = true;
            btnChar46.Click += this.BtnChar0_Click;
            // 
            // btnChar9
            // 
            btnChar9.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar9.Location = new System.Drawing.Point(284, 76);
            btnChar9.Name = "btnChar9";
            btnChar9.Size = new System.Drawing.Size(36, 32);
            btnChar9.TabIndex = 41;
            btnChar9.Text = "j";
            btnChar9.UseVisualStyleBackColor = true;
            btnChar9.Click += this.BtnChar0_Click;
            // 
            // btnChar45
            // 
            btnChar45.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar45.Location = new System.Drawing.Point(372, 108);
            btnChar45.Name = "btnChar45";
            btnChar45.Size = new System.Drawing.Size(36, 32);
            btnChar45.TabIndex = 55;
            btnChar45.Text = ".";
            btnChar45.UseVisualStyleBackColor = true;
            btnChar45.Click += this.BtnChar0_Click;
            // 
            // btnChar10
            // 
            btnChar10.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar10.Location = new System.Drawing.Point(320, 76);
            btnChar10.Name = "btnChar10";
            btnChar10.Size = new System.Drawing.Size(36, 32);
            btnChar10.TabIndex = 42;
            btnChar10.Text = "k";
            btnChar10.UseVisualStyleBackColor = true;
            btnChar10.Click += this.BtnChar0_Click;
            // 
            // btnChar44
            // 
            btnChar44.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar44.Location = new System.Drawing.Point(336, 108);
            btnChar44.Name = "btnChar44";
            btnChar44.Size = new System.Drawing.Size(36, 32);
            btnChar44.TabIndex = 54;
            btnChar44.Text = ",";
            btnChar44.UseVisualStyleBackColor = true;
            btnChar44.Click += this.BtnChar0_Click;
            // 
            // btnChar43
            // 
            btnChar43.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar43.Location = new System.Drawing.Point(464, 76);
            btnChar43.Name = "btnChar43";
            btnChar43.Size = new System.Drawing.Size(36, 32);
            btnChar43.TabIndex = 46;
            btnChar43.Text = "]";
            btnChar43.UseVisualStyleBackColor = true;
            btnChar43.Click += this.BtnChar0_Click;
            // 
            // btnChar12
            // 
            btnChar12.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar12.Location = new System.Drawing.Point(300, 108);
            btnChar12.Name = "btnChar12";
            btnChar12.Size = new System.Drawing.Size(36, 32);
            btnChar12.TabIndex = 53;
            btnChar12.Text = "m";
            btnChar12.UseVisualStyleBackColor = true;
            btnChar12.Click += this.BtnChar0_Click;
            // 
            // btnChar42
            // 
            btnChar42.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar42.Location = new System.Drawing.Point(428, 76);
            btnChar42.Name = "btnChar42";
            btnChar42.Size = new System.Drawing.Size(36, 32);
            btnChar42.TabIndex = 45;
            btnChar42.Text = ":";
            btnChar42.UseVisualStyleBackColor = true;
            btnChar42.Click += this.BtnChar0_Click;
            // 
            // btnChar13
            // 
            btnChar13.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar13.Location = new System.Drawing.Point(264, 108);
            btnChar13.Name = "btnChar13";
            btnChar13.Size = new System.Drawing.Size(36, 32);
            btnChar13.TabIndex = 52;
            btnChar13.Text = "n";
            btnChar13.UseVisualStyleBackColor = true;
            btnChar13.Click += this.BtnChar0_Click;
            // 
            // btnChar41
            // 
            btnChar41.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar41.Location = new System.Drawing.Point(392, 76);
            btnChar41.Name = "btnChar41";
            btnChar41.Size = new System.Drawing.Size(36, 32);
            btnChar41.TabIndex = 44;
            btnChar41.Text = ";";
            btnChar41.UseVisualStyleBackColor = true;
            btnChar41.Click += this.BtnChar0_Click;
            // 
            // btnChar14
            // 
            btnChar14.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar14.Location = new System.Drawing.Point(348, 44);
            btnChar14.Name = "btnChar14";
            btnChar14.Size = new System.Drawing.Size(36, 32);
            btnChar14.TabIndex = 31;
            btnChar14.Text = "o";
            btnChar14.UseVisualStyleBackColor = true;
            btnChar14.Click += this.BtnChar0_Click;
            // 
            // btnChar40
            // 
            btnChar40.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar40.Location = new System.Drawing.Point(456, 44);
            btnChar40.Name = "btnChar40";
            btnChar40.Size = new System.Drawing.Size(36, 32);
            btnChar40.TabIndex = 34;
            btnChar40.Text = "[";
            btnChar40.UseVisualStyleBackColor = true;
            btnChar40.Click += this.BtnChar0_Click;
            // 
            // btnChar15
            // 
            btnChar15.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar15.Location = new System.Drawing.Point(384, 44);
            btnChar15.Name = "btnChar15";
            btnChar15.Size = new System.Drawing.Size(36, 32);
            btnChar15.TabIndex = 32;
            btnChar15.Text = "p";
            btnChar15.UseVisualStyleBackColor = true;
            btnChar15.Click += this.BtnChar0_Click;
            // 
            // btnChar39
            // 
            btnChar39.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar39.Location = new System.Drawing.Point(420, 44);
            btnChar39.Name = "btnChar39";
            btnChar39.Size = new System.Drawing.Size(36, 32);
            btnChar39.TabIndex = 33;
            btnChar39.Text = "@";
            btnChar39.UseVisualStyleBackColor = true;
            btnChar39.Click += this.BtnChar0_Click;
            // 
            // btnChar16
            // 
            btnChar16.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar16.Location = new System.Drawing.Point(60, 44);
            btnChar16.Name = "btnChar16";
            btnChar16.Size = new System.Drawing.Size(36, 32);
            btnChar16.TabIndex = 23;
            btnChar16.Text = "q";
            btnChar16.UseVisualStyleBackColor = true;
            btnChar16.Click += this.BtnChar0_Click;
            // 
            // btnChar38
            // 
            btnChar38.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar38.Location = new System.Drawing.Point(472, 12);
            btnChar38.Name = "btnChar38";
            btnChar38.Size = new System.Drawing.Size(36, 32);
            btnChar38.TabIndex = 22;
            btnChar38.Text = "\\";
            btnChar38.UseVisualStyleBackColor = true;
            btnChar38.Click += this.BtnChar0_Click;
            // 
            // btnChar17
            // 
            btnChar17.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar17.Location = new System.Drawing.Point(168, 44);
            btnChar17.Name = "btnChar17";
            btnChar17.Size = new System.Drawing.Size(36, 32);
            btnChar17.TabIndex = 26;
            btnChar17.Text = "r";
            btnChar17.UseVisualStyleBackColor = true;
            btnChar17.Click += this.BtnChar0_Click;
            // 
            // btnChar37
            // 
            btnChar37.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar37.Location = new System.Drawing.Point(436, 12);
            btnChar37.Name = "btnChar37";
            btnChar37.Size = new System.Drawing.Size(36, 32);
            btnChar37.TabIndex = 21;
            btnChar37.Text = "^";
            btnChar37.UseVisualStyleBackColor = true;
            btnChar37.Click += this.BtnChar0_Click;
            // 
            // btnChar18
            // 
            btnChar18.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar18.Location = new System.Drawing.Point(104, 76);
            btnChar18.Name = "btnChar18";
            btnChar18.Size = new System.Drawing.Size(36, 32);
            btnChar18.TabIndex = 36;
            btnChar18.Text = "s";
            btnChar18.UseVisualStyleBackColor = true;
            btnChar18.Click += this.BtnChar0_Click;
            // 
            // btnChar36
            // 
            btnChar36.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar36.Location = new System.Drawing.Point(400, 12);
            btnChar36.Name = "btnChar36";
            btnChar36.Size = new System.Drawing.Size(36, 32);
            btnChar36.TabIndex = 20;
            btnChar36.Text = "-";
            btnChar36.UseVisualStyleBackColor = true;
            btnChar36.Click += this.BtnChar0_Click;
            // 
            // btnChar19
            // 
            btnChar19.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar19.Location = new System.Drawing.Point(204, 44);
            btnChar19.Name = "btnChar19";
            btnChar19.Size = new System.Drawing.Size(36, 32);
            btnChar19.TabIndex = 27;
            btnChar19.Text = "t";
            btnChar19.UseVisualStyleBackColor = true;
            btnChar19.Click += this.BtnChar0_Click;
            // 
            // btnChar35
            // 
            btnChar35.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar35.Location = new System.Drawing.Point(328, 12);
            btnChar35.Name = "btnChar35";
            btnChar35.Size = new System.Drawing.Size(36, 32);
            btnChar35.TabIndex = 18;
            btnChar35.Text = "9";
            btnChar35.UseVisualStyleBackColor = true;
            btnChar35.Click += this.BtnChar0_Click;
            // 
            // btnChar20
            // 
            btnChar20.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar20.Location = new System.Drawing.Point(276, 44);
            btnChar20.Name = "btnChar20";
            btnChar20.Size = new System.Drawing.Size(36, 32);
            btnChar20.TabIndex = 29;
            btnChar20.Text = "u";
            btnChar20.UseVisualStyleBackColor = true;
            btnChar20.Click += this.BtnChar0_Click;
            // 
            // btnChar34
            // 
            btnChar34.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar34.Location = new System.Drawing.Point(292, 12);
            btnChar34.Name = "btnChar34";
            btnChar34.Size = new System.Drawing.Size(36, 32);
            btnChar34.TabIndex = 17;
            btnChar34.Text = "8";
            btnChar34.UseVisualStyleBackColor = true;
            btnChar34.Click += this.BtnChar0_Click;
            // 
            // btnChar21
            // 
            btnChar21.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar21.Location = new System.Drawing.Point(192, 108);
            btnChar21.Name = "btnChar21";
            btnChar21.Size = new System.Drawing.Size(36, 32);
            btnChar21.TabIndex = 50;
            btnChar21.Text = "v";
            btnChar21.UseVisualStyleBackColor = true;
            btnChar21.Click += this.BtnChar0_Click;
            // 
            // btnChar33
            // 
            btnChar33.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar33.Location = new System.Drawing.Point(256, 12);
            btnChar33.Name = "btnChar33";
            btnChar33.Size = new System.Drawing.Size(36, 32);
            btnChar33.TabIndex = 16;
            btnChar33.Text = "7";
            btnChar33.UseVisualStyleBackColor = true;
            btnChar33.Click += this.BtnChar0_Click;
            // 
            // btnChar22
            // 
            btnChar22.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar22.Location = new System.Drawing.Point(96, 44);
            btnChar22.Name = "btnChar22";
            btnChar22.Size = new System.Drawing.Size(36, 32);
            btnChar22.TabIndex = 24;
            btnChar22.Text = "w";
            btnChar22.UseVisualStyleBackColor = true;
            btnChar22.Click += this.BtnChar0_Click;
            // 
            // btnChar32
            // 
            btnChar32.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar32.Location = new System.Drawing.Point(220, 12);
            btnChar32.Name = "btnChar32";
            btnChar32.Size = new System.Drawing.Size(36, 32);
            btnChar32.TabIndex = 15;
            btnChar32.Text = "6";
            btnChar32.UseVisualStyleBackColor = true;
            btnChar32.Click += this.BtnChar0_Click;
            // 
            // btnChar23
            // 
            btnChar23.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar23.Location = new System.Drawing.Point(120, 108);
            btnChar23.Name = "btnChar23";
            btnChar23.Size = new System.Drawing.Size(36, 32);
            btnChar23.TabIndex = 48;
            btnChar23.Text = "x";
            btnChar23.UseVisualStyleBackColor = true;
            btnChar23.Click += this.BtnChar0_Click;
            // 
            // btnChar31
            // 
            btnChar31.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar31.Location = new System.Drawing.Point(184, 12);
            btnChar31.Name = "btnChar31";
            btnChar31.Size = new System.Drawing.Size(36, 32);
            btnChar31.TabIndex = 14;
            btnChar31.Text = "5";
            btnChar31.UseVisualStyleBackColor = true;
            btnChar31.Click += this.BtnChar0_Click;
            // 
            // btnChar24
            // 
            btnChar24.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar24.Location = new System.Drawing.Point(240, 44);
            btnChar24.Name = "btnChar24";
            btnChar24.Size = new System.Drawing.Size(36, 32);
            btnChar24.TabIndex = 28;
            btnChar24.Text = "y";
            btnChar24.UseVisualStyleBackColor = true;
            btnChar24.Click += this.BtnChar0_Click;
            // 
            // btnChar30
            // 
            btnChar30.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar30.Location = new System.Drawing.Point(148, 12);
            btnChar30.Name = "btnChar30";
            btnChar30.Size = new System.Drawing.Size(36, 32);
            btnChar30.TabIndex = 13;
            btnChar30.Text = "4";
            btnChar30.UseVisualStyleBackColor = true;
            btnChar30.Click += this.BtnChar0_Click;
            // 
            // btnChar25
            // 
            btnChar25.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar25.Location = new System.Drawing.Point(84, 108);
            btnChar25.Name = "btnChar25";
            btnChar25.Size = new System.Drawing.Size(36, 32);
            btnChar25.TabIndex = 47;
            btnChar25.Text = "z";
            btnChar25.UseVisualStyleBackColor = true;
            btnChar25.Click += this.BtnChar0_Click;
            // 
            // btnChar29
            // 
            btnChar29.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar29.Location = new System.Drawing.Point(112, 12);
            btnChar29.Name = "btnChar29";
            btnChar29.Size = new System.Drawing.Size(36, 32);
            btnChar29.TabIndex = 12;
            btnChar29.Text = "3";
            btnChar29.UseVisualStyleBackColor = true;
            btnChar29.Click += this.BtnChar0_Click;
            // 
            // btnChar26
            // 
            btnChar26.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar26.Location = new System.Drawing.Point(364, 12);
            btnChar26.Name = "btnChar26";
            btnChar26.Size = new System.Drawing.Size(36, 32);
            btnChar26.TabIndex = 19;
            btnChar26.Text = "0";
            btnChar26.UseVisualStyleBackColor = true;
            btnChar26.Click += this.BtnChar0_Click;
            // 
            // btnChar28
            // 
            btnChar28.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar28.Location = new System.Drawing.Point(76, 12);
            btnChar28.Name = "btnChar28";
            btnChar28.Size = new System.Drawing.Size(36, 32);
            btnChar28.TabIndex = 11;
            btnChar28.Text = "2";
            btnChar28.UseVisualStyleBackColor = true;
            btnChar28.Click += this.BtnChar0_Click;
            // 
            // btnChar27
            // 
            btnChar27.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnChar27.Location = new System.Drawing.Point(40, 12);
            btnChar27.Name = "btnChar27";
            btnChar27.Size = new System.Drawing.Size(36, 32);
            btnChar27.TabIndex = 10;
            btnChar27.Text = "1";
            btnChar27.UseVisualStyleBackColor = true;
            btnChar27.Click += this.BtnChar0_Click;
            // 
            // tmrCaps
            // 
            tmrCaps.Tick += this.TmrCaps_Tick;
            // 
            // InputAscii
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            ClientSize = new System.Drawing.Size(594, 267);
            Controls.Add(grpChar);
            Controls.Add(grpData);
            Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InputAscii";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Input Ascii";
            grpData.ResumeLayout(false);
            grpData.PerformLayout();
            grpChar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
