/*
 * Converts between raw bytes, 16-bit words, 32-bit double words, floats, doubles and BCD, and
 * treats each multi-part value as little-endian with the lowest part passed or returned first.
 * Most conversions go through BitConverter byte arrays, which follow the host's byte order, so the
 * little-endian layout holds where BitConverter.IsLittleEndian is true. The word, double-word and
 * float helpers reinterpret bits rather than convert values numerically, so a float split into two
 * words and joined again returns the same value. Word2Ascii and Ascii2Word pack two 8-bit
 * characters into each word with a selectable byte order, and the BCD routines check every nibble
 * or decimal digit and report failure through a bool.
 */
using System;
using System.Linq;
using System.Text;

namespace CommonLib;

/// <summary>
/// データ型の変換処理
/// Word=2 byte(16bit)
/// DWord=4 byte(32bit)
/// </summary>
public class DataConvert {
    /// <summary>
    /// Byte型を16ビットデータ(Word型1ワード)に変換（Little Endian）
    /// </summary>
    /// <param name="LoByte">下位バイト</param>
    /// <param name="HiByte">上位バイト</param>
    /// <returns>変換結果</returns>
    public static Int16 Byte2Word(byte LoByte, byte HiByte) {
        // Little-endian order puts LoByte first, so Byte2Word(0x34, 0x12) yields 0x1234; a HiByte
        // of 0x80 or above gives a negative result, e.g. (0xFF, 0xFF) gives -1.
        return (BitConverter.ToInt16(new byte[] { LoByte, HiByte }, 0));
    }

    /// <summary>
    /// Byte型を32ビットデータ(DWord型1ダブルワード)に変換（Little Endian）
    /// </summary>
    /// <param name="LLoByte">最下位バイト</param>
    /// <param name="LHiByte">下位1バイト</param>
    /// <param name="HLoByte">上位1バイト</param>
    /// <param name="HHiByte">最上位バイト</param>
    /// <returns>変換結果</returns>
    public static Int32 Byte2DoubleWord(byte LLoByte, byte LHiByte, byte HLoByte, byte HHiByte) {
        // Bytes are placed lowest first, so (0x78, 0x56, 0x34, 0x12) yields 0x12345678.
        return (BitConverter.ToInt32(new byte[] { LLoByte, LHiByte, HLoByte, HHiByte }, 0));
    }

    /// <summary>
    /// Byte型を単精度浮動小数点型に変換（Little Endian）
    /// </summary>
    /// <param name="LLoByte">最下位バイト</param>
    /// <param name="LHiByte">下位1バイト</param>
    /// <param name="HLoByte">上位1バイト</param>
    /// <param name="HHiByte">最上位バイト</param>
    /// <returns>変換結果</returns>
    public static Single Byte2Single(byte LLoByte, byte LHiByte, byte HLoByte, byte HHiByte) {
        // The four bytes are read as the bit pattern of an IEEE 754 single, not as a number to
        // convert, so (0x00, 0x00, 0x80, 0x3F) yields 1.0f.
        return (BitConverter.ToSingle(new byte[] { LLoByte, LHiByte, HLoByte, HHiByte }, 0));
    }

    /// <summary>
    /// 16ビットデータ(Word型1ワード)をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LoByte">下位バイト</param>
    /// <param name="HiByte">上位バイト</param>
    public static void Word2Byte(Int16 data, out Int32 LoByte, out Int32 HiByte) {
        // data is widened to Int32 with sign extension before the mask, so -1 (0xFFFF) gives
        // LoByte 255 rather than -1.
        LoByte = data & 0xff;
        // The shift is arithmetic and keeps the sign bits, so the mask is what keeps HiByte in
        // 0–255; for -1 the shift gives -1 and the mask turns it into 255.
        HiByte = (data >> 8) & 0xff;
    }

    /// <summary>
    /// 16ビットデータ(Word型1ワード)をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LoByte">下位バイト</param>
    /// <param name="HiByte">上位バイト</param>
    public static void Word2Byte(Int16 data, out Int16 LoByte, out Int16 HiByte) {
        // Same masking as the Int32 overload; the casts back to Int16 lose nothing because both
        // results lie in 0–255.
        LoByte = (Int16)(data & 0xff);
        HiByte = (Int16)((data >> 8) & 0xff);
    }

    /// <summary>
    /// 16ビットデータ(Word型1ワード)をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LoByte">下位バイト</param>
    /// <param name="HiByte">上位バイト</param>
    public static void Word2Byte(Int16 data, out byte LoByte, out byte HiByte) {
        byte[] binary;
        // GetBytes returns the two bytes lowest first, so index 0 is the low byte and index 1 the
        // high byte.
        binary = BitConverter.GetBytes(data);
        LoByte = binary[0];
        HiByte = binary[1];
    }

    /// <summary>
    /// 16ビットデータ(Word型2ワード)を32ビットデータ(DWord型1ダブルワード)に変換（Little Endian）
    /// </summary>
    /// <param name="LoWord">下位ワード</param>
    /// <param name="HiWord">上位ワード</param>
    /// <returns>変換結果</returns>
    public static Int32 Word2DoubleWord(Int16 LoWord, Int16 HiWord) {
        byte[] tmp = new byte[4], a, b;

        // Each word is split into its own two bytes, and the low word's bytes go first, so LoWord
        // 0x5678 and HiWord 0x1234 produce 0x12345678.
        a = BitConverter.GetBytes(LoWord);
        b = BitConverter.GetBytes(HiWord);

        tmp[0] = a[0];
        tmp[1] = a[1];
        tmp[2] = b[0];
        tmp[3] = b[1];

        return BitConverter.ToInt32(tmp, 0);
    }

    /// <summary>
    /// 16ビットデータ(Word型2ワード)を単精度浮動小数点型に変換（Little Endian）
    /// </summary>
    /// <param name="LoWord">下位ワード</param>
    /// <param name="HiWord">上位ワード</param>
    /// <returns>変換結果</returns>
    public static Single Word2Single(Int16 LoWord, Int16 HiWord) {
        byte[] tmp = new byte[4], a, b;

        // The two words carry the raw bits of an IEEE 754 single with the low word first, so
        // LoWord 0 and HiWord 0x3F80 give 1.0f; any word pair decodes, including NaN patterns.
        a = BitConverter.GetBytes(LoWord);
        b = BitConverter.GetBytes(HiWord);

        tmp[0] = a[0];
        tmp[1] = a[1];
        tmp[2] = b[0];
        tmp[3] = b[1];

        return BitConverter.ToSingle(tmp, 0);
    }

    /// <summary>
    /// 16ビットデータ(Word型4ワード)を倍精度浮動小数点型に変換（Little Endian）
    /// </summary>
    /// <param name="LLoWord">最下位ワード</param>
    /// <param name="LHiWord">下位1ワード</param>
    /// <param name="HLoWord">上位1ワード</param>
    /// <param name="HHiWord">最上位ワード</param>
    /// <returns>変換結果</returns>
    public static Double Word2Double(Int16 LLoWord, Int16 LHiWord, Int16 HLoWord, Int16 HHiWord) {
        byte[] tmp = new byte[8], a, b, c, d;

        // Four words are laid out lowest first into the eight bytes of an IEEE 754 double, so
        // words 0, 0, 0, 0x3FF0 give 1.0.
        a = BitConverter.GetBytes(LLoWord);
        b = BitConverter.GetBytes(LHiWord);
        c = BitConverter.GetBytes(HLoWord);
        d = BitConverter.GetBytes(HHiWord);

        tmp[0] = a[0];
        tmp[1] = a[1];
        tmp[2] = b[0];
        tmp[3] = b[1];
        tmp[4] = c[0];
        tmp[5] = c[1];
        tmp[6] = d[0];
        tmp[7] = d[1];

        return BitConverter.ToDouble(tmp, 0);

    }

    /// <summary>
    /// 32ビットデータ(DWord型1ダブルワード)をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static byte[] DoubleWord2Byte(Int32 data) {
        // Returns a new four-byte array with the lowest byte at index 0; 0x12345678 gives {0x78,
        // 0x56, 0x34, 0x12}.
        return (BitConverter.GetBytes(data));
    }

    /// <summary>
    /// 32ビットデータ(DWord型1ダブルワード)をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LLoByte">最下位バイト</param>
    /// <param name="LHiByte">下位1バイト</param>
    /// <param name="HLoByte">上位1バイト</param>
    /// <param name="HHiByte">最上位バイト</param>
    public static void DoubleWord2Byte(Int32 data, out byte LLoByte, out byte LHiByte, out byte HLoByte, out byte HHiByte) {
        byte[] binary;
        // Index 0 of GetBytes is the least significant byte.
        binary = BitConverter.GetBytes(data);

        LLoByte = binary[0];
        LHiByte = binary[1];
        HLoByte = binary[2];
        HHiByte = binary[3];
    }

    /// <summary>
    /// 32ビットデータ(DWord型1ダブルワード)をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LLoByte">最下位バイト</param>
    /// <param name="LHiByte">下位1バイト</param>
    /// <param name="HLoByte">上位1バイト</param>
    /// <param name="HHiByte">最上位バイト</param>
    public static void DoubleWord2Byte(Int32 data, out short LLoByte, out short LHiByte, out short HLoByte, out short HHiByte) {
        byte[] binary;
        // The bytes are copied from the array, so each out value lies in 0–255 even when data is
        // negative.
        binary = BitConverter.GetBytes(data);

        LLoByte = binary[0];
        LHiByte = binary[1];
        HLoByte = binary[2];
        HHiByte = binary[3];
    }

    /// <summary>
    /// 32ビットデータ(DWord型1ダブルワード)をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LLoByte">最下位バイト</param>
    /// <param name="LHiByte">下位1バイト</param>
    /// <param name="HLoByte">上位1バイト</param>
    /// <param name="HHiByte">最上位バイト</param>
    public static void DoubleWord2Byte(Int32 data, out int LLoByte, out int LHiByte, out int HLoByte, out int HHiByte) {
        byte[] binary;
        // As in the short overload, the out values are unsigned byte values, e.g. -1 gives four
        // values of 255.
        binary = BitConverter.GetBytes(data);

        LLoByte = binary[0];
        LHiByte = binary[1];
        HLoByte = binary[2];
        HHiByte = binary[3];
    }

    /// <summary>
    /// 32ビットデータ(DWord型1ダブルワード)を2Word(16bit)に変換（LittleEndian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LoWord">下位ワード</param>
    /// <param name="HiWord">上位ワード</param>
    public static void DoubleWord2Word(Int32 data, out Int16 LoWord, out Int16 HiWord) {
        byte[] binary;
        binary = BitConverter.GetBytes(data);

        // The low two bytes form LoWord and the next two form HiWord, so 0x12345678 splits into
        // 0x5678 and 0x1234; a half with its top bit set comes out negative, e.g. 0x0000FFFF gives
        // LoWord -1.
        LoWord = BitConverter.ToInt16(binary, 0);
        HiWord = BitConverter.ToInt16(binary, 2);
    }

    /// <summary>
    /// 32ビットデータ(DWord型1ダブルワード)を2Word(16bit)に変換（LittleEndian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LoWord">下位ワード</param>
    /// <param name="HiWord">上位ワード</param>
    public static void DoubleWord2Word(uint data, out Int16 LoWord, out Int16 HiWord) {
        byte[] binary;
        // Taking a uint lets callers pass values above Int32.MaxValue without a cast; the split is
        // the same as in the Int32 overload.
        binary = BitConverter.GetBytes(data);

        LoWord = BitConverter.ToInt16(binary, 0);
        HiWord = BitConverter.ToInt16(binary, 2);
    }

    /// <summary>
    /// 32ビットデータ(DWord型1ダブルワード)を単精度浮動小数点型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static Single DoubleWord2Single(Int32 data) {
        // Reinterprets the 32 bits as a float rather than converting the integer value, so
        // 0x3F800000 gives 1.0f, not 1065353216.
        return (
            BitConverter.ToSingle(
            BitConverter.GetBytes(data), 0)
        );
    }

    /// <summary>
    /// 32ビットデータ(DWord型2ダブルワード)を倍精度浮動小数点型に変換（Little Endian）
    /// </summary>
    /// <param name="LoDWord">下位ダブルワード</param>
    /// <param name="HiDWord">上位ダブルワード</param>
    /// <returns>変換結果</returns>
    public static Double DoubleWord2Double(Int32 LoDWord, Int32 HiDWord) {
        byte[] tmp = new byte[8], lo, hi;

        lo = BitConverter.GetBytes(LoDWord);
        hi = BitConverter.GetBytes(HiDWord);

        // LoDWord fills bytes 0–3 and HiDWord bytes 4–7 of the double's bit pattern, so LoDWord 0
        // and HiDWord 0x3FF00000 give 1.0.
        tmp[0] = lo[0];
        tmp[1] = lo[1];
        tmp[2] = lo[2];
        tmp[3] = lo[3];
        tmp[4] = hi[0];
        tmp[5] = hi[1];
        tmp[6] = hi[2];
        tmp[7] = hi[3];

        return BitConverter.ToDouble(tmp, 0);
    }

    // 単精度浮動小数点データ型の変換
    /// <summary>
    /// 単精度浮動小数点型をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static byte[] Single2Byte(Single data) {
        // Returns the four bytes of the IEEE 754 single lowest first; 1.0f gives {0x00, 0x00,
        // 0x80, 0x3F}.
        return (BitConverter.GetBytes(data));
    }

    /// <summary>
    /// 単精度浮動小数点型をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LLoByte">最下位バイト</param>
    /// <param name="LHiByte">下位1バイト</param>
    /// <param name="HLoByte">上位1バイト</param>
    /// <param name="HHiByte">最上位バイト</param>
    public static void Single2Byte(Single data, out byte LLoByte, out byte LHiByte, out byte HLoByte, out byte HHiByte) {
        byte[] binary;
        binary = BitConverter.GetBytes(data);

        LLoByte = binary[0];
        LHiByte = binary[1];
        HLoByte = binary[2];
        HHiByte = binary[3];
    }

    /// <summary>
    /// 単精度浮動小数点型を16ビットデータ(Word型2ワード)に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LoWord">下位ワード</param>
    /// <param name="HiWord">上位ワード</param>
    public static void Single2Word(Single data, out Int16 LoWord, out Int16 HiWord) {
        byte[] binary;
        binary = BitConverter.GetBytes(data);

        // Inverse of Word2Single: 1.0f splits into LoWord 0 and HiWord 0x3F80, and passing those
        // back to Word2Single restores 1.0f.
        LoWord = BitConverter.ToInt16(binary, 0);
        HiWord = BitConverter.ToInt16(binary, 2);
    }

    /// <summary>
    /// 単精度浮動小数点型を32ビットデータ(DWord型1ワード)に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static Int32 Single2DoubleWord(Single data) {
        // Inverse of DoubleWord2Single; it returns the raw bits, so 1.0f gives 0x3F800000.
        return (
            BitConverter.ToInt32(
            BitConverter.GetBytes(data), 0)
        );
    }

    // 倍精度浮動小数点型の変換
    /// <summary>
    /// 倍精度浮動小数点型をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static byte[] Double2Byte(Double data) {
        // Returns the eight bytes of the IEEE 754 double, lowest first.
        return (BitConverter.GetBytes(data));
    }

    /// <summary>
    /// 倍精度浮動小数点型をByte型に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="Byte0">最下位バイト</param>
    /// <param name="Byte1">下位2バイト</param>
    /// <param name="Byte2">下位1バイト</param>
    /// <param name="Byte3">上位1バイト</param>
    /// <param name="Byte4">上位2バイト</param>
    /// <param name="Byte5">上位2バイト</param>
    /// <param name="Byte6">上位1バイト</param>
    /// <param name="Byte7">最上位バイト</param>
    public static void Double2Byte(Double data, out byte Byte0, out byte Byte1, out byte Byte2, out byte Byte3, out byte Byte4, out byte Byte5, out byte Byte6, out byte Byte7) {
        byte[] binary;
        binary = BitConverter.GetBytes(data);

        // Byte0 takes the least significant byte and Byte7 the byte that holds the sign bit and
        // the top exponent bits.
        Byte0 = binary[0];
        Byte1 = binary[1];
        Byte2 = binary[2];
        Byte3 = binary[3];
        Byte4 = binary[4];
        Byte5 = binary[5];
        Byte6 = binary[6];
        Byte7 = binary[7];
    }

    /// <summary>
    /// 倍精度浮動小数点型を16ビットデータ(Word型4ワード)に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LLoWord">最下位ワード</param>
    /// <param name="LHiWord">下位1ワード</param>
    /// <param name="HLoWord">上位1ワード</param>
    /// <param name="HHiWord">最上位ワード</param>
    public static void Double2Word(Double data, out Int16 LLoWord, out Int16 LHiWord, out Int16 HLoWord, out Int16 HHiWord) {
        byte[] binary;
        binary = BitConverter.GetBytes(data);

        // Inverse of Word2Double: offsets 0, 2, 4 and 6 give the four words lowest first, so 1.0
        // gives 0, 0, 0, 0x3FF0.
        LLoWord = BitConverter.ToInt16(binary, 0);
        LHiWord = BitConverter.ToInt16(binary, 2);
        HLoWord = BitConverter.ToInt16(binary, 4);
        HHiWord = BitConverter.ToInt16(binary, 6);
    }

    /// <summary>
    /// 倍精度浮動小数点型を32ビットデータ(DWord型2ワード)に変換（Little Endian）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="LoDWord">下位ダブルワード</param>
    /// <param name="HiDWord">上位ダブルワード</param>
    public static void Double2DoubleWord(Double data, out Int32 LoDWord, out Int32 HiDWord) {
        byte[] binary;
        binary = BitConverter.GetBytes(data);

        // Inverse of DoubleWord2Double; 1.0 gives LoDWord 0 and HiDWord 0x3FF00000.
        LoDWord = BitConverter.ToInt32(binary, 0);
        HiDWord = BitConverter.ToInt32(binary, 4);
    }

    /// <summary>
    /// 符号付き短整数(16ビット)から符号無し短整数(16ビット)を取得
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static UInt16 S2U(Int16 data) {
        // Reinterprets the bits through a byte round trip instead of checking the range, so -1
        // gives 65535 while 32767 stays 32767.
        return (BitConverter.ToUInt16(BitConverter.GetBytes(data), 0));
    }

    /// <summary>
    /// 符号付長整数(32ビット)から符号無し長整数(32ビット)を取得
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static UInt32 S2U(Int32 data) {
        // -1 gives 4294967295; non-negative values come back unchanged.
        return (BitConverter.ToUInt32(BitConverter.GetBytes(data), 0));
    }

    /// <summary>
    /// 符号付長々整数(64ビット)から符号無し長々整数(64ビット)を取得
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static UInt64 S2U(Int64 data) {
        return (BitConverter.ToUInt64(BitConverter.GetBytes(data), 0));
    }

    /// <summary>
    /// 符号無し短整数(16ビット)から符号付き短整数(16ビット)を取得
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static Int16 U2S(UInt16 data) {
        // Values above 32767 wrap to negative, e.g. 0x9999 (39321) gives -26215; BIN2BCD uses this
        // to store a BCD pattern in a short.
        return (BitConverter.ToInt16(BitConverter.GetBytes(data), 0));
    }

    /// <summary>
    /// 符号無し長整数(32ビット)から符号付き長整数(32ビット)を取得
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static Int32 U2S(UInt32 data) {
        // BIN2BCD's int overload uses this to fit patterns such as 0x99999999 into an int, where
        // they become negative.
        return (BitConverter.ToInt32(BitConverter.GetBytes(data), 0));
    }

    /// <summary>
    /// 符号無し長々整数(64ビット)から符号付き長々整数(64ビット)を取得
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <returns>変換結果</returns>
    public static Int64 U2S(UInt64 data) {
        return (BitConverter.ToInt64(BitConverter.GetBytes(data), 0));
    }

    /// <summary>
    /// Word型をAscii型に変換（先頭から処理）
    /// </summary>
    /// <param name="data">変換するデータ</param>
    /// <param name="fHiLo">Hi(True)/Lo(False)の順</param>
    /// <param name="CharNum">0の場合は0(Null)またはdata.Length x 2になるまで。-1の場合はdata.Length x 2まで。それ以上は指定できません。</param>
    /// <returns>変換結果</returns>
    public static string Word2Ascii(Int16[] data, bool fHiLo, Int32 StartIndex = 0, Int32 CharNum = -1) {
        Int32 i, k;
        // YN maps read position k to a byte index in X: with fHiLo true the high byte X[1] is read
        // first, otherwise the low byte X[0].
        Int32[] YN = new Int32[2];
        Int32[] X = new Int32[2];
        StringBuilder sb = new StringBuilder(256);
        Int32 n = 0;
        bool fin = false;

        if (fHiLo)
        {
            YN[0] = 1;
            YN[1] = 0;
        }
        else
        {
            YN[0] = 0;
            YN[1] = 1;
        }

        // Scanning starts at StartIndex, and an index at or beyond data.Length skips the loop and
        // returns an empty string; fin lets a break in the inner loop also end the outer loop.
        for (i = StartIndex; (i < data.Length) && !fin; i++) {
            // The Int32 overload of Word2Byte is chosen because X is Int32[]; its masking keeps
            // both bytes in 0–255 even for negative words.
            Word2Byte(data[i], out X[0], out X[1]);
            for (k = 0; k <= 1; k++) {
                // A zero byte ends the text, so padding written by Ascii2Word is dropped; e.g.
                // {0x4241, 0x0043} with fHiLo false reads 'A', 'B' and 'C', stops at the zero high
                // byte and returns "ABC".
                if (X[YN[k]] == 0) {
                    fin = true;
                    break;
                }

                // Each byte maps to the char with the same code, so bytes 0x80–0xFF become
                // U+0080–U+00FF.
                sb.Append((char)(X[YN[k]]));

                // n is incremented before the comparison, so it is at least 1 there and a CharNum
                // of 0 or -1 never matches; both read until a zero byte or the end of data. With
                // the example above, CharNum 1 returns "A".
                n++;
                if (n == CharNum) {
                    fin = true;
                    break;
                }
            }
        }

        // sb holds exactly n chars here, so ToString(0, n) returns the whole builder.
        if (n == 0) {
            return "";
        }
        else {
            return (sb.ToString(0, n));
        }
    }


    /// <summary>
    /// String型（Ascii文字列）をWord型に変換（先頭から処理）
    /// </summary>
    /// <param name="AscString">入力文字列</param>
    /// <param name="fHiLo">Hi(True)/Lo(False)の順</param>
    /// <param name="MinCharNum">取得したい文字列の文字数</param>
    /// <param name="data">変換結果。配列数はMAX MinCharNum_1/2+1の領域が必要</param>
    /// <returns>成功(変換した長さ(Word数))/失敗(エラー=-1)</returns>
    public static Int32 Ascii2Word(string AscString, bool fHiLo, Int32 MinCharNum, ref Int16[] data) {
        Int32 i, j;
        Int32 xp;
        // Same byte-order mapping as in Word2Ascii: with fHiLo true, chars at even positions go to
        // the high byte.
        Int32[] YN = new Int32[2];
        byte[] X = new byte[2];

        xp = 0;
        Int32 cnt = 0;

        if (fHiLo)
        {
            YN[0] = 1;
            YN[1] = 0;
        }
        else
        {
            YN[0] = 0;
            YN[1] = 1;
        }
        try {
            for (i = 0; i < AscString.Length; i++) {
                // A char outside 0–255 does not fit in a byte, so the whole conversion fails with
                // -1; words already written to data stay there.
                j = AscString[i];
                if ((j < 0) || (j > 255)) {
                    return -1;
                }
                // Even positions start a new word and odd positions complete it; X is zeroed after
                // each completed word, so an odd final char is paired with a zero byte.
                if ((i & 1) == 0) {
                    X[YN[0]] = (byte)j;
                    cnt++;
                }
                else {
                    X[YN[1]] = (byte)j;
                    cnt++;
                    // Byte2Word takes X[0] as the low byte, so "AB" gives 0x4241 with fHiLo false
                    // and 0x4142 with fHiLo true.
                    data[xp] = Byte2Word(X[0], X[1]);
                    xp++;
                    X[0] = 0;
                    X[1] = 0;
                }
            }

            // An odd-length string leaves one char pending, and it is written with a zero in the
            // other byte, which is what lets Word2Ascii find the end; cnt is also increased for
            // that pad byte.
            if ((AscString.Length & 1) != 0) {
                data[xp] = Byte2Word(X[0], X[1]);
                xp++;
                cnt++;
            }
            // Zero words are appended, each counting two chars, until cnt reaches MinCharNum.
            // Example: "ABC" with MinCharNum 8 writes two words for the text (cnt 4), then two
            // zero words (cnt 6, then 8), and returns 4.
            while (MinCharNum > cnt) {
                data[xp] = 0;
                xp++;
                cnt += 2;
            }

        }
        catch {
            // A data array too small for the text plus padding, or a null AscString, lands here;
            // words already written stay in data.
            return -1;
        }

        // Returns the number of words written, padding words included; an empty string with
        // MinCharNum 0 returns 0.
        return (xp);
    }

    /// <summary>
    /// BCDからBinに変換
    /// </summary>
    /// <param name="bcd">2byte整数</param>
    /// <param name="bin">変換結果(2byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BCD2BIN(short bcd, ref short bin) {
        Int32 i, d;
        double r = 0;

        // Reads the four nibbles lowest first, each worth 10^i, so 0x1234 gives 4 + 30 + 200 +
        // 1000 = 1234; any nibble above 9 returns false at once and leaves bin as it was passed
        // in.
        for (i = 0; i < 4; i++) {
            d = bcd & 0x0f;
            if (IsBCDDigit(d)) {
                r += Math.Pow(10, i) * d;
            }
            else {
                return false;
            }
            // For a negative short the shift is arithmetic, but only the four original nibbles are
            // ever read, so the sign fill never reaches a digit check; 0x9999 (-26215 as a short)
            // gives 9999.
            bcd >>= 4;
        }

        try {
            // r is at most 9999 here, which fits in a short.
            bin = (short)Math.Round(r);
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// unsigned BCDからBinに変換
    /// </summary>
    /// <param name="bcd">2byte整数</param>
    /// <param name="bin">変換結果(2byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BCD2BIN(ushort bcd, ref ushort bin) {
        Int32 i, d;
        double r = 0;

        // Same nibble walk as in the short overload; bcd is unsigned, so the shift fills with
        // zeros.
        for (i = 0; i < 4; i++) {
            d = bcd & 0x0f;
            if (IsBCDDigit(d)) {
                r += Math.Pow(10, i) * d;
            }
            else {
                return false;
            }
            bcd >>= 4;
        }

        try {
            bin = (ushort)Math.Round(r);
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// BCDからBinに変換
    /// </summary>
    /// <param name="bcd">4byte整数</param>
    /// <param name="bin">変換結果(4byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BCD2BIN(int bcd, ref int bin) {
        Int32 i, d;
        double r = 0;

        // Eight nibbles cover all 32 bits; the largest valid input 0x99999999 (negative as an int)
        // gives 99999999, which fits in an int.
        for (i = 0; i < 8; i++) {
            d = bcd & 0x0f;
            if (IsBCDDigit(d)) {
                r += Math.Pow(10, i) * d;
            }
            else {
                return false;
            }
            bcd >>= 4;
        }

        try {
            bin = (int)Math.Round(r);
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// BCDからBinに変換
    /// </summary>
    /// <param name="bcd">4byte整数</param>
    /// <param name="bin">変換結果(4byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BCD2BIN(uint bcd, ref uint bin) {
        Int32 i, d;
        double r = 0;

        for (i = 0; i < 8; i++) {
            // The masked value is a uint in 0–15, so the cast to Int32 loses nothing.
            d = (Int32)(bcd & 0x0f);
            if (IsBCDDigit(d)) {
                r += Math.Pow(10, i) * d;
            }
            else {
                return false;
            }
            bcd >>= 4;
        }

        try {
            bin = (uint)Math.Round(r);
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// BCD整数を判定
    /// </summary>
    /// <param name="bcd">異型整数(符号無・有)</param>
    /// <returns>BCD整数かどうか(true/false)</returns>
    private static bool IsBCDDigit(Int32 bcd) {
        // Only the decimal digit values 0–9 pass; nibbles 0xA–0xF mark the input as not BCD.
        if ((bcd >= 0) && (bcd <= 9)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// BinからBCDに変換
    /// </summary>
    /// <param name="bin">2byte整数</param>
    /// <param name="bcd">変換結果(2byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BIN2BCD(short bin, ref short bcd) {
        Int32 i, d, d2;
        double r = 0;

        try {
            d2 = bin;
            // Takes decimal digits lowest first and places each in its own nibble worth 16^i, so
            // 1234 gives 4 + 3·16 + 2·256 + 1·4096 = 4660 = 0x1234.
            for (i = 0; i < 4; i++) {
                d = d2 % 10;
                r += Math.Pow(16, i) * d;
                d2 = (Int32)Math.Round(Math.Floor(d2 / 10.0));  //小数点以下を捨てる
                // The loop stops once no digits remain, so 0 gives 0 after one pass and small
                // values skip the remaining digits.
                if (d2 == 0) {
                    break;
                }
            }
            // A non-zero d2 after four digits means bin is above 9999. A negative bin also ends
            // here, because its remainder is negative and Floor keeps d2 at -1 or below, so d2
            // never reaches 0.
            if (d2 != 0) {
                return false;    //変換できない場合
            }
            // 9999 produces 0x9999 = 39321, which U2S stores as -26215 so that the short keeps the
            // bit pattern.
            bcd = U2S((ushort)Math.Round(r));
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// BinからBCDに変換
    /// </summary>
    /// <param name="bin">2byte整数</param>
    /// <param name="bcd">変換結果(2byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BIN2BCD(ushort bin, ref ushort bcd) {
        Int32 i, d, d2;
        double r = 0;

        try {
            d2 = bin;
            // Same digit walk as in the short overload; bin cannot be negative, and values above
            // 9999 return false.
            for (i = 0; i < 4; i++) {
                d = d2 % 10;
                r += Math.Pow(16, i) * d;
                d2 = (Int32)Math.Round(Math.Floor(d2 / 10.0));  //小数点以下を捨てる
                if (d2 == 0) {
                    break;
                }
            }
            if (d2 != 0) {
                return false;    //変換できない場合
            }
            // 0x9999 fits in a ushort, so no reinterpretation is needed.
            bcd = (ushort)Math.Round(r);
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// BinからBCDに変換
    /// </summary>
    /// <param name="bin">4byte整数</param>
    /// <param name="bcd">変換結果(4byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BIN2BCD(int bin, ref int bcd) {
        Int32 i, d, d2;
        double r = 0;

        try {
            d2 = bin;
            // Eight digits fill all 32 bits, so the limit is 99999999; negative values return
            // false as in the short overload.
            for (i = 0; i < 8; i++) {
                d = d2 % 10;
                r += Math.Pow(16, i) * d;
                d2 = (Int32)Math.Round(Math.Floor(d2 / 10.0));  //小数点以下を捨てる
                if (d2 == 0) {
                    break;
                }
            }
            if (d2 != 0) {
                return false;    //変換できない場合
            }
            // 99999999 produces 0x99999999, above Int32.MaxValue, so U2S keeps the bits and the
            // int comes out negative.
            bcd = U2S((uint)Math.Round(r));
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// BinからBCDに変換
    /// </summary>
    /// <param name="bin">4byte整数</param>
    /// <param name="bcd">変換結果(4byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BIN2BCD(uint bin, ref uint bcd) {
        Int32 i;
        uint d, d2;
        double r = 0;

        try {
            d2 = bin;
            // Same eight-digit walk without a sign; values above 99999999 return false.
            for (i = 0; i < 8; i++) {
                d = d2 % 10;
                r += Math.Pow(16, i) * d;
                d2 = (uint)Math.Round(Math.Floor(d2 / 10.0));  //小数点以下を捨てる
                if (d2 == 0) {
                    break;
                }
            }
            if (d2 != 0) {
                return false;    //変換できない場合
            }
            bcd = (uint)Math.Round(r);
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// BinからBCDに変換
    /// </summary>
    /// <param name="bin">8byte整数</param>
    /// <param name="bcd">変換結果(8byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BIN2BCD(long bin, ref long bcd) {
        Int32 i;
        long d, d2;
        double r = 0;

        try {
            d2 = bin;
            // Only eight digits are taken, so any bin above 99999999 returns false and a
            // successful result fits in the low 32 bits; negative values return false as in the
            // short overload.
            for (i = 0; i < 8; i++) {
                d = d2 % 10;
                r += Math.Pow(16, i) * d;
                d2 = (long)Math.Round(Math.Floor(d2 / 10.0));  //小数点以下を捨てる
                if (d2 == 0) {
                    break;
                }
            }
            if (d2 != 0) {
                return false;    //変換できない場合
            }
            bcd = (long)Math.Round(r);
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// BinからBCDに変換
    /// </summary>
    /// <param name="bin">8byte整数</param>
    /// <param name="bcd">変換結果(8byte整数)。何らかの理由で変換できない場合、0が格納される。</param>
    /// <returns>成功の場合はtrue,失敗の場合はfalse</returns>
    public static bool BIN2BCD(ulong bin, ref ulong bcd) {
        Int32 i;
        ulong d, d2;
        double r = 0;

        try {
            d2 = bin;
            // Same eight-digit limit as in the long overload.
            for (i = 0; i < 8; i++) {
                d = d2 % 10;
                r += Math.Pow(16, i) * d;
                d2 = (ulong)Math.Round(Math.Floor(d2 / 10.0));  //小数点以下を捨てる
                if (d2 == 0) {
                    break;
                }
            }
            if (d2 != 0) {
                return false;    //変換できない場合
            }
            bcd = (ulong)Math.Round(r);
        }
        catch {
            return false;
        }
        return true;
    }

}
