/*
 * Tests the PC-link protocol (PLC_IPcLink) on PLC memory Index 1 in binary and ASCII form. Binary
 * requests carry a command byte, CPU number, 2-byte length of the remaining bytes, then 2-byte
 * attribute and 4-byte address per device, all big-endian. Replies start with the command byte
 * plus 80h, an end code and a data length. Other tests cover device-name handling, error codes,
 * the error flag, comma handling in random writes and range checks at each area's end.
 */
using DummyPLC;
using Xunit;

namespace DummyPLC.Tests
{
    public class PcLinkTests
    {
        private static PLC_IPcLink Plc(bool fAscii)
        {
            TestHelper.Ensure();
            return new PLC_IPcLink { Index = 1, IsAscii = fAscii };
        }

        /// <summary>
        /// 2進 WWR/WRD：D1 から2ワードを書いて読み戻す
        /// </summary>
        [Fact]
        public void BinaryWordBlockWriteThenRead()
        {
            var plc = Plc(false);
            // Length 000Ch is 8 bytes of attribute, address and count plus 4 data bytes. The read
            // reply returns the words in the order written.
            Assert.Equal("92 00 00 00", TestHelper.Send(plc, "12 01 00 0C 00 04 00 00 00 01 00 02 12 34 AB CD"));
            Assert.Equal("91 00 00 04 12 34 AB CD", TestHelper.Send(plc, "11 01 00 08 00 04 00 00 00 01 00 02"));
        }

        /// <summary>
        /// 2進 BWR/BRD：Y201 から3点を書いて読み戻す
        /// </summary>
        [Fact]
        public void BinaryBitBlockWriteThenRead()
        {
            var plc = Plc(false);
            // BWR of 3 points from address C9h (201), one byte per point. The BRD reply carries
            // the same 3 bytes after its length 03.
            Assert.Equal("82 00 00 00", TestHelper.Send(plc, "02 01 00 0B 00 19 00 00 00 C9 00 03 01 00 01"));
            Assert.Equal("81 00 00 03 01 00 01", TestHelper.Send(plc, "01 01 00 08 00 19 00 00 00 C9 00 03"));
        }

        /// <summary>
        /// 2進 BRW/BRR：I101=1, Y210=0 を書いて読み戻す。BRR の長さは続くバイト数（2点で2）
        /// </summary>
        [Fact]
        public void BinaryBitRandomWriteThenRead_LengthCountsBytes()
        {
            var plc = Plc(false);
            // Each BRW point is 7 bytes: attribute, address and a 1-byte value, so 2 points plus
            // the 2-byte count gives length 10h.
            Assert.Equal("85 00 00 00", TestHelper.Send(plc, "05 01 00 10 00 02 00 09 00 00 00 65 01 00 19 00 00 00 D2 00"));
            Assert.Equal("84 00 00 02 01 00", TestHelper.Send(plc, "04 01 00 0E 00 02 00 09 00 00 00 65 00 19 00 00 00 D2"));
        }

        /// <summary>
        /// 2進 WRW/WRR：D11=1234h と I33 からの16点=8001h を書いて読み戻す
        /// </summary>
        [Fact]
        public void BinaryWordRandomWriteThenRead()
        {
            var plc = Plc(false);
            // Each WRW point is 8 bytes with a 2-byte value, so 2 points plus the count gives 12h.
            Assert.Equal("95 00 00 00", TestHelper.Send(plc, "15 01 00 12 00 02 00 04 00 00 00 0B 12 34 00 09 00 00 00 21 80 01"));
            Assert.Equal("94 00 00 04 12 34 80 01", TestHelper.Send(plc, "14 01 00 0E 00 02 00 04 00 00 00 0B 00 09 00 00 00 21"));
        }

        /// <summary>
        /// ASCII WWR/WRD の往復
        /// </summary>
        [Fact]
        public void AsciiWordBlockWriteThenRead()
        {
            var plc = Plc(true);
            Assert.Equal("11OK\r\n", TestHelper.SendAscii(plc, "01WWRD00010,02,1234ABCD\r\n"));
            Assert.Equal("11OK1234ABCD\r\n", TestHelper.SendAscii(plc, "01WRDD00010,02\r\n"));
        }

        /// <summary>
        /// デバイス名の分解・組み立て・メモリ位置
        /// </summary>
        [Fact]
        public void DeviceNames()
        {
            var plc = Plc(true);
            Assert.True(plc.SeparateDevice("X10203", out int typ, out int num, out int bit));
            // X10203 parses as type index 0 with the whole number kept.
            Assert.Equal((0, 10203, -1), (typ, num, bit));
            Assert.False(plc.SeparateDevice("Q1", out _, out _, out _));
            // X numbers run 01 to 64 within each hundred, so X201 + 70 = 64 + 6 gives X307.
            Assert.Equal("X307", plc.RemakeDevice("X201", 70));
            Assert.Equal("I33", plc.RemakeDeviceWord("I1", 2));
            // X10220 aligns down to the start of its 16-point group, which begins at X10217.
            Assert.Equal("X10217", plc.AdjustWordDevice("X10220"));
            Assert.Equal("D1", plc.GetDefaultDevice());
            Assert.True(plc.GetMemoryIndex("I17", out long ofs, out int mask));
            // I17 is bit 0 of the word after I1 to I16.
            Assert.Equal((4100L, 1), (ofs, mask));
        }

        /// <summary>
        /// 点数0は終了コード05、fErr では02を返しメモリを変えない
        /// </summary>
        [Fact]
        public void ErrorCodeAndFErr()
        {
            // A BRD with 0 points gets end code 05 and no data.
            Assert.Equal("81 05 00 00", TestHelper.Send(Plc(false), "01 01 00 08 00 19 00 00 00 C9 00 00"));
            var plc = Plc(true);
            Assert.Equal("11OK\r\n", TestHelper.SendAscii(plc, "01WWRD00020,01,0001\r\n"));
            // With the error flag the reply is ER02, and the next read shows D00020 kept 0001.
            Assert.Equal("11ER02\r\n", TestHelper.SendAscii(plc, "01WWRD00020,01,0002\r\n", true));
            Assert.Equal("11OK0001\r\n", TestHelper.SendAscii(plc, "01WRDD00020,01\r\n"));
        }

        /// <summary>
        /// ASCII BRW/WRW の2点以上：値の後のカンマを読み飛ばして次のデバイスを読む
        /// </summary>
        [Fact]
        public void AsciiRandomWriteSkipsCommaBetweenPoints()
        {
            var plc = Plc(true);
            // Each value is followed by a comma before the next device name, and the BRR reply
            // packs one character per bit.
            Assert.Equal("11OK\r\n", TestHelper.SendAscii(plc, "01BRW02I00201,1,Y00401,1\r\n"));
            Assert.Equal("11OK11\r\n", TestHelper.SendAscii(plc, "01BRR02I00201,Y00401\r\n"));
            Assert.Equal("11OK\r\n", TestHelper.SendAscii(plc, "01WRW02D00021,0011,I00049,F00F\r\n"));
            Assert.Equal("11OK0011F00F\r\n", TestHelper.SendAscii(plc, "01WRR02D00021,I00049\r\n"));
        }

        /// <summary>
        /// 領域の1つ先のデバイス（D65537, M16385, L20001）と Y 領域を越えるブロックは範囲外
        /// </summary>
        [Fact]
        public void DevicePastAreaEndIsRefused()
        {
            var plc = Plc(true);
            Assert.Equal("11ER05\r\n", TestHelper.SendAscii(plc, "01WWRD65537,01,0001\r\n"));
            Assert.Equal("11ER05\r\n", TestHelper.SendAscii(plc, "01BWRM16385,001,1\r\n"));
            // The same one-past-end check in a random write is reported as ER03, not ER05.
            Assert.Equal("11ER03\r\n", TestHelper.SendAscii(plc, "01BRW01L20001,1\r\n"));
            // Y71664 is the last Y point: a 2-point block or word read from it is refused, while a
            // 1-point write is accepted.
            Assert.Equal("11ER05\r\n", TestHelper.SendAscii(plc, "01BRDY71664,002\r\n"));
            Assert.Equal("11ER05\r\n", TestHelper.SendAscii(plc, "01WRR01Y71664\r\n"));
            Assert.Equal("11OK\r\n", TestHelper.SendAscii(plc, "01BWRY71664,001,1\r\n"));
        }

        /// <summary>
        /// W の最終番号 W78192 から2ワードは W 領域を越える
        /// </summary>
        [Fact]
        public void WordBlockPastWAreaIsRefused()
        {
            Assert.Equal("11ER05\r\n", TestHelper.SendAscii(Plc(true), "01WRDW78192,02\r\n"));
        }
    }
}
