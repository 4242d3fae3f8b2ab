/*
 * Implements a text box whose number is stepped by the mouse wheel or Ctrl+Shift+Up/Down. It is
 * read in one of several formats chosen by DataType: signed or unsigned, decimal or hex, float,
 * double, or a single ASCII character. OnMouseWheel and OnKeyDown both turn input into a signed
 * step and call OnIncrement. With nothing selected, OnIncrement adds the step to the whole value
 * and clamps it to the per-type bounds. With text selected, it rolls only the selected digits,
 * wrapping within their width. Changing DataType rewrites the current text into the new format
 * where it can be parsed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace CommonLib
{
    /// <summary>
    /// ビット一桁が変更できるテキストボックスコントロール
    /// </summary>
    [Description("マウスホイールで数値をINC/DECするテキストボックスコントロールです。(TextBoxの継承クラス)")]
    [ToolboxBitmap(typeof(TextBox))]
    public class UpDownTextBox : TextBox
    {
        /// <summary>
        /// データタイプ
        /// </summary>
        public enum Type {
            /// <summary>
            /// NONE turns stepping off entirely. ASC steps only a single selected character, and
            /// whole-value stepping does nothing for it.
            /// </summary>
            [Description("INC/DEC処理無")] NONE = -1,
            [Description("符号付整数")] INT = 0,
            [Description("符号付HEX")]  INTH,
            [Description("符号無整数")] UINT,
            [Description("符号無HEX")]  UINTH,
            [Description("単精度浮動小数")] FLT,
            [Description("倍精度浮動小数")] LFLT,
            [Description("Ascii文字列")] ASC,
        }

        private Type _DatTyp; //データタイプ
        /// <summary>
        /// The range fields pair up by type. Only whole-value stepping in OnIncrement reads them.
        /// Typed text and selected-digit stepping are not clamped here.
        /// </summary>
        private long _iMin;  //符号付整数の最小値
        private long _iMax;  //符号付整数の最大値
        private ulong _uMin; //符号無整数の最小値
        private ulong _uMax; //符号無整数の最大値
        private float _sMin; //単精度浮動小数の最小値
        private float _sMax; //単精度浮動小数の最大値
        private double _dMin;  //倍精度浮動小数の最小値
        private double _dMax;  //倍精度浮動小数の最大値

        /// <summary>
        /// 構築
        /// </summary>
        public UpDownTextBox()
        {
            // These starting values match the DefaultValue attributes on the properties, so the
            // designer serializes only values that differ.
            _DatTyp = Type.INT;
            _iMin = 0;
            _iMax = 32767;
            _uMin = 0;
            _uMax = 65535;
            _sMin = float.MinValue;
            _sMax = float.MaxValue;
            _dMin = double.MinValue;
            _dMax = double.MaxValue;
        }

        /// <summary>
        /// 入力の型のプロパティ
        /// </summary>
        [Description("入力の型を示します。")]
        [DefaultValue(Type.INT)]
        [Category("カスタム")]
        public Type DataType
        {
            get {
                return (_DatTyp);
            }
            set {
                // Converts the existing text from the old format to the new one, then records the
                // new type. Assigning the same type does nothing.
                if (_DatTyp != value) {
                    // Text is left as is when switching to or from NONE or ASC, because neither
                    // has a numeric form to convert.
                    if (value == Type.NONE
                            || _DatTyp == Type.NONE
                            || value == Type.ASC
                            || _DatTyp == Type.ASC) {
                        _DatTyp = value;
                        return ;
                    }
                    // The text is parsed with the old type's rules. If parsing fails, no branch
                    // writes Text and the type still changes at the end.
                    switch (_DatTyp) {
                    case Type.INT :
                        {
                        long l;
                            if (long.TryParse(Text, out l)) {
                                switch (value) {
                                case Type.INTH :
                                    // "X" on a negative long writes the 64-bit two's-complement
                                    // form. For example, -1 becomes FFFFFFFFFFFFFFFF, and positive
                                    // 255 becomes FF.
                                    Text = l.ToString("X");
                                    break;
                                case Type.UINT :
                                    Text = DataConvert.S2U(l).ToString();
                                    break;
                                case Type.UINTH :
                                    Text = DataConvert.S2U(l).ToString("X");
                                    break;
                                case Type.FLT :
                                    Text = l.ToString();
                                    break;
                                case Type.LFLT :
                                    Text = l.ToString();
                                    break;
                                }
                            }
                        }
                        break;
                    case Type.INTH :
                        {
                            long l;
                            // Parsing hex into a long uses two's complement. So 16 F digits read
                            // back as -1, while "FF" reads as 255. That lets INT to INTH to INT
                            // round-trip negative values.
                            if (long.TryParse(Text, NumberStyles.HexNumber, null, out l)) {
                                switch (value) {
                                case Type.INT :
                                    Text = l.ToString();
                                    break;
                                case Type.UINT :
                                    Text = DataConvert.S2U(l).ToString();
                                    break;
                                case Type.UINTH :
                                    Text = DataConvert.S2U(l).ToString("X");
                                    break;
                                case Type.FLT :
                                    Text = l.ToString();
                                    break;
                                case Type.LFLT :
                                    Text = l.ToString();
                                    break;
                                }
                            }
                        }
                        break;
                    case Type.UINT :
                        {
                            ulong ul;
                            // Moving to a signed type goes through DataConvert.U2S. Moving to the
                            // other unsigned form or to a float only changes how the same value is
                            // written.
                            if (ulong.TryParse(Text, out ul)) {
                                switch (value) {
                                case Type.INT :
                                    Text = DataConvert.U2S(ul).ToString();
                                    break;
                                case Type.INTH :
                                    Text = DataConvert.U2S(ul).ToString("X");
                                    break;
                                case Type.UINTH :
                                    Text = ul.ToString("X");
                                    break;
                                case Type.FLT :
                                    Text = ul.ToString();
                                    break;
                                case Type.LFLT :
                                    Text = ul.ToString();
                                    break;
                                }
                            }
                        }
                        break;
                    case Type.UINTH :
                        {
                            ulong ul;
                            if (ulong.TryParse(Text, NumberStyles.HexNumber, null, out ul)) {
                                switch (value) {
                                case Type.INT :
                                    Text = DataConvert.U2S(ul).ToString();
                                    break;
                                case Type.INTH :
                                    Text = DataConvert.U2S(ul).ToString("X");
                                    break;
                                case Type.UINT :
                                    Text = ul.ToString();
                                    break;
                                case Type.FLT :
                                    Text = ul.ToString();
                                    break;
                                case Type.LFLT :
                                    Text = ul.ToString();
                                    break;
                                }
                            }
                        }
                        break;
                    case Type.FLT :
                        {
                            float f;
                            if (float.TryParse(Text, out f)) {
                                switch (value) {
                                case Type.INT :
                                case Type.INTH :
                                    double d;
                                    // Truncates toward zero before the integer cast. For example,
                                    // 3.7 gives 3 and -3.7 gives -3, so no value rounds away from
                                    // zero.
                                    if (f < 0) {
                                        d = Math.Ceiling(f);
                                    } else {
                                        d = Math.Floor(f);
                                    }
                                    // Clamps to the long range so that large float values map to
                                    // the nearest end of the signed range.
                                    if (d < long.MinValue) {
                                        d = long.MinValue;
                                    }
                                    if (d > long.MaxValue) {
                                        d = long.MaxValue;
                                    }
                                    long l = (long) Math.Round(d);
                                    if (value == Type.INT) {
                                        Text = l.ToString();
                                    } else {
                                        Text = l.ToString("X");
                                    }
                                    break;
                                case Type.UINT :
                                case Type.UINTH :
                                    double dd;
                                    if (f < 0) {
                                        dd = Math.Ceiling(f);
                                    } else {
                                        dd = Math.Floor(f);
                                    }
                                    // Unsigned targets cannot hold negatives, so a value like -2.5
                                    // is truncated to -2 and then set to 0.
                                    if (dd < 0) {
                                        dd = 0;
                                    }
                                    if (dd > ulong.MaxValue) {
                                        dd = ulong.MaxValue;
                                    }
                                    ulong ul = (ulong) Math.Round(dd);
                                    if (value == Type.UINT) {
                                        Text = ul.ToString();
                                    } else {
                                        Text = ul.ToString("X");
                                    }
                                    break;
                                case Type.LFLT :
                                    // Float to double needs no range handling. Only the text of
                                    // the float value is rewritten.
                                    Text = f.ToString();
                                    break;
                                }
                            }
                        }
                        break;
                    case Type.LFLT :
                        {
                            double d;
                            if (double.TryParse(Text, out d)) {
                                switch (value) {
                                case Type.INT :
                                case Type.INTH :
                                    double dd;
                                    if (d < 0) {
                                        dd = Math.Ceiling(d);
                                    } else {
                                        dd = Math.Floor(d);
                                    }
                                    if (dd < long.MinValue) {
                                        dd = long.MinValue;
                                    }
                                    if (dd > long.MaxValue) {
                                        dd = long.MaxValue;
                                    }
                                    long l = (long) Math.Round(dd);
                                    if (value == Type.INT) {
                                        Text = l.ToString();
                                    } else {
                                        Text = l.ToString("X");
                                    }
                                    break;
                                case Type.UINT :
                                case Type.UINTH :
                                    double ddd;
                                    if (d < 0) {
                                        ddd = Math.Ceiling(d);
                                    } else {
                                        ddd = Math.Floor(d);
                                    }
                                    if (ddd < 0) {
                                        ddd = 0;
                                    }
                                    if (ddd > ulong.MaxValue) {
                                        ddd = ulong.MaxValue;
                                    }
                                    ulong ul = (ulong) Math.Round(ddd);
                                    if (value == Type.UINT) {
                                        Text = ul.ToString();
                                    } else {
                                        Text = ul.ToString("X");
                                    }
                                    break;
                                case Type.FLT :
                                    float f;
                                    // The double is limited to the float range before narrowing.
                                    // For example, 1e300 becomes float.MaxValue rather than
                                    // infinity.
                                    if (d < float.MinValue) {
                                        f = float.MinValue;
                                    } else if (d > float.MaxValue) {
                                        f = float.MaxValue;
                                    } else {
                                        f = (float) d;
                                    }
                                    Text = f.ToString();
                                    break;
                                }
                            }
                        }
                        break;
                    }
                    // Reached for every numeric-to-numeric change, whether or not the text could
                    // be converted.
                    _DatTyp = value;
                }
            }
        }

        /// <summary>
        /// 入力の最小値(符号付整数)のプロパティ
        /// </summary>
        [Description("入力の最小値(符号付整数)を示します。")]
        [DefaultValue(0L)]
        [Category("カスタム")]
        public long IMinimum
        {
            // No check keeps IMinimum at or below IMaximum. When they cross, the maximum wins
            // because it is applied second. For example, with min 10 and max 5, a stepped 7
            // becomes 10 and then 5.
            get { return (_iMin); }
            set { _iMin = value; }
        }

        /// <summary>
        /// 入力の最大値(符号付整数)のプロパティ
        /// </summary>
        [Description("入力の最小値(符号付整数)を示します。")]
        [DefaultValue(32767L)]
        [Category("カスタム")]
        public long IMaximum
        {
            get { return (_iMax); }
            set { _iMax = value; }
        }

        /// <summary>
        /// 入力の最小値(符号無整数)のプロパティ
        /// </summary>
        [Description("入力の最小値(符号無整数)を示します。")]
        [DefaultValue(typeof(ulong), "0")]
        [Category("カスタム")]
        public ulong UMinimum
        {
            // Same as the signed bounds: not cross-checked against UMaximum, and only whole-value
            // stepping uses them.
            get { return (_uMin); }
            set { _uMin = value; }
        }

        /// <summary>
        /// 入力の最大値(符号無整数)のプロパティ
        /// </summary>
        [Description("入力の最小値(符号無整数)を示します。")]
        [DefaultValue(typeof(ulong), "65535")]
        [Category("カスタム")]
        public ulong UMaximum
        {
            get { return (_uMax); }
            set { _uMax = value; }
        }

        /// <summary>
        /// 入力の最小値(単精度浮動小数)のプロパティ
        /// </summary>
        [Description("入力の最小値(単精度浮動小数)を示します。")]
        [DefaultValue(float.MinValue)]
        [Category("カスタム")]
        public float SMinimum
        {
            // The float bounds default to the full float range, so float stepping is effectively
            // unclamped unless these are set.
            get { return (_sMin); }
            set { _sMin = value; }
        }

        /// <summary>
        /// 入力の最大値(単精度浮動小数)のプロパティ
        /// </summary>
        [Description("入力の最小値(単精度浮動小数)を示します。")]
        [DefaultValue(float.MaxValue)]
        [Category("カスタム")]
        public float SMaximum
        {
            get { return (_sMax); }
            set { _sMax = value; }
        }

        /// <summary>
        /// 入力の最小値(倍精度浮動小数)のプロパティ
        /// </summary>
        [Description("入力の最小値(倍精度浮動小数)を示します。")]
        [DefaultValue(double.MinValue)]
        [Category("カスタム")]
        public double DMinimum
        {
            get { return (_dMin); }
            set { _dMin = value; }
        }

        /// <summary>
        /// 入力の最大値(倍精度浮動小数)のプロパティ
        /// </summary>
        [Description("入力の最小値(倍精度浮動小数)を示します。")]
        [DefaultValue(double.MaxValue)]
        [Category("カスタム")]
        public double DMaximum
        {
            get { return (_dMax); }
            set { _dMax = value; }
        }

        /// <summary>
        /// 値を変更
        /// </summary>
        protected virtual void OnIncrement(int div)
        {
            // With no selection, the whole value is stepped. With a selection, only the selected
            // characters are stepped, further down.
            if (SelectedText == "") {
                // Records the caret's distance from the end of the text so it can be put back at
                // the same place from the right after the length changes. For example, "99" with
                // the caret at 0 gives 2, and after stepping to "100" the caret is set to 1.
                int sta = Text.Length - SelectionStart;
                switch (DataType) {
                case Type.ASC :
                    break;
                case Type.INT :
                    {
                        long l;
                        if (long.TryParse(Text, out l)) {
                            // Adds the step in the type's own arithmetic, then clamps to the
                            // bounds. For example, with the defaults 0..32767, "0" stepped by -1
                            // stays at 0.
                            long ll = l + div;
                            if (ll < IMinimum) {
                                ll = IMinimum;
                            }
                            if (ll > IMaximum) {
                                ll = IMaximum;
                            }
                            // Text is rewritten only when the value really changed. At a bound,
                            // the text and caret are left untouched.
                            if (ll != l) {
                                Text = ll.ToString();
                                if (Text.Length > sta) {
                                    SelectionStart = Text.Length - sta;
                                }
                            }
                        }
                    }
                    break;
                case Type.INTH :
                    {
                        long l;
                        // Hex text is stepped like INT but written back without leading zeros.
                        // With the default minimum of 0, a negative value is clamped up to 0.
                        if (long.TryParse(Text, NumberStyles.HexNumber, null, out l)) {
                            long ll = l + div;
                            if (ll < IMinimum) {
                                ll = IMinimum;
                            }
                            if (ll > IMaximum) {
                                ll = IMaximum;
                            }
                            if (ll != l) {
                                Text = ll.ToString("X");
                                if (Text.Length > sta) {
                                    SelectionStart = Text.Length - sta;
                                }
                            }
                        }
                    }
                    break;
                case Type.UINT :
                    {
                        ulong l;
                        if (ulong.TryParse(Text, out l)) {
                            ulong ll;
                            // Subtraction saturates at 0 instead of wrapping the ulong. For
                            // example, 2 stepped by -3 gives 0 before the UMinimum clamp.
                            if (div < 0) {
                                uint dd = DataConvert.S2U(Math.Abs(div));
                                if (l >= dd) {
                                    ll = l - dd;
                                } else {
                                    ll = 0;
                                }
                            } else {
                                // Positive steps add directly. The UMaximum clamp below then
                                // limits the result, for example 65535 + 1 back to 65535.
                                ll = l + (uint) div;
                            }
                            if (ll < UMinimum) {
                                ll = UMinimum;
                            }
                            if (ll > UMaximum) {
                                ll = UMaximum;
                            }
                            if (ll != l) {
                                Text = ll.ToString();
                                if (Text.Length > sta) {
                                    SelectionStart = Text.Length - sta;
                                }
                            }
                        }
                    }
                    break;
                case Type.UINTH :
                    {
                        ulong l;
                        // Same as UINT, but the text is read and written as hex.
                        if (ulong.TryParse(Text, NumberStyles.HexNumber, null, out l)) {
                            ulong ll;
                            if (div < 0) {
                                uint dd = DataConvert.S2U(Math.Abs(div));
                                if (l >= dd) {
                                    ll = l - dd;
                                } else {
                                    ll = 0;
                                }
                            } else {
                                ll = l + (uint) div;
                            }
                            if (ll < UMinimum) {
                                ll = UMinimum;
                            }
                            if (ll > UMaximum) {
                                ll = UMaximum;
                            }
                            if (ll != l) {
                                Text = ll.ToString("X");
                                if (Text.Length > sta) {
                                    SelectionStart = Text.Length - sta;
                                }
                            }
                        }
                    }
                    break;
                case Type.FLT :
                    {
                        float l;
                        if (float.TryParse(Text, out l)) {
                            // Steps by whole units regardless of decimals. For example, 1.5
                            // stepped by 1 gives 2.5.
                            float ll = l + div;
                            if (ll < SMinimum) {
                                ll = SMinimum;
                            }
                            if (ll > SMaximum) {
                                ll = SMaximum;
                            }
                            if (ll != l) {
                                // Text that was in exponent form stays in exponent form. For
                                // example, 1E3 stepped by 1 is written as 1.001000E+003.
                                if (Text.Contains('E') || Text.Contains('e')) {
                                    Text = ll.ToString("E");
                                } else {
                                    Text = ll.ToString();
                                }
                                if (Text.Length > sta) {
                                    SelectionStart = Text.Length - sta;
                                }
                            }
                        }
                    }
                    break;
                case Type.LFLT :
                    {
                        double l;
                        if (double.TryParse(Text, out l)) {
                            // Same as FLT, using double precision and the DMinimum..DMaximum
                            // bounds.
                            double ll = l + div;
                            if (ll < DMinimum) {
                                ll = DMinimum;
                            }
                            if (ll > DMaximum) {
                                ll = DMaximum;
                            }
                            if (ll != l) {
                                if (Text.Contains('E') || Text.Contains('e')) {
                                    Text = ll.ToString("E");
                                } else {
                                    Text = ll.ToString();
                                }
                                if (Text.Length > sta) {
                                    SelectionStart = Text.Length - sta;
                                }
                            }
                        }
                    }
                    break;
                }
            } else {
                // Selection mode. The start and length are saved so the same span can be
                // reselected after SelectedText is replaced.
                int sta = SelectionStart;
                int len = SelectionLength;
                string sel = SelectedText;
                if (DataType == Type.ASC) {
                    // Only a single printable character from space to tilde is stepped. Longer
                    // selections or other characters are ignored.
                    if (len == 1) {
                        int c = sel[0];
                        if (c >= 0x20 && c < 0x7f) {
                            c += div;
                            // Wraps within the 95 printable characters. For example, '~' (0x7E)
                            // plus 1 becomes 0x7F, which wraps to space (0x20), and space minus 1
                            // becomes '~'.
                            if (c < 0x20) {
                                c += 0x7f - 0x20;
                            }
                            if (c >= 0x7f) {
                                c -= 0x7f - 0x20;
                            }
                            // Replacing SelectedText drops the selection, so the character is
                            // selected again to allow repeated steps on it.
                            SelectedText = ((char) c).ToString();
                            SelectionStart = sta;
                            SelectionLength = 1;
                        }
                    }
                } else {
                    // bh marks hex digit rules. bf marks float types, where E and e are exponent
                    // markers rather than hex digits.
                    bool bh = false;
                    bool bf = false;
                    if (DataType == Type.INTH || DataType == Type.UINTH) {
                        bh = true;
                    }
                    if (DataType == Type.FLT || DataType == Type.LFLT) {
                        bf = true;
                    }
                    string ms = "";
                    // Collects the selected digits, skipping sign and decimal point characters.
                    // For example, selecting "2.5" in "12.5" gives "25". In hex, E stays as a
                    // digit.
                    for (int i = 0; i < sel.Length; i++) {
                        string s = sel.Substring(i, 1);
                        switch (s) {
                        case "+" :
                        case "-" :
                        case "." :
                            break;
                        case "E" :
                        case "e" :
                            if (bf == false) {
                                ms += s;
                            }
                            break;
                        default :
                            ms += s;
                            break;
                        }
                    }
                    long max;
                    String ch;
                    ulong ul;
                    if (bh == true) {
                        // The number of selected digits sets the wrap range and the zero-padded
                        // format. One to four digits are accepted, for example 2 hex digits give
                        // 0..0xFF. Empty or longer selections do nothing.
                        switch (ms.Length) {
                        case 1 :
                            max = 0x0f;
                            ch = "X1";
                            break;
                        case 2 :
                            max = 0xff;
                            ch = "X2";
                            break;
                        case 3 :
                            max = 0xfff;
                            ch = "X3";
                            break;
                        case 4 :
                            max = 0xffff;
                            ch = "X4";
                            break;
                        default :
                            return ;
                        }
                    } else {
                        switch (ms.Length) {
                        case 1 :
                            max = 9;
                            ch = "D1";
                            break;
                        case 2 :
                            max = 99;
                            ch = "D2";
                            break;
                        case 3 :
                            max = 999;
                            ch = "D3";
                            break;
                        case 4 :
                            max = 9999;
                            ch = "D4";
                            break;
                        default :
                            return ;
                        }
                    }
                    if (DataType == Type.INTH || DataType == Type.UINTH) {
                        // Any character left over that is not a digit in the chosen base makes
                        // parsing fail, and the step is dropped.
                        if (ulong.TryParse(ms, NumberStyles.HexNumber, null, out ul) == false) {
                            return ;
                        }
                    } else {
                        if (ulong.TryParse(ms, out ul) == false) {
                            return ;
                        }
                    }
                    long ll = DataConvert.U2S(ul);
                    // The digit field wraps instead of clamping. For example, "99" plus 1 is 100,
                    // which becomes 00, and "00" minus 1 becomes 99. Type bounds are not applied,
                    // and the sign of the full number is ignored, so in "-15" the selected "5"
                    // plus 1 gives "-16".
                    ll += div;
                    if (ll < 0) {
                        ll += max + 1;
                    }
                    if (ll > max) {
                        ll -= max + 1;
                    }
                    // Padding to the field width keeps the digit count fixed. For example, 0 in a
                    // 2-digit decimal field becomes "00".
                    string ls = ll.ToString(ch);
                    string ns = "";
                    int k = 0;
                    // Rebuilds the selection, leaving sign, point and exponent characters where
                    // they were and putting the new digits into the digit positions in order. For
                    // example, "2.5" becomes "2.6".
                    for (int i = 0; i < sel.Length; i++) {
                        string s = sel.Substring(i, 1);
                        switch (s) {
                        case "+" :
                        case "-" :
                        case "." :
                            ns += s;
                            break;
                        case "E" :
                        case "e" :
                            if (bf == true) {
                                ns += s;
                            } else {
                                ns += ls.Substring(k, 1);
                                k++;
                            }
                            break;
                        default :
                            ns += ls.Substring(k, 1);
                            k++;
                            break;
                        }
                    }
                    // The rebuilt text has the same length as the selection, so restoring the
                    // saved start and length selects the stepped span again.
                    SelectedText = ns;
                    SelectionStart = sta;
                    SelectionLength = len;
                }
            }
        }

        /// <summary>
        /// マウスホィールの処理
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The base call raises the MouseWheel event before stepping, and it still does so when
            // stepping is skipped.
            base.OnMouseWheel(e);

            // Nothing is stepped when stepping is off or the box is empty.
            if (DataType == Type.NONE || Text == "") {
                return;
            }

            // One standard wheel notch gives a step of ±1. Because this is integer division,
            // smaller deltas give 0, which leaves the value as it is.
            int div = e.Delta/SystemInformation.MouseWheelScrollDelta;
            
            OnIncrement(div);
        }

        /// <summary>
        /// キー処理
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (DataType == Type.NONE || Text == "") {
                base.OnKeyDown(e);
                return;
            }
            // Only Ctrl+Shift with Up or Down steps, by one unit. Every other key goes through the
            // normal base handling.
            if (KeyState.IsCtrl() && KeyState.IsShift()) {
                if (e.KeyCode == Keys.Up) {
                    OnIncrement(1);
                    // The base call is skipped and the key is marked handled, so KeyDown
                    // subscribers do not see it and the text box does not also move the caret for
                    // it.
                    e.Handled = true;
                } else if (e.KeyCode == Keys.Down) {
                    OnIncrement(-1);
                    e.Handled = true;
                } else {
                    base.OnKeyDown(e);
                }
            } else {
                base.OnKeyDown(e);
            }
        }
    }
}
