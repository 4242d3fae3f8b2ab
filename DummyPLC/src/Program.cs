/*
 * Entry point: loads device memory from DummyPLC.mem beside the executable and runs MainForm until
 * it closes. FinalizeProcess then saves the memory back to the same path.
 */
namespace DummyPLC
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    internal static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        private static void Main()
        {
            //デバイスメモリは実行ファイルと同じ場所に圧縮保存する
            string path=Path.Combine(Application.StartupPath,"DummyPLC.mem");

            PLCMemory.InitializeProcess(path);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
            // Reached only after Application.Run returns, which happens when the main form has
            // closed.
            PLCMemory.FinalizeProcess(path);
        }
    }
}
