/*
 * Opens an integer dialog, a float dialog and a text dialog in turn and prints each result to the
 * console. Each value is set under section Example of an INI file beside the executable. WriteFile
 * at the end writes the file and the program prints its path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CommonLib;

namespace CommonLibExample
{
    /// <summary>
    /// CommonLib の使用例：入力ダイアログを順に開き、結果を表示して実行ファイルと同じ場所のINIファイルに保存する
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var ini = new IniFileAccess(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonLibExample.ini"));

            using (var dlg = new InputInteger("整数を入力", 0, -1000, 1000))
            {
                dlg.ShowDialog();
                Console.WriteLine("InputInteger: " + dlg.Result);
                // The integer is printed through Result but stored through ResultToINT32.
                ini.SetValue("Example", "Integer", dlg.ResultToINT32);
            }
            using (var dlg = new InputFloat("実数を入力", 0.0, -100.0, 100.0))
            {
                dlg.ShowDialog();
                Console.WriteLine("InputFloat: " + dlg.Result);
                // The float is stored as text through ToString.
                ini.SetValue("Example", "Float", dlg.Result.ToString());
            }
            using (var dlg = new InputAscii("文字列を入力", "abc", 16))
            {
                // キャンセル時は ResultText が null なので現在値を保存する
                string text = dlg.ShowDialog() == DialogResult.OK ? dlg.ResultText : "abc";
                Console.WriteLine("InputAscii: " + text);
                ini.SetValue("Example", "Ascii", text);
            }

            ini.WriteFile();
            Console.WriteLine("保存: " + ini.FilePath);
        }
    }
}
