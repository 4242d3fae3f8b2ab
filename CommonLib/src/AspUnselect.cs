/*
 * Provides WinForms buttons, check boxes and radio buttons that cannot take focus. Each
 * constructor clears the Selectable control style. That makes CanSelect false, so Tab navigation
 * and Select pass over the control. IsSelectable exposes the same style flag, so the designer or
 * code can turn normal focus behaviour back on. The two button-look toggle classes keep an
 * unchecked colour and a checked colour. OnCheckedChanged copies whichever colour matches Checked
 * into BackColor. Whenever the resulting colour equals the system Control colour, the themed
 * background is switched back on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommonLib
{
    /// <summary>
    /// フォーカス無しのボタンコントロール
    /// </summary>
    [Description("フォーカス無しのボタンコントロールです。(Buttonの継承クラス)")]
    [ToolboxBitmap(typeof(Button))]
    public class UnselectButton : Button
    {
        /// <summary>
        /// Clearing Selectable here is the whole point of the class, and the IsSelectable default
        /// of false matches it.
        /// </summary>
        public UnselectButton()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        /// <summary>
        /// 選択可/不可のプロパティ
        /// </summary>
        [Description("コントロールのフォーカス取得の可・不可を指定します。")]
        [DefaultValue(false)]
        [Category("カスタム")]
        public bool IsSelectable
        {
            // Reads and writes the style flag directly, with no separate field. Setting true gives
            // the button ordinary focus and tab behaviour again.
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);

            // System.Drawing.Color.Equals compares more than the ARGB value, so only a colour that
            // is itself SystemColors.Control matches here. A FromArgb colour with the same
            // components does not. A match turns the visual-style background back on instead of
            // painting a flat system-grey fill.
            if (BackColor.Equals(SystemColors.Control))
            {
                UseVisualStyleBackColor = true;
            }
        }
    }

    /// <summary>
    /// フォーカス無しのチェックボックスコントロール
    /// </summary>
    [Description("フォーカス無しのチェックボックスコントロールです。(CheckBoxの継承クラス)")]
    public class UnselectCheck : CheckBox
    {
        /// <summary>
        /// Same focus setup as UnselectButton. This check box has no colour handling.
        /// </summary>
        public UnselectCheck()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        /// <summary>
        /// 選択可/不可のプロパティ
        /// </summary>
        [Description("コントロールのフォーカス取得の可・不可を指定します。")]
        [DefaultValue(false)]
        [Category("カスタム")]
        public bool IsSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }

    /// <summary>
    /// フォーカス無しのチェックボタンコントロール
    /// </summary>
    [Description("フォーカス無しのチェックボタンコントロールです。(CheckBoxの継承クラス)")]
    [ToolboxBitmap(typeof(CheckBox))]
    public class UnselectCheckButton : CheckBox
    {
        /// <summary>
        /// Back the NormalColor and SelectionColor properties. Only the one matching the current
        /// Checked state is ever copied into BackColor.
        /// </summary>
        private Color NmlColor;
        private Color SelColor;

        public UnselectCheckButton()
        {
            SetStyle(ControlStyles.Selectable, false);
            // Button appearance draws the check box as a push button that stays pressed while
            // checked. The centred text suits that look.
            Appearance = Appearance.Button;
            TextAlign = ContentAlignment.MiddleCenter;
            // These start values match the DefaultValue attributes below, so the designer writes
            // them out only when they are changed.
            NmlColor = SystemColors.Control;
            SelColor = Color.Lime;
        }

        /// <summary>
        /// 選択可/不可のプロパティ
        /// </summary>
        [Description("コントロールのフォーカス取得の可・不可を指定します。")]
        [DefaultValue(false)]
        [Category("カスタム")]
        public bool IsSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        [Description("コントロール非選択時の背景色を指定します。")]
        [DefaultValue(typeof(Color), "Control")]
        [Category("カスタム")]
        public Color NormalColor
        {
            get { return NmlColor; }
            set
            {
                NmlColor = value;
                // The new colour is applied at once only if it is the one now showing, which is
                // the unchecked state. Otherwise it is just stored until the next check change.
                if (Checked == false)
                    BackColor = value;
            }
        }

        [Description("コントロール選択時の背景色を指定します。")]
        [DefaultValue(typeof(Color), "Lime")]
        [Category("カスタム")]
        public Color SelectionColor
        {
            get { return SelColor; }
            set
            {
                SelColor = value;
                // Mirror of NormalColor: applied immediately only while the control is checked.
                if (Checked == true)
                    BackColor = value;
            }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);

            // Example: with the defaults, checking paints Lime, and unchecking paints
            // SystemColors.Control, which then triggers the visual-style restore below.
            if (Checked == true)
                BackColor = SelectionColor;
            else
                BackColor = NormalColor;

            if (BackColor.Equals(SystemColors.Control))
            {
                UseVisualStyleBackColor = true;
            }
        }
    }

    /// <summary>
    /// フォーカス無しのラジオボタンコントロール
    /// </summary>
    [Description("フォーカス無しのラジオボタンコントロールです。(RadioButtonの継承クラス)")]
    [ToolboxBitmap(typeof(RadioButton))]
    public class UnselectRadio : RadioButton
    {
        /// <summary>
        /// Same focus setup as UnselectCheck, for a plain radio button.
        /// </summary>
        public UnselectRadio()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        /// <summary>
        /// 選択可/不可のプロパティ
        /// </summary>
        [Description("コントロールのフォーカス取得の可・不可を指定します。")]
        [DefaultValue(false)]
        [Category("カスタム")]
        public bool IsSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }

    /// <summary>
    /// フォーカス無しのラジオボタンコントロール
    /// </summary>
    [Description("フォーカス無しのラジオボタンコントロールです。(RadioButtonの継承クラス)")]
    [ToolboxBitmap(typeof(RadioButton))]
    public class UnselectRadioButton : RadioButton
    {
        private Color NmlColor;
        private Color SelColor;

        /// <summary>
        /// Same construction as UnselectCheckButton: non-selectable, button look, centred text, and
        /// Control/Lime colours.
        /// </summary>
        public UnselectRadioButton()
        {
            SetStyle(ControlStyles.Selectable, false);
            Appearance = Appearance.Button;
            TextAlign = ContentAlignment.MiddleCenter;
            NmlColor = SystemColors.Control;
            SelColor = Color.Lime;
        }

        /// <summary>
        /// 選択可/不可のプロパティ
        /// </summary>
        [Description("コントロールのフォーカス取得の可・不可を指定します。")]
        [DefaultValue(false)]
        [Category("カスタム")]
        public bool IsSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        [Description("コントロール非選択時の背景色を指定します。")]
        [DefaultValue(typeof(Color), "Control")]
        [Category("カスタム")]
        public Color NormalColor
        {
            get { return NmlColor; }
            set
            {
                NmlColor = value;
                // Applied immediately only while unchecked. While checked, the value waits for the
                // next OnCheckedChanged.
                if (Checked == false)
                    BackColor = value;
            }
        }

        [Description("コントロール選択時の背景色を指定します。")]
        [DefaultValue(typeof(Color), "Lime")]
        [Category("カスタム")]
        public Color SelectionColor
        {
            get { return SelColor; }
            set
            {
                SelColor = value;
                if (Checked == true)
                    BackColor = value;
            }
        }

        /// <summary>
        /// Within one container, checking this radio unchecks its sibling. Each control that
        /// changes state runs this override, so both swap colours together.
        /// </summary>
        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);

            if (Checked == true)
               BackColor = SelectionColor;
            else
               BackColor = NormalColor;

            // Same rule as the other classes: only SystemColors.Control itself restores the themed
            // background.
            if (BackColor.Equals(SystemColors.Control))
            {
                UseVisualStyleBackColor = true;
            }
        }
    }
}
