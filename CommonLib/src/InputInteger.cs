/*
 * Defines a modal dialog in which the user types or taps in an integer of one of six fixed widths,
 * signed or unsigned, in decimal or hexadecimal, and gets back a value kept inside a Min–Max
 * range. Each constructor records the type, current value and ordered bounds in _DlgData,
 * configures txtInput, then calls InitializeControls, which fills the labels, sets the radix
 * buttons and finally seeds the text box. From then on every text change is re-parsed in
 * TxtInput_TextChanged, which sets _fInputOK and stores either the parsed value or Current in
 * Result. The keypad, sign key, Min/Max labels and radix switch all work by rewriting txtInput's
 * text, so validation runs through that one handler. OK or Enter closes with DialogResult.OK only
 * while _fInputOK is true.
 */
namespace CommonLib
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// 整数入力画面を提供する
    /// </summary>
    public class InputInteger : Form
    {
        #region アプリケーション変数
        /// <summary>
        /// ダイアログ引数
        /// </summary>
        private struct DialogData
        {
            /// <summary>入力データ形式</summary>
            public ValueType InType;
            /// <summary>現在値</summary>
            public object Current;
            /// <summary>最小値</summary>
            public object Min;
            /// <summary>最大値</summary>
            public object Max;
            /// <summary>入力結果</summary>
            public object Result;
        }
        #endregion

        /// <summary>ダイアログ引数</summary>
        private DialogData _DlgData;
        /// <summary>初期化完了フラグ</summary>
        private bool _fInitComplete;
        /// <summary>入力値がOKならTRUE</summary>
        private bool _fInputOK;

        #region メソッド
        #region コンストラクタ

        /// <summary>数字入力画面初期化(2byte signed short)</summary>
        /// <param name="sTitle">画面題名</param>
        /// <param name="Current">現在値</param>
        /// <param name="Min">最小値</param>
        /// <param name="Max">最大値</param>
        /// <param name="Limit">入力制限・初期表示設定</param>
        public InputInteger(string sTitle, short Current, short Min, short Max, LimitType Limit = LimitType.None)
        {
            // InitializeComponent has to run first, because it creates txtInput and the labels
            // that the rest of the constructor and InitializeControls write to.
            InitializeComponent();

            // Inside this class ValueType names the nested enum, not System.ValueType. InType
            // selects which branch every later switch takes.
            _DlgData.InType = ValueType.INT16;
            // Current, Min, Max and Result are boxed as short here, and the casts back at the
            // IMinimum lines unbox them, which only works because they were stored as exactly this
            // type.
            _DlgData.Current = Current;
            // Reversed bounds are swapped rather than rejected, so Min=100, Max=10 gives the range
            // 10..100.
            if (Min <= Max)
            {
                _DlgData.Min = Min;
                _DlgData.Max = Max;
            }
            else
            {
                _DlgData.Min = Max;
                _DlgData.Max = Min;
            }
            // Result starts as Current, so closing the dialog without any valid edit still yields
            // the value it was opened with.
            _DlgData.Result = Current;

            // The OnlyHEX and HEX1st limits pick the INTH data type, and the other two limits pick
            // INT. This keeps the box's type in step with the radix button that InitializeControls
            // later checks.
            if (Limit == LimitType.None || Limit == LimitType.OnlyDEC)
            {
                this.txtInput.DataType = UpDownTextBox.Type.INT;
            }
            else
            {
                this.txtInput.DataType = UpDownTextBox.Type.INTH;
            }
            // The bounds are unboxed as short and widen to the text box's limit properties, which
            // the designer code fills with long literals.
            this.txtInput.IMinimum = (short)_DlgData.Min;
            this.txtInput.IMaximum = (short)_DlgData.Max;

            // The title is set after InitializeComponent, which would otherwise overwrite it with
            // its default "Input Integer".
            this.Text = sTitle;

            // This has to be the last step, since InitializeControls reads InType, Min, Max and
            // Current and needs the DataType to be set already.
            InitializeControls(Limit);
        }

        /// <summary>数字入力画面初期化(2byte unsigned ushort)</summary>
        /// <param name="sTitle">画面題名</param>
        /// <param name="Current">現在値</param>
        /// <param name="Min">最小値</param>
        /// <param name="Max">最大値</param>
        /// <param name="Limit">入力制限・初期表示設定</param>
        public InputInteger(string sTitle, ushort Current, ushort Min, ushort Max, LimitType Limit = LimitType.None)
        {
            // Creates the controls before any of them is configured.
            InitializeComponent();

            // For the unsigned ushort flavour, the boxed values below are ushort and are unboxed
            // as ushort.
            _DlgData.InType = ValueType.UINT16;
            _DlgData.Current = Current;
            // Swaps the bounds the same way as the signed constructors, e.g. Min=500, Max=20
            // becomes 20..500.
            if (Min <= Max)
            {
                _DlgData.Min = Min;
                _DlgData.Max = Max;
            }
            else
            {
                _DlgData.Min = Max;
                _DlgData.Max = Min;
            }
            // If the user never enters a valid value, the caller gets back Current.
            _DlgData.Result = Current;

            // The unsigned flavours use UINT or UINTH and the UMinimum/UMaximum pair instead of
            // the signed I-prefixed properties.
            if (Limit == LimitType.None || Limit == LimitType.OnlyDEC)
            {
                this.txtInput.DataType = UpDownTextBox.Type.UINT;
            }
            else
            {
                this.txtInput.DataType = UpDownTextBox.Type.UINTH;
            }
            // Unboxing must name ushort, the exact type stored above. The value then widens to the
            // unsigned limit property, which the designer fills with 0UL.
            this.txtInput.UMinimum = (ushort)_DlgData.Min;
            this.txtInput.UMaximum = (ushort)_DlgData.Max;
            this.Text = sTitle;

            // Label text, radix buttons and the initial text are all set up from the data recorded
            // above.
            InitializeControls(Limit);
        }

        /// <summary>数字入力画面初期化(4byte signed int)</summary>
        /// <param name="sTitle">画面題名</param>
        /// <param name="Current">現在値</param>
        /// <param name="Min">最小値</param>
        /// <param name="Max">最大値</param>
        /// <param name="Limit">入力制限・初期表示設定</param>
        public InputInteger(string sTitle, int Current, int Min, int Max, LimitType Limit = LimitType.None)
        {
            // Creates the controls before they are configured.
            InitializeComponent();

            // The 32-bit signed flavour. Hex display pads to eight digits.
            _DlgData.InType = ValueType.INT32;
            _DlgData.Current = Current;
            // Orders the bounds so that Min ≤ Max holds for every later range check.
            if (Min <= Max)
            {
                _DlgData.Min = Min;
                _DlgData.Max = Max;
            }
            else
            {
                _DlgData.Min = Max;
                _DlgData.Max = Min;
            }
            // Keeps Current as the fallback result.
            _DlgData.Result = Current;

            // Decimal entry for None or OnlyDEC, hexadecimal entry for the hex limits.
            if (Limit == LimitType.None || Limit == LimitType.OnlyDEC)
            {
                this.txtInput.DataType = UpDownTextBox.Type.INT;
            }
            else
            {
                this.txtInput.DataType = UpDownTextBox.Type.INTH;
            }
            // Unboxes as int, matching the boxed type stored above.
            this.txtInput.IMinimum = (int)_DlgData.Min;
            this.txtInput.IMaximum = (int)_DlgData.Max;
            this.Text = sTitle;

            // Populates the labels and the initial text.
            InitializeControls(Limit);
        }

        /// <summary>数字入力画面初期化(4byte unsigned uint)</summary>
        /// <param name="sTitle">画面題名</param>
        /// <param name="Current">現在値</param>
        /// <param name="Min">最小値</param>
        /// <param name="Max">最大値</param>
        /// <param name="Limit">入力制限・初期表示設定</param>
        public InputInteger(string sTitle, uint Current, uint Min, uint Max, LimitType Limit = LimitType.None)
        {
            // Creates the controls before they are configured.
            InitializeComponent();

            // The 32-bit unsigned flavour. Hex display pads to eight digits, and the sign button
            // stays disabled.
            _DlgData.InType = ValueType.UINT32;
            _DlgData.Current = Current;
            // Orders the bounds, e.g. Min=9, Max=3 becomes 3..9.
            if (Min <= Max)
            {
                _DlgData.Min = Min;
                _DlgData.Max = Max;
            }
            else
            {
                _DlgData.Min = Max;
                _DlgData.Max = Min;
            }
            // Current is the fallback result.
            _DlgData.Result = Current;

            // Picks the unsigned decimal or hex box type to match the limit.
            if (Limit == LimitType.None || Limit == LimitType.OnlyDEC)
            {
                this.txtInput.DataType = UpDownTextBox.Type.UINT;
            }
            else
            {
                this.txtInput.DataType = UpDownTextBox.Type.UINTH;
            }
            // Unboxes as uint before widening to the unsigned limit properties.
            this.txtInput.UMinimum = (uint)_DlgData.Min;
            this.txtInput.UMaximum = (uint)_DlgData.Max;
            this.Text = sTitle;

            // Populates the labels and the initial text.
            InitializeControls(Limit);
        }

        /// <summary>数字入力画面初期化(8byte signed long)</summary>
        /// <param name="sTitle">画面題名</param>
        /// <param name="Current">現在値</param>
        /// <param name="Min">最小値</param>
        /// <param name="Max">最大値</param>
        /// <param name="Limit">入力制限・初期表示設定</param>
        public InputInteger(string sTitle, long Current, long Min, long Max, LimitType Limit = LimitType.None)
        {
            // Creates the controls before they are configured.
            InitializeComponent();

            // The 64-bit signed flavour. Hex display pads to sixteen digits.
            _DlgData.InType = ValueType.INT64;
            _DlgData.Current = Current;
            // Orders the bounds so later range checks can assume Min ≤ Max.
            if (Min <= Max)
            {
                _DlgData.Min = Min;
                _DlgData.Max = Max;
            }
            else
            {
                _DlgData.Min = Max;
                _DlgData.Max = Min;
            }
            // Current is the fallback result.
            _DlgData.Result = Current;

            // Picks the signed decimal or hex box type to match the limit.
            if (Limit == LimitType.None || Limit == LimitType.OnlyDEC)
            {
                this.txtInput.DataType = UpDownTextBox.Type.INT;
            }
            else
            {
                this.txtInput.DataType = UpDownTextBox.Type.INTH;
            }
            // Unboxes as long, matching the boxed type stored above.
            this.txtInput.IMinimum = (long)_DlgData.Min;
            this.txtInput.IMaximum = (long)_DlgData.Max;
            this.Text = sTitle;

            // Populates the labels and the initial text.
            InitializeControls(Limit);
        }

        /// <summary>数字入力画面初期化(8byte unsigned ulong)</summary>
        /// <param name="sTitle">画面題名</param>
        /// <param name="Current">現在値</param>
        /// <param name="Min">最小値</param>
        /// <param name="Max">最大値</param>
        /// <param name="Limit">入力制限・初期表示設定</param>
        public InputInteger(string sTitle, ulong Current, ulong Min, ulong Max, LimitType Limit = LimitType.None)
        {
            // Creates the controls before they are configured.
            InitializeComponent();

            // The 64-bit unsigned flavour. Hex display pads to sixteen digits, and the sign button
            // stays disabled.
            _DlgData.InType = ValueType.UINT64;
            _DlgData.Current = Current;
            // Orders the bounds so later range checks can assume Min ≤ Max.
            if (Min <= Max)
            {
                _DlgData.Min = Min;
                _DlgData.Max = Max;
            }
            else
            {
                _DlgData.Min = Max;
                _DlgData.Max = Min;
            }
            // Current is the fallback result.
            _DlgData.Result = Current;

            // Picks the unsigned decimal or hex box type to match the limit.
            if (Limit == LimitType.None || Limit == LimitType.OnlyDEC)
            {
                this.txtInput.DataType = UpDownTextBox.Type.UINT;
            }
            else
            {
                this.txtInput.DataType = UpDownTextBox.Type.UINTH;
            }
            // Unboxes as ulong, matching the boxed type stored above.
            this.txtInput.UMinimum = (ulong)_DlgData.Min;
            this.txtInput.UMaximum = (ulong)_DlgData.Max;
            this.Text = sTitle;

            // Populates the labels and the initial text.
            InitializeControls(Limit);
        }
        #endregion

        #region プロパティ
        /// <summary>結果値</summary>
        public object Result
        {
            // Returns the boxed value in the dialog's own integer type: the last value
            // TxtInput_TextChanged accepted, or Current if the latest text was invalid or nothing
            // was entered.
            get { return (this._DlgData.Result); }
        }

        /// <summary>結果値(16bit short)</summary>
        public short ResultToINT16
        {
            get
            {
                // The ResultTo properties let a caller read the result in any width, whatever type
                // the dialog was built with.
                try
                {
                    // Convert.ToInt16 throws OverflowException when the result doesn't fit, e.g.
                    // an int dialog whose result is 40000.
                    return (Convert.ToInt16(this._DlgData.Result));
                }
                catch (Exception)
                {
                    // On a failed conversion it falls back to converting Current instead.
                    return (Convert.ToInt16(this._DlgData.Current));
                }
            }
        }

        /// <summary>結果値(16bit ushort)</summary>
        public ushort ResultToUINT16
        {
            get
            {
                try
                {
                    // Conversion fails for values outside 0..65535, such as a negative int result.
                    return (Convert.ToUInt16(this._DlgData.Result));
                }
                catch (Exception)
                {
                    // Falls back to Current when the result cannot be narrowed.
                    return (Convert.ToUInt16(this._DlgData.Current));
                }
            }
        }

        /// <summary>結果値(32bit int)</summary>
        public int ResultToINT32
        {
            get
            {
                try
                {
                    // Any of the narrower types or values up to int.MaxValue convert directly, and
                    // larger uint, long or ulong values throw.
                    return (Convert.ToInt32(this._DlgData.Result));
                }
                catch (Exception)
                {
                    // Falls back to Current on overflow.
                    return (Convert.ToInt32(this._DlgData.Current));
                }
            }
        }

        /// <summary>結果値(32bit uint)</summary>
        public uint ResultToUINT32
        {
            get
            {
                try
                {
                    // Negative results or values above uint.MaxValue throw OverflowException here.
                    return (Convert.ToUInt32(this._DlgData.Result));
                }
                catch (Exception)
                {
                    // Falls back to Current on overflow.
                    return (Convert.ToUInt32(this._DlgData.Current));
                }
            }
        }

        /// <summary>結果値(64bit long)</summary>
        public long ResultToINT64
        {
            get
            {
                try
                {
                    // Only a ulong result above long.MaxValue can fail here.
                    return (Convert.ToInt64(this._DlgData.Result));
                }
                catch (Exception)
                {
                    // Falls back to Current on overflow.
                    return (Convert.ToInt64(this._DlgData.Current));
                }
            }
        }

        /// <summary>結果値(64bit ulong)</summary>
        public ulong ResultToUINT64
        {
            get
            {
                try
                {
                    // Negative results from the signed types throw OverflowException here.
                    return (Convert.ToUInt64(this._DlgData.Result));
                }
                catch (Exception)
                {
                    // Falls back to Current on overflow.
                    return (Convert.ToUInt64(this._DlgData.Current));
                }
            }
        }

        /// <summary>結果値文字列</summary>
        public string ResultText
        {
            // Gives the raw text as typed, in whichever radix is selected and even when it is
            // invalid. It is not converted back to a number.
            get { return (this.txtInput.Text); }
        }
        #endregion

        /// <summary>画面コントロールの初期化</summary>
        /// <param name="Limit">入力制限・初期表示設定</param>
        private void InitializeControls(LimitType Limit)
        {
            // Fills the Current/Min/Max labels in the initial radix. Only OnlyHEX and HEX1st start
            // in hex.
            switch (this._DlgData.InType)
            {

                case ValueType.INT16:

                case ValueType.UINT16:

                case ValueType.INT32:

                case ValueType.UINT32:

                case ValueType.INT64:

                case ValueType.UINT64:
                    if (Limit == LimitType.OnlyHEX || Limit == LimitType.HEX1st)
                    {
                        ReViewIntegerData(true);
                    }
                    else
                    {
                        ReViewIntegerData(false);
                    }
                    break;

                default:
                    // An InType outside the six cases leaves the form unconfigured and
                    // _fInitComplete false, so TextChanged never validates anything.
                    return;
            }

            // The current value is taken from its label, so it is already formatted in the
            // starting radix, e.g. an int current of 255 with HEX1st gives "000000FF".
            string sCur = this.lblCurrent.Text;

            // The sign button is enabled only for signed types whose Min is negative. Int Min=-10
            // enables it, while Min=0 or any unsigned type leaves it disabled.
            this.btnSign.Enabled = false;

            switch (this._DlgData.InType)
            {
                case ValueType.INT16:
                    if (Convert.ToInt16(this._DlgData.Min) < 0)
                    {
                        this.btnSign.Enabled = true;
                    }
                    break;
                case ValueType.INT32:
                    if (Convert.ToInt32(this._DlgData.Min) < 0)
                    {
                        this.btnSign.Enabled = true;
                    }
                    break;
                case ValueType.INT64:
                    if (Convert.ToInt64(this._DlgData.Min) < 0)
                    {
                        this.btnSign.Enabled = true;
                    }
                    break;
            }

            // Changing Checked below raises RdoDEC_CheckedChanged, but _fInitComplete is still
            // false at this point, so the handler leaves the text and the data type alone.
            if (Limit == LimitType.OnlyDEC)
            {
                this.rdoDec.Enabled = true;
                this.rdoDec.Checked = true;
                this.rdoHex.Enabled = false;
            }
            else if (Limit == LimitType.OnlyHEX)
            {
                this.rdoDec.Enabled = false;
                this.rdoHex.Enabled = true;
                this.rdoHex.Checked = true;
            }
            else
            {
                this.rdoDec.Enabled = true;
                this.rdoHex.Enabled = true;
                if (Limit == LimitType.HEX1st)
                {
                    this.rdoHex.Checked = true;
                }
                else
                {
                    this.rdoDec.Checked = true;
                }
            }
            // The A–F keypad buttons are usable only while hex is selected.
            this.btnNumA.Enabled = this.rdoHex.Checked;
            this.btnNumB.Enabled = this.rdoHex.Checked;
            this.btnNumC.Enabled = this.rdoHex.Checked;
            this.btnNumD.Enabled = this.rdoHex.Checked;
            this.btnNumE.Enabled = this.rdoHex.Checked;
            this.btnNumF.Enabled = this.rdoHex.Checked;
            
            // MaxLength is the longer of the two bound labels. For a short range of -100..50 in
            // decimal, "-100" beats "50", giving 4, and in hex both labels are four digits.
            if (this.lblMin.Text.Length > this.lblMax.Text.Length)
            {
                this.txtInput.MaxLength = this.lblMin.Text.Length;
            }
            else
            {
                this.txtInput.MaxLength = this.lblMax.Text.Length;
            }

            // From here on TextChanged validates, so the assignment below is the first text that
            // gets checked and sets _fInputOK and the background colour.
            _fInitComplete = true;

            this.txtInput.Text = sCur;
            // Selecting the whole seeded text lets the first keystroke replace it.
            this.txtInput.SelectionStart = 0;
            this.txtInput.SelectionLength = this.txtInput.Text.Length;
        }

        /// <summary>現在値・最大値・最小値の表示更新処理</summary>
        private void ReViewIntegerData(bool fHex)
        {
            // Decimal shows plain ToString. Hex pads to the type's width with X4, X8 or X16, so
            // negative signed values appear in two's complement, e.g. int -1 becomes "FFFFFFFF".
            switch (this._DlgData.InType)
            {
                case ValueType.INT16:
                    if (fHex)
                    {
                        lblCurrent.Text = Convert.ToInt16(this._DlgData.Current).ToString("X4");
                        lblMin.Text = Convert.ToInt16(this._DlgData.Min).ToString("X4");
                        lblMax.Text = Convert.ToInt16(this._DlgData.Max).ToString("X4");
                    }
                    else
                    {
                        lblCurrent.Text = Convert.ToInt16(this._DlgData.Current).ToString();
                        lblMin.Text = Convert.ToInt16(this._DlgData.Min).ToString();
                        lblMax.Text = Convert.ToInt16(this._DlgData.Max).ToString();
                    }
                    break;

                case ValueType.UINT16:
                    if (fHex)
                    {
                        lblCurrent.Text = Convert.ToUInt16(this._DlgData.Current).ToString("X4");
                        lblMin.Text = Convert.ToUInt16(this._DlgData.Min).ToString("X4");
                        lblMax.Text = Convert.ToUInt16(this._DlgData.Max).ToString("X4");
                    }
                    else
                    {
                        lblCurrent.Text = Convert.ToUInt16(this._DlgData.Current).ToString();
                        lblMin.Text = Convert.ToUInt16(this._DlgData.Min).ToString();
                        lblMax.Text = Convert.ToUInt16(this._DlgData.Max).ToString();
                    }
                    break;

                case ValueType.INT32:
                    if (fHex)
                    {
                        lblCurrent.Text = Convert.ToInt32(this._DlgData.Current).ToString("X8");
                        lblMin.Text = Convert.ToInt32(this._DlgData.Min).ToString("X8");
                        lblMax.Text = Convert.ToInt32(this._DlgData.Max).ToString("X8");
                    }
                    else
                    {
                        lblCurrent.Text = Convert.ToInt32(this._DlgData.Current).ToString();
                        lblMin.Text = Convert.ToInt32(this._DlgData.Min).ToString();
                        lblMax.Text = Convert.ToInt32(this._DlgData.Max).ToString();
                    }
                    break;

                case ValueType.UINT32:
                    if (fHex)
                    {
                        lblCurrent.Text = Convert.ToUInt32(this._DlgData.Current).ToString("X8");
                        lblMin.Text = Convert.ToUInt32(this._DlgData.Min).ToString("X8");
                        lblMax.Text = Convert.ToUInt32(this._DlgData.Max).ToString("X8");
                    }
                    else
                    {
                        lblCurrent.Text = Convert.ToUInt32(this._DlgData.Current).ToString();
                        lblMin.Text = Convert.ToUInt32(this._DlgData.Min).ToString();
                        lblMax.Text = Convert.ToUInt32(this._DlgData.Max).ToString();
                    }
                    break;

                case ValueType.INT64:
                    if (fHex)
                    {
                        lblCurrent.Text = Convert.ToInt64(this._DlgData.Current).ToString("X16");
                        lblMin.Text = Convert.ToInt64(this._DlgData.Min).ToString("X16");
                        lblMax.Text = Convert.ToInt64(this._DlgData.Max).ToString("X16");
                    }
                    else
                    {
                        lblCurrent.Text = Convert.ToInt64(this._DlgData.Current).ToString();
                        lblMin.Text = Convert.ToInt64(this._DlgData.Min).ToString();
                        lblMax.Text = Convert.ToInt64(this._DlgData.Max).ToString();
                    }
                    break;

                case ValueType.UINT64:
                    if (fHex)
                    {
                        lblCurrent.Text = Convert.ToUInt64(this._DlgData.Current).ToString("X16");
                        lblMin.Text = Convert.ToUInt64(this._DlgData.Min).ToString("X16");
                        lblMax.Text = Convert.ToUInt64(this._DlgData.Max).ToString("X16");
                    }
                    else
                    {
                        lblCurrent.Text = Convert.ToUInt64(this._DlgData.Current).ToString();
                        lblMin.Text = Convert.ToUInt64(this._DlgData.Min).ToString();
                        lblMax.Text = Convert.ToUInt64(this._DlgData.Max).ToString();
                    }
                    break;
            }
        }

        /// <summary>画面終了時の処理</summary>
        private void FinishDialog()
        {
            // The dialog only closes when the current text is valid. Otherwise OK or Enter does
            // nothing and the yellow background stays. Setting DialogResult closes a form shown
            // with ShowDialog.
            if (this._fInputOK)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>正負符号キー処理</summary>
        private void EditSign()
        {
            int i;
            string s;
            string sBuf;
            string s2;

            // Signs only apply to decimal entry. Hex text holds negative values in two's
            // complement instead.
            if (this.rdoHex.Checked)
            {
                return;
            }

            // An empty box becomes a lone "-" with the caret after it, ready for digits.
            if (string.IsNullOrEmpty(this.txtInput.Text))
            {
                this.txtInput.Text = "-";
                this.txtInput.SelectionStart = 1;
                return;
            }
            
            // A lone "-" toggles back to empty.
            if (this.txtInput.Text == "-")
            {
                this.txtInput.Clear();
                return;
            }

            // j is the position of an 'E' in the text, if there is one. Without an 'E', or with
            // the caret at or before it, the sign of the whole number is toggled.
            int j = this.txtInput.Text.IndexOf('E');
            if (j < 0 || (this.txtInput.SelectionStart <= j))
            {

                if (this.txtInput.Text.StartsWith('-') || this.txtInput.Text.StartsWith('+'))
                {
                    // Removing the leading sign moves the caret one place left, but never below 0.
                    i = this.txtInput.SelectionStart - 1;
                    if (i < 0)
                    {
                        i = 0;
                    }
                    this.txtInput.Text = this.txtInput.Text.Substring(1, (this.txtInput.Text.Length) - 1);
                    this.txtInput.SelectionStart = i;
                }
                else
                {
                    // Adding a sign moves the caret one place right, so "123" with the caret at 3
                    // becomes "-123" with the caret at 4.
                    i = this.txtInput.SelectionStart + 1;
                    this.txtInput.SelectionLength = 0;
                    this.txtInput.Text = "-" + this.txtInput.Text;
                    this.txtInput.SelectionStart = i;
                }
                return;
            }

            // The caret is after the 'E', so the sign after the 'E' is toggled instead.
            if (this.txtInput.Text.Length > j + 1)
            {
                if (this.txtInput.Text.Substring(j + 1, 1) == "-" || this.txtInput.Text.Substring(j + 1, 1) == "+")
                {
                    // The caret moves left by one for the removed sign but is clamped to the 'E'
                    // position.
                    i = this.txtInput.SelectionStart - 1;
                    if (i < j)
                    {
                        i = j;
                    }
                    try
                    {
                        s = this.txtInput.Text.Substring(0, j + 1);
                    }
                    catch (Exception)
                    {
                        s = "";
                    }
                    try
                    {
                        sBuf = this.txtInput.Text;
                        // Removes the character at j+1. For "1E-5", j=1, so s="1E" and s2 is the
                        // "5" from index 3, giving "1E5".
                        s2 = sBuf.Substring(j + 2, sBuf.Length - 2 - j);
                    }
                    catch (Exception)
                    {
                        s2 = "";
                    }
                    this.txtInput.Text = s + s2;
                    this.txtInput.SelectionStart = i;
                    return;
                }
            }

            // No sign follows the 'E', so a '-' is inserted right after it. For "1E5" with the
            // caret at 3: s="1E", s2="5", the text becomes "1E-5" and the caret moves to 4.
            i = this.txtInput.SelectionStart + 1;
            try
            {
                s = this.txtInput.Text.Substring(0, j + 1);
            }
            catch (Exception)
            {
                s = "";
            }
            try
            {
                sBuf = this.txtInput.Text;
                s2 = sBuf.Substring(j + 1, sBuf.Length - 1 - j);
            }
            catch (Exception)
            {
                s2 = "";
            }
            this.txtInput.Text = s + "-" + s2;
            this.txtInput.SelectionStart = i;
        }

        /// <summary>数値と制御キーのチェック</summary>
        /// <param name="KeyData">キー値</param>
        /// <returns>False:使用不可キー・True:使用可キー</returns>
        private bool KeyCheckOnlyNumber(int KeyData)
        {
            // KeyData is a character code. 48–57 are the ASCII digits '0'–'9', and both letter
            // groups are accepted only while hex is selected.
            switch (KeyData)
            {
                case 8: //退行キー
                    return true;

                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                case 56:
                case 57:
                    return (true);

                // 65–70 are 'A'–'F'.
                case 65:
                case 66:
                case 67:
                case 68:
                case 69:
                case 70:
                    if (this.rdoHex.Checked)
                    {
                        // A-Fが16進数なら OK
                        return (true);
                    }
                    return (false);

                // 97–102 are 'a'–'f'. TxtInput_KeyPress converts these to upper case before
                // calling here, so this branch matters only for other callers.
                case 97:
                case 98:
                case 99:
                case 100:
                case 101:
                case 102:
                    if (this.rdoHex.Checked)
                    {
                        // a-fが16進数なら OK
                        return (true);
                    }
                    return (false);

                default:
                    // Everything else is rejected, including '+' and '-', which are handled as
                    // sign edits in KeyDown instead.
                    return false;
            }
        }
        #endregion

        #region コントロールイベントハンドル
        /// <summary>OKボタンが押されたとき</summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            // Validity is checked the same way as for the Enter key.
            FinishDialog();
        }

        /// <summary>クリアボタンが押されたとき</summary>
        private void BtnClear_Click(object sender, EventArgs e)
        {
            // Clearing fires TextChanged, which marks the empty text invalid and resets Result to
            // Current.
            this.txtInput.Clear();
        }

        /// <summary>退行ボタンが押されたとき</summary>
        private void BtnBack_Click(object sender, EventArgs e)
        {
            // The keystroke goes to the control with keyboard focus. InputInteger_Load makes
            // txtInput the active control.
            SendKeys.Send("{BACKSPACE}");
        }

        /// <summary>数字キーボタン(0-9,A-F)の処理</summary>
        private void BtnNum0_Click(object sender, EventArgs e)
        {
            // Shared by all sixteen digit buttons. The button's caption ("0"–"9" or "A"–"F") is
            // sent as keystrokes, so it passes through the same KeyPress filtering as typed input.
            // The sender must be an UnselectButton.
            SendKeys.Send(((UnselectButton)sender).Text);
        }

        /// <summary>+/-ボタンの処理</summary>
        private void BtnSign_Click(object sender, EventArgs e)
        {
            // The sign button only becomes enabled for signed types with a negative Min, which
            // InitializeControls checks.
            EditSign();
        }

        /// <summary>最小値のクリック処理</summary>
        private void LblMin_Click(object sender, EventArgs e)
        {
            // The label is already formatted in the current radix, so TextChanged parses the
            // copied text correctly. The caret goes to the end.
            this.txtInput.Text = this.lblMin.Text;
            this.txtInput.SelectionStart = this.txtInput.Text.Length;
        }

        /// <summary>最大値のクリック処理</summary>
        private void LblMax_Click(object sender, EventArgs e)
        {
            // Copies the maximum in the current radix, which always passes the range check.
            this.txtInput.Text = this.lblMax.Text;
            this.txtInput.SelectionStart = this.txtInput.Text.Length;
        }

        /// <summary>10進表示ラジオボタンの状態変更時の処理</summary>
        private void RdoDEC_CheckedChanged(object sender, EventArgs e)
        {
            // Wired to both radio buttons, it reads their Checked state rather than sender, so
            // each run applies the same mode. It does nothing during InitializeControls, before
            // _fInitComplete is set.
            if (_fInitComplete)
            {
                // 切り替え前の有効な入力値を控える(テキストボックスの変換は64bit幅で負値を誤るため)
                bool fOK = this._fInputOK;
                object val = this._DlgData.Result;

                // Switching to decimal picks INT or UINT by signedness and redraws the labels
                // unpadded.
                if (this.rdoDec.Checked)
                {
                    switch (_DlgData.InType)
                    {
                        case ValueType.INT16:
                        case ValueType.INT32:
                        case ValueType.INT64:
                            txtInput.DataType = UpDownTextBox.Type.INT;
                            break;
                        case ValueType.UINT16:
                        case ValueType.UINT32:
                        case ValueType.UINT64:
                            txtInput.DataType = UpDownTextBox.Type.UINT;
                            break;
                    }

                    ReViewIntegerData(false);
                }
                else
                {
                    // Switching to hex picks INTH or UINTH and redraws the labels zero-padded to
                    // the type width.
                    switch (_DlgData.InType)
                    {
                        case ValueType.INT16:
                        case ValueType.INT32:
                        case ValueType.INT64:
                            txtInput.DataType = UpDownTextBox.Type.INTH;
                            break;
                        case ValueType.UINT16:
                        case ValueType.UINT32:
                        case ValueType.UINT64:
                            txtInput.DataType = UpDownTextBox.Type.UINTH;
                            break;
                    }
                    ReViewIntegerData(true);
                }

                // 有効な入力値は型の幅のまま新しい基数で表示し直す(short の -5 は "FFFB")
                if (fOK)
                {
                    // "X" has no width, so a ushort 255 becomes "FF", not "00FF". Setting Text
                    // fires TextChanged, which re-parses the value in the new radix. When the
                    // value was invalid, the text is left unchanged.
                    this.txtInput.Text = ((IFormattable)val).ToString(this.rdoHex.Checked ? "X" : "D", null);
                }

                // The A–F buttons follow the newly selected radix.
                this.btnNumA.Enabled = this.rdoHex.Checked;
                this.btnNumB.Enabled = this.rdoHex.Checked;
                this.btnNumC.Enabled = this.rdoHex.Checked;
                this.btnNumD.Enabled = this.rdoHex.Checked;
                this.btnNumE.Enabled = this.rdoHex.Checked;
                this.btnNumF.Enabled = this.rdoHex.Checked;

                // The bound labels change length with the radix, e.g. a uint max of 4294967295 is
                // 10 characters in decimal and 8 in hex, so MaxLength is recomputed.
                if (this.lblMin.Text.Length > this.lblMax.Text.Length)
                {
                    this.txtInput.MaxLength = this.lblMin.Text.Length;
                }
                else
                {
                    this.txtInput.MaxLength = this.lblMax.Text.Length;
                }
            }
        }

        /// <summary>ダイアログ起動時の処理</summary>
        private void InputInteger_Load(object sender, EventArgs e)
        {
            // Focuses the text box so keyboard input and keypad SendKeys reach it.
            this.ActiveControl = this.txtInput;
        }

        /// <summary>キーが押されたとき</summary>
        private void TxtInput_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    // Enter closes only when the text is valid, as the OK button does.
                    FinishDialog();
                    e.Handled = true;
                    break;

                case Keys.Escape:
                    // Escape cancels without resetting Result, which still holds whatever the last
                    // edit validated to.
                    this.DialogResult = DialogResult.Cancel;
                    e.Handled = true;
                    break;

                case Keys.Add: //テンキーの[+]
                case Keys.Subtract: //テンキーの[-]
                case Keys.Oemplus: //[+]
                case Keys.OemMinus: //[-]
                    // Both plus and minus keys toggle the sign, never set it directly. This
                    // happens only in decimal mode and only when the signed type allows negatives.
                    if (!this.rdoHex.Checked)
                    {
                        if (_DlgData.InType == ValueType.INT16) // 2byte
                        {
                            if (Convert.ToInt16(_DlgData.Min) < 0)
                            {
                                // 負値が入る画面の時のみ対応
                                EditSign();
                            }
                        }
                        else if (_DlgData.InType == ValueType.INT32) // 4byte
                        {
                            if (Convert.ToInt32(_DlgData.Min) < 0)
                            {
                                EditSign();
                            }
                        }
                        else if (_DlgData.InType == ValueType.INT64) // 8byte
                        {
                            if (Convert.ToInt64(_DlgData.Min) < 0)
                            {
                                EditSign();
                            }
                        }
                    }
                    // The key counts as handled even when no sign edit happened. The matching '+'
                    // or '-' character is still rejected in KeyPress.
                    e.Handled = true;
                    break;

                default:
                    break;
            }
        }

        /// <summary>キーが押された(KeyDownの後に処理される)とき</summary>
        /// <remarks>数値以外の入力キーは受け付けない</remarks>
        private void TxtInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The character code after KeyDown has run. Backspace arrives as 8.
            int KeyData = (int)e.KeyChar;
            bool fBuf = false;

            //記号キーは禁止
            switch (KeyData)
            {
                // '+' and '-' leave fBuf false and are dropped, because sign changes go through
                // EditSign from KeyDown.
                case 43: //[+]
                case 45: //[-]
                    break;
                default:
                    //小文字入力はできるだけ大文字に変換
                    if (KeyData >= 97 && KeyData <= 102)
                    {
                        // Subtracting 32 turns 'a'–'f' (97–102) into 'A'–'F' (65–70), and the
                        // replaced KeyChar is what gets inserted.
                        KeyData = KeyData - 32;
                        e.KeyChar = (char)KeyData;
                    }

                    fBuf = KeyCheckOnlyNumber(KeyData);
                    break;
            }

            // 数値以外のキーが押されたなら、入力値を取り消し
            if (!fBuf)
            {
                // Blanking KeyChar and setting Handled keeps the character out of the text box.
                e.KeyChar = '\0';
                e.Handled = true;
            }
        }

        /// <summary>テキスト編集率の状態変化</summary>
        /// <remarks>編集結果が最大値を超える場合に背景色で警告する</remarks>
        private void TxtInput_TextChanged(object sender, EventArgs e)
        {
            // Validation is off until InitializeControls finishes, so text set by the designer or
            // by radio changes during setup is treated as invalid and leaves Result unchanged.
            if (!_fInitComplete)
            {
                _fInputOK = false;
                return;
            }

            // Each case parses in the selected radix, checks Min..Max in the dialog's own type,
            // and on success stores the value boxed in that same type, so Result's boxed type
            // matches InType.
            switch (this._DlgData.InType)
            {
                case ValueType.INT16:
                    try
                    {
                        short outData;
                        if (this.rdoDec.Checked)
                        {
                            // Decimal parsing accepts a leading sign. Empty text, a lone "-" or
                            // digits beyond the type's range throw and are caught below.
                            outData = short.Parse(this.txtInput.Text);
                        }
                        else
                        {
                            // A hex string that sets the top bit parses to a negative value, so it
                            // can pass the range check of a negative Min.
                            outData = short.Parse(this.txtInput.Text, System.Globalization.NumberStyles.HexNumber);
                        }

                        // With a range of 0..100, "150" parses but fails this test, turning the
                        // box yellow and returning Result to Current.
                        if (outData >= Convert.ToInt16(this._DlgData.Min) && outData <= Convert.ToInt16(this._DlgData.Max))
                        {
                            this._fInputOK = true;
                            this._DlgData.Result = outData;
                        }
                        else
                        {
                            this._fInputOK = false;
                            this._DlgData.Result = this._DlgData.Current;
                        }
                    }
                    catch (Exception)
                    {
                        // Parse failures such as empty text, FormatException or OverflowException
                        // behave exactly like an out-of-range value.
                        this._fInputOK = false;
                        this._DlgData.Result = this._DlgData.Current;
                    }
                    break;

                case ValueType.UINT16:
                    try
                    {
                        ushort outData;
                        if (this.rdoDec.Checked)
                        {
                            // Unsigned decimal parsing rejects a leading '-', so "-1" falls into
                            // the catch.
                            outData = ushort.Parse(this.txtInput.Text);
                        }
                        else
                        {
                            outData = ushort.Parse(this.txtInput.Text, System.Globalization.NumberStyles.HexNumber);
                        }
                        // Range test in ushort, e.g. 20..500 rejects 501.
                        if (outData >= Convert.ToUInt16(this._DlgData.Min) && outData <= Convert.ToUInt16(this._DlgData.Max))
                        {
                            this._fInputOK = true;
                            this._DlgData.Result = outData;
                        }
                        else
                        {
                            this._fInputOK = false;
                            this._DlgData.Result = this._DlgData.Current;
                        }
                    }
                    catch (Exception)
                    {
                        this._fInputOK = false;
                        this._DlgData.Result = this._DlgData.Current;
                    }
                    break;

                case ValueType.INT32:
                    try
                    {
                        int outData;
                        if (this.rdoDec.Checked)
                        {
                            // Parses as int in the selected radix.
                            outData = int.Parse(this.txtInput.Text);
                        }
                        else
                        {
                            outData = int.Parse(this.txtInput.Text, System.Globalization.NumberStyles.HexNumber);
                        }

                        // Range test in int against the ordered bounds.
                        if (outData >= Convert.ToInt32(this._DlgData.Min) && outData <= Convert.ToInt32(this._DlgData.Max))
                        {
                            this._fInputOK = true;
                            this._DlgData.Result = outData;
                        }
                        else
                        {
                            this._fInputOK = false;
                            this._DlgData.Result = this._DlgData.Current;
                        }
                    }
                    catch (Exception)
                    {
                        this._fInputOK = false;
                        this._DlgData.Result = this._DlgData.Current;
                    }
                    break;

                case ValueType.UINT32:
                    try
                    {
                        uint outData;
                        if (this.rdoDec.Checked)
                        {
                            // Parses as uint in the selected radix.
                            outData = uint.Parse(this.txtInput.Text);
                        }
                        else
                        {
                            outData = uint.Parse(this.txtInput.Text, System.Globalization.NumberStyles.HexNumber);
                        }

                        // Range test in uint against the ordered bounds.
                        if (outData >= Convert.ToUInt32(this._DlgData.Min) && outData <= Convert.ToUInt32(this._DlgData.Max))
                        {
                            this._fInputOK = true;
                            this._DlgData.Result = outData;
                        }
                        else
                        {
                            this._fInputOK = false;
                            this._DlgData.Result = this._DlgData.Current;
                        }
                    }
                    catch (Exception)
                    {
                        this._fInputOK = false;
                        this._DlgData.Result = this._DlgData.Current;
                    }
                    break;

                case ValueType.INT64:
                    try
                    {
                        long outData;
                        if (this.rdoDec.Checked)
                        {
                            // Parses as long in the selected radix.
                            outData = long.Parse(this.txtInput.Text);
                        }
                        else
                        {
                            outData = long.Parse(this.txtInput.Text, System.Globalization.NumberStyles.HexNumber);
                        }

                        // Range test in long against the ordered bounds.
                        if (outData >= Convert.ToInt64(this._DlgData.Min) && outData <= Convert.ToInt64(this._DlgData.Max))
                        {
                            this._fInputOK = true;
                            this._DlgData.Result = outData;
                        }
                        else
                        {
                            this._fInputOK = false;
                            this._DlgData.Result = this._DlgData.Current;
                        }
                    }
                    catch (Exception)
                    {
                        this._fInputOK = false;
                        this._DlgData.Result = this._DlgData.Current;
                    }
                    break;

                case ValueType.UINT64:
                    try
                    {
                        ulong outData;
                        if (this.rdoDec.Checked)
                        {
                            // Parses as ulong in the selected radix.
                            outData = ulong.Parse(this.txtInput.Text);
                        }
                        else
                        {
                            outData = ulong.Parse(this.txtInput.Text, System.Globalization.NumberStyles.HexNumber);
                        }

                        // Range test in ulong against the ordered bounds.
                        if (outData >= Convert.ToUInt64(this._DlgData.Min) && outData <= Convert.ToUInt64(this._DlgData.Max))
                        {
                            this._fInputOK = true;
                            this._DlgData.Result = outData;
                        }
                        else
                        {
                            this._fInputOK = false;
                            this._DlgData.Result = this._DlgData.Current;
                        }
                    }
                    catch (Exception)
                    {
                        this._fInputOK = false;
                        this._DlgData.Result = this._DlgData.Current;
                    }
                    break;

                default:
                    // An unknown type can never be valid.
                    this._fInputOK = false;
                    this._DlgData.Result = this._DlgData.Current;
                    break;
            }

            // A normal background means OK or Enter will close the dialog, and yellow means they
            // will be ignored.
            if (_fInputOK)
            {
                this.txtInput.BackColor = System.Drawing.SystemColors.Window;
            }
            else
            {
                this.txtInput.BackColor = System.Drawing.Color.Yellow;
            }
        }
        #endregion

        #region 画面入力引数
        /// <summary>入力制限・初期表示設定</summary>
        public enum LimitType
        {
            /// <summary>制限なし</summary>
            [Description("制限なし(初期はDEC表示)")]
            None = 0,
            /// <summary>制限なし(HEX表示優先)</summary>
            [Description("制限なし(初期はHEX表示)")]
            HEX1st = 1,
            /// <summary>DEC(10進数)表示のみ</summary>
            [Description("10進数入力のみ")]
            OnlyDEC = 2,
            /// <summary>HEX(16進数)表示のみ</summary>
            [Description("16進数入力のみ")]
            OnlyHEX = 3,
        }

        /// <summary>数字入力画面の引数</summary>
        public enum ValueType
        {
            /// <summary>符号付2byte整数 : Int16 or Short</summary>
            [Description("符号付2Byte整数(Short)")]
            INT16 = 0,
            /// <summary>符号無2byte整数 : UInt16 or UShort</summary>
            [Description("符号無2Byte整数(UnsignedShort)")]
            UINT16 = 1,
            /// <summary>符号付4byte整数 : Int32 or Integer</summary>
            [Description("符号付4Byte整数(Integer)")]
            INT32 = 2,
            /// <summary>符号無4byte整数 : UInt32 or UInteger</summary>
            [Description("符号無4Byte整数(UnsignedInteger)")]
            UINT32 = 3,
            /// <summary>符号付8byte整数 : Int64 or Long</summary>
            [Description("符号付8Byte整数(Long)")]
            INT64 = 4,
            /// <summary>符号無8byte整数 : UInt64 or ULong</summary>
            [Description("符号無8Byte整数(UnsignedLong)")]
            UINT64 = 5,
        }
        #endregion

        #region 画面コントロール
        /// <summary>
        /// Dispose releases this container only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox grpData;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// The only editable field. Every button and label edits its text, and its TextChanged
        /// handler does all the validation.
        /// </summary>
        private UpDownTextBox txtInput;
        private System.Windows.Forms.Label lblCurrent;
        /// <summary>
        /// All sixteen digit buttons share BtnNum0_Click and type their own caption.
        /// </summary>
        private UnselectButton btnNum0;
        private UnselectButton btnNum1;
        private UnselectButton btnNum2;
        private UnselectButton btnNum3;
        private UnselectButton btnNum4;
        private UnselectButton btnNum5;
        private UnselectButton btnNum6;
        private UnselectButton btnNum7;
        private UnselectButton btnNum8;
        private UnselectButton btnNum9;
        /// <summary>
        /// The A–F buttons start disabled and are enabled only while rdoHex is checked.
        /// </summary>
        private UnselectButton btnNumA;
        private UnselectButton btnNumB;
        private UnselectButton btnNumC;
        private UnselectButton btnNumD;
        private UnselectButton btnNumE;
        private UnselectButton btnNumF;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Clicking lblMax copies its text into the box, and its length, together with lblMin's,
        /// sets txtInput.MaxLength.
        /// </summary>
        private System.Windows.Forms.Label lblMax;
        /// <summary>
        /// Clicking lblMin copies its text into the box.
        /// </summary>
        private System.Windows.Forms.Label lblMin;
        /// <summary>
        /// Both radio buttons share RdoDEC_CheckedChanged.
        /// </summary>
        private UnselectRadioButton rdoDec;
        private UnselectRadioButton rdoHex;
        private System.Windows.Forms.GroupBox grpInput;
        private UnselectButton btnClear;
        private UnselectButton btnOK;
        private UnselectButton btnCancel;
        private UnselectButton btnBack;
        /// <summary>
        /// The sign button starts disabled and is enabled only for signed types with a negative
        /// Min.
        /// </summary>
        private UnselectButton btnSign;

        /// <summary>使用中のリソースをすべてクリーンアップします。</summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the component container, if any, before the base form disposes its
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base Form disposes the child controls and the window handle.
            base.Dispose(disposing);
        }

        /// <summary>画面コントロールの生成と配置</summary>
        private void InitializeComponent()
        {
            this.grpData = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtInput = new UpDownTextBox();
            this.lblCurrent = new System.Windows.Forms.Label();
            this.btnNum0 = new UnselectButton();
            this.btnNum1 = new UnselectButton();
            this.btnNum2 = new UnselectButton();
            this.btnNum3 = new UnselectButton();
            this.btnNum4 = new UnselectButton();
            this.btnNum5 = new UnselectButton();
            this.btnNum6 = new UnselectButton();
            this.btnNum7 = new UnselectButton();
            this.btnNum8 = new UnselectButton();
            this.btnNum9 = new UnselectButton();
            this.btnNumA = new UnselectButton();
            this.btnNumB = new UnselectButton();
            this.btnNumC = new UnselectButton();
            this.btnNumD = new UnselectButton();
            this.btnNumE = new UnselectButton();
            this.btnNumF = new UnselectButton();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblMax = new System.Windows.Forms.Label();
            this.lblMin = new System.Windows.Forms.Label();
            this.rdoDec = new UnselectRadioButton();
            this.rdoHex = new UnselectRadioButton();
            this.grpInput = new System.Windows.Forms.GroupBox();
            this.btnClear = new UnselectButton();
            this.btnOK = new UnselectButton();
            this.btnCancel = new UnselectButton();
            this.btnBack = new UnselectButton();
            this.btnSign = new UnselectButton();
            this.grpData.SuspendLayout();
            this.grpInput.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpData
            // 
            this.grpData.Controls.Add(this.label2);
            this.grpData.Controls.Add(this.label1);
            this.grpData.Controls.Add(this.txtInput);
            this.grpData.Controls.Add(this.lblCurrent);
            this.grpData.Location = new System.Drawing.Point(8, 4);
            this.grpData.Name = "grpData";
            this.grpData.Size = new System.Drawing.Size(236, 76);
            this.grpData.TabIndex = 0;
            this.grpData.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 49);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "入力値";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "現在値";
            // 
            // txtInput
            // 
            this.txtInput.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.txtInput.IMaximum = 32767L;
            this.txtInput.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtInput.IMinimum = 0L;
            this.txtInput.Location = new System.Drawing.Point(52, 44);
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(176, 23);
            this.txtInput.TabIndex = 0;
            this.txtInput.UMinimum = 0UL;
            this.txtInput.TextChanged += new System.EventHandler(this.TxtInput_TextChanged);
            this.txtInput.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtInput_KeyDown);
            this.txtInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtInput_KeyPress);
            // 
            // lblCurrent
            // 
            this.lblCurrent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCurrent.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lblCurrent.Location = new System.Drawing.Point(52, 16);
            this.lblCurrent.Name = "lblCurrent";
            this.lblCurrent.Size = new System.Drawing.Size(176, 24);
            this.lblCurrent.TabIndex = 0;
            this.lblCurrent.Text = "0";
            this.lblCurrent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnNum0
            // 
            this.btnNum0.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum0.Location = new System.Drawing.Point(8, 228);
            this.btnNum0.Name = "btnNum0";
            this.btnNum0.Size = new System.Drawing.Size(36, 32);
            this.btnNum0.TabIndex = 10;
            this.btnNum0.Text = "0";
            this.btnNum0.UseVisualStyleBackColor = true;
            this.btnNum0.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNum1
            // 
            this.btnNum1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum1.Location = new System.Drawing.Point(8, 192);
            this.btnNum1.Name = "btnNum1";
            this.btnNum1.Size = new System.Drawing.Size(36, 32);
            this.btnNum1.TabIndex = 11;
            this.btnNum1.Text = "1";
            this.btnNum1.UseVisualStyleBackColor = true;
            this.btnNum1.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNum2
            // 
            this.btnNum2.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum2.Location = new System.Drawing.Point(48, 192);
            this.btnNum2.Name = "btnNum2";
            this.btnNum2.Size = new System.Drawing.Size(36, 32);
            this.btnNum2.TabIndex = 12;
            this.btnNum2.Text = "2";
            this.btnNum2.UseVisualStyleBackColor = true;
            this.btnNum2.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNum3
            // 
            this.btnNum3.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum3.Location = new System.Drawing.Point(88, 192);
            this.btnNum3.Name = "btnNum3";
            this.btnNum3.Size = new System.Drawing.Size(36, 32);
            this.btnNum3.TabIndex = 13;
            this.btnNum3.Text = "3";
            this.btnNum3.UseVisualStyleBackColor = true;
            this.btnNum3.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNum4
            // 
            this.btnNum4.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum4.Location = new System.Drawing.Point(8, 156);
            this.btnNum4.Name = "btnNum4";
            this.btnNum4.Size = new System.Drawing.Size(36, 32);
            this.btnNum4.TabIndex = 14;
            this.btnNum4.Text = "4";
            this.btnNum4.UseVisualStyleBackColor = true;
            this.btnNum4.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNum5
            // 
            this.btnNum5.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum5.Location = new System.Drawing.Point(48, 156);
            this.btnNum5.Name = "btnNum5";
            this.btnNum5.Size = new System.Drawing.Size(36, 32);
            this.btnNum5.TabIndex = 15;
            this.btnNum5.Text = "5";
            this.btnNum5.UseVisualStyleBackColor = true;
            this.btnNum5.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNum6
            // 
            this.btnNum6.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum6.Location = new System.Drawing.Point(88, 156);
            this.btnNum6.Name = "btnNum6";
            this.btnNum6.Size = new System.Drawing.Size(36, 32);
            this.btnNum6.TabIndex = 16;
            this.btnNum6.Text = "6";
            this.btnNum6.UseVisualStyleBackColor = true;
            this.btnNum6.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNum7
            // 
            this.btnNum7.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum7.Location = new System.Drawing.Point(8, 120);
            this.btnNum7.Name = "btnNum7";
            this.btnNum7.Size = new System.Drawing.Size(36, 32);
            this.btnNum7.TabIndex = 17;
            this.btnNum7.Text = "7";
            this.btnNum7.UseVisualStyleBackColor = true;
            this.btnNum7.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNum8
            // 
            this.btnNum8.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum8.Location = new System.Drawing.Point(48, 120);
            this.btnNum8.Name = "btnNum8";
            this.btnNum8.Size = new System.Drawing.Size(36, 32);
            this.btnNum8.TabIndex = 18;
            this.btnNum8.Text = "8";
            this.btnNum8.UseVisualStyleBackColor = true;
            this.btnNum8.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNum9
            // 
            this.btnNum9.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNum9.Location = new System.Drawing.Point(88, 120);
            this.btnNum9.Name = "btnNum9";
            this.btnNum9.Size = new System.Drawing.Size(36, 32);
            this.btnNum9.TabIndex = 19;
            this.btnNum9.Text = "9";
            this.btnNum9.UseVisualStyleBackColor = true;
            this.btnNum9.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNumA
            // 
            this.btnNumA.Enabled = false;
            this.btnNumA.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNumA.Location = new System.Drawing.Point(8, 84);
            this.btnNumA.Name = "btnNumA";
            this.btnNumA.Size = new System.Drawing.Size(36, 32);
            this.btnNumA.TabIndex = 20;
            this.btnNumA.Text = "A";
            this.btnNumA.UseVisualStyleBackColor = true;
            this.btnNumA.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNumB
            // 
            this.btnNumB.Enabled = false;
            this.btnNumB.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNumB.Location = new System.Drawing.Point(48, 84);
            this.btnNumB.Name = "btnNumB";
            this.btnNumB.Size = new System.Drawing.Size(36, 32);
            this.btnNumB.TabIndex = 21;
            this.btnNumB.Text = "B";
            this.btnNumB.UseVisualStyleBackColor = true;
            this.btnNumB.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNumC
            // 
            this.btnNumC.Enabled = false;
            this.btnNumC.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNumC.Location = new System.Drawing.Point(88, 84);
            this.btnNumC.Name = "btnNumC";
            this.btnNumC.Size = new System.Drawing.Size(36, 32);
            this.btnNumC.TabIndex = 22;
            this.btnNumC.Text = "C";
            this.btnNumC.UseVisualStyleBackColor = true;
            this.btnNumC.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNumD
            // 
            this.btnNumD.Enabled = false;
            this.btnNumD.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNumD.Location = new System.Drawing.Point(128, 84);
            this.btnNumD.Name = "btnNumD";
            this.btnNumD.Size = new System.Drawing.Size(36, 32);
            this.btnNumD.TabIndex = 23;
            this.btnNumD.Text = "D";
            this.btnNumD.UseVisualStyleBackColor = true;
            this.btnNumD.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNumE
            // 
            this.btnNumE.Enabled = false;
            this.btnNumE.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNumE.Location = new System.Drawing.Point(168, 84);
            this.btnNumE.Name = "btnNumE";
            this.btnNumE.Size = new System.Drawing.Size(36, 32);
            this.btnNumE.TabIndex = 24;
            this.btnNumE.Text = "E";
            this.btnNumE.UseVisualStyleBackColor = true;
            this.btnNumE.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // btnNumF
            // 
            this.btnNumF.Enabled = false;
            this.btnNumF.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnNumF.Location = new System.Drawing.Point(208, 84);
            this.btnNumF.Name = "btnNumF";
            this.btnNumF.Size = new System.Drawing.Size(36, 32);
            this.btnNumF.TabIndex = 25;
            this.btnNumF.Text = "F";
            this.btnNumF.UseVisualStyleBackColor = true;
            this.btnNumF.Click += new System.EventHandler(this.BtnNum0_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(26, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "Max";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(4, 84);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(23, 12);
            this.label4.TabIndex = 0;
            this.label4.Text = "Min";
            // 
            // lblMax
            // 
            this.lblMax.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblMax.Location = new System.Drawing.Point(32, 52);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(76, 20);
            this.lblMax.TabIndex = 0;
            this.lblMax.Text = "32767";
            this.lblMax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblMax.Click += new System.EventHandler(this.LblMax_Click);
            // 
            // lblMin
            // 
            this.lblMin.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblMin.Location = new System.Drawing.Point(32, 80);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(76, 20);
            this.lblMin.TabIndex = 0;
            this.lblMin.Text = "0";
            this.lblMin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblMin.Click += new System.EventHandler(this.LblMin_Click);
            // 
            // rdoDec
            // 
            this.rdoDec.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoDec.BackColor = System.Drawing.SystemColors.Control;
            this.rdoDec.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.rdoDec.Location = new System.Drawing.Point(8, 12);
            this.rdoDec.Name = "rdoDec";
            this.rdoDec.SelectionColor = System.Drawing.Color.LightGreen;
            this.rdoDec.Size = new System.Drawing.Size(48, 32);
            this.rdoDec.TabIndex = 30;
            this.rdoDec.Text = "DEC";
            this.rdoDec.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoDec.UseVisualStyleBackColor = true;
            this.rdoDec.CheckedChanged += new System.EventHandler(this.RdoDEC_CheckedChanged);
            // 
            // rdoHex
            // 
            this.rdoHex.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoHex.BackColor = System.Drawing.SystemColors.Control;
            this.rdoHex.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.rdoHex.Location = new System.Drawing.Point(60, 12);
            this.rdoHex.Name = "rdoHex";
            this.rdoHex.SelectionColor = System.Drawing.Color.Cyan;
            this.rdoHex.Size = new System.Drawing.Size(48, 32);
            this.rdoHex.TabIndex = 31;
            this.rdoHex.Text = "HEX";
            this.rdoHex.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoHex.UseVisualStyleBackColor = true;
            this.rdoHex.CheckedChanged += new System.EventHandler(this.RdoDEC_CheckedChanged);
            // 
            // grpInput
            // 
            this.grpInput.Controls.Add(this.rdoDec);
            this.grpInput.Controls.Add(this.label4);
            this.grpInput.Controls.Add(this.rdoHex);
            this.grpInput.Controls.Add(this.lblMin);
            this.grpInput.Controls.Add(this.label3);
            this.grpInput.Controls.Add(this.lblMax);
            this.grpInput.Location = new System.Drawing.Point(128, 116);
            this.grpInput.Name = "grpInput";
            this.grpInput.Size = new System.Drawing.Size(116, 108);
            this.grpInput.TabIndex = 30;
            this.grpInput.TabStop = false;
            // 
            // btnClear
            // 
            this.btnClear.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnClear.Location = new System.Drawing.Point(188, 228);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(56, 32);
            this.btnClear.TabIndex = 41;
            this.btnClear.Text = "CLR";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.BtnClear_Click);
            // 
            // btnOK
            // 
            this.btnOK.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.btnOK.Location = new System.Drawing.Point(8, 268);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(116, 32);
            this.btnOK.TabIndex = 50;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.btnCancel.Location = new System.Drawing.Point(128, 268);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(116, 32);
            this.btnCancel.TabIndex = 51;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnBack
            // 
            this.btnBack.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnBack.Location = new System.Drawing.Point(128, 228);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(56, 32);
            this.btnBack.TabIndex = 40;
            this.btnBack.Text = "BS";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.BtnBack_Click);
            // 
            // btnSign
            // 
            this.btnSign.Enabled = false;
            this.btnSign.Location = new System.Drawing.Point(88, 228);
            this.btnSign.Name = "btnSign";
            this.btnSign.Size = new System.Drawing.Size(36, 32);
            this.btnSign.TabIndex = 26;
            this.btnSign.Text = "+/-";
            this.btnSign.UseVisualStyleBackColor = true;
            this.btnSign.Click += new System.EventHandler(this.BtnSign_Click);
            // 
            // InputInteger
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(254, 311);
            this.Controls.Add(this.grpInput);
            this.Controls.Add(this.btnNumF);
            this.Controls.Add(this.btnNumE);
            this.Controls.Add(this.btnNumD);
            this.Controls.Add(this.btnNumC);
            this.Controls.Add(this.btnNumB);
            this.Controls.Add(this.btnNumA);
            this.Controls.Add(this.btnNum9);
            this.Controls.Add(this.btnNum8);
            this.Controls.Add(this.btnNum7);
            this.Controls.Add(this.btnNum6);
            this.Controls.Add(this.btnNum5);
            this.Controls.Add(this.btnNum4);
            this.Controls.Add(this.btnNum3);
            this.Controls.Add(this.btnNum2);
            this.Controls.Add(this.btnNum1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnSign);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnNum0);
            this.Controls.Add(this.grpData);
            this.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputInteger";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Input Integer";
            this.Load += new System.EventHandler(this.InputInteger_Load);
            this.grpData.ResumeLayout(false);
            this.grpData.PerformLayout();
            this.grpInput.ResumeLayout(false);
            this.grpInput.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

    }
} /* CommonLib */
