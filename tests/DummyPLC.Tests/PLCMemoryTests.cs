/*
 * Checks PLCMemory edge cases. Array writes whose last element would pass the end of Index 2 must
 * not touch Index 3. Writes that end exactly at the end must still succeed. A shorter TX string
 * must fully replace a longer one.
 */
using DummyPLC;
using Xunit;

namespace DummyPLC.Tests
{
    /// <summary>
    /// PLCMemory：配列書込の範囲とフリー領域の文字列
    /// </summary>
    public class PLCMemoryTests
    {
        private const long LAST = 10 * 256 * 1024 * 4 - 4;   // デバイスメモリの最後のスロット

        // 1. 2ワード/4ワード要素の配列は、最後の要素が収まらなければ書き込まず、次のIndexのメモリを壊さない
        [Fact]
        public void ArrayWriteStaysInsideDeviceMemory()
        {
            TestHelper.Ensure();
            // Keeps the current Index 3 word so it can be restored after the test.
            short keep = PLCMemory.ReadMemoryINT16(3, 0);
            var writes = new System.Action[]
            {
                () => PLCMemory.WriteMemory(2, LAST, new[] { -1 }, 1),
                () => PLCMemory.WriteMemory(2, LAST - 8, new[] { uint.MaxValue, uint.MaxValue }, 2),
                () => PLCMemory.WriteMemory(2, LAST, new[] { -1f }, 1),
                () => PLCMemory.WriteMemory(2, LAST - 8, new[] { -1d }, 1),
            };
            // Before each refused write, Index 3 word 0 is reset to 1234h. Any spill past Index 2
            // would change it.
            foreach (var write in writes)
            {
                PLCMemory.WriteMemory(3, 0, (short)0x1234);
                write();
                Assert.Equal(0x1234, PLCMemory.ReadMemoryINT16(3, 0));
            }
            PLCMemory.WriteMemory(3, 0, keep);

            // Elements placed so their last byte ends at the end of Index 2 are written and read
            // back.
            PLCMemory.WriteMemory(2, LAST - 4, new[] { 0x56789ABC }, 1);
            Assert.Equal(0x56789ABC, PLCMemory.ReadMemoryINT32(2, LAST - 4));
            PLCMemory.WriteMemory(2, LAST - 12, new[] { 1.5d }, 1);
            Assert.Equal(1.5d, PLCMemory.ReadMemoryDOUBLE(2, LAST - 12));
        }

        // 2. 短い文字列を設定すると前の長い文字列は残らない
        [Fact]
        public void ShorterTextClearsOldText()
        {
            TestHelper.Ensure();
            PLCMemory.SetTX(7, "ABCDEFGHIJ");
            PLCMemory.SetTX(7, "xy");
            // GetTX pads with NUL characters, so they are trimmed before comparing.
            Assert.Equal("xy", PLCMemory.GetTX(7).TrimEnd('\0'));
            PLCMemory.SetTX(7, "");
            Assert.Equal("", PLCMemory.GetTX(7).TrimEnd('\0'));
        }
    }
}
