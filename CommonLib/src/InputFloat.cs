/*
 * A modal Windows Forms dialog for entering a single- or double-precision value, on an on-screen
 * keypad or from the keyboard, checked against a range. Each constructor stores the current value,
 * the bounds and the display formats in _Info, sets the text box's numeric type and limits, and
 * then calls InitializeControls. InitializeControls fills the current, min and max labels and
 * seeds the text box. Every change to the text is parsed and range-checked in
 * TxtInput_TextChanged, which sets _fInputOK and Result and turns the box yellow when the entry is
 * invalid. OK or Enter closes the dialog with DialogResult.OK only while _fInputOK is true.
 */
namespace CommonLib {
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.ComponentModel;

    /// <summary>
    /// 浮動小数値入力
    /// </summary>
    public class InputFloat : Form {
        /// <summary>
        /// When a value formatted with plain ToString is longer than this many characters, the
        /// labels switch to exponential format. For example, 3.5 shows as "3.5", but 1234567 (7
        /// characters) shows as "1.2345670E+006".
        /// </summary>
        public const int EXP_DIGIT_JUDGE = 6;
        /// <summary>
        /// E7 gives one leading digit plus 7 decimals, so 8 significant digits. E16 gives 17
        /// significant digits, enough for float and double respectively.
        /// </summary>
        public const string FORMAT_EXP_SINGLE = "E7";
        public const string FORMAT_EXP_DOUBLE = "E16";

    #region Private Variable
        /// <summary>
        /// The value fields are boxed, and the boxed type must match fSingle: float when true,
        /// double when false. Every use unboxes with a direct cast such as (float)_Info.Min, which
        /// only succeeds on the exact boxed type. FmtString formats the current value and
        /// FmtString2 formats Min and Max. An empty string selects ToString with the length
        /// fallback to exponential.
        /// </summary>
        private struct DialogInforamtion {
            public bool fSingle;
            public object Current;
            public object Min;
            public object Max;
            public object Result;
            public string FmtString;
            public string FmtString2;
        }
        private DialogInforamtion _Info;
        /// <summary>
        /// Becomes true just before InitializeControls writes the text box. Text changes before
        /// that point are never validated.
        /// </summary>
        private bool _fInitComplete;
        /// <summary>
        /// The only gate for closing with OK. It stays false until a parsed entry falls inside
        /// [Min, Max].
        /// </summary>
        private bool _fInputOK;
    #endregion

    #region ユーザーコード
        /// <summary>
        /// 単精度浮動小数点数値の入力処理                */
        /// 引　数 ： 入力タイトル文字列，現在値, 最小値, 最大値       */
        /// 戻り値 ： 入力値/ 入力に失敗した場合は現在値を返す */
        /// </summary>
        public InputFloat(string sTitle, float Current) {
            // デザイナーのサポートに必要です。これはCall呼び出しが必要です。
            InitializeComponent();

            // 初期化
            _Info.fSingle = true;
            _Info.Current = Current;
            _Info.Min = float.MinValue;
            _Info.Max = float.MaxValue;
            _Info.Result = Current;

            // The current value uses the length rule. The full float range is always shown in E7,
            // because plain ToString of float.MinValue or float.MaxValue is longer than 6
            // characters.
            _Info.FmtString = "";
            _Info.FmtString2 = FORMAT_EXP_SINGLE;

            txtInput.DataType = UpDownTextBox.Type.FLT;
            txtInput.SMinimum = float.MinValue;
            txtInput.SMaximum = float.MaxValue;

            Text = sTitle;
            InitializeControls();
        }
        public InputFloat(string sTitle, float Current, float Min, float Max) {
            // デザイナーのサポートに必要です。これはCall呼び出しが必要です。
            InitializeComponent();

            // 初期化
            _Info.fSingle = true;
            _Info.Current = Current;
            _Info.Min = Min;
            _Info.Max = Max;
            _Info.Result = Current;

            // Both formats are empty, so the current value and both bounds use the length rule
            // independently.
            _Info.FmtString = "";
            _Info.FmtString2 = "";

            txtInput.DataType = UpDownTextBox.Type.FLT;
            txtInput.SMinimum = Min;
            txtInput.SMaximum = Max;

            Text = sTitle;
            InitializeControls();
        }
        public InputFloat(string sTitle, float Current, float Min, float Max, int Digit, bool fExp) {
            // デザイナーのサポートに必要です。これはCall呼び出しが必要です。
            InitializeComponent();

            // 初期化
            _Info.fSingle = true;
            _Info.Current = Current;
            _Info.Min = Min;
            _Info.Max = Max;
            _Info.Result = Current;

            // A Digit from 0 to 7 builds "E{Digit}" or "F{Digit}"; anything else falls back to 7
            // digits. For example, Digit 3 with fExp false gives "F3", so a current value of 1.5
            // shows as "1.500".
            if (fExp) {
                if (Digit < 0  ||  Digit > 7) {
                    _Info.FmtString = FORMAT_EXP_SINGLE;
                } else {
                    _Info.FmtString = "E" + Digit.ToString();
                }
            } else {
                if (Digit < 0  ||  Digit > 7) {
                    _Info.FmtString = "F7";
                } else {
                    _Info.FmtString = "F" + Digit.ToString();
                }
            }
            // The min and max labels use the same caller-chosen format as the current value.
            _Info.FmtString2 = _Info.FmtString;

            txtInput.DataType = UpDownTextBox.Type.FLT;
            txtInput.SMinimum = Min;
            txtInput.SMaximum = Max;

            Text = sTitle;
            InitializeControls();
        }
        public InputFloat(string sTitle, double Current) {
            // デザイナーのサポートに必要です。これはCall呼び出しが必要です。
            InitializeComponent();

            // 初期化
            _Info.fSingle = false;
            _Info.Current = Current;
            _Info.Min = double.MinValue;
            _Info.Max = double.MaxValue;
            _Info.Result = Current;

            _Info.FmtString = "";
            // Mirrors the first float constructor: the current value follows the length rule, and
            // the full double range is shown in E16.
            _Info.FmtString2 = FORMAT_EXP_DOUBLE;

            txtInput.DataType = UpDownTextBox.Type.LFLT;
            txtInput.DMinimum = double.MinValue;
            txtInput.DMaximum = double.MaxValue;

            Text = sTitle;
            InitializeControls();
        }
        public InputFloat(string sTitle, double Current, double Min, double Max) {
            // デザイナーのサポートに必要です。これはCall呼び出しが必要です。
            InitializeComponent();

            // 初期化
            _Info.fSingle = false;
            _Info.Current = Current;
            _Info.Min = Min;
            _Info.Max = Max;
            _Info.Result = Current;

            _Info.FmtString = "";
            // Both formats are empty, so each label uses the length rule with E16 as the fallback.
            _Info.FmtString2 = "";

            txtInput.DataType = UpDownTextBox.Type.LFLT;
            txtInput.DMinimum = Min;
            txtInput.DMaximum = Max;

            Text = sTitle;
            InitializeControls();
        }
        public InputFloat(string sTitle, double Current, double Min, double Max, int Digit, bool fExp) {
            // デザイナーのサポートに必要です。これはCall呼び出しが必要です。
            InitializeComponent();

            // 初期化
            _Info.fSingle = false;
            _Info.Current = Current;
            _Info.Min = Min;
            _Info.Max = Max;
            _Info.Result = Current;

            if (fExp) {
                // Same rule as the single-precision constructor, but with a limit of 16 digits.
                // For example, Digit 20 with fExp true gives "E16".
                if (Digit < 0  ||  Digit > 16) {
                    _Info.FmtString = FORMAT_EXP_DOUBLE;
                } else {
                    _Info.FmtString = "E" + Digit.ToString();
                }
            } else {
                if (Digit < 0  ||  Digit > 16) {
                    _Info.FmtString = "F16";
                } else {
                    _Info.FmtString = "F" + Digit.ToString();
                }
            }
            _Info.FmtString2 = _Info.FmtString;

            txtInput.DataType = UpDownTextBox.Type.LFLT;
            txtInput.DMinimum = Min;
            txtInput.DMaximum = Max;

            Text = sTitle;
            InitializeControls();
        }
        /// <summary>
        /// Holds a boxed float or double, depending on the constructor used. It equals the current
        /// value until a valid entry is parsed, and reverts to it whenever the entry becomes
        /// invalid.
        /// </summary>
        public object Result {
            get => _Info.Result;
        }
        /// <summary>
        /// Returns Result when it unboxes as a float. The catch substitutes the current value.
        /// </summary>
        public float ResultToFLT {
            get {
                try {
                    return (float)_Info.Result;
                } catch (Exception) {
                    return (float)_Info.Current;
                }
            }
        }
        public double ResultToLFLT {
            get {
                try {
                    return (double)_Info.Result;
                } catch (Exception) {
                    return (double)_Info.Current;
                }
            }
        }
        /// <summary>
        /// The raw text of the box, returned even when it does not parse or is out of range.
        /// </summary>
        public string ResultText {
            get => txtInput.Text;
        }
        /// <summary>
        /// Needs _Info to be filled and InitializeComponent to have run, because it reads the
        /// bounds and writes to the labels and text box.
        /// </summary>
        void InitializeControls() {     // コントロールの初期化
            string s;

            // 表示データ
            if (_Info.fSingle) {
                // 現在値
                if (string.IsNullOrEmpty(_Info.FmtString)) {
                    // FmtStringデフォルトの場合
                    s = ((float)_Info.Current).ToString();
                    // Single-precision current value with the default format: a short ToString is
                    // kept, a longer one is redone in E7.
                    if (s.Length <= EXP_DIGIT_JUDGE) {
                        lblCurrent.Text = s;
                    } else {
                        lblCurrent.Text = ((float)_Info.Current).ToString(FORMAT_EXP_SINGLE);
                    }
                } else {
                    lblCurrent.Text = ((float)_Info.Current).ToString(_Info.FmtString);
                }

                // 最小値/最大値
                if (string.IsNullOrEmpty(_Info.FmtString2)) {
                    // FmtString2デフォルトの場合
                    s = ((float)_Info.Min).ToString();
                    // Example: Min -1 gives "-1" and is shown as is. float.MinValue gives a long
                    // string and is shown as "-3.4028235E+038".
                    if (s.Length <= EXP_DIGIT_JUDGE) {
                        lblMin.Text = s;
                    } else {
                        lblMin.Text = ((float)_Info.Min).ToString(FORMAT_EXP_SINGLE);
                    }
                    s = ((float)_Info.Max).ToString();
                    if (s.Length <= EXP_DIGIT_JUDGE) {
                        lblMax.Text = s;
                    } else {
                        lblMax.Text = ((float)_Info.Max).ToString(FORMAT_EXP_SINGLE);
                    }
                } else {
                    lblMin.Text = ((float)_Info.Min).ToString(_Info.FmtString2);
                    lblMax.Text = ((float)_Info.Max).ToString(_Info.FmtString2);
                }
            } else {
                // 現在値
                if (string.IsNullOrEmpty(_Info.FmtString)) {
                    // FmtStringデフォルトの場合
                    s = ((double)_Info.Current).ToString();
                    // Double-precision path: the same length rule, with E16 as the fallback.
                    if (s.Length <= EXP_DIGIT_JUDGE) {
                        lblCurrent.Text = s;
                    } else {
                        lblCurrent.Text = ((double)_Info.Current).ToString(FORMAT_EXP_DOUBLE);
                    }
                } else {
                    lblCurrent.Text = ((double)_Info.Current).ToString(_Info.FmtString);
                }

                // 最小値/最大値
                if (string.IsNullOrEmpty(_Info.FmtString2)) {
                    // FmtString2デフォルトの場合
                    s = ((double)_Info.Min).ToString();
                    if (s.Length <= EXP_DIGIT_JUDGE) {
                        lblMin.Text = s;
                    } else {
                        lblMin.Text = ((double)_Info.Min).ToString(FORMAT_EXP_DOUBLE);
                    }
                    s = ((double)_Info.Max).ToString();
                    if (s.Length <= EXP_DIGIT_JUDGE) {
                        lblMax.Text = s;
                    } else {
                        lblMax.Text = ((double)_Info.Max).ToString(FORMAT_EXP_DOUBLE);
                    }
                } else {
                    lblMin.Text = ((double)_Info.Min).ToString(_Info.FmtString2);
                    lblMax.Text = ((double)_Info.Max).ToString(_Info.FmtString2);
                }
            }
            if (_Info.fSingle) {
                // MaxLength limits only what the user types. Text assigned by code, such as the
                // seeded value or a clicked bound, is not cut.
                txtInput.MaxLength = 16;
            } else {
                txtInput.MaxLength = 34;
            }
            // 符号キーは最小値が負の場合のみ有効
            btnSign.Enabled = Convert.ToDouble(_Info.Min) < 0;

            // 入力値
            _fInitComplete = true;
            // Because _fInitComplete is already true, this assignment fires TextChanged, which
            // validates the seed. A rounded label (e.g. "F2") becomes the starting Result. If that
            // rounded text lies outside the range, the dialog opens yellow and OK stays blocked.
            txtInput.Text = lblCurrent.Text;
            // Selects the whole seed, so the first digit typed replaces it instead of being
            // appended.
            txtInput.SelectionStart = 0;
            txtInput.SelectionLength = txtInput.Text.Length;
        }
        /// <summary>
        /// Setting DialogResult on a modal form closes it. When the entry is invalid nothing
        /// happens and the dialog stays open.
        /// </summary>
        void FinishDialog() {
            if (_fInputOK) {
                DialogResult = DialogResult.OK;
            }
        }
        /// <summary>
        /// Inserts at most one decimal point, and never inside the exponent. For example, "123"
        /// with the caret at 1 becomes "1.23" with the caret at 2. "45" with the caret at 0 becomes
        /// "0.45", and empty text becomes "0.". Only an uppercase 'E' is looked for, which KeyPress
        /// guarantees for typed input.
        /// </summary>
        void EditDecimalPoint() {       // 小数点挿入
            if (string.IsNullOrEmpty(txtInput.Text)) {
                txtInput.Text = "0.";
                txtInput.SelectionStart = 2;
            }
            else if (txtInput.Text == "-") {
                txtInput.Text = "-0.";
                txtInput.SelectionStart = 3;
            }
            else if (txtInput.Text.Contains('.')) {
                // nothing,
            }
            else if (txtInput.Text.IndexOf('E') >= 0  &&  txtInput.Text.IndexOf('E') < txtInput.SelectionStart) {
                // nothing,
            }
            else {
                if (txtInput.SelectionStart == 0) {
                    int nSel = txtInput.SelectionStart + 2;
                    // Collapsing the selection means any selected characters are kept: the point
                    // is inserted at the caret, not over the selection.
                    txtInput.SelectionLength = 0;
                    txtInput.Text = "0." + txtInput.Text;
                    txtInput.SelectionStart = nSel;
                } else {
                    // The caret position splits the text into two halves. With the caret at the
                    // end, the right half is empty.
                    int nSel = txtInput.SelectionStart;
                    txtInput.SelectionLength = 0;
                    string s;
                    try {
                        s = txtInput.Text.Substring(0, nSel);
                    } catch (Exception) {
                        s = "";
                    }
                    string s2;
                    try {
                        s2 = txtInput.Text.Substring(nSel, txtInput.Text.Length - nSel);
                    } catch (Exception) {
                        s2 = "";
                    }
                    txtInput.Text = s+ "." + s2;
                    txtInput.SelectionStart = nSel+1;
                }
            }
        }

        /// <summary>
        /// Toggles the sign of the mantissa, or of the exponent when the caret is after 'E'. For
        /// example, "1.5E3" with the caret at 5 becomes "1.5E-3" with the caret at 6, and pressing
        /// again restores it. "12" becomes "-12", while "-12" and "+12" both become "12". A lone
        /// "-" is cleared.
        /// </summary>
        void EditSign() {               // 符号入れ替え
            if (string.IsNullOrEmpty(txtInput.Text)) {
                txtInput.Text = "-";
                txtInput.SelectionStart = 1;
            }
            else if (txtInput.Text == "-") {
                txtInput.Clear();
            }
            else {
                // nDigit is the index of 'E', or -1 when the text has none; the exponent branch
                // needs the caret past it.
                int nDigit = txtInput.Text.IndexOf('E');
                if (nDigit >= 0  &&  txtInput.SelectionStart > nDigit) {
                    if (txtInput.Text.Length > nDigit+1 &&
                        (txtInput.Text.Substring(nDigit + 1, 1) == "-" ||
                        txtInput.Text.Substring(nDigit + 1, 1) == "+")) {
                        // Removing the exponent sign moves the caret left by one, but never before
                        // the 'E'.
                        int nSel = txtInput.SelectionStart - 1;
                        if (nSel < nDigit) { nSel = nDigit; }
                        string s;
                        try {
                            s = txtInput.Text.Substring(0, nDigit+1);
                        } catch (Exception) {
                            s = "";
                        }
                        string s2;
                        try {
                            s2 = txtInput.Text.Substring(nDigit + 2, txtInput.Text.Length - (nDigit + 2));
                        } catch (Exception) {
                            s2 = "";
                        }
                        txtInput.Text = s + s2;
                        txtInput.SelectionStart = nSel;
                    } else {
                        // Inserts "-" right after 'E' and shifts the caret one place right to
                        // follow it.
                        int nSel = txtInput.SelectionStart + 1;
                        string s;
                        try {
                            s = txtInput.Text.Substring(0, nDigit + 1);
                        } catch (Exception) {
                            s = "";
                        }
                        string s2;
                        try {
                            s2 = txtInput.Text.Substring(nDigit + 1, txtInput.Text.Length - (nDigit + 1));
                        } catch (Exception) {
                            s2 = "";
                        }
                        txtInput.Text = s + "-" + s2;
                        txtInput.SelectionStart = nSel;
                    }
                } else {
                    if (txtInput.Text.StartsWith('-')  ||  txtInput.Text.StartsWith('+')) {
                        // Removes a leading sign character and keeps the caret on the same digit,
                        // clamped at 0.
                        int nSel = txtInput.SelectionStart-1;
                        if (nSel < 0) { nSel = 0; }
                        txtInput.Text = txtInput.Text.Substring(1, txtInput.Text.Length-1);
                        txtInput.SelectionStart = nSel;
                    } else {
                        int nSel = txtInput.SelectionStart+1;
                        txtInput.SelectionLength = 0;
                        txtInput.Text = "-" + txtInput.Text;
                        txtInput.SelectionStart = nSel;
                    }
                }
            }
        }
    #endregion

    #region Windows フォーム デザイナで生成されたコード 
        private IContainer components;
        private GroupBox grpInput;
        private Label label4;
        private Label lblMin;
        private Label label3;
        private Label lblMax;
        private UnselectButton btnExp;
        private UnselectButton btnNum9;
        private UnselectButton btnNum8;
        private UnselectButton btnNum7;
        private UnselectButton btnNum6;
        private UnselectButton btnNum5;
        private UnselectButton btnNum4;
        private UnselectButton btnNum3;
        private UnselectButton btnNum2;
        private UnselectButton btnNum1;
        private UnselectButton btnCancel;
        private UnselectButton btnOK;
        private UnselectButton btnSign;
        private UnselectButton btnBack;
        private UnselectButton btnClear;
        private UnselectButton btnNum0;
        private GroupBox grpData;
        private Label label2;
        private Label label1;
        private UpDownTextBox txtInput;
        private Label lblCurrent;
        private UnselectButton btnDot;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout code. All ten digit buttons share BtnNum0_Click, which sends the
        /// button's caption. btnCancel closes through its DialogResult; btnOK has none and closes
        /// only through FinishDialog.
        /// </summary>
        void InitializeComponent() {
            grpInput = new GroupBox();
            label4 = new Label();
            lblMin = new Label();
            label3 = new Label();
            lblMax = new Label();
            btnExp = new UnselectButton();
            btnNum9 = new UnselectButton();
            btnNum8 = new UnselectButton();
            btnNum7 = new UnselectButton();
            btnNum6 = new UnselectButton();
            btnNum5 = new UnselectButton();
            btnNum4 = new UnselectButton();
            btnNum3 = new UnselectButton();
            btnNum2 = new UnselectButton();
            btnNum1 = new UnselectButton();
            btnCancel = new UnselectButton();
            btnOK = new UnselectButton();
            btnSign = new UnselectButton();
            btnBack = new UnselectButton();
            btnClear = new UnselectButton();
            btnNum0 = new UnselectButton();
            grpData = new GroupBox();
            label2 = new Label();
            label1 = new Label();
            txtInput = new UpDownTextBox();
            lblCurrent = new Label();
            btnDot = new UnselectButton();
            grpInput.SuspendLayout();
            grpData.SuspendLayout();
            SuspendLayout();
            grpInput.Controls.Add(this.label4);
            grpInput.Controls.Add(this.lblMin);
            grpInput.Controls.Add(this.label3);
            grpInput.Controls.Add(this.lblMax);
            grpInput.Location = new Point(8, 80);
            grpInput.Name = "grpInput";
            grpInput.Size = new Size(236, 64);
            grpInput.TabIndex = 0;
            grpInput.TabStop = false;
            label4.AutoSize = true;
            label4.Location = new Point(4, 40);
            label4.Name = "label4";
            label4.Size = new Size(23, 12);
            label4.TabIndex = 0;
            label4.Text = "Min";
            lblMin.BorderStyle = BorderStyle.Fixed3D;
            lblMin.Location = new Point(32, 36);
            lblMin.Name = "lblMin";
            lblMin.Size = new Size(196, 20);
            lblMin.TabIndex = 0;
            lblMin.Text = "0";
            lblMin.TextAlign = ContentAlignment.MiddleCenter;
            lblMin.Click += new EventHandler(LblMin_Click);
            label3.AutoSize = true;
            label3.Location = new Point(4, 16);
            label3.Name = "label3";
            label3.Size = new Size(26, 12);
            label3.TabIndex = 0;
            label3.Text = "Max";
            lblMax.BorderStyle = BorderStyle.Fixed3D;
            lblMax.Location = new Point(32, 12);
            lblMax.Name = "lblMax";
            lblMax.Size = new Size(196, 20);
            lblMax.TabIndex = 0;
            lblMax.Text = "32767";
            lblMax.TextAlign = ContentAlignment.MiddleCenter;
            lblMax.Click += new EventHandler(LblMax_Click);
            btnExp.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnExp.Location = new Point(136, 148);
            btnExp.Name = "btnExp";
            btnExp.Size = new Size(36, 32);
            btnExp.TabIndex = 22;
            btnExp.Text = "E";
            btnExp.UseVisualStyleBackColor = true;
            btnExp.Click += new EventHandler(BtnExp_Click);
            btnNum9.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum9.Location = new Point(88, 148);
            btnNum9.Name = "btnNum9";
            btnNum9.Size = new Size(36, 32);
            btnNum9.TabIndex = 19;
            btnNum9.Text = "9";
            btnNum9.UseVisualStyleBackColor = true;
            btnNum9.Click += new EventHandler(BtnNum0_Click);
            btnNum8.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum8.Location = new Point(48, 148);
            btnNum8.Name = "btnNum8";
            btnNum8.Size = new Size(36, 32);
            btnNum8.TabIndex = 18;
            btnNum8.Text = "8";
            btnNum8.UseVisualStyleBackColor = true;
            btnNum8.Click += new EventHandler(BtnNum0_Click);
            btnNum7.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum7.Location = new Point(8, 148);
            btnNum7.Name = "btnNum7";
            btnNum7.Size = new Size(36, 32);
            btnNum7.TabIndex = 17;
            btnNum7.Text = "7";
            btnNum7.UseVisualStyleBackColor = true;
            btnNum7.Click += new EventHandler(BtnNum0_Click);
            btnNum6.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum6.Location = new Point(88, 184);
            btnNum6.Name = "btnNum6";
            btnNum6.Size = new Size(36, 32);
            btnNum6.TabIndex = 16;
            btnNum6.Text = "6";
            btnNum6.UseVisualStyleBackColor = true;
            btnNum6.Click += new EventHandler(BtnNum0_Click);
            btnNum5.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum5.Location = new Point(48, 184);
            btnNum5.Name = "btnNum5";
            btnNum5.Size = new Size(36, 32);
            btnNum5.TabIndex = 15;
            btnNum5.Text = "5";
            btnNum5.UseVisualStyleBackColor = true;
            btnNum5.Click += new EventHandler(BtnNum0_Click);
            btnNum4.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum4.Location = new Point(8, 184);
            btnNum4.Name = "btnNum4";
            btnNum4.Size = new Size(36, 32);
            btnNum4.TabIndex = 14;
            btnNum4.Text = "4";
            btnNum4.UseVisualStyleBackColor = true;
            btnNum4.Click += new EventHandler(BtnNum0_Click);
            btnNum3.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum3.Location = new Point(88, 220);
            btnNum3.Name = "btnNum3";
            btnNum3.Size = new Size(36, 32);
            btnNum3.TabIndex = 13;
            btnNum3.Text = "3";
            btnNum3.UseVisualStyleBackColor = true;
            btnNum3.Click += new EventHandler(BtnNum0_Click);
            btnNum2.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum2.Location = new Point(48, 220);
            btnNum2.Name = "btnNum2";
            btnNum2.Size = new Size(36, 32);
            btnNum2.TabIndex = 12;
            btnNum2.Text = "2";
            btnNum2.UseVisualStyleBackColor = true;
            btnNum2.Click += new EventHandler(BtnNum0_Click);
            btnNum1.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum1.Location = new Point(8, 220);
            btnNum1.Name = "btnNum1";
            btnNum1.Size = new Size(36, 32);
            btnNum1.TabIndex = 11;
            btnNum1.Text = "1";
            btnNum1.UseVisualStyleBackColor = true;
            btnNum1.Click += new EventHandler(BtnNum0_Click);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Font = new Font("MS UI Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point);
            btnCancel.Location = new Point(128, 296);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(116, 32);
            btnCancel.TabIndex = 51;
            btnCancel.Text = "キャンセル";
            btnCancel.UseVisualStyleBackColor = true;
            btnOK.Font = new Font("MS UI Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point);
            btnOK.Location = new Point(8, 296);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(116, 32);
            btnOK.TabIndex = 50;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(BtnOK_Click);
            btnSign.Enabled = false;
            btnSign.Location = new Point(88, 256);
            btnSign.Name = "btnSign";
            btnSign.Size = new Size(36, 32);
            btnSign.TabIndex = 21;
            btnSign.Text = "+/-";
            btnSign.UseVisualStyleBackColor = true;
            btnSign.Click += new EventHandler(BtnSign_Click);
            btnBack.Location = new Point(144, 196);
            btnBack.Name = "btnBack";
            btnBack.Size = new Size(80, 32);
            btnBack.TabIndex = 40;
            btnBack.Text = "Back Space";
            btnBack.UseVisualStyleBackColor = true;
            btnBack.Click += new EventHandler(BtnBack_Click);
            btnClear.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnClear.Location = new Point(144, 240);
            btnClear.Name = "btnClear";
            btnClear.Size = new Size(80, 32);
            btnClear.TabIndex = 41;
            btnClear.Text = "Clear";
            btnClear.UseVisualStyleBackColor = true;
            btnClear.Click += new EventHandler(BtnClear_Click);
            btnNum0.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnNum0.Location = new Point(8, 256);
            btnNum0.Name = "btnNum0";
            btnNum0.Size = new Size(36, 32);
            btnNum0.TabIndex = 10;
            btnNum0.Text = "0";
            btnNum0.UseVisualStyleBackColor = true;
            btnNum0.Click += new EventHandler(BtnNum0_Click);
            grpData.Controls.Add(this.label2);
            grpData.Controls.Add(this.label1);
            grpData.Controls.Add(this.txtInput);
            grpData.Controls.Add(this.lblCurrent);
            grpData.Location = new Point(8, 4);
            grpData.Name = "grpData";
            grpData.Size = new Size(236, 76);
            grpData.TabIndex = 52;
            grpData.TabStop = false;
            label2.AutoSize = true;
            label2.Location = new Point(4, 49);
            label2.Name = "label2";
            label2.Size = new Size(41, 12);
            label2.TabIndex = 0;
            label2.Text = "入力値";
            label1.AutoSize = true;
            label1.Location = new Point(4, 22);
            label1.Name = "label1";
            label1.Size = new Size(41, 12);
            label1.TabIndex = 0;
            label1.Text = "現在値";
            txtInput.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            txtInput.IMaximum = 32767L;
            txtInput.ImeMode = ImeMode.Disable;
            txtInput.IMinimum = 0L;
            txtInput.Location = new Point(52, 44);
            txtInput.Name = "txtInput";
            txtInput.Size = new Size(176, 23);
            txtInput.TabIndex = 0;
            txtInput.UMinimum = 0UL;
            txtInput.TextChanged += new EventHandler(TxtInput_TextChanged);
            txtInput.KeyDown += new KeyEventHandler(TxtInput_KeyDown);
            txtInput.KeyPress += new KeyPressEventHandler(TxtInput_KeyPress);
            lblCurrent.BorderStyle = BorderStyle.Fixed3D;
            lblCurrent.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            lblCurrent.Location = new Point(52, 16);
            lblCurrent.Name = "lblCurrent";
            lblCurrent.Size = new Size(176, 24);
            lblCurrent.TabIndex = 0;
            lblCurrent.Text = "0";
            lblCurrent.TextAlign = ContentAlignment.MiddleLeft;
            btnDot.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnDot.Location = new Point(48, 256);
            btnDot.Name = "btnDot";
            btnDot.Size = new Size(36, 32);
            btnDot.TabIndex = 20;
            btnDot.Text = ".";
            btnDot.UseVisualStyleBackColor = true;
            btnDot.Click += new EventHandler(BtnDot_Click);
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new Size(254, 339);
            Controls.Add(grpInput);
            Controls.Add(btnDot);
            Controls.Add(btnExp);
            Controls.Add(btnNum9);
            Controls.Add(btnNum8);
            Controls.Add(btnNum7);
            Controls.Add(btnNum6);
            Controls.Add(btnNum5);
            Controls.Add(btnNum4);
            Controls.Add(btnNum3);
            Controls.Add(btnNum2);
            Controls.Add(btnNum1);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(btnSign);
            Controls.Add(btnBack);
            Controls.Add(btnClear);
            Controls.Add(btnNum0);
            Controls.Add(grpData);
            Font = new Font("MS UI Gothic", 9F, FontStyle.Regular, GraphicsUnit.Point);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Margin = new Padding(3, 2, 3, 2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InputFloat";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Input Float";
            Load += new EventHandler(InputFloat_Load);
            grpInput.ResumeLayout(false);
            grpInput.PerformLayout();
            grpData.ResumeLayout(false);
            grpData.PerformLayout();
            ResumeLayout(false);
        }
        #endregion

        void BtnOK_Click(object sender, EventArgs e) {       // "OK"ボタン
            FinishDialog();
        }

        void BtnClear_Click(object sender, EventArgs e) {            // "Clear"ボタン
            txtInput.Clear();
        }

        void BtnBack_Click(object sender, EventArgs e) {      // "<"ボタン
            // The keystroke goes to the focused control and passes KeyPress as char 8, so it edits
            // txtInput like a real backspace.
            SendKeys.Send("{BACKSPACE}");
        }

        void BtnNum0_Click(object sender, EventArgs e) {      // "0"～"9"ボタン
            // The caption ("0" to "9") is sent as keystrokes, so it goes through KeyPress
            // filtering and TextChanged validation like typed digits.
            SendKeys.Send(((UnselectButton)sender).Text);
        }

         void BtnExp_Click(object sender, EventArgs e) {      // "E"ボタン
           // Allows only one exponent marker. Both cases are checked, although KeyPress converts
           // 'e' to 'E'.
           if (!txtInput.Text.Contains('e')  &&  !txtInput.Text.Contains('E')) {
                SendKeys.Send("E");
            }
         }

        void BtnDot_Click(object sender, EventArgs e) {    // "."ボタン
            EditDecimalPoint();
        }

        void BtnSign_Click(object sender, EventArgs e) {     // "+/-"ボタン
            EditSign();
        }
        /// <summary>
        /// Copies the shown minimum if it parses and is not below the true Min. A rounded label is
        /// replaced by the exact value: Min -1.006 shown with "F2" reads "-1.01", which is below
        /// Min, so the box gets "-1.0060000E+000" instead.
        /// </summary>
        void LblMin_Click(object sender, EventArgs e) {        // "Min"
            if (_Info.fSingle) {
                // 単精度値
                if (float.TryParse(lblMin.Text, out float sf) && sf >= Convert.ToSingle(_Info.Min)) {
                    txtInput.Text = lblMin.Text;
                } else {
                    txtInput.Text = ((float)_Info.Min).ToString(FORMAT_EXP_SINGLE);
                }
            } else {
                // 倍精度値
                if (double.TryParse(lblMin.Text, out double sd) && sd >= Convert.ToDouble(_Info.Min)) {
                    txtInput.Text = lblMin.Text;
                } else {
                    txtInput.Text = ((double)_Info.Min).ToString(FORMAT_EXP_DOUBLE);
                }
            }
            // Places the caret at the end so that further digits are appended.
            txtInput.SelectionStart = txtInput.Text.Length;
        }
        /// <summary>
        /// Mirror of the Min handler: a rounded label above the true Max is replaced by the
        /// full-precision exponential form.
        /// </summary>
        void LblMax_Click(object sender, EventArgs e) {        // "Max"
            if (_Info.fSingle) {
                // 単精度値
                if (float.TryParse(lblMax.Text, out float sf) && sf <= Convert.ToSingle(_Info.Max)) {
                    txtInput.Text = lblMax.Text;
                } else {
                    txtInput.Text = ((float)_Info.Max).ToString(FORMAT_EXP_SINGLE);
                }
            } else {
                // 倍精度値
                if (double.TryParse(lblMax.Text, out double sd) && sd <= Convert.ToDouble(_Info.Max)) {
                    txtInput.Text = lblMax.Text;
                } else {
                    txtInput.Text = ((double)_Info.Max).ToString(FORMAT_EXP_DOUBLE);
                }
            }
            txtInput.SelectionStart = txtInput.Text.Length;
        }

        void InputFloat_Load(object sender, EventArgs e) {
            // Gives the text box focus so that keystrokes from the keypad buttons reach it.
            ActiveControl = txtInput;
        }

        /// <summary>
        /// The period and sign keys are handled here by EditDecimalPoint and EditSign. KeyPress
        /// separately rejects the characters they would produce, so they are never inserted twice.
        /// </summary>
        void TxtInput_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
            case Keys.Enter:
                FinishDialog();
                e.Handled = true;
                break;
            case Keys.Escape:
                // Escape cancels whatever the validation state, unlike Enter.
                DialogResult = DialogResult.Cancel;
                e.Handled = true;
                break;
            case Keys.Decimal:
            case Keys.OemPeriod:
                // "."キー入力
                EditDecimalPoint();
                e.Handled = true;
                break;
            case Keys.Add:
            case Keys.Subtract:
            case Keys.Oemplus:
            case Keys.OemMinus:
                // "-"キー入力
                EditSign();
                e.Handled = true;
                break;
            default:
                break;
            }
        }
        void TxtInput_KeyPress(object sender, KeyPressEventArgs e) {
            int ich = e.KeyChar;
            bool bcheck = false;
            switch (ich) {
            // '+', '-' and '.' leave bcheck false, so they are blocked here. They are inserted
            // only by the KeyDown editing routines.
            case '+':
            case '-':
            case '.':
                break;
            case 'E':
            case 'e':
                // Converts 'e' to 'E', so that the IndexOf('E') checks in the editing routines
                // also find typed exponents.
                e.KeyChar = 'E';
                bcheck = true;
                break;
            default:
                // Apart from 'E', only backspace (char 8) and the digits 0 to 9 get through;
                // everything else is swallowed.
                if (ich == 8  ||
                    ('0' <= ich && ich <= '9'))
                {
                    bcheck = true;
                }
                break;
            }
            if (!bcheck) {
                e.KeyChar = '\0';
                e.Handled = true;
            }
        }

        void TxtInput_TextChanged(object sender, EventArgs e) {
            // Changes made before initialization completes are not validated and leave the entry
            // unconfirmed.
            if (_fInitComplete) {
                if (_Info.fSingle) {
                    try {
                        // Partial entries such as "", "-", "1E" or "1.5E-" fail to parse, and the
                        // catch marks them invalid.
                        float ff = float.Parse(txtInput.Text);
                        // Both bounds are inclusive, so typing exactly Min or Max is accepted.
                        if (ff >= (float)_Info.Min  &&  ff <= (float)_Info.Max) {
                            _fInputOK = true;
                            _Info.Result = ff;
                        } else {
                            _fInputOK = false;
                            // Resetting Result means an invalid entry never leaves a stale value
                            // from an earlier valid entry.
                            _Info.Result = _Info.Current;
                        }
                    } catch (Exception) {
                        _fInputOK = false;
                        _Info.Result = _Info.Current;
                    }
                } else {
                    try {
                        double df = double.Parse(txtInput.Text);
                        if (df >= (double)_Info.Min  &&  df <= (double)_Info.Max) {
                            _fInputOK = true;
                            _Info.Result = df;
                        } else {
                            _fInputOK = false;
                            _Info.Result = _Info.Current;
                        }
                    } catch (Exception) {
                        _fInputOK = false;
                        _Info.Result = _Info.Current;
                    }
                }
                if (_fInputOK) {
                    // Yellow marks an entry that OK and Enter will not accept.
                    txtInput.BackColor = SystemColors.Window;
                } else {
                    txtInput.BackColor = Color.Yellow;
                }
            } else {
                _fInputOK = false;
            }
        }
    }
}
