/*
 * Drives the SLMP simulator through whole request frames and checks the exact reply bytes or text,
 * in binary and ASCII and in 3E and 4E framing. Bin and Asc build the request header around a
 * command body, and TestHelper.Send or SendAscii run it through CheckRecvData. Every simulator
 * uses Index 1, and Poke writes into that same memory, so a value written by one test or one frame
 * format can be read back by another.
 */
using Xunit;

namespace DummyPLC.Tests
{
    /// <summary>
    /// SLMP（PLC_ISlmp）の電文処理：各コマンドと issue 5 の不具合
    /// </summary>
    public class SlmpTests
    {
        /// <summary>
        /// A normal binary reply: subheader D000, the route echoed, then data length 2, which
        /// covers only the end code 0000.
        /// </summary>
        private const string Ok = "D0 00 00 FF FF 03 00 02 00 00 00";
        /// <summary>
        /// The same normal reply in ASCII, where the length 0004 counts the four end-code
        /// characters.
        /// </summary>
        private const string AOk = "D00000FF03FF0000040000";
        /// <summary>
        /// A 4E subheader 5400 with serial 0x1234 (little-endian 34 12) and the fixed 0000 that
        /// follows it.
        /// </summary>
        private const string Head4E = "54 00 34 12 00 00";

        private static PLC_ISlmp Plc(bool asc = false)
        {
            return new PLC_ISlmp { Index = 1, IsAscii = asc };
        }

        // バイナリ要求：サブヘッダ, 経路, 長さ, 監視タイマ 0010 の後に本体
        private static string Bin(string body, string head = "50 00")
        {
            // The length field counts the 2-byte monitor timer plus the body. For example, the
            // 12-byte body of a batch read gives n = 14, which is written low byte first as "0E
            // 00".
            int n = TestHelper.Hex(body).Length + 2;
            return head + " 00 FF FF 03 00 " + (n & 0xFF).ToString("X2") + " " + (n >> 8).ToString("X2") + " 10 00 " + body;
        }

        // Ascii要求：同じ並びを文字で
        private static string Asc(string body, string head = "5000")
        {
            // The length counts the 4-character timer "0010" plus the body. For example, a
            // 24-character body gives 28, which is written as "001C".
            return head + "00FF03FF00" + (body.Length + 4).ToString("X4") + "0010" + body;
        }

        // 試験の前提となるメモリを直接書く（ビットデバイスはそのビットだけを立てる）
        private static void Poke(string dev, int val)
        {
            TestHelper.Ensure();
            Assert.True(MCDev.GetMemoryIndex(dev, out long ofs, out int mask));
            // A mask of -1 marks a whole-value device, and val is written. For any other mask, the
            // mask itself is written in place of val.
            PLCMemory.WriteMemoryL(1, ofs, mask == -1 ? val : mask);
        }

        [Fact]
        public void BatchWordWriteThenRead()
        {
            var plc = Plc();
            // Command 1401, subcommand 0000, writes two words at 0x44C, given little-endian as
            // 0x1234 and 0x5678.
            Assert.Equal(Ok, TestHelper.Send(plc, Bin("01 14 02 00 4C 04 00 00 A8 00 02 00 34 12 78 56")));
            // The reply length 6 is 2 for the end code plus 4 data bytes.
            Assert.Equal("D0 00 00 FF FF 03 00 06 00 00 00 34 12 78 56", TestHelper.Send(plc, Bin("01 04 02 00 4C 04 00 00 A8 00 02 00")));
        }

        [Fact]
        public void BatchBitWriteThenRead()
        {
            var plc = Plc();
            // Three bit points are packed one per nibble, high nibble first, so the values 1,0,1
            // travel as "10 10", with the last nibble as padding.
            Assert.Equal(Ok, TestHelper.Send(plc, Bin("01 14 03 00 4C 04 00 00 90 00 03 00 10 10")));
            Assert.Equal("D0 00 00 FF FF 03 00 04 00 00 00 10 10", TestHelper.Send(plc, Bin("01 04 03 00 4C 04 00 00 90 00 03 00")));
        }

        [Fact]
        public void RandomReadWordsThenDoubleWords()
        {
            var plc = Plc();
            // The four words set up here let the random read below pick some out by single words
            // and some by double words.
            Assert.Equal(Ok, TestHelper.Send(plc, Bin("01 14 02 00 B0 04 00 00 A8 00 04 00 11 11 22 22 33 33 44 44")));
            // The counts 01 01 ask for one word at 0x4B0 (1111) and one double word at 0x4B2 (3333
            // then 4444). That makes 6 data bytes, so the length is 8.
            Assert.Equal("D0 00 00 FF FF 03 00 08 00 00 00 11 11 33 33 44 44",
                TestHelper.Send(plc, Bin("03 04 02 00 01 01 B0 04 00 00 A8 00 B2 04 00 00 A8 00")));
        }

        [Fact]
        public void AsciiBatchWriteThenRead()
        {
            var plc = Plc(true);
            // Three words are written at D100, a device number of 8 digits followed by a count of
            // 0003.
            Assert.Equal(AOk, TestHelper.SendAscii(plc, "500000FF03FF000028001014010002D***000001000003123456789ABC"));
            Assert.Equal("D00000FF03FF0000100000123456789ABC", TestHelper.SendAscii(plc, "500000FF03FF00001C001004010002D***000001000003"));
        }

        [Fact]
        public void ErrorRepliesEchoRouteAndCommand()
        {
            var plc = Plc();
            // 点数 0 は C051、fErr は C05B
            Assert.Equal("D0 00 00 FF FF 03 00 0B 00 51 C0 00 FF FF 03 00 01 04 02 00", TestHelper.Send(plc, Bin("01 04 02 00 4C 04 00 00 A8 00 00 00")));
            // Passing true for fErr makes the same valid read fail with C05B.
            Assert.Equal("D0 00 00 FF FF 03 00 0B 00 5B C0 00 FF FF 03 00 01 04 02 00", TestHelper.Send(plc, Bin("01 04 02 00 4C 04 00 00 A8 00 01 00"), true));
        }

        // issue 5-1: ランダム書込みが応答を返さない
        [Fact]
        public void RandomWriteRepliesAndWrites()
        {
            var plc = Plc();
            // Written raw so the length 0x22 (34) can be checked. The body holds 2 word entries
            // and 1 double-word entry, each made of a 6-byte device spec followed by the value.
            Assert.Equal(Ok, TestHelper.Send(plc, "50 00 00 FF FF 03 00 22 00 10 00 02 14 02 00 02 01 2C 01 00 00 A8 00 11 11 20 00 00 00 90 00 AA AA 90 01 00 00 A8 00 78 56 34 12"));
            // The random read returns the two words and then the double word in request order,
            // which confirms every entry was stored.
            Assert.Equal("D0 00 00 FF FF 03 00 0A 00 00 00 11 11 AA AA 78 56 34 12",
                TestHelper.Send(plc, Bin("03 04 02 00 02 01 2C 01 00 00 A8 00 20 00 00 00 90 00 90 01 00 00 A8 00")));

            var asc = Plc(true);
            Assert.Equal(AOk, TestHelper.SendAscii(asc, Asc("140200020100D***00000301ABCD")));
            Assert.Equal("D00000FF03FF0000080000ABCD", TestHelper.SendAscii(asc, Asc("04010002D***000003010001")));
        }

        // issue 15-29: ワードもダブルワードも 0 点のランダム書込みは点数異常 C051
        [Fact]
        public void RandomWriteWithNoEntriesIsRefused()
        {
            Assert.Equal("D0 00 00 FF FF 03 00 0B 00 51 C0 00 FF FF 03 00 02 14 02 00", TestHelper.Send(Plc(), Bin("02 14 02 00 00 00")));
            // In ASCII the error length 0016 is 4 + 10 + 8 characters for the end code, the route
            // and the command.
            Assert.Equal("D00000FF03FF000016C05100FF03FF0014020002", TestHelper.SendAscii(Plc(true), Asc("140200020000")));
        }

        // issue 5-2: サブコマンド 0003 のビットランダム書込みは1点2バイト(4文字)
        [Fact]
        public void RandomBitWriteTakesTwoByteValues()
        {
            var plc = Plc();
            // Two points at 0x578 and 0x579, each set with the 2-byte value 01 00.
            Assert.Equal(Ok, TestHelper.Send(plc, Bin("02 14 03 00 02 78 05 00 00 90 00 01 00 79 05 00 00 90 00 01 00")));
            // Reading both points back gives one byte whose two nibbles are both 1.
            Assert.Equal("D0 00 00 FF FF 03 00 03 00 00 00 11", TestHelper.Send(plc, Bin("01 04 03 00 78 05 00 00 90 00 02 00")));

            var asc = Plc(true);
            Assert.Equal(AOk, TestHelper.SendAscii(asc, Asc("1402000301M***000014020001")));
            // The reply length 5 is the 4 end-code characters plus one character per bit point.
            Assert.Equal("D00000FF03FF00000500001", TestHelper.SendAscii(asc, Asc("04010003M***000014020001")));
        }

        // issue 5-3: LTN のバイナリ一括読出しが告げた長さの2倍を送る
        [Fact]
        public void LtnBinaryReadSendsAnnouncedLength()
        {
            Poke("LTN20", 0x12345678);
            // The four words read back are the current value, low word first, followed by four
            // zero bytes, giving a length of 0A = 2 + 8.
            Assert.Equal("D0 00 00 FF FF 03 00 0A 00 00 00 78 56 34 12 00 00 00 00",
                TestHelper.Send(Plc(), Bin("01 04 02 00 14 00 00 00 52 00 04 00")));
        }

        // issue 5-4: LTN の状態は LTC/LTS から取る
        [Fact]
        public void LtnStatusComesFromLtcAndLts()
        {
            Poke("LTC5", 1);
            Poke("LTS5", 1);
            // With LTC5 and LTS5 both set, the third word reads 0003 while the current value stays
            // 0.
            Assert.Equal("D0 00 00 FF FF 03 00 0A 00 00 00 00 00 00 00 03 00 00 00",
                TestHelper.Send(Plc(), "50 00 00 FF FF 03 00 0E 00 10 00 01 04 02 00 05 00 00 00 52 00 04 00"));
            Assert.Equal("D00000FF03FF0000140000" + "00000000" + "00030000",
                TestHelper.SendAscii(Plc(true), Asc("04010002LTN*000000050004")));
        }

        // LTN の Ascii 一括読出しもバイナリと同じく現在値の下位ワードが先
        [Fact]
        public void LtnAsciiReadSendsLowWordFirst()
        {
            Poke("LTN30", 0x12345678);
            Assert.Equal("D00000FF03FF000014000056781234" + "00000000",
                TestHelper.SendAscii(Plc(true), Asc("04010002LTN*000000300004")));
        }

        // issue 5-5: LCN の一括書込みが応答を返さない
        [Fact]
        public void LcnBatchWriteReplies()
        {
            // Only the reply is checked here; the written value is read back in the next test.
            Assert.Equal(Ok, TestHelper.Send(Plc(), Bin("01 14 02 00 0A 00 00 00 56 00 02 00 78 56 34 12")));
        }

        // issue 5-6: LCN は書込みも読出しも下位ワードが先
        [Fact]
        public void LcnReadsBackWrittenWordOrder()
        {
            var plc = Plc();
            TestHelper.Send(plc, Bin("01 14 02 00 14 00 00 00 56 00 02 00 78 56 34 12"));
            Assert.Equal("D0 00 00 FF FF 03 00 06 00 00 00 78 56 34 12", TestHelper.Send(plc, Bin("01 04 02 00 14 00 00 00 56 00 02 00")));

            var asc = Plc(true);
            TestHelper.SendAscii(asc, Asc("14010002LCN*00000021000256781234"));
            Assert.Equal("D00000FF03FF00000C000056781234", TestHelper.SendAscii(asc, Asc("04010002LCN*000000210002")));
        }

        // issue 5-7: 4E フレームは追番の後の 0000 を読み飛ばし、応答で追番と 0000 を返す
        [Fact]
        public void FourEFrameSkipsAndEchoesFixedZero()
        {
            var plc = Plc();
            // The 4E reply echoes the subheader as D400 along with the serial 1234 and the 0000.
            Assert.Equal("D4 00 34 12 00 00 00 FF FF 03 00 02 00 00 00", TestHelper.Send(plc, Bin("01 14 02 00 DC 05 00 00 A8 00 01 00 CD AB", Head4E)));
            Assert.Equal("D4 00 34 12 00 00 00 FF FF 03 00 04 00 00 00 CD AB", TestHelper.Send(plc, Bin("01 04 02 00 DC 05 00 00 A8 00 01 00", Head4E)));
            // 長さ異常（ヘッダで止まる応答）
            Assert.Equal("D4 00 34 12 00 00 00 FF FF 03 00 07 00 61 C0 00 FF FF 03 00", TestHelper.Send(plc, Head4E + " 00 FF FF 03 00 FF 00 10 00 01 04 02 00"));

            var asc = Plc(true);
            // This ASCII read of D1500 (0x5DC) returns ABCD, which is the value the binary frame
            // above wrote through the shared memory.
            Assert.Equal("D40012340000" + "00FF03FF0000080000ABCD", TestHelper.SendAscii(asc, Asc("04010002D***000015000001", "540012340000")));
            Assert.Equal("D40012340000" + "00FF03FF000016C05B00FF03FF0004010002", TestHelper.SendAscii(asc, Asc("04010002D***000015000001", "540012340000"), true));
        }

        // issue 5-8: バイナリ 4E のエラー応答がずれる
        [Fact]
        public void FourEBinaryErrorReplyIsNotShifted()
        {
            Assert.Equal("D4 00 34 12 00 00 00 FF FF 03 00 0B 00 5B C0 00 FF FF 03 00 01 04 02 00",
                TestHelper.Send(Plc(), Bin("01 04 02 00 DC 05 00 00 A8 00 01 00", Head4E), true));
        }
    }
}
