/*
 * Provides a modal on-screen keyboard for editing a string that must stay within character codes
 * 0–127 and a maximum length. The constructor shows the current value, selects all of it, and
 * starts a timer that polls Caps Lock. Whenever Caps Lock or the on-screen Shift toggle changes,
 * ChangeCharacter relabels the 48 character buttons. Character buttons write their label straight
 * into txtInput, while BS, Space and Caps Lock are sent as simulated keystrokes. Each text change
 * runs IsInputOK, which turns the box yellow when the text is invalid. OK or Enter store the text
 * in ResultText and close with DialogResult.OK only if the text passes; Esc cancels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace CommonLib
{
    public partial class InputAscii : Form
    {
        /* ダイアログのパラメータ */
        private struct DialogData
        {
            /// <summary>
            /// The caller's value, shown both in lblCurrent and as the starting text.
            /// </summary>
            public string Current;   //入力時の値
            public int MaxLen;       //最大文字数
            /// <summary>
            /// Stays null unless OK or Enter accepted the text, so callers should check
            /// DialogResult before reading ResultText.
            /// </summary>
            public string Result;    //アスキー入力の結果
        }

        /* 特殊キー入力管理 */
        private struct KeyFlags
        {
            /// <summary>
            /// Caps mirrors the last Caps Lock state seen by CheckCapsStatus; Shift is only the
            /// on-screen toggle, not the physical key.
            /// </summary>
            public bool Caps;
            public bool Shift;
            public bool Ime;
        }

        private DialogData _DlgData;
        private KeyFlags _Flags;
        /// <summary>
        /// Slots 0–25 hold the letter keys a–z and slots 26–47 the digit and symbol keys;
        /// ChangeCharacter labels buttons by slot, so this array decides which physical button
        /// shows which character.
        /// </summary>
        readonly private UnselectButton[] _btnChar = new UnselectButton[48];

        public InputAscii(string sTitle, string sCurrent, int lMaxLen)
        {
            InitializeComponent();
            InitializeControlsArray();

            _DlgData.Current = sCurrent;

            // Zero or negative lengths fall back to 32, e.g. lMaxLen 0 gives MaxLen 32.
            if (lMaxLen < 1)
            {
                _DlgData.MaxLen = 32;
            }
            else
            {
                _DlgData.MaxLen = lMaxLen;
            }

            //文字長を制限する
            txtInput.MaxLength = _DlgData.MaxLen;

            this.lblCurrent.Text = _DlgData.Current;
            this.txtInput.Text = _DlgData.Current;

            // Selecting all the old text means the first key or button press replaces it instead
            // of appending.
            if (_DlgData.Current != "")
            {
                //全選択する
                txtInput.SelectionStart = 0;
                txtInput.SelectionLength = _DlgData.Current.Length;
            }

            //タイトル
            this.Text = sTitle;

            //CAPSキー検出
            CheckCapsStatus();
            // Caps starts false, so with Caps Lock off the check returns early and the designer
            // labels (lowercase, digits) stay; the timer then keeps polling.
            tmrCaps.Start();
        }

        public string ResultText
        {
            get
            {
                return _DlgData.Result;
            }
        }

        //Buttonの配列初期化
        private void InitializeControlsArray()
        {
            _btnChar[0] = btnChar0;
            _btnChar[1] = btnChar1;
            _btnChar[2] = btnChar2;
            _btnChar[3] = btnChar3;
            _btnChar[4] = btnChar4;
            _btnChar[5] = btnChar5;
            _btnChar[6] = btnChar6;
            _btnChar[7] = btnChar7;
            _btnChar[8] = btnChar8;
            _btnChar[9] = btnChar9;
            _btnChar[10] = btnChar10;
            _btnChar[11] = btnChar11;
            _btnChar[12] = btnChar12;
            _btnChar[13] = btnChar13;
            _btnChar[14] = btnChar14;
            _btnChar[15] = btnChar15;
            _btnChar[16] = btnChar16;
            _btnChar[17] = btnChar17;
            _btnChar[18] = btnChar18;
            _btnChar[19] = btnChar19;
            _btnChar[20] = btnChar20;
            _btnChar[21] = btnChar21;
            _btnChar[22] = btnChar22;
            _btnChar[23] = btnChar23;
            _btnChar[24] = btnChar24;
            _btnChar[25] = btnChar25;
            // Slots 26–34 take btnChar27–btnChar35 and slot 35 takes btnChar26, giving the digit
            // row the order 1–9 then 0.
            _btnChar[26] = btnChar27;
            _btnChar[27] = btnChar28;
            _btnChar[28] = btnChar29;
            _btnChar[29] = btnChar30;
            _btnChar[30] = btnChar31;
            _btnChar[31] = btnChar32;
            _btnChar[32] = btnChar33;
            _btnChar[33] = btnChar34;
            _btnChar[34] = btnChar35;
            _btnChar[35] = btnChar26;
            _btnChar[36] = btnChar36;
            _btnChar[37] = btnChar37;
            _btnChar[38] = btnChar38;
            _btnChar[39] = btnChar39;
            _btnChar[40] = btnChar40;
            _btnChar[41] = btnChar41;
            _btnChar[42] = btnChar42;
            _btnChar[43] = btnChar43;
            _btnChar[44] = btnChar44;
            _btnChar[45] = btnChar45;
            _btnChar[46] = btnChar46;
            _btnChar[47] = btnChar47;
        }

        //ダイアログ終了
        private void FinishDialog()
        {
            // On invalid text the dialog stays open, and IsInputOK has already turned the box
            // yellow.
            if (IsInputOK())
            {
                _DlgData.Result = this.txtInput.Text;
                this.DialogResult = DialogResult.OK;
            }
        }

        //文字入力
        private void ChangeCharacter()
        {
            int index;
            int start;

            //symbolはキーボードを参考
            if (_Flags.Caps != _Flags.Shift)
            {
                start = Convert.ToInt32('A');
            }
            else
            {
                start = Convert.ToInt32('a');
            }

            for (index = 0; index <= 25; index++)
            {
                _btnChar[index].Text = ((char)(index + start)).ToString();
            }

            if (_Flags.Shift)
            {
                //shift押下時は記号
                _btnChar[26].Text = "!";
                _btnChar[27].Text = "\"";
                _btnChar[28].Text = "#";
                _btnChar[29].Text = "$";
                _btnChar[30].Text = "%";
                // A single '&' in button text would be taken as a mnemonic marker, so "&&"
                // displays one ampersand; BtnChar0_Click turns it back into "&".
                _btnChar[31].Text = "&&";
                _btnChar[32].Text = "'";
                _btnChar[33].Text = "(";
                _btnChar[34].Text = ")";
                _btnChar[35].Text = "0";
                _btnChar[36].Text = "=";
                _btnChar[37].Text = "~";
                _btnChar[38].Text = "|";
                _btnChar[39].Text = "`";
                _btnChar[40].Text = "{";
                _btnChar[41].Text = "+";
                _btnChar[42].Text = "*";
                _btnChar[43].Text = "}";
                _btnChar[44].Text = "<";
                _btnChar[45].Text = ">";
                _btnChar[46].Text = "?";
                _btnChar[47].Text = "_";
            }
            else
            {
                _btnChar[26].Text = "1";
                _btnChar[27].Text = "2";
                _btnChar[28].Text = "3";
                _btnChar[29].Text = "4";
                _btnChar[30].Text = "5";
                _btnChar[31].Text = "6";
                _btnChar[32].Text = "7";
                _btnChar[33].Text = "8";
                _btnChar[34].Text = "9";
                _btnChar[35].Text = "0";
                _btnChar[36].Text = "-";
                _btnChar[37].Text = "^";
                _btnChar[38].Text = "\\";
                _btnChar[39].Text = "@";
                _btnChar[40].Text = "[";
                _btnChar[41].Text = ";";
                _btnChar[42].Text = ":";
                _btnChar[43].Text = "]";
                _btnChar[44].Text = ",";
                _btnChar[45].Text = ".";
                _btnChar[46].Text = "/";
                _btnChar[47].Text = "\\";
            }
        }

        //入力文字列判定
        private bool IsInputOK()
        {
            int chrVal;
            string buf;
            bool isError = false;

            buf = this.txtInput.Text;

            if (string.IsNullOrEmpty(buf))
            {
                buf = "";
            }

            // Any character code above 127 marks the text as invalid, e.g. 'é' (233).
            for (int index = 0; index <= buf.Length - 1; index++)
            {
                chrVal = Convert.ToInt32(buf[index]);
                if (chrVal < Convert.ToInt32('\0') || chrVal > Convert.ToInt32((char)127))
                {
                    isError = true;
                    break;
                }
            }

            // MaxLength only limits typing, so text set in code, such as a starting value longer
            // than MaxLen, is caught here and the box starts yellow.
            if (buf.Length > _DlgData.MaxLen)
            {
                isError = true;
            }

            if (isError)
            {
                // The return value and the background colour are both results; TextChanged relies
                // on the colour alone.
                this.txtInput.BackColor = Color.Yellow;
                return false;
            }
            else
            {
                this.txtInput.BackColor = SystemColors.Window;
                return true;
            }
        }

        //CAPSキー状態確認
        private void CheckCapsStatus()
        {
            bool is_locked;

            //keys.CapsLockではキーボードに反応しないとダメなので・・・
            is_locked = Control.IsKeyLocked(Keys.CapsLock);

            //前回状態との比較
            if (is_locked == _Flags.Caps)
            {
                // The early return means buttons are relabelled only when the state actually
                // changes, not on every timer tick.
                return;
            }

            //値の更新
            if (is_locked)
            {
                _Flags.Caps = true;
                this.btnCapsLock.BackColor = Color.LightGreen;
            }
            else
            {
                _Flags.Caps = false;
                this.btnCapsLock.BackColor = SystemColors.Control;
            }
            ChangeCharacter();
        }

        //明示的に日本語入力モードかどうかをチェックする
        private void CheckIMEStatus()
        {
            bool is_ok;

            // Counts ImeMode.On, or any enum value from Hiragana upward, as Japanese input mode.
            if (this.txtInput.ImeMode == ImeMode.On || this.txtInput.ImeMode >= ImeMode.Hiragana)
            {
                is_ok = true;
            }
            else
            {
                is_ok = false;
            }

            //前回状態と同じなら何もしない
            if (is_ok == _Flags.Ime)
            {
                return;
            }

            //値の更新
            _Flags.Ime = is_ok;
        }

        //OKボタン
        private void BtnOK_Click(object sender, EventArgs e)
        {
            FinishDialog();
        }

        //クリアボタン
        private void BtnClear_Click(object sender, EventArgs e)
        {
            txtInput.Clear();
        }

        //BSボタン
        private void BtnBack_Click(object sender, EventArgs e)
        {
            // SendKeys delivers the keystroke to whichever control has focus, so the deletion
            // lands in txtInput only while it holds focus.
            SendKeys.Send("{BACKSPACE}");
        }

        //各文字ボタン押下
        private void BtnChar0_Click(object sender, EventArgs e)
        {
            string sendStr;

            // The button's current label is the character to insert, so Shift and Caps state are
            // already applied.
            sendStr = ((UnselectButton)sender).Text;

            //'&'はキー入力で特殊な意味を持つようなので'&&'にすると単純な文字と判定する？
            if (sendStr == "&&")
            {
                sendStr = "&";
            }
            // SendKeys では + ^ % ~ ( ) { } がキー操作と解釈されるので、文字は入力欄へ直接入れる
            // (キー入力と同じく最大文字数を超える分は入れない)
            if (this.txtInput.TextLength - this.txtInput.SelectionLength < this.txtInput.MaxLength)
            {
                // Writing SelectedText replaces the selection and fires TextChanged, which
                // revalidates the text.
                this.txtInput.SelectedText = sendStr;
            }
        }

        //スペース
        private void BtnSpace_Click(object sender, EventArgs e)
        {
            // As a real keystroke, the space is subject to txtInput.MaxLength and KeyPress
            // filtering.
            SendKeys.Send(" ");
        }

        //CapsLock
        private void BtnCapsLock_Click(object sender, EventArgs e)
        {
            // Toggles the real Caps Lock; the button colour and labels update on the next timer
            // tick, not here.
            SendKeys.Send("{CAPSLOCK}");
        }

        //Capsロックタイマー
        private void TmrCaps_Tick(object sender, EventArgs e)
        {
            // Polling is the only way the form learns about Caps Lock changes, including those
            // caused by the Caps button.
            CheckCapsStatus();
            CheckIMEStatus();
        }

        //Shiftボタン
        private void BtnShift_Click(object sender, EventArgs e)
        {
            // Shift latches until it is pressed again; both Shift buttons share this handler and
            // are recoloured together.
            _Flags.Shift = !_Flags.Shift;

            if (_Flags.Shift)
            {
                this.btnShiftL.BackColor = Color.LightGreen;
                this.btnShiftR.BackColor = Color.LightGreen;
            }
            else
            {
                this.btnShiftL.BackColor = SystemColors.Control;
                this.btnShiftR.BackColor = SystemColors.Control;
            }
            ChangeCharacter();
        }

        //TXTキー押下
        private void TxtInput_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                //Enter
                case Keys.Return:
                    // Same acceptance rule as FinishDialog: Enter on invalid text leaves the
                    // dialog open.
                    if (IsInputOK())
                    {
                        _DlgData.Result = this.txtInput.Text;
                        this.DialogResult = DialogResult.OK;
                    }
                    // Marking the key handled keeps the text box from processing Enter any
                    // further.
                    e.Handled = true;
                    break;

                //Esc
                case Keys.Escape:
                    this.DialogResult = DialogResult.Cancel;
                    e.Handled = true;
                    break;
            }
        }

        //TXTキー押し
        private void TxtInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            int chrVal;

            chrVal = Convert.ToInt32(e.KeyChar);

            if (chrVal < Convert.ToInt32('\0') || chrVal > Convert.ToInt32((char)127))
            {
                // Typed characters above 127 are discarded before they reach the box; text that
                // arrives without a KeyPress, such as pasted text, is still caught by IsInputOK.
                e.KeyChar = '\0';
                e.Handled = true;
            }
        }

        //TXT値変更時
        private void TxtInput_TextChanged(object sender, EventArgs e)
        {
            // The result is ignored; the call is made only so the yellow or normal background
            // follows every edit.
            IsInputOK();
        }
    }
}
