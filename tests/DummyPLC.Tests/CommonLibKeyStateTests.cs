/*
 * Checks UpDownTextBox against real keyboard input: xdotool presses Ctrl+Shift+Up on a shown form,
 * and the text is expected to step from 5 to 6. Control.ModifierKeys, which KeyState reads,
 * reports the actual key state, so the keys go through xdotool instead of calling the handlers
 * directly.
 */
using System.Windows.Forms;
using CommonLib;
using Xunit;

namespace DummyPLC.Tests
{
    public class CommonLibKeyStateTests
    {
        /// <summary>
        /// Ctrl+Shift+↑ を実際のキー入力（xdotool）で送ると UpDownTextBox が 5→6 になる
        /// </summary>
        [Fact]
        public void CtrlShiftUpStepsUpDownTextBox()
        {
            using var form = new Form();
            var box = new UpDownTextBox { Text = "5" };
            form.Controls.Add(box);
            form.Show();
            form.Activate();
            box.Focus();
            // Puts the caret after the single digit before the key press.
            box.SelectionStart = 1;
            TestHelper.Pump(300);

            // windowfocus --sync waits until the window has focus, so the key press that follows
            // reaches this form.
            TestHelper.Xdotool("windowfocus --sync " + form.Handle.ToInt64());
            TestHelper.Pump(200);
            TestHelper.Xdotool("key ctrl+shift+Up");
            TestHelper.Pump(500);

            Assert.Equal("6", box.Text);
        }
    }
}
