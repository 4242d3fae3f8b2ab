/*
 * Tests MainForm end to end: each test shows the form, fills the ComSetting control and clicks the
 * start button, then talks to the server over real loopback sockets. Exchange sends one hex frame
 * and turns one Receive into hex, and the 5-second receive timeout makes a missing reply fail
 * instead of hanging. Besides MC and FINS traffic, the tests cover the log list and log file, the
 * error flag, refusal of an invalid setting, and persistence of memory across processes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using DummyPLC;
using Xunit;

namespace DummyPLC.Tests
{
    /// <summary>
    /// MainForm：設定した通信プロトコルで待ち受け、実際のソケットで応答する
    /// </summary>
    public class MainFormTests
    {
        /// <summary>
        /// Batch write of D100 to D101 (1234h, ABCDh). MC_READ reads the same 2 words back.
        /// </summary>
        private const string MC_WRITE = "50 00 00 FF FF 03 00 10 00 10 00 01 14 00 00 64 00 00 A8 02 00 34 12 CD AB";
        private const string MC_READ = "50 00 00 FF FF 03 00 0C 00 10 00 01 04 00 00 64 00 00 A8 02 00";

        /// <summary>
        /// 画面を表示し、設定してから開始ボタンを押す
        /// </summary>
        private static MainForm Start(int protocol, bool udp, bool ascii, int port, bool error = false)
        {
            TestHelper.Ensure();
            var form = new MainForm();
            form.Show();
            var setting = (ComSetting)form.Controls.Find("comSetting", true)[0];
            setting.Protocol = protocol;
            setting.IsUdp = udp;
            setting.IsAscii = ascii;
            setting.PortNumber = port;
            setting.HasError = error;
            ((Button)form.Controls.Find("btnStart", true)[0]).PerformClick();
            return form;
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free port, which is released again so the form
        /// can listen on it.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string Exchange(Socket sock, string hex)
        {
            sock.Send(TestHelper.Hex(hex));
            var buf = new byte[1024];
            int len = sock.Receive(buf);
            return TestHelper.ToHex(buf, len);
        }

        private static Socket Connect(int port)
        {
            var sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 5000 };
            sock.Connect(IPAddress.Loopback, port);
            return sock;
        }

        [Fact]
        public void TcpMcBinaryWriteThenRead()
        {
            int port = FreePort();
            using var form = Start(ComSetting.PRTCL_MC3E, false, false, port);
            // 動作中にログ保存をオンにすると、以降のやり取りがポート毎のファイルに残る
            ((ComSetting)form.Controls.Find("comSetting", true)[0]).IsLogging = true;
            string log = Path.Combine(Application.StartupPath, $"DummyPLC_{port}.log");
            using (var sock = Connect(port))
            {
                Assert.Equal("D0 00 00 FF FF 03 00 02 00 00 00", Exchange(sock, MC_WRITE));
                Assert.Equal("D0 00 00 FF FF 03 00 06 00 00 00 34 12 CD AB", Exchange(sock, MC_READ));
            }
            // Processes pending window messages so the log entries reach the list box before it is
            // counted.
            TestHelper.Pump(200);
            // One list entry per request and reply pair.
            Assert.Equal(2, ((ListBox)form.Controls.Find("lstLog", true)[0]).Items.Count);
            // The log file holds each exchange as "R:" request then "S:" reply.
            Assert.Contains("R:" + MC_READ + " S:D0 00 00 FF FF 03 00 06 00 00 00 34 12 CD AB", File.ReadAllText(log));
            File.Delete(log);
            form.Close();
        }

        [Fact]
        public void UdpFinsWriteThenRead()
        {
            int port = FreePort();
            using var form = Start(ComSetting.PRTCL_FINS, true, false, port);
            using (var udp = new UdpClient())
            {
                udp.Client.ReceiveTimeout = 5000;
                udp.Connect(IPAddress.Loopback, port);
                IPEndPoint? from = null;
                // FINS memory area write (01 02) of 2 words to area 82h at address 0064h, bit 00.
                var w = TestHelper.Hex("80 00 02 00 01 00 00 0A 00 01 01 02 82 00 64 00 00 02 12 34 AB CD");
                udp.Send(w, w.Length);
                // Only the first 14 bytes are converted, so the check ends at the echoed command
                // 01 02 and end code 00 00.
                Assert.EndsWith("01 02 00 00", TestHelper.ToHex(udp.Receive(ref from), 14));
                var r = TestHelper.Hex("80 00 02 00 01 00 00 0A 00 01 01 01 82 00 64 00 00 02");
                udp.Send(r, r.Length);
                var res = udp.Receive(ref from);
                // The read reply carries the words big-endian, as they were sent.
                Assert.EndsWith("01 01 00 00 12 34 AB CD", TestHelper.ToHex(res, res.Length));
            }
            form.Close();
        }

        [Fact]
        public void TcpFinsNodeAddressExchange()
        {
            int port = FreePort();
            using var form = Start(ComSetting.PRTCL_FINS, false, false, port);
            // 接続毎にノードアドレス交換をやり直せる
            for (int i = 0; i < 2; i++)
            {
                using var sock = Connect(port);
                // 応答はコマンド1、クライアントとサーバのノード番号（127.0.0.1 なので共に1）
                Assert.Equal("46 49 4E 53 00 00 00 10 00 00 00 01 00 00 00 00 00 00 00 01 00 00 00 01",
                             Exchange(sock, "46 49 4E 53 00 00 00 0C 00 00 00 00 00 00 00 00 00 00 00 00"));
            }
            form.Close();
        }

        [Fact]
        public void HasErrorAnswersWithErrorEndCode()
        {
            int port = FreePort();
            using var form = Start(ComSetting.PRTCL_MC3E, false, false, port, error: true);
            using (var sock = Connect(port))
            {
                var res = Exchange(sock, MC_READ);
                Assert.StartsWith("D0 00 00 FF FF 03 00", res);
                // In spaced hex each byte takes 3 characters, so bytes 9 and 10, the end code
                // after the 2-byte length, start at character 27 and span 5 characters.
                Assert.NotEqual("00 00", res.Substring(27, 5));
            }
            form.Close();
        }

        [Fact]
        public void InvalidSettingStartsNothing()
        {
            int port = FreePort();
            // 警告メッセージを閉じる
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (!(f is MainForm))
                    {
                        f.Close();
                        return;
                    }
                }
            };
            timer.Start();
            // FINS with ASCII enabled is the invalid combination here.
            using var form = Start(ComSetting.PRTCL_FINS, false, true, port);
            timer.Dispose();
            var sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Nothing listens on the port, so the connect must fail.
            Assert.Throws<SocketException>(() => sock.Connect(IPAddress.Loopback, port));
            sock.Close();
            // The button keeps its start caption, showing the server never entered the running
            // state.
            Assert.Equal("開始", ((Button)form.Controls.Find("btnStart", true)[0]).Text);
            form.Close();
        }

        /// <summary>
        /// 書き込んだ値は FinalizeProcess で保存され、次のプロセスの InitializeProcess で復元される
        /// （Mono の名前付き共有メモリはプロセス毎なので、プログラムの起動2回を別プロセスで行う）
        /// </summary>
        [Fact]
        public void MemoryIsRestoredInNextProcess()
        {
            // A unique file name under the temp directory keeps runs from reading each other's
            // saved memory.
            string path = Path.Combine(Path.GetTempPath(), "DummyPLC.Tests.restore." + Guid.NewGuid().ToString("N") + ".mem");
            // The first process writes 5A5Ah to Index 3 and saves on FinalizeProcess. The second
            // only loads and prints the word.
            RunProcess($"DummyPLC.PLCMemory.InitializeProcess(@\"{path}\"); DummyPLC.PLCMemory.WriteMemory(3, 123456L, (short)0x5A5A); DummyPLC.PLCMemory.FinalizeProcess(@\"{path}\");");
            string read = RunProcess($"DummyPLC.PLCMemory.InitializeProcess(@\"{path}\"); System.Console.Write(DummyPLC.PLCMemory.ReadMemoryINT16(3, 123456L));");
            File.Delete(path);
            // 5A5Ah is 23130 in decimal.
            Assert.Equal("23130", read.Trim());
        }

        /// <summary>
        /// Runs a C# snippet in the Mono "csharp" shell with DummyPLC.exe referenced, and returns
        /// its standard output. Double quotes in the snippet are escaped to survive the command
        /// line.
        /// </summary>
        private static string RunProcess(string code)
        {
            var psi = new ProcessStartInfo("csharp", $"-r:\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DummyPLC.exe")}\" -e \"{code.Replace("\"", "\\\"")}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using var p = Process.Start(psi)!;
            // Output is read to the end before WaitForExit, so a full output pipe cannot leave
            // both sides waiting.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }
}
