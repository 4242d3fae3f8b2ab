/*
 * Tests the CommonLib helpers: data conversion, GZip, the INI file, and the input dialogs and
 * buttons. The UI tests show real forms at a fixed screen spot and drive them with xdotool mouse
 * clicks at control centres, pumping messages after each step. After each click the test reads the
 * control text or DialogResult to see what the dialog did.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonLib;
using Xunit;

namespace DummyPLC.Tests
{
    public class CommonLibTests
    {
        /// <summary>
        /// ワード・ダブルワード・浮動小数の往復、BCD、Ascii⇔ワード
        /// </summary>
        [Fact]
        public void DataConvertRoundTrips()
        {
            // The unchecked cast keeps the 16-bit pattern 0x1234 as a short.
            DataConvert.Word2Byte(unchecked((short)0x1234), out byte lo, out byte hi);
            Assert.Equal(0x1234, DataConvert.Byte2Word(lo, hi));
            DataConvert.DoubleWord2Word(0x12345678, out short lw, out short hw);
            Assert.Equal(0x12345678, DataConvert.Word2DoubleWord(lw, hw));
            DataConvert.Single2Word(1.5f, out lw, out hw);
            Assert.Equal(1.5f, DataConvert.Word2Single(lw, hw));
            DataConvert.Double2Word(-2.25, out short w0, out short w1, out short w2, out short w3);
            Assert.Equal(-2.25, DataConvert.Word2Double(w0, w1, w2, w3));

            short bcd = 0, bin = 0;
            // For 1234 in decimal, the BCD form puts one digit in each nibble, which gives 0x1234.
            Assert.True(DataConvert.BIN2BCD((short)1234, ref bcd));
            Assert.Equal(0x1234, bcd);
            Assert.True(DataConvert.BCD2BIN(bcd, ref bin));
            Assert.Equal(1234, bin);

            var words = new short[3];
            // "ABC" fills two words with two characters each, so the call returns 2. The first
            // character goes in the low byte, which makes words[0] 0x4241 ('A' is 0x41 and 'B' is
            // 0x42).
            Assert.Equal(2, DataConvert.Ascii2Word("ABC", false, 0, ref words));
            Assert.Equal(0x4241, words[0]);
            // words[1] holds 'C' with a zero high byte and words[2] stays zero, yet the result is
            // exactly "ABC".
            Assert.Equal("ABC", DataConvert.Word2Ascii(words, false));
        }

        /// <summary>
        /// GZip 圧縮して解凍すると元の内容に戻る
        /// </summary>
        [Fact]
        public void GZipCompressAndExtract()
        {
            string src = TempFile(), gz = TempFile(), dst = TempFile();
            // 20000 repeated characters plus "end" compress well, so the compressed file must come
            // out under 20000 bytes.
            File.WriteAllText(src, new string('x', 20000) + "end");
            Assert.True(GZip.Compress(src, gz));
            Assert.True(new FileInfo(gz).Length < 20000);
            Assert.True(GZip.Extract(gz, dst));
            Assert.Equal(File.ReadAllText(src), File.ReadAllText(dst));
        }

        /// <summary>
        /// 不具合14,24：元ファイルが無い圧縮、gzip でないファイルの解凍に失敗しても、どのファイルも開いたままにならない
        /// </summary>
        [Fact]
        public void GZipFailureLeavesNoFileOpen()
        {
            string gz = TempFile(), bad = TempFile(), dst = TempFile();
            // The source path is a fresh temp name that was never written, so Compress must fail.
            Assert.False(GZip.Compress(TempFile(), gz));
            // These overwrites are the actual check: each one throws if the failed call left the
            // file open.
            File.WriteAllText(gz, "x");

            File.WriteAllText(bad, "not gzip data");
            Assert.False(GZip.Extract(bad, dst));
            File.WriteAllText(bad, "x");
            File.WriteAllText(dst, "x");
        }

        /// <summary>
        /// 新しい INI ファイルに書いて、別のインスタンスで読む
        /// </summary>
        [Fact]
        public void IniFileWriteThenRead()
        {
            string path = TempFile();
            var ini = new IniFileAccess(path);
            ini.SetValue("Sec", "Num", 42);
            ini.SetValue("Sec", "Name", "abc");
            Assert.True(ini.WriteFile());

            var ini2 = new IniFileAccess(path);
            Assert.Equal(42, ini2.GetValueInt("Sec", "Num", 0));
            Assert.Equal("abc", ini2.GetValueString("Sec", "Name", ""));
        }

        /// <summary>
        /// 不具合5：新しいファイルで SetValue した値を読み出しても消えず、WriteFile で書き出される
        /// </summary>
        [Fact]
        public void IniGettersKeepValuesSetBeforeAnyRead()
        {
            string path = TempFile();
            var ini = new IniFileAccess(path);
            ini.SetValue("Sec", "Num", 7);
            Assert.Equal(7, ini.GetValueInt("Sec", "Num", 0));
            // The key set before any read must also make its section show up in GetSectionNames.
            Assert.Equal(new[] { "Sec" }, ini.GetSectionNames());
            Assert.True(ini.WriteFile());
            Assert.Contains("Num=7", File.ReadAllText(path));
        }

        /// <summary>
        /// マウスホイール1目盛りで値が1増え、戻すと1減る
        /// </summary>
        [Fact]
        public void UpDownTextBoxStepsByWheel()
        {
            var box = new WheelBox { Text = "5" };
            // One notch of the wheel (SystemInformation.MouseWheelScrollDelta) steps 5 to 6. Two
            // notches back then step 6 to 4.
            box.Wheel(SystemInformation.MouseWheelScrollDelta);
            Assert.Equal("6", box.Text);
            box.Wheel(-2 * SystemInformation.MouseWheelScrollDelta);
            Assert.Equal("4", box.Text);
        }

        /// <summary>
        /// UnselectButton を実際にクリックしても、テキストボックスのフォーカスは移らない
        /// </summary>
        [Fact]
        public void UnselectButtonDoesNotTakeFocus()
        {
            using var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(50, 50) };
            var box = new TextBox();
            var btn = new UnselectButton { Top = 40 };
            int clicks = 0;
            btn.Click += (s, e) => clicks++;
            form.Controls.Add(box);
            form.Controls.Add(btn);
            form.Show();
            box.Focus();
            TestHelper.Pump(200);

            // The click is a real mouse click, so focus handling takes place the same way it does
            // for a user.
            ClickOn(btn);

            Assert.Equal(1, clicks);
            Assert.True(box.Focused);
        }

        /// <summary>
        /// 不具合1：InputAscii の OK ボタンで入力文字列が ResultText に入る
        /// </summary>
        [Fact]
        public void InputAsciiOkReturnsText()
        {
            using var dlg = new InputAscii("t", "xyz", 10);
            Assert.Equal(DialogResult.OK, EnterAndOk(dlg, "hello"));
            Assert.Equal("hello", dlg.ResultText);
        }

        /// <summary>
        /// 不具合15：InputAscii の記号ボタン（+ % ~ ( {）はその文字を入力し、キー操作にならない
        /// </summary>
        [Fact]
        public void InputAsciiSymbolButtonsTypeTheSymbol()
        {
            using var dlg = new InputAscii("t", "", 10);
            Show(dlg);
            // The shift button goes first; the five symbol buttons clicked after it must type
            // "+%~({" in order.
            ClickOn(Find(dlg, "btnShiftL"));
            foreach (var name in new[] { "btnChar41", "btnChar31", "btnChar37", "btnChar34", "btnChar40" })
            {
                ClickOn(Find(dlg, name));
            }
            Assert.Equal("+%~({", Find(dlg, "txtInput").Text);
            // DialogResult None shows that none of those clicks closed the dialog.
            Assert.Equal(DialogResult.None, dlg.DialogResult);
        }

        /// <summary>
        /// InputFloat の OK で入力値が Result に入る
        /// </summary>
        [Fact]
        public void InputFloatOkReturnsResult()
        {
            using var dlg = new InputFloat("t", 1.0, -10.0, 10.0);
            Assert.Equal(DialogResult.OK, EnterAndOk(dlg, "2.5"));
            Assert.Equal(2.5, dlg.Result);
        }

        /// <summary>
        /// InputInteger の OK で入力値が Result に入る（10進と16進）
        /// </summary>
        [Fact]
        public void InputIntegerOkReturnsResultDecAndHex()
        {
            using var dec = new InputInteger("t", 1, 0, 1000);
            Assert.Equal(DialogResult.OK, EnterAndOk(dec, "123"));
            Assert.Equal(123, dec.Result);

            using var hex = new InputInteger("t", (ushort)1, (ushort)0, (ushort)0xFFFF, InputInteger.LimitType.OnlyHEX);
            Assert.Equal(DialogResult.OK, EnterAndOk(hex, "ABCD"));
            Assert.Equal((ushort)0xABCD, hex.Result);
        }

        /// <summary>
        /// 不具合2：現在値が0のとき、そのまま OK で閉じて Result が0になる
        /// </summary>
        [Fact]
        public void InputDialogsAcceptCurrentZero()
        {
            using var idlg = new InputInteger("t", 0, 0, 100);
            Assert.Equal(DialogResult.OK, PressOk(idlg));
            Assert.Equal(0, idlg.Result);

            using var fdlg = new InputFloat("t", 0f, -1f, 1f);
            Assert.Equal(DialogResult.OK, PressOk(fdlg));
            Assert.Equal(0f, fdlg.Result);
        }

        /// <summary>
        /// 不具合3：InputFloat の +/- と E のキーが使え、+/- は最小値が負のときだけ有効
        /// </summary>
        [Fact]
        public void InputFloatSignAndExpKeys()
        {
            using var dlg = new InputFloat("t", 1.5, -10.0, 10.0);
            Show(dlg);
            var box = (TextBox)Find(dlg, "txtInput");
            // The caret is moved to the end before each button click, and the result is checked
            // after it.
            box.SelectionStart = box.Text.Length;
            ClickOn(Find(dlg, "btnSign"));
            Assert.Equal("-1.5", box.Text);
            box.SelectionStart = box.Text.Length;
            ClickOn(Find(dlg, "btnExp"));
            Assert.Equal("-1.5E", box.Text);

            using var pos = new InputFloat("t", 1.5, 0.0, 10.0);
            // With a minimum of 0.0, the sign button must be disabled.
            Assert.False(Find(pos, "btnSign").Enabled);
        }

        /// <summary>
        /// 不具合4：short の InputInteger をキャンセルすると Result は short の現在値
        /// </summary>
        [Fact]
        public void InputIntegerShortCancelKeepsCurrent()
        {
            using var dlg = new InputInteger("t", (short)0, (short)0, (short)10);
            Show(dlg);
            ClickOn(Find(dlg, "btnCancel"));
            Assert.Equal(DialogResult.Cancel, dlg.DialogResult);
            // Result is cast back to short to compare it with the short current value passed in.
            Assert.Equal((short)0, (short)dlg.Result);
        }

        /// <summary>
        /// 不具合16：short の負値を入れて10進⇔16進を切り替えると、同じ値の表示になり OK でその値が返る
        /// </summary>
        [Fact]
        public void InputIntegerRadixSwitchKeepsNegativeValue()
        {
            using var dlg = new InputInteger("t", (short)0, (short)-100, (short)100);
            Show(dlg);
            var box = Find(dlg, "txtInput");
            box.Text = "-5";
            ClickOn(Find(dlg, "rdoHex"));
            // -5 as a 16-bit two's-complement value is 0xFFFB, so the hex view shows FFFB.
            Assert.Equal("FFFB", box.Text);
            ClickOn(Find(dlg, "rdoDec"));
            Assert.Equal("-5", box.Text);
            ClickOn(Find(dlg, "rdoHex"));
            // The dialog is closed while it shows hex, and Result must still be the signed short
            // -5.
            Assert.Equal(DialogResult.OK, PressOk(dlg));
            Assert.Equal((short)-5, dlg.Result);
        }

        /// <summary>
        /// Makes the protected OnMouseWheel callable, so a wheel delta can be fed in without a real
        /// mouse.
        /// </summary>
        private class WheelBox : UpDownTextBox
        {
            public void Wheel(int delta) => OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta));
        }

        /// <summary>
        /// A GUID in the name keeps every call's path unique inside the temp folder.
        /// </summary>
        private static string TempFile() => Path.Combine(Path.GetTempPath(), "CommonLibTests." + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Searches child controls recursively; indexing [0] throws when no control has that name.
        /// </summary>
        private static Control Find(Form dlg, string name) => dlg.Controls.Find(name, true)[0];

        /// <summary>
        /// A manual position at a known spot keeps the click coordinates on screen. The form's
        /// Handle is passed to xdotool as the window to focus.
        /// </summary>
        private static void Show(Form dlg)
        {
            dlg.StartPosition = FormStartPosition.Manual;
            dlg.Location = new Point(50, 50);
            dlg.Show();
            TestHelper.Pump(200);
            TestHelper.Xdotool("windowfocus --sync " + dlg.Handle.ToInt64());
            TestHelper.Pump(200);
        }

        /// <summary>
        /// 入力欄に文字列を入れて OK ボタンを押す
        /// </summary>
        private static DialogResult EnterAndOk(Form dlg, string text)
        {
            Show(dlg);
            Find(dlg, "txtInput").Text = text;
            return PressOk(dlg);
        }

        private static DialogResult PressOk(Form dlg)
        {
            // Shows the dialog only when it is not already visible, so this works both after
            // EnterAndOk and on its own.
            if (!dlg.Visible) Show(dlg);
            ClickOn(Find(dlg, "btnOK"));
            return dlg.DialogResult;
        }

        /// <summary>
        /// コントロールの中央を実際にマウスでクリックする（xdotool）
        /// </summary>
        private static void ClickOn(Control c)
        {
            // The control's centre is converted to screen coordinates because xdotool moves the
            // pointer in screen space; click 1 is the left button.
            var p = c.PointToScreen(new Point(c.Width / 2, c.Height / 2));
            TestHelper.Xdotool("mousemove --sync " + p.X + " " + p.Y + " click 1");
            TestHelper.Pump(300);
        }
    }
}
