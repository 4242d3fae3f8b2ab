/*
 * Drives PLC_IFins directly through TestHelper.Send, which takes a request as space-separated hex
 * and returns the reply in the same form. UDP tests add request header H to each body and expect
 * reply header R followed by the command code and end code. TCP tests first run the node address
 * exchange, then wrap the same frames in FINS/TCP headers. Every instance uses memory slot 2.
 */
using System.Net;
using DummyPLC;
using Xunit;

namespace DummyPLC.Tests
{
    /// <summary>
    /// OMRON FINS（PLC_IFins, FinsDev）の試験
    /// </summary>
    public class FinsTests
    {
        private const string H = "80 00 02 00 01 00 00 0A 00 01 ";   // UDP要求ヘッダ
        private const string R = "C0 00 01 00 0A 00 00 01 00 01 ";   // UDP応答ヘッダ
        /// <summary>
        /// End code of a successful reply.
        /// </summary>
        private const string OK = "00 00";

        private static PLC_IFins Udp()
        {
            return new PLC_IFins { IsUdp = true, Index = 2 };
        }

        private static PLC_IFins Tcp()
        {
            var plc = new PLC_IFins
            {
                IsUdp = false,
                Index = 2,
                LocalIP = new IPEndPoint(IPAddress.Parse("10.0.0.5"), 9600),
                RemoteIP = new IPEndPoint(IPAddress.Parse("10.0.0.7"), 5000)
            };
            // Mirrors AcceptLoop, which clears the node flag on every new connection before any
            // request arrives.
            plc.ClearNodeFlag();
            return plc;
        }

        private static string Send(PLC_IFins plc, string body, bool fErr = false)
        {
            return TestHelper.Send(plc, H + body, fErr);
        }

        /// <summary>
        /// Writes two words at DM address 0x0064 (100), bit 00, then reads the same two words back:
        /// 12 34 AB CD.
        /// </summary>
        [Fact]
        public void UdpWordWriteRead()
        {
            var plc = Udp();
            Assert.Equal(R + "01 02 " + OK, Send(plc, "01 02 82 00 64 00 00 02 12 34 AB CD"));
            Assert.Equal(R + "01 01 " + OK + " 12 34 AB CD", Send(plc, "01 01 82 00 64 00 00 02"));
        }

        /// <summary>
        /// Bit access at CIO address 0x0BB8 (3000), bit 15, with a count of 3: the bits written are
        /// read back as 01 00 01.
        /// </summary>
        [Fact]
        public void UdpCioBitWriteRead()
        {
            var plc = Udp();
            Assert.Equal(R + "01 02 " + OK, Send(plc, "01 02 30 0B B8 0F 00 03 01 00 01"));
            Assert.Equal(R + "01 01 " + OK + " 01 00 01", Send(plc, "01 01 30 0B B8 0F 00 03"));
        }

        /// <summary>
        /// Writes 1234 at DM 300 and 0002 at word 3 of area B2, then a multiple read asks for the
        /// word at DM 300 and bit 1 of that word 3. Each item comes back after its area code, and
        /// bit 1 of 0x0002 is set, so the second item reads 01.
        /// </summary>
        [Fact]
        public void UdpMultipleRead()
        {
            var plc = Udp();
            Send(plc, "01 02 82 01 2C 00 00 01 12 34");
            Send(plc, "01 02 B2 00 03 00 00 01 00 02");
            Assert.Equal(R + "01 04 " + OK + " 82 12 34 32 01", Send(plc, "01 04 82 01 2C 00 32 00 03 01"));
        }

        /// <summary>
        /// After the node exchange, the reply's last two 4-byte values are 7 and 5, the final
        /// octets of RemoteIP and LocalIP.
        /// </summary>
        [Fact]
        public void TcpNodeAddressThenWriteRead()
        {
            var plc = Tcp();
            const string node = "46 49 4E 53 00 00 00 0C 00 00 00 00 00 00 00 00 00 00 00 00";
            Assert.Equal("46 49 4E 53 00 00 00 10 00 00 00 01 00 00 00 00 00 00 00 07 00 00 00 05",
                         TestHelper.Send(plc, node));
            const string th = "46 49 4E 53 00 00 00 ";
            const string tr = "46 49 4E 53 00 00 00 {0} 00 00 00 02 00 00 00 00 " + R;
            // The length field counts the bytes after it: the write request has 8 + 10 + 10 = 28
            // (0x1C), and its reply has 8 + 10 + 4 = 22 (0x16). The read reply carries 2 data
            // bytes more, so its length is 24 (0x18).
            Assert.Equal(string.Format(tr, "16") + "01 02 " + OK,
                         TestHelper.Send(plc, th + "1C 00 00 00 02 00 00 00 00 " + H + "01 02 82 01 90 00 00 01 56 78"));
            Assert.Equal(string.Format(tr, "18") + "01 01 " + OK + " 56 78",
                         TestHelper.Send(plc, th + "1A 00 00 00 02 00 00 00 00 " + H + "01 01 82 01 90 00 00 01"));
        }

        /// <summary>
        /// RemakeDevice adds the offset to the number. RemakeDeviceWord steps W10.3 by one word and
        /// keeps bit 3. AdjustWordDevice turns T17 into T16.
        /// </summary>
        [Fact]
        public void DeviceNames()
        {
            var plc = Udp();
            Assert.Equal("D105", plc.RemakeDevice("D100", 5));
            Assert.Equal("W11.3", plc.RemakeDeviceWord("W10.3", 1));
            Assert.Equal("T16", plc.AdjustWordDevice("T17"));
        }

        /// <summary>
        /// An unknown command gets its own end code. With fErr set, a valid read gets 11 0C instead
        /// of 00 00.
        /// </summary>
        [Fact]
        public void ErrorAndFErr()
        {
            var plc = Udp();
            Assert.Equal(R + "05 01 04 01", Send(plc, "05 01"));
            Assert.Equal(R + "01 01 11 0C", Send(plc, "01 01 82 00 64 00 00 01", true));
        }

        // 1. DM と AR が他のエリア（Cフラグ、TN）に重ならない
        [Fact]
        public void DmAndArUseOwnMemory()
        {
            var plc = Udp();
            Send(plc, "01 02 09 80 00 00 00 01 00");            // C0 = OFF
            Send(plc, "01 02 89 00 00 00 00 01 00 00");         // TN0 = 0
            Send(plc, "01 02 82 00 00 00 00 01 00 01");         // D0 = 1
            Send(plc, "01 02 B3 00 00 00 00 01 11 11");         // A0 = 1111h
            // Each read must return what was written to its own area, so D0 = 1 must not show up
            // in the C flag or in TN.
            Assert.Equal(R + "01 01 " + OK + " 00", Send(plc, "01 01 09 80 00 00 00 01"));
            Assert.Equal(R + "01 01 " + OK + " 00 00", Send(plc, "01 01 89 00 00 00 00 01"));
            Assert.Equal(R + "01 01 " + OK + " 01", Send(plc, "01 01 02 00 00 00 00 01"));
            Assert.Equal(R + "01 01 " + OK + " 11 11", Send(plc, "01 01 B3 00 00 00 00 01"));
        }

        // 2. FINS/TCP の複数読出の長さに終了コードを含む
        [Fact]
        public void TcpMultipleReadLength()
        {
            var plc = Tcp();
            var res = TestHelper.Send(plc, "46 49 4E 53 00 00 00 1C 00 00 00 02 00 00 00 00 " + H + "01 04 82 01 2C 00 32 00 03 01");
            Assert.StartsWith("46 49 4E 53 00 00 00 1B ", res);
            // n bytes printed as hex pairs joined by spaces take 3n - 1 characters, so (Length +
            // 1) / 3 = n. Here n must be 8 + 27 = 35: the length field 0x1B counts every byte
            // after the first 8.
            Assert.Equal(8 + 0x1B, (res.Length + 1) / 3);
        }

        // 3. エリアの末尾の次は範囲外（T/Cフラグは最後のフラグで判定）
        [Fact]
        public void OnePastEndIsRejected()
        {
            var plc = Udp();
            // Word 0x17FF (6143) is accepted and 0x1800 (6144) is refused with 11 02.
            Assert.Equal(R + "01 02 " + OK, Send(plc, "01 02 B0 17 FF 00 00 01 00 00"));
            Assert.Equal(R + "01 02 11 02", Send(plc, "01 02 B0 18 00 00 00 01 00 00"));
            Assert.Equal(R + "01 01 11 02", Send(plc, "01 01 09 10 00 00 00 01"));
            // Ten flags from 0x0FFA (4090) run up to 4099, past 4095, so the read and the write
            // are both refused even though the first flag is in range.
            Assert.Equal(R + "01 01 11 02", Send(plc, "01 01 09 0F FA 00 00 0A"));
            Assert.Equal(R + "01 02 11 02", Send(plc, "01 02 09 0F FA 00 00 0A 00 00 00 00 00 00 00 00 00 00"));
        }

        // 4. ワード内ビットは自分のワードに合わせる
        [Fact]
        public void AdjustWordDeviceKeepsWord()
        {
            var plc = Udp();
            Assert.Equal("D100.0", plc.AdjustWordDevice("D100.5"));
            Assert.Equal("D0.0", plc.AdjustWordDevice("D0.5"));
        }

        // 5. DEV_WORD_C は CN
        [Fact]
        public void RemakeDeviceWordCIsCN()
        {
            // The static form turns the counter word type and number 7 into "CN7".
            Assert.Equal("CN7", FinsDev.RemakeDevice(FinsDev.DEV_WORD_C, 7));
        }
    }
}
