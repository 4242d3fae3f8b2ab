/*
 * Holds a user control for picking a simulated PLC's protocol, transport, port, data format,
 * logging, error-response flag and shared-memory index, and exposes each choice as a typed
 * property. The constructor fills the protocol list, sets numeric bounds and defaults, and only
 * then arms the change events. Changing the protocol enables or disables the ASCII and binary
 * buttons so that the format matches the protocol. IsSettingOK checks the same rules against the
 * current control state, and LockControl and UnlockControl toggle the connection inputs together.
 */
namespace DummyPLC
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;

    public partial class ComSetting:UserControl
    {
        /// <summary>
        /// These names are added to the combo box in this order, so each name's list position
        /// equals the matching PRTCL_ index below.
        /// </summary>
        public const string PRTCL_NAME_MC3E=@"三菱 MCプロトコル(3E)";
        public const string PRTCL_NAME_SLMP=@"三菱 SLMP";
        public const string PRTCL_NAME_FINS=@"OMRON FINS";
        public const string PRTCL_NAME_HI_LINK=@"KEYENCE 上位リンク";
        public const string PRTCL_NAME_KV_MC=@"KEYENCE MCプロトコル";
        public const string PRTCL_NAME_PC_LINK=@"横河 PCリンク";

        public const int PRTCL_MC3E=0;
        public const int PRTCL_SLMP=1;
        public const int PRTCL_FINS=2;
        public const int PRTCL_HI_LINK=3;
        public const int PRTCL_KV_MC=4;
        public const int PRTCL_PC_LINK=5;

        /// <summary>
        /// Only the Protocol setter's range check relies on the bounds these stand for, and it uses
        /// PRTCL_MC3E and PRTCL_PC_LINK directly.
        /// </summary>
        public const int MIN_PRTCL_IDX=PRTCL_MC3E;
        public const int MAX_PRTCL_IDX=PRTCL_PC_LINK;

        /// <summary>
        /// The valid port range is 1024 through 65535, which is ushort.MaxValue.
        /// </summary>
        public const int MIN_PORT=1024;
        public const int MAX_PORT=ushort.MaxValue;

        public const int MIN_MEM_INDEX=0;
        public const int MAX_MEM_INDEX=3;

        /// <summary>
        /// Stays false while the constructor sets defaults, so the selection and check handlers
        /// raise no events during construction.
        /// </summary>
        private readonly bool _fInit;

        public ComSetting()
        {
            this.InitializeComponent();

            // Combo index n maps to constant n, for example index 2 is PRTCL_FINS, so the Add
            // order must not change.
            this.cmbProtocol.BeginUpdate();
            this.cmbProtocol.Items.Clear();
            this.cmbProtocol.Items.Add(PRTCL_NAME_MC3E);
            this.cmbProtocol.Items.Add(PRTCL_NAME_SLMP);
            this.cmbProtocol.Items.Add(PRTCL_NAME_FINS);
            this.cmbProtocol.Items.Add(PRTCL_NAME_HI_LINK);
            this.cmbProtocol.Items.Add(PRTCL_NAME_KV_MC);
            this.cmbProtocol.Items.Add(PRTCL_NAME_PC_LINK);
            this.cmbProtocol.EndUpdate();

            // These bounds replace the designer's values, for example the port minimum of 1025
            // becomes 1024.
            this.txtPort.IMinimum=MIN_PORT;
            this.txtPort.IMaximum=MAX_PORT;

            this.txtMemIndex.IMinimum=MIN_MEM_INDEX;
            this.txtMemIndex.IMaximum=MAX_MEM_INDEX;

            // This assignment fires cmbProtocol_SelectedIndexChanged, which sets the format
            // buttons for MC3E while _fInit is still false. IsAscii is not set here, so neither
            // format button starts checked and IsSettingOK returns false until one is chosen.
            this.Protocol=PRTCL_MC3E;
            this.IsUdp=false;
            this.PortNumber=5000;
            this.IsLogging=false;
            this.HasError=false;
            this.MemoryIndex=0;

            // Set last so that only changes made after construction reach ProtocolChanged and
            // LoggingChanged subscribers.
            this._fInit=true;
        }

        //プロトコル選択変更時に発生します。
        [Description(@"プロトコル選択変更時(ComboBox.SelectedIndexChanged)に発生します。")]
        public event ProtocolChangedEventHandler? ProtocolChanged;
        public delegate void ProtocolChangedEventHandler(object? sender,EventArgs e);
        //ログ保存選択変更時に発生します。
        [Description(@"ログ保存選択変更時(CheckBox.CheckedChanged)に発生します。")]
        public event LoggingChangedEventHandler? LoggingChanged;
        public delegate void LoggingChangedEventHandler(object? sender,EventArgs e);

        //通信プロトコル
        public int Protocol
        {
            get
            {
                // Returns -1 only if nothing is selected, which the constructor prevents by
                // selecting MC3E.
                return this.cmbProtocol.SelectedIndex;
            }
            set
            {
                // An out-of-range value falls back rather than throwing, so setting 9 selects
                // index 0, MC3E.
                if(value<PRTCL_MC3E||value>PRTCL_PC_LINK)
                {
                    this.cmbProtocol.SelectedIndex=PRTCL_MC3E;
                }
                else
                {
                    this.cmbProtocol.SelectedIndex=value;
                }
            }
        }
        //接続方法
        public bool IsUdp
        {
            get
            {
                return this.rdoUdp.Checked;
            }
            set
            {
                if(value)
                {
                    this.rdoUdp.Checked=true;
                }
                else
                {
                    this.rdoTcp.Checked=true;
                }
            }
        }
        //ポート
        public int PortNumber
        {
            get
            {
                // Unparsable text gives 0 and in-range text is not clamped, so callers should
                // check IsSettingOK before using the port.
                if(int.TryParse(this.txtPort.Text,out var wk))
                {
                    return wk;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // The setter clamps, so 80 is stored as "1024" and 70000 as "65535".
                if(value<MIN_PORT)
                {
                    this.txtPort.Text=MIN_PORT.ToString();
                }
                else if(value>MAX_PORT)
                {
                    this.txtPort.Text=MAX_PORT.ToString();
                }
                else
                {
                    this.txtPort.Text=value.ToString();
                }
            }
        }
        //データフォーマット
        public bool IsAscii
        {
            get
            {
                return this.rdoAscii.Checked;
            }
            set
            {
                if(value)
                {
                    this.rdoAscii.Checked=true;
                }
                else
                {
                    this.rdoBinary.Checked=true;
                }
            }
        }
        //通信ログを保存する
        public bool IsLogging
        {
            get
            {
                return this.chkLogging.Checked;
            }
            set
            {
                this.chkLogging.Checked=value;
            }
        }
        //エラー応答
        public bool HasError
        {
            get
            {
                return this.chkError.Checked;
            }
            set
            {
                this.chkError.Checked=value;
            }
        }
        //共有メモリIndex
        public int MemoryIndex
        {
            get
            {
                // Unlike the port getter, this clamps parsed values, so "7" reads as 3, "-2" reads
                // as 0, and "abc" reads as 0.
                if(!int.TryParse(this.txtMemIndex.Text,out var wk))
                {
                    return 0;
                }
                if(wk<MIN_MEM_INDEX)
                {
                    return MIN_MEM_INDEX;
                }
                if(wk>MAX_MEM_INDEX)
                {
                    return MAX_MEM_INDEX;
                }
                return wk;
            }
            set
            {
                if(value<MIN_MEM_INDEX)
                {
                    this.txtMemIndex.Text=MIN_MEM_INDEX.ToString();
                }
                else if(value>MAX_MEM_INDEX)
                {
                    this.txtMemIndex.Text=MAX_MEM_INDEX.ToString();
                }
                else
                {
                    this.txtMemIndex.Text=value.ToString();
                }
            }
        }

        /// <summary>設定が不正ではないことを知らせます。</summary>
        /// <returns>不正ではない(true) | 不正(false)</returns>
        public bool IsSettingOK()
        {
            // The checks run in order and stop at the first failure. They read the raw text rather
            // than the clamping getters, so an out-of-range index such as "7" fails here even
            // though MemoryIndex would report 3.
            if(!this.rdoTcp.Checked&&!this.rdoUdp.Checked)
            {
                return false;   //接続方法が選択されていない
            }
            if(!int.TryParse(this.txtPort.Text,out var i32Wk))
            {
                return false;   //ポート番号が不正
            }
            if(i32Wk<MIN_PORT||i32Wk>MAX_PORT)
            {
                return false;   //ポート番号が不正
            }
            if(!this.rdoAscii.Checked&&!this.rdoBinary.Checked)
            {
                return false;   //データ形式が選択されていない
            }
            if(!int.TryParse(this.txtMemIndex.Text,out var i32MemIndex))
            {
                return false;   //共有メモリIndexが数字ではない
            }
            if(i32MemIndex<MIN_MEM_INDEX||i32MemIndex>MAX_MEM_INDEX)
            {
                return false;   //共有メモリIndeが共有メモリ数を超えている
            }
            // Disabling a radio button does not uncheck it. If ASCII was checked before switching
            // to FINS, it stays checked, and this check catches that case.
            if(this.Protocol==PRTCL_FINS&&this.IsAscii)
            {
                return false;   //FINSでAsciiは変
            }
            if(this.Protocol==PRTCL_HI_LINK&&!this.IsAscii)
            {
                return false;   //上位リンクでBinaryは変
            }
            return true;    //設定値に不正はない
        }

        /// <summary>コントロールをロックします。</summary>
        public void LockControl()
        {
            this.label1.Enabled=false;
            this.cmbProtocol.Enabled=false;
            this.grpIp.Enabled=false;
            this.label2.Enabled=false;
            this.txtPort.Enabled=false;
            this.grpFormat.Enabled=false;
            this.label3.Enabled=false;
            this.txtMemIndex.Enabled=false;
        }

        /// <summary>コントロールのロックを解除します。</summary>
        public void UnlockControl()
        {
            this.label1.Enabled=true;
            this.cmbProtocol.Enabled=true;
            this.grpIp.Enabled=true;
            this.label2.Enabled=true;
            this.txtPort.Enabled=true;
            this.grpFormat.Enabled=true;
            this.label3.Enabled=true;
            this.txtMemIndex.Enabled=true;
        }

        /// <summary>
        /// The null-conditional call makes raising the event with no subscribers a no-op.
        /// </summary>
        protected virtual void OnProtocolChanged(EventArgs e)
        {
            this.ProtocolChanged?.Invoke(this,e);
        }

        protected virtual void OnLoggingChanged(EventArgs e)
        {
            this.LoggingChanged?.Invoke(this,e);
        }

        private void cmbProtocol_SelectedIndexChanged(object sender,EventArgs e)
        {
            // This enablement mirrors the FINS and host-link rules in IsSettingOK, which blocks
            // ASCII for FINS and binary for the host link. Every other protocol allows both
            // formats.
            if(this.cmbProtocol.SelectedIndex==PRTCL_FINS)
            {
                //asciiにできない(FINS)
                this.rdoAscii.Enabled=false;
                this.rdoBinary.Enabled=true;
            }
            else if(this.cmbProtocol.SelectedIndex==PRTCL_HI_LINK)
            {
                //binaryにできない(上位リンク)
                this.rdoAscii.Enabled=true;
                this.rdoBinary.Enabled=false;
            }
            else
            {
                this.rdoAscii.Enabled=true;
                this.rdoBinary.Enabled=true;
            }

            // Button enablement is updated even during construction, but the event is raised only
            // after _fInit is set.
            if(this._fInit)
            {
                this.OnProtocolChanged(EventArgs.Empty);
            }
        }

        private void chkLogging_CheckedChanged(object sender,EventArgs e)
        {
            // Toggling the error-response check box also reaches this handler and raises
            // LoggingChanged, because the designer wires chkError's CheckedChanged here.
            if(this._fInit)
            {
                this.OnLoggingChanged(EventArgs.Empty);
            }
        }
    }
}
