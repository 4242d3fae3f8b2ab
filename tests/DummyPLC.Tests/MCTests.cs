/*
 * Tests the generic MC 3E/4E protocol (PLC_IMC) against PLC memory Index 0 and the MCDev device
 * map. Set and Get reach PLCMemory directly through the offset MCDev computes, so tests can seed
 * memory before a frame or check it afterwards. Index 0 is shared by every test in the class, so
 * each test writes the devices it later checks. RandomWriteFrame builds oversized random-write
 * requests for the size-limit test.
 */
using System.Text;
using DummyPLC;
using Xunit;

namespace DummyPLC.Tests
{
    /// <summary>
    /// MCプロトコル 3E/4E（PLC_IMC, MCDev）のテスト
    /// </summary>
    public class MCTests
    {
        private const string Ok = "D0 00 00 FF FF 03 00 02 00 00 00";

        /// <summary>
        /// TestHelper.Ensure runs before each instance is created, so memory is prepared before any
        /// frame is sent.
        /// </summary>
        private static PLC_IMC Plc(bool fAsc = false)
        {
            TestHelper.Ensure();
            return new PLC_IMC { Index = 0, IsAscii = fAsc };
        }

        /// <summary>
        /// The success flag and bit mask from GetMemoryIndex are ignored. Callers only pass word
        /// devices whose offset they need.
        /// </summary>
        private static long Ofs(string dev)
        {
            MCDev.GetMemoryIndex(dev, out var ofs, out _);
            return ofs;
        }

        private static void Set(string dev, short val) => PLCMemory.WriteMemory(0, Ofs(dev), val);

        private static short Get(string dev) => PLCMemory.ReadMemoryINT16(0, Ofs(dev));

        /// <summary>
        /// 一括書込/読出（ワード単位）: D100-D101
        /// </summary>
        [Fact]
        public void BatchWordWriteRead()
        {
            var plc = Plc();
            // D100 is device number 64h with code A8h. The written bytes 34 12 CD AB come back
            // unchanged in the read reply.
            Assert.Equal(Ok, TestHelper.Send(plc, "50 00 00 FF FF 03 00 10 00 10 00 01 14 00 00 64 00 00 A8 02 00 34 12 CD AB"));
            Assert.Equal("D0 00 00 FF FF 03 00 06 00 00 00 34 12 CD AB", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 00 00 64 00 00 A8 02 00"));
        }

        /// <summary>
        /// 一括書込/読出（ビット単位）: M520-M522 = 1,0,1
        /// </summary>
        [Fact]
        public void BatchBitWriteRead()
        {
            var plc = Plc();
            // M520 is 208h with code 90h. The 3 bit points 1,0,1 are packed two per byte as 10 10.
            Assert.Equal(Ok, TestHelper.Send(plc, "50 00 00 FF FF 03 00 0E 00 10 00 01 14 01 00 08 02 00 90 03 00 10 10"));
            Assert.Equal("D0 00 00 FF FF 03 00 04 00 00 00 10 10", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 01 00 08 02 00 90 03 00"));
        }

        /// <summary>
        /// ランダム読出（ワード点）: D110, D111
        /// </summary>
        [Fact]
        public void RandomRead()
        {
            var plc = Plc();
            Set("D110", 0x1111);
            Set("D111", 0x2222);
            // Random read of 2 word points, 6Eh (110) and 6Fh (111). Each is returned
            // little-endian in request order.
            Assert.Equal("D0 00 00 FF FF 03 00 06 00 00 00 11 11 22 22", TestHelper.Send(plc, "50 00 00 FF FF 03 00 10 00 10 00 03 04 00 00 02 00 6E 00 00 A8 6F 00 00 A8"));
        }

        /// <summary>
        /// ランダム書込（ワード点 D300 とダブルワード点 D302-D303）
        /// </summary>
        [Fact]
        public void RandomWrite()
        {
            var plc = Plc();
            // One word point (D300 = 1234h) and one double-word point at D302 with bytes EF CD AB
            // 89, which is 89ABCDEFh.
            Assert.Equal(Ok, TestHelper.Send(plc, "50 00 00 FF FF 03 00 16 00 10 00 02 14 00 00 01 01 2C 01 00 A8 34 12 2E 01 00 A8 EF CD AB 89"));
            Assert.Equal(0x1234, Get("D300"));
            // The low half CDEFh of the double word lands in D302 and the high half 89ABh in D303.
            Assert.Equal(unchecked((short)0xCDEF), Get("D302"));
            Assert.Equal(unchecked((short)0x89AB), Get("D303"));
        }

        /// <summary>
        /// Ascii 形式の一括書込→一括読出
        /// </summary>
        [Fact]
        public void AsciiRoundTrip()
        {
            var plc = Plc(true);
            // ASCII write of 2 words at D*000100. The read reply length 000Ch is the 4-character
            // end code plus 8 data characters.
            Assert.Equal("D00000FF03FF0000040000", TestHelper.SendAscii(plc, "500000FF03FF000020001014010000D*00010000021234ABCD"));
            Assert.Equal("D00000FF03FF00000C00001234ABCD", TestHelper.SendAscii(plc, "500000FF03FF000018001004010000D*0001000002"));
        }

        /// <summary>
        /// デバイス表記の処理
        /// </summary>
        [Fact]
        public void DeviceNames()
        {
            var plc = Plc();
            // Device letters are matched case-insensitively, and X is hex, so "x1f" is number 31.
            Assert.True(plc.SeparateDevice("x1f", out var typ, out var num, out var bit));
            Assert.Equal((MCDev.DEV_IDX_X, 31, -1), (typ, num, bit));
            Assert.False(plc.SeparateDevice("LTS5", out _, out _, out _));
            Assert.Equal("D105", plc.RemakeDevice("D100", 5));
            // Bit offsets carry into the word: bit F plus 3 is 18, which is word +1, bit 2.
            Assert.Equal("D101.2", plc.RemakeDevice("D100.F", 3));
            // One word of a bit device is 16 points, so M16 moves to M32.
            Assert.Equal("M32", plc.RemakeDeviceWord("M16", 1));
            Assert.Equal("M16", plc.AdjustWordDevice("M21"));
            Assert.Equal("D100", plc.AdjustWordDevice("D100.3"));
            Assert.True(plc.GetMemoryIndex("X1F", out var ofs, out var msk));
            // X1F is bit 15 of the word holding X10 to X1F.
            Assert.Equal((8708L, 1 << 15), (ofs, msk));
        }

        /// <summary>
        /// 異常応答: ワードデバイスのビット読出は C05C、fErr は C05B でメモリを変えない
        /// </summary>
        [Fact]
        public void ErrorReplies()
        {
            var plc = Plc();
            // Subcommand 0001 asks for bit units on word device D, which is refused with C05C.
            Assert.Equal("D0 00 00 FF FF 03 00 0B 00 5C C0 00 FF FF 03 00 01 04 01 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 01 00 64 00 00 A8 01 00"));
            Set("D120", 0x0102);
            // With the error flag set, a valid write is answered with C05B. The following Get
            // shows D120 kept 0102h.
            Assert.Equal("D0 00 00 FF FF 03 00 0B 00 5B C0 00 FF FF 03 00 01 14 00 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0E 00 10 00 01 14 00 00 78 00 00 A8 01 00 34 12", true));
            Assert.Equal(0x0102, Get("D120"));
        }

        /// <summary>
        /// 障害1: ランダム書込が応答を返す（ビット M500 と Ascii ワード形式）
        /// </summary>
        [Fact]
        public void RandomWriteReplies()
        {
            // Clears the word holding M496 to M511 so the bit write below is the only set bit.
            Set("M496", 0);
            Assert.Equal(Ok, TestHelper.Send(Plc(), "50 00 00 FF FF 03 00 0C 00 10 00 02 14 01 00 01 F4 01 00 90 01"));
            // M500 (1F4h) is bit 4 of the word starting at M496, so the word reads 0010h.
            Assert.Equal(0x0010, Get("M496"));
            // ASCII random write: "01" word point, "00" double words, D*000310 = 1234.
            Assert.Equal("D00000FF03FF0000040000", TestHelper.SendAscii(Plc(true), "500000FF03FF00001C0010140200000100D*0003101234"));
            Assert.Equal(0x1234, Get("D310"));
        }

        /// <summary>
        /// 障害2: バイナリのランダム読出でダブルワード点が32ビットで返る
        /// </summary>
        [Fact]
        public void RandomReadDoubleWord()
        {
            Set("D200", 0x5678);
            Set("D201", 0x1234);
            // The double word is the low word D200 followed by the high word D201, both
            // little-endian.
            Assert.Equal("D0 00 00 FF FF 03 00 06 00 00 00 78 56 34 12", TestHelper.Send(Plc(), "50 00 00 FF FF 03 00 0C 00 10 00 03 04 00 00 00 01 C8 00 00 A8"));
        }

        /// <summary>
        /// 障害3: ランダム書込の点数制限は ワード点*12 + ダブルワード点*14 ≦ 1920、0点は C051 の異常応答
        /// </summary>
        [Fact]
        public void RandomWriteSizeLimit()
        {
            // Cost is word points × 12 + double-word points × 14: 160 × 12 = 1920 is accepted,
            // while 138 × 14 = 1932 exceeds 1920 and is answered C051.
            Assert.Equal(Ok, TestHelper.Send(Plc(), RandomWriteFrame(160, 0)));
            Assert.StartsWith("D0 00 00 FF FF 03 00 0B 00 51 C0", TestHelper.Send(Plc(), RandomWriteFrame(0, 138)));
            Assert.StartsWith("D0 00 00 FF FF 03 00 0B 00 51 C0", TestHelper.Send(Plc(), RandomWriteFrame(0, 0)));
        }

        /// <summary>
        /// Builds a binary random-write frame as unspaced hex with cnw word points and cns
        /// double-word points, all zero values on D devices from 1000 upward.
        /// </summary>
        private static string RandomWriteFrame(int cnw, int cns)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < cnw + cns; i++)
            {
                // The step of 2 keeps double-word points from overlapping. The highest number
                // used, 1000 + 2 × 297, still fits in two bytes, so the third byte is always 00.
                var n = 1000 + i * 2;
                sb.Append((n & 0xFF).ToString("X2") + (n >> 8).ToString("X2") + "00A8" + (i < cnw ? "0000" : "00000000"));
            }
            // 8 bytes cover timer, command, subcommand and the two counts. Each word point adds 4
            // address bytes + 2 data bytes, and each double word adds 4 + 4. For (160, 0) that is
            // 968 = 03C8h, sent as C8 03.
            var len = 8 + cnw * 6 + cns * 8;
            // Counts are written as single hex bytes, so each must stay at or below 255.
            return "500000FFFF0300" + (len & 0xFF).ToString("X2") + (len >> 8).ToString("X2") + "100002140000" + cnw.ToString("X2") + cns.ToString("X2") + sb;
        }

        /// <summary>
        /// 障害4: 4E フレームの応答（シリアル・0000 を返す）と、ネットワーク番号 54h の 3E フレーム
        /// </summary>
        [Fact]
        public void Frame4E()
        {
            Set("D100", 0x1234);
            Assert.Equal("D4 00 34 12 00 00 00 FF FF 03 00 04 00 00 00 34 12", TestHelper.Send(Plc(), "54 00 34 12 00 00 00 FF FF 03 00 0C 00 10 00 01 04 00 00 64 00 00 A8 01 00"));
            // The header says 0Dh bytes but only 0Ch follow, and the 4E reply carries end code
            // C061.
            Assert.StartsWith("D4 00 34 12 00 00 00 FF FF 03 00 07 00 61 C0", TestHelper.Send(Plc(), "54 00 34 12 00 00 00 FF FF 03 00 0D 00 10 00 01 04 00 00 64 00 00 A8 01 00"));
            // Unlike the KV variant, network 54h in a 3E frame is echoed and the read is served
            // normally.
            Assert.Equal("D0 00 54 FF FF 03 00 04 00 00 00 34 12", TestHelper.Send(Plc(), "50 00 54 FF FF 03 00 0C 00 10 00 01 04 00 00 64 00 00 A8 01 00"));
            Assert.Equal("D4001234000000FF03FF00000800001234", TestHelper.SendAscii(Plc(true), "540012340000" + "00FF03FF00001800100401" + "0000D*0001000001"));
        }

        /// <summary>
        /// 障害5: デバイス点数と同じ番号（末尾の次）は範囲外
        /// </summary>
        [Fact]
        public void DeviceNumberPastEnd()
        {
            var plc = Plc();
            Set("W0", 0x0102);
            // Writes code A8h at number 20000h, which the test treats as one past the end of the
            // area, and expects C051. W0 must keep the value set just before.
            Assert.StartsWith("D0 00 00 FF FF 03 00 0B 00 51 C0", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0E 00 10 00 01 14 00 00 00 00 02 A8 01 00 34 12"));
            Assert.Equal(0x0102, Get("W0"));
            // A bit read at 800h with device code 91h is past that area's end and refused with
            // C051.
            Assert.StartsWith("D0 00 00 FF FF 03 00 0B 00 51 C0", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 01 00 00 08 00 91 01 00"));
        }

        /// <summary>
        /// 障害6: 不明な接頭辞 "LS5" はデバイスでない
        /// </summary>
        [Fact]
        public void UnknownPrefix()
        {
            var plc = Plc();
            Assert.False(plc.IsDevice("LS5"));
            // Without a count argument an unknown device is remade as an empty string.
            Assert.Equal("", plc.RemakeDevice("LS5"));
        }
    }
}
