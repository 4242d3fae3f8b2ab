/*
 * Gives the SLMP tests their shared plumbing. Ensure sets up the process-wide device memory once,
 * Hex and ToHex convert between spaced hex text and bytes, and Send and SendAscii push one frame
 * through CheckRecvData and format its reply. Pump and Xdotool serve screen-level tests by
 * handling window messages and running real input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DummyPLC;
using Xunit;

// WinForms と共有メモリ（PLCMemory）はプロセスで1つなので、テストは順に実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DummyPLC.Tests
{
    /// <summary>
    /// テスト共通：デバイスメモリの初期化、電文の変換、画面のメッセージ処理
    /// </summary>
    public static class TestHelper
    {
        /// <summary>
        /// Static, so it is set once per process; test parallelization is turned off above, which
        /// keeps two tests from racing here.
        /// </summary>
        private static bool _fInit;

        /// <summary>
        /// プロセスで1回だけ PLCMemory.InitializeProcess を行う
        /// </summary>
        public static void Ensure()
        {
            if (!_fInit)
            {
                // A new GUID in the file name gives each test run its own memory file in the temp
                // folder.
                PLCMemory.InitializeProcess(Path.Combine(Path.GetTempPath(), "DummyPLC.Tests." + Guid.NewGuid().ToString("N") + ".mem"));
                _fInit = true;
            }
        }

        /// <summary>
        /// "50 00 00 FF" 形式の16進文字列をバイト列にする
        /// </summary>
        public static byte[] Hex(string hex)
        {
            hex = hex.Replace(" ", "");
            // The length is halved with integer division, so a trailing odd digit is dropped.
            var b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return b;
        }

        /// <summary>
        /// 応答の先頭 slen バイトを "D0 00 …" 形式にする
        /// </summary>
        public static string ToHex(byte[]? dat, int slen)
        {
            // A null reply becomes an empty string, so an assertion shows a mismatch rather than
            // throwing.
            return dat == null ? "" : BitConverter.ToString(dat, 0, slen).Replace("-", " ");
        }

        /// <summary>
        /// 擬似PLCに1電文を渡し、応答を "D0 00 …" 形式で返す
        /// </summary>
        public static string Send(PLCImitation plc, string hex, bool fErr = false)
        {
            Ensure();
            var rdat = Hex(hex);
            // CheckRecvData returns the reply buffer and sets slen to the valid length. Only the
            // first slen bytes are formatted, so any bytes beyond that length are ignored.
            var sdat = plc.CheckRecvData(rdat, rdat.Length, out int slen, out _, fErr);
            return ToHex(sdat, slen);
        }

        /// <summary>
        /// 擬似PLCにAscii電文を渡し、応答を文字列で返す
        /// </summary>
        public static string SendAscii(PLCImitation plc, string text, bool fErr = false)
        {
            Ensure();
            var rdat = Encoding.ASCII.GetBytes(text);
            var sdat = plc.CheckRecvData(rdat, rdat.Length, out int slen, out _, fErr);
            // Decoded as ASCII so a reply compares directly with the expected text.
            return sdat == null ? "" : Encoding.ASCII.GetString(sdat, 0, slen);
        }

        /// <summary>
        /// 指定時間、画面のメッセージを処理する
        /// </summary>
        public static void Pump(int ms)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            // Messages are handled every 10 ms until the deadline, so the real wait can run up to
            // one step past ms.
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// xdotool で実際のキー入力やクリックを送る
        /// </summary>
        public static void Xdotool(string args)
        {
            using var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false });
            // Blocks until xdotool exits, so the input has been sent before the caller goes on.
            p!.WaitForExit();
        }
    }
}
