using DummyPLC;
using Xunit;

namespace DummyPLC.Tests
{
    /// <summary>
    /// KEYENCE MC プロトコル（PLC_IMCKV）：3E/4E フレームのコマンドと不具合の確認
    /// </summary>
    public class MCKVTests
    {
        /// <summary>
        /// Binary 3E reply header up to the data-length field. The length that follows counts the
        /// 2-byte end code plus any data.
        /// </summary>
        private const string Ok = "D0 00 00 FF FF 03 00 ";
        /// <summary>
        /// Error reply prefix with data length 0Bh. The body is the little-endian end code, then
        /// the request's 5-byte route and its command and subcommand.
        /// </summary>
        private const string Err = "D0 00 00 FF FF 03 00 0B 00 ";

        private static PLC_IMCKV Bin() => new PLC_IMCKV { Index = 2 };
        private static PLC_IMCKV Asc() => new PLC_IMCKV { Index = 2, IsAscii = true };

        [Fact]
        public void BatchWordWriteAndRead()
        {
            var plc = Bin();
            // Batch write (1401) of 2 words at device number 1388h (5000), then a batch read
            // (0401) of the same words. The read reply length is 06 00: 2 end-code bytes plus 4
            // data bytes, returned in the order they were written.
            Assert.Equal(Ok + "02 00 00 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 10 00 10 00 01 14 00 00 88 13 00 A8 02 00 34 12 CD AB"));
            Assert.Equal(Ok + "06 00 00 00 34 12 CD AB", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 00 00 88 13 00 A8 02 00"));
        }

        [Fact]
        public void BatchBitWriteAndRead()
        {
            var plc = Bin();
            // X1E から 3 点（ワード1 の bit14, bit15, ワード2 の bit0）
            Assert.Equal(Ok + "02 00 00 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0E 00 10 00 01 14 01 00 1E 00 00 9C 03 00 10 10"));
            // Bit-unit reads pack two points per byte, high nibble first, so 3 points take 2 bytes
            // and the reply length is 04 00.
            Assert.Equal(Ok + "04 00 00 00 10 10", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 01 00 1E 00 00 9C 03 00"));
        }

        [Fact]
        public void RandomReadWord()
        {
            var plc = Bin();
            TestHelper.Send(plc, "50 00 00 FF FF 03 00 0E 00 10 00 01 14 00 00 F4 01 00 A8 01 00 22 11");
            // Random read (0403) with 1 word point and 0 double-word points, at device number
            // 01F4h (500), which the previous line wrote.
            Assert.Equal(Ok + "04 00 00 00 22 11", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 03 04 00 00 01 00 F4 01 00 A8"));
        }

        [Fact]
        public void AsciiRoundTrip()
        {
            var plc = Asc();
            // ASCII request: the length 0024h counts characters after the length field, and the
            // request writes 3 words starting at D*000400. The read reply length 0010h is the
            // 4-character end code plus 12 data characters.
            Assert.Equal("D00000FF03FF0000040000", TestHelper.SendAscii(plc, "500000FF03FF000024001014010000D*00040000031234ABCD0001"));
            Assert.Equal("D00000FF03FF00001000001234ABCD0001", TestHelper.SendAscii(plc, "500000FF03FF000018001004010000D*0004000003"));
        }

        [Fact]
        public void DeviceNameCalls()
        {
            var plc = Bin();
            // With no ".bit" suffix the bit output is -1.
            Assert.True(plc.SeparateDevice("DM100", out int t, out int n, out int b));
            Assert.Equal((KVDev.DEV_IDX_DM, 100, -1), (t, n, b));
            Assert.False(plc.SeparateDevice("TM0", out _, out _, out _));
            // KV relay numbers are word×100+bit, so one word forward from R1214 is R1314.
            Assert.Equal("R1314", plc.RemakeDeviceWord("R1214", 1));
            Assert.Equal("DM12", plc.RemakeDevice("DM10", 2));
            Assert.Equal("R1800", plc.AdjustWordDevice("R1803"));
            // B is numbered in hex, so B1F aligns down to the 16-bit boundary B10, while R1803
            // drops its two bit digits.
            Assert.Equal("B10", plc.AdjustWordDevice("B1F"));
            Assert.Equal("DM0", plc.GetDefaultDevice());
            Assert.True(plc.GetMemoryIndex("R1203", out _, out int mask));
            // For R devices the last two digits give the bit, so R1203 maps to bit 3 of its word.
            Assert.Equal(1 << 3, mask);
        }

        [Fact]
        public void ErrorAndFErr()
        {
            var plc = Bin();
            // Command 0619 gets end code C059. The reply echoes the route, command and subcommand
            // after the end code.
            Assert.Equal(Err + "59 C0 00 FF FF 03 00 19 06 00 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 06 00 10 00 19 06 00 00"));
            // The extra true argument makes a valid batch read answer with C056 instead of data.
            Assert.Equal(Err + "56 C0 00 FF FF 03 00 01 04 00 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 00 00 64 00 00 A8 01 00", true));
        }

        /// <summary>
        /// 不具合1：ランダム書込（1402）に応答がない
        /// </summary>
        [Fact]
        public void RandomWriteReplies()
        {
            var plc = Bin();
            // Random write (1402, subcommand 0000): 2 word points (D300 and device code A0h at
            // 30h) and 1 double word at C8h (200). The following batch read of 2 words at 200
            // returns all 4 bytes, showing the high word was written too.
            Assert.Equal(Ok + "02 00 00 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 1C 00 10 00 02 14 00 00 02 01 2C 01 00 A8 11 11 30 00 00 A0 0F 0F C8 00 00 A8 78 56 34 12"));
            Assert.Equal(Ok + "06 00 00 00 78 56 34 12", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 00 00 C8 00 00 A8 02 00"));
            // Subcommand 0001 is the bit form: 1 point, then 3-byte number, device code and a
            // 1-byte value.
            Assert.Equal(Ok + "02 00 00 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 02 14 01 00 01 28 00 00 90 01"));
            var asc = Asc();
            // ASCII random write: "01" word points, "00" double words, then D*000300 with value
            // 1111.
            Assert.Equal("D00000FF03FF0000040000", TestHelper.SendAscii(asc, "500000FF03FF00001C001014020000" + "0100D*0003001111"));
            Assert.Equal("D00000FF03FF0000040000", TestHelper.SendAscii(asc, "500000FF03FF000018001014020001" + "01M*00004001"));
        }

        /// <summary>
        /// 不具合2：バイナリのランダム読出でダブルワードが 16 bit しか返らない
        /// </summary>
        [Fact]
        public void RandomReadDoubleWordBinary()
        {
            var plc = Bin();
            TestHelper.Send(plc, "50 00 00 FF FF 03 00 10 00 10 00 01 14 00 00 C8 00 00 A8 02 00 21 43 65 87");
            // 0 word points and 1 double-word point at 200; the reply must carry all 4 bytes
            // written above.
            Assert.Equal(Ok + "06 00 00 00 21 43 65 87", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 03 04 00 00 00 01 C8 00 00 A8"));
        }

        /// <summary>
        /// 不具合3：Ascii の M* / L* がバイナリの M / L と別のメモリを指す
        /// </summary>
        [Fact]
        public void AsciiMAndLMatchBinary()
        {
            var plc = Bin();
            var asc = Asc();
            // Sets bit 32 (20h) with device code 90h and then 92h. The ASCII reads below use the
            // decimal number 000032 for the same points.
            TestHelper.Send(plc, "50 00 00 FF FF 03 00 0D 00 10 00 01 14 01 00 20 00 00 90 01 00 10");
            TestHelper.Send(plc, "50 00 00 FF FF 03 00 0D 00 10 00 01 14 01 00 20 00 00 92 01 00 10");
            // Reply length 0005h is the 4-character end code plus one bit character.
            Assert.Equal("D00000FF03FF0000050000" + "1", TestHelper.SendAscii(asc, "500000FF03FF000018001004010001M*0000320001"));
            Assert.Equal("D00000FF03FF0000050000" + "1", TestHelper.SendAscii(asc, "500000FF03FF000018001004010001L*0000320001"));
        }

        /// <summary>
        /// 不具合4：4E フレーム（追番と 0000 を応答に返す）、ネットワーク 54h の 3E は 3E のまま
        /// </summary>
        [Fact]
        public void FourEFrames()
        {
            var plc = Bin();
            TestHelper.Send(plc, "50 00 00 FF FF 03 00 0E 00 10 00 01 14 00 00 64 00 00 A8 01 00 BB AA");
            // A 4E request (subheader 54 00) is answered with D4 00, the same serial 34 12 and 00
            // 00 before the usual 3E body.
            Assert.Equal("D4 00 34 12 00 00 00 FF FF 03 00 04 00 00 00 BB AA", TestHelper.Send(plc, "54 00 34 12 00 00 00 FF FF 03 00 0C 00 10 00 01 04 00 00 64 00 00 A8 01 00"));
            // A 3E frame whose network byte is 54h still gets a D0 reply, so it is not mistaken
            // for 4E. It is refused with end code 4A00, and the body holds only the route.
            Assert.Equal("D0 00 00 FF FF 03 00 07 00 00 4A 00 FF FF 03 00", TestHelper.Send(plc, "50 00 54 FF FF 03 00 0C 00 10 00 01 04 00 00 64 00 00 A8 01 00"));
            // In a 4E frame, network number 01 is refused with the same 4A00 reply.
            Assert.Equal("D4 00 34 12 00 00 00 FF FF 03 00 07 00 00 4A 00 FF FF 03 00", TestHelper.Send(plc, "54 00 34 12 00 00 01 FF FF 03 00 0C 00 10 00 01 04 00 00 64 00 00 A8 01 00"));
            // A new ASCII instance on the same Index reads the AABB written in binary above.
            Assert.Equal("D4001234000000FF03FF000008" + "0000AABB", TestHelper.SendAscii(Asc(), "54001234000000FF03FF000018001004010000D*0001000001"));
        }

        /// <summary>
        /// 不具合5：バイナリ 4E の異常応答がずれる
        /// </summary>
        [Fact]
        public void FourEErrorReply()
        {
            // Binary 4E error: serial 54 12 comes back unchanged, then length 0Bh, end code C056
            // and the echo of route, command and subcommand, with no shift.
            Assert.Equal("D4 00 54 12 00 00 00 FF FF 03 00 0B 00 56 C0 00 FF FF 03 00 01 04 00 00",
                TestHelper.Send(Bin(), "54 00 54 12 00 00 00 FF FF 03 00 0C 00 10 00 01 04 00 00 64 00 00 A8 01 00", true));
            // ASCII form of the same error layout: length 0016h, end code C056, route, then 0401
            // and 0000.
            Assert.Equal("D4001234000000FF03FF000016C05600FF03FF0004010000",
                TestHelper.SendAscii(Asc(), "54001234000000FF03FF000018001004010000D*0001000001", true));
        }

        /// <summary>
        /// 不具合6：R/MR/LR/CR の複数ワードの範囲確認が最終点を word×100+bit で数えていない
        /// </summary>
        [Fact]
        public void RelayRangeCountsWords()
        {
            var plc = Bin();
            // Batch word read of 10 points starting at 7FE0h with device code 9Ch, past the relay
            // area.
            Assert.Equal(Err + "51 C0 00 FF FF 03 00 01 04 00 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 00 00 E0 7F 00 9C 0A 00"));
            // Bit-unit read of 20h points from 7FF8h, which also runs past the end.
            Assert.Equal(Err + "51 C0 00 FF FF 03 00 01 04 01 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 01 04 01 00 F8 7F 00 9C 20 00"));
            // The same area reached by a random read of one double word is answered with C056
            // rather than C051.
            Assert.Equal(Err + "56 C0 00 FF FF 03 00 03 04 00 00", TestHelper.Send(plc, "50 00 00 FF FF 03 00 0C 00 10 00 03 04 00 00 00 01 F8 7F 00 9C"));
        }
    }
}
