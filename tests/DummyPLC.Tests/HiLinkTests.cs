/*
 * Tests PLC_IHiLink with ASCII commands through TestHelper.SendAscii. Each command ends in CR, and
 * each reply is checked in full, CRLF included. Every instance uses memory slot 3. The tests cover
 * word and relay reads and writes, timer and counter replies, the .S .H .D .L .U suffixes, device
 * name conversion, range limits and the E-coded error replies.
 */
using DummyPLC;
using Xunit;

namespace DummyPLC.Tests
{
    /// <summary>
    /// 上位リンク（PLC_IHiLink / KVDev）のテスト。メモリはスロット3を使う
    /// </summary>
    public class HiLinkTests
    {
        private static PLC_IHiLink Plc()
        {
            TestHelper.Ensure();
            return new PLC_IHiLink { Index = 3 };
        }

        private static string Cmd(PLC_IHiLink plc, string cmd, bool fErr = false)
        {
            return TestHelper.SendAscii(plc, cmd + "\r", fErr);
        }

        /// <summary>
        /// RD and RDS replies are five-digit decimal values joined by spaces; WRS, RDS, WRE and RDE
        /// take a count after the device.
        /// </summary>
        [Fact]
        public void WordWriteRead()
        {
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WR DM100 1234"));
            Assert.Equal("01234\r\n", Cmd(plc, "RD DM100"));
            Assert.Equal("OK\r\n", Cmd(plc, "WRS DM101 2 7 8"));
            Assert.Equal("00007 00008\r\n", Cmd(plc, "RDS DM101 2"));
            Assert.Equal("OK\r\n", Cmd(plc, "WRE DM103 1 9"));
            Assert.Equal("00009\r\n", Cmd(plc, "RDE DM103 1"));
        }

        /// <summary>
        /// .S writes and reads signed values, so -5 reads back as "-00005"; .H uses four hex
        /// digits.
        /// </summary>
        [Fact]
        public void SignedAndHexSuffix()
        {
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WR DM110.S -5"));
            Assert.Equal("-00005\r\n", Cmd(plc, "RD DM110.S"));
            Assert.Equal("OK\r\n", Cmd(plc, "WR DM111.H 1A2B"));
            Assert.Equal("1A2B\r\n", Cmd(plc, "RD DM111.H"));
        }

        /// <summary>
        /// The relay number's last two digits are the bit, so four points from R1514 cover R1514,
        /// R1515, R1600 and R1601.
        /// </summary>
        [Fact]
        public void RelayBlockWriteRead()
        {
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WRS R1514 4 1 1 0 1"));
            Assert.Equal("1 1 0 1\r\n", Cmd(plc, "RDS R1514 4"));
        }

        /// <summary>
        /// TS7 sets 500 and T7 sets 300, and RD T7 answers a contact field first, then the current
        /// value 300, then the set value 500, as ten-digit numbers.
        /// </summary>
        [Fact]
        public void TimerRead()
        {
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WR TS7 500"));
            Assert.Equal("OK\r\n", Cmd(plc, "WR T7 300"));
            Assert.Equal("0 0000000300 0000000500\r\n", Cmd(plc, "RD T7"));
        }

        /// <summary>
        /// In R1514, 15 is the word and 14 the bit: adding 3 points moves on to R1601, adding a
        /// word keeps the bit (R1614), and the word itself is R1500. B1F is hex 31, which is bit 15
        /// of the second word, so the mask is 1 &lt;&lt; 15 and the offset is the area's base plus
        /// 4.
        /// </summary>
        [Fact]
        public void DeviceNames()
        {
            var plc = Plc();
            Assert.True(plc.SeparateDevice("DM100", out int typ, out int num, out int bit));
            Assert.Equal((6, 100, -1), (typ, num, bit));
            Assert.Equal("R1601", plc.RemakeDevice("R1514", 3));
            Assert.Equal("R1614", plc.RemakeDeviceWord("R1514", 1));
            Assert.Equal("R1500", plc.AdjustWordDevice("R1514"));
            Assert.True(plc.GetMemoryIndex("B1F", out long ofs, out int mask));
            Assert.Equal((KVDev.GetMemoryOffset()[1] + 4, 1 << 15), (ofs, mask));
        }

        /// <summary>
        /// Out-of-range and unknown devices get E0 and an unknown command gets E1; with fErr set, a
        /// read gets E1 and a write gets E4.
        /// </summary>
        [Fact]
        public void ErrorReplies()
        {
            var plc = Plc();
            Assert.Equal("E0\r\n", Cmd(plc, "RD DM70000"));
            Assert.Equal("E0\r\n", Cmd(plc, "RD Q1"));
            Assert.Equal("E1\r\n", Cmd(plc, "XX DM1"));
            Assert.Equal("E1\r\n", Cmd(plc, "RD DM1", true));
            Assert.Equal("E4\r\n", Cmd(plc, "WR DM1000 1", true));
        }

        // 点数のないブロック読出・書込は E1
        [Fact]
        public void BlockCommandWithoutCountIsE1()
        {
            var plc = Plc();
            Assert.Equal("E1\r\n", Cmd(plc, "RDS DM0"));
            Assert.Equal("E1\r\n", Cmd(plc, "WRS DM0"));
        }

        // 1: 複数点の .D/.L はワードデバイスで1点2ワード進む
        [Fact]
        public void DoubleWordBlockStepsTwoWords()
        {
            // .D values 1 and 2 take two words each, low word first, so DM200 to DM203 read as 1,
            // 0, 2, 0.
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WRS DM200.D 2 1 2"));
            Assert.Equal("00001 00000 00002 00000\r\n", Cmd(plc, "RDS DM200 4"));
            Assert.Equal("0000000001 0000000002\r\n", Cmd(plc, "RDS DM200.D 2"));
            Assert.Equal("OK\r\n", Cmd(plc, "WRS DM204.L 2 -1 -2"));
            Assert.Equal("-0000000001 -0000000002\r\n", Cmd(plc, "RDS DM204.L 2"));
        }

        // 2: 1スロット32bitのデバイス(TC, Z…)は書込と同じ形で読む
        [Fact]
        public void OneSlotDoubleWordRead()
        {
            // 70000 does not fit in 16 bits, yet TC5 holds it whole and reads back as ten digits.
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WR TC5 70000"));
            Assert.Equal("0000070000\r\n", Cmd(plc, "RD TC5"));
            Assert.Equal("OK\r\n", Cmd(plc, "WR Z1.L -7"));
            Assert.Equal("-0000000007\r\n", Cmd(plc, "RD Z1.L"));
        }

        // 3: C は T と同じくダブルワード
        [Fact]
        public void CounterDefaultsToDoubleWord()
        {
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WR CS3 90"));
            Assert.Equal("OK\r\n", Cmd(plc, "WR C3 50"));
            Assert.Equal("0 0000000050 0000000090\r\n", Cmd(plc, "RD C3"));
        }

        // 4: CTH への書込は CTHC へ
        [Fact]
        public void HighSpeedCounterWriteGoesToCurrent()
        {
            // The written value comes back as the current value, which is the second field of the
            // reply.
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WR CTH0 5"));
            Assert.StartsWith("0 0000000005 ", Cmd(plc, "RD CTH0"));
        }

        // 5, 6: VB は VB、裸の L は LR に置く
        [Fact]
        public void VbAndBareLKeepTheirArea()
        {
            // B1F and VB1F, and MR101 and LR101, are each written with different values, so a
            // shared area would show up as a wrong read.
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WR B1F 0"));
            Assert.Equal("OK\r\n", Cmd(plc, "WR VB1F 1"));
            Assert.Equal("0\r\n", Cmd(plc, "RD B1F"));
            Assert.Equal("1\r\n", Cmd(plc, "RD VB1F"));
            Assert.Equal("OK\r\n", Cmd(plc, "WR MR101 0"));
            Assert.Equal("OK\r\n", Cmd(plc, "WR L17 1"));
            Assert.Equal("0\r\n", Cmd(plc, "RD MR101"));
            Assert.Equal("1\r\n", Cmd(plc, "RD LR101"));
        }

        // VB のワード単位は B と同じくアドレスのビットから16点
        [Fact]
        public void VbWordStartsAtItsBit()
        {
            // VB201.U = 3 sets VB201 and VB202, and VB200.U = 0 clears VB200, so four points from
            // VB200 read 0 1 1 0.
            var plc = Plc();
            Assert.Equal("OK\r\n", Cmd(plc, "WR VB200.U 0"));
            Assert.Equal("OK\r\n", Cmd(plc, "WR VB201.U 3"));
            Assert.Equal("0 1 1 0\r\n", Cmd(plc, "RDS VB200 4"));
            Assert.Equal("00003\r\n", Cmd(plc, "RD VB201.U"));
        }

        // 7: 範囲の終わりの番号は範囲外、1スロット32bitの最後の番号までは読み書きできる
        [Fact]
        public void NumberAtAreaSizeIsRefused()
        {
            // Each number refused here is checked with E0. TC4094 with 2 points reaches 4095 and
            // must still be accepted.
            var plc = Plc();
            Assert.Equal("E0\r\n", Cmd(plc, "WR DM65536 7"));
            Assert.Equal("E0\r\n", Cmd(plc, "RD R204800"));
            Assert.Equal("E0\r\n", Cmd(plc, "RD TM512"));
            Assert.Equal("OK\r\n", Cmd(plc, "WRS TC4094 2 1 2"));
            Assert.Equal("0000000001 0000000002\r\n", Cmd(plc, "RDS TC4094 2"));
        }

        // 8: M, L の番号は通信と同じメモリを指す
        [Fact]
        public void BareMAndLMapLikeTheWire()
        {
            // A bare number counts bits: 17 = 1 × 16 + 1 is word 1, bit 01, so M17 must resolve to
            // the same offset and mask as MR101, and L17 to the same as LR101.
            var plc = Plc();
            Assert.True(plc.GetMemoryIndex("M17", out long m, out int mm));
            Assert.True(plc.GetMemoryIndex("MR101", out long mr, out int mrm));
            Assert.Equal((mr, mrm), (m, mm));
            Assert.True(plc.GetMemoryIndex("L17", out long l, out int lm));
            Assert.True(plc.GetMemoryIndex("LR101", out long lr, out int lrm));
            Assert.Equal((lr, lrm), (l, lm));
        }
    }
}
