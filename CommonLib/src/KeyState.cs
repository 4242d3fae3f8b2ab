using System.Windows.Forms;

namespace CommonLib
{
    /// <summary>
    /// 修飾キーの押下状態を取得する
    /// </summary>
    public static class KeyState
    {
        /// <summary>
        /// Ctrlキーが押されているか否か
        /// </summary>
        /// <returns>true=押されている, false=押されていない</returns>
        public static bool IsCtrl()
        {
            return (Control.ModifierKeys & Keys.Control) == Keys.Control;
        }

        /// <summary>
        /// Shiftキーが押されているか否か
        /// </summary>
        /// <returns>true=押されている, false=押されていない</returns>
        public static bool IsShift()
        {
            return (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
        }
    }
}
