/*
 * Converts PLC-style device addresses such as "D100", "X1F" or "W10.A" into a kind number, a
 * device number and a bit number, and from those into a byte offset and bit mask inside one flat
 * memory image. SeparateDevice does the text parsing and CheckDeviceNumber applies the upper bound
 * for each kind. GetMemoryIndex chains the two and then reads the start table from
 * GetMemoryOffset, which it builds on first use and keeps in a static field. The RemakeDevice
 * overloads go the other way: they turn a kind and number, optionally shifted by a word or bit
 * offset, back into canonical address text. GetAvailableDeviceInfo describes every kind, and its
 * fHex and fWordBit flags match the kinds the parser reads in hex and the kinds that accept a
 * ".bit" suffix.
 */
using System;
using System.Collections.Generic;

namespace DummyPLC;

/// <summary>
/// Every member is static, so the class holds no per-instance state; the only shared state is the
/// lazily built offset cache _Ofs.
/// </summary>
public class MCDev
{
    /// <summary>
    /// Region sizes counted in 4-byte slots, because GetMemoryOffset multiplies each one by 4. A
    /// word kind uses one slot per device number. A bit kind packs 16 numbers into each slot, so
    /// CheckDeviceNumber allows 16 times the size: SM has 128 slots and accepts numbers up to 2047.
    /// </summary>
    public const int DEV_SIZE_SM = 128;
    public const int DEV_SIZE_SD = 2048;
    public const int DEV_SIZE_X = 1024;
    public const int DEV_SIZE_Y = 1024;
    public const int DEV_SIZE_M = 4096;
    public const int DEV_SIZE_L = 4096;
    public const int DEV_SIZE_F = 4096;
    public const int DEV_SIZE_V = 4096;
    public const int DEV_SIZE_B = 4096;
    public const int DEV_SIZE_D = 131072;
    public const int DEV_SIZE_W = 65536;
    public const int DEV_SIZE_TS = 2048;
    public const int DEV_SIZE_TC = 2048;
    public const int DEV_SIZE_TN = 32768;
    public const int DEV_SIZE_SS = 2048;
    public const int DEV_SIZE_SC = 2048;
    public const int DEV_SIZE_SN = 32768;
    public const int DEV_SIZE_CS = 2048;
    public const int DEV_SIZE_CC = 2048;
    public const int DEV_SIZE_CN = 32768;
    public const int DEV_SIZE_SB = 2048;
    public const int DEV_SIZE_SW = 32768;
    public const int DEV_SIZE_S = 2048;
    public const int DEV_SIZE_DX = 1024;
    public const int DEV_SIZE_DY = 1024;
    public const int DEV_SIZE_Z = 32;
    public const int DEV_SIZE_R = 32768;
    public const int DEV_SIZE_ZR = 1048576;
    public const int DEV_SIZE_LTS = 2048;
    public const int DEV_SIZE_LTC = 2048;
    public const int DEV_SIZE_LTN = 32768;
    public const int DEV_SIZE_LSTS = 2048;
    public const int DEV_SIZE_LSTC = 2048;
    public const int DEV_SIZE_LSTN = 32768;
    public const int DEV_SIZE_LCS = 2048;
    public const int DEV_SIZE_LCC = 2048;
    public const int DEV_SIZE_LCN = 32768;
    public const int DEV_SIZE_RD = 1048576;
    public const int DEV_SIZE_LZ = 8;
    public const int DEV_SIZE_RSV = 44888;
    /// <summary>
    /// Device kind numbers. These are also the indexes into the offset list and into the array from
    /// GetAvailableDeviceInfo, so they must stay dense and in this order.
    /// </summary>
    public const int DEV_IDX_SM = 0;
    public const int DEV_IDX_SD = 1;
    public const int DEV_IDX_X = 2;
    public const int DEV_IDX_Y = 3;
    public const int DEV_IDX_M = 4;
    public const int DEV_IDX_L = 5;
    public const int DEV_IDX_F = 6;
    public const int DEV_IDX_V = 7;
    public const int DEV_IDX_B = 8;
    public const int DEV_IDX_D = 9;
    public const int DEV_IDX_W = 10;
    public const int DEV_IDX_TS = 11;
    public const int DEV_IDX_TC = 12;
    public const int DEV_IDX_TN = 13;
    public const int DEV_IDX_SS = 14;
    public const int DEV_IDX_SC = 15;
    public const int DEV_IDX_SN = 16;
    public const int DEV_IDX_CS = 17;
    public const int DEV_IDX_CC = 18;
    public const int DEV_IDX_CN = 19;
    public const int DEV_IDX_SB = 20;
    public const int DEV_IDX_SW = 21;
    public const int DEV_IDX_S = 22;
    public const int DEV_IDX_DX = 23;
    public const int DEV_IDX_DY = 24;
    public const int DEV_IDX_Z = 25;
    public const int DEV_IDX_R = 26;
    public const int DEV_IDX_ZR = 27;
    public const int DEV_IDX_LTS = 28;
    public const int DEV_IDX_LTC = 29;
    public const int DEV_IDX_LTN = 30;
    public const int DEV_IDX_LSTS = 31;
    public const int DEV_IDX_LSTC = 32;
    public const int DEV_IDX_LSTN = 33;
    public const int DEV_IDX_LCS = 34;
    public const int DEV_IDX_LCC = 35;
    public const int DEV_IDX_LCN = 36;
    public const int DEV_IDX_LZ = 37;
    public const int DEV_IDX_RD = 38;
    public const int DEV_IDX_RSV = 39;

    /// <summary>
    /// Bounds on the kind numbers that SeparateDevice accepts. The upper bound, 38, is RD, the last
    /// entry GetMemoryOffset appends; kind 39 (RSV) therefore falls outside.
    /// </summary>
    private const int MIN_DEV = 0;
    private const int MAX_DEV = 38;

    /// <summary>
    /// Offset table cache, indexed by kind number. It stays null until the first GetMemoryIndex
    /// call fills it, and that same list is reused on every later call.
    /// </summary>
    private static List<long> _Ofs;

    /// <summary>
    /// Returns the byte offset where each kind's region starts, indexed by kind number. It works as
    /// a running total: each entry is appended and then the total grows by that kind's size times
    /// 4. For example SM starts at 0, SD at 512, X at 8704, Y at 12800 and M at 16896. A list
    /// position is a kind number, so entries must be appended in DEV_IDX order.
    /// </summary>
    public static List<long> GetMemoryOffset()
    {
        List<long> List = new();
        long Offset = 0;

        // Index 0 (SM) starts the image at byte 0.
        List.Add(Offset);
        Offset += DEV_SIZE_SM * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_SD * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_X * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_Y * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_M * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_L * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_F * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_V * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_B * 4;

        List.Add(Offset);
        // D reserves 131072 slots, or 524288 bytes; its start works out to 98816.
        Offset += DEV_SIZE_D * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_W * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_TS * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_TC * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_TN * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_SS * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_SC * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_SN * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_CS * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_CC * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_CN * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_SB * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_SW * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_S * 4;

        // DX (23) and DY (24) reuse the starts of X and Y and reserve no space. DX n and X n
        // therefore address the same slot, and so do DY n and Y n.
        List.Add(List[DEV_IDX_X]);
        List.Add(List[DEV_IDX_Y]);
        // Z (25) starts after S's region.
        List.Add(Offset);
        Offset += DEV_SIZE_Z * 4;

        // R (26) and ZR (27) get the same start, and only ZR's larger size is added. R n and ZR n
        // therefore share a slot for every n that R accepts (below 32768).
        List.Add(Offset);
        List.Add(Offset);
        Offset += DEV_SIZE_ZR * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_LTS * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_LTC * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_LTN * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_LSTS * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_LSTC * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_LSTN * 4;

        List.Add(Offset);
        Offset += DEV_SIZE_LCS * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_LCC * 4;
        List.Add(Offset);
        Offset += DEV_SIZE_LCN * 4;

        // LZ (37) reserves 8 slots.
        List.Add(Offset);
        Offset += DEV_SIZE_LZ * 4;

        // RD (38) receives the current total and nothing is added after it. The list ends with 39
        // entries, 0 to 38, and has no entry for RSV.
        List.Add(Offset);

        return List;
    }


    /// <summary>
    /// Builds one descriptor per kind from 0 to 38, added in kind order so that each array position
    /// equals that entry's Index. MemSize is the DEV_SIZE slot count. fHex marks the kinds written
    /// in hex, and fWordBit marks exactly the kinds whose names SeparateDevice lets carry a ".bit"
    /// suffix. fTC marks the timer and counter families. fDWord is set only for LTN, LSTN, LCN and
    /// LZ.
    /// </summary>
    public static PLCImitation.DeviceInformation[] GetAvailableDeviceInfo()
    {
        List<PLCImitation.DeviceInformation> List = new();

        PLCImitation.DeviceInformation Info;

        // 標準デバイス
        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_SM,
            MemSize = DEV_SIZE_SM,
            Name = "SM",
            ComName = "SM",
            Description = "特殊リレー",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        // SM is bit-only and decimal, matching its decimal parse in SeparateDevice.
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_SD,
            MemSize = DEV_SIZE_SD,
            Name = "SD",
            ComName = "SD",
            Description = "特殊レジスタ",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = true,
            fDWord = false,
            fTC = false
        };
        // SD is a word kind with fWordBit set, so "SD10.3" parses.
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_X,
            MemSize = DEV_SIZE_X,
            Name = "X",
            ComName = "X",
            Description = "入力リレー",
            fHex = true,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        // X is flagged fHex, which matches the hex parse and hex output used for X elsewhere in
        // this class.
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_Y,
            MemSize = DEV_SIZE_Y,
            Name = "Y",
            ComName = "Y",
            Description = "出力リレー",
            fHex = true,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_M,
            MemSize = DEV_SIZE_M,
            Name = "M",
            ComName = "M",
            Description = "内部リレー",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_L,
            MemSize = DEV_SIZE_L,
            Name = "L",
            ComName = "L",
            Description = "ラッチリレー",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_F,
            MemSize = DEV_SIZE_F,
            Name = "F",
            ComName = "F",
            Description = "アナンシェータ",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_V,
            MemSize = DEV_SIZE_V,
            Name = "V",
            ComName = "V",
            Description = "エッジリレー",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_B,
            MemSize = DEV_SIZE_B,
            Name = "B",
            ComName = "B",
            Description = "リンクリレー",
            fHex = true,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_D,
            MemSize = DEV_SIZE_D,
            Name = "D",
            ComName = "D",
            Description = "データレジスタ",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = true,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_W,
            MemSize = DEV_SIZE_W,
            Name = "W",
            ComName = "W",
            Description = "リンクレジスタ",
            fHex = true,
            fBit = false,
            fWord = true,
            fWordBit = true,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_TS,
            MemSize = DEV_SIZE_TS,
            Name = "TS",
            ComName = "TS",
            Description = "タイマ 接点",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        // TS, TC and TN form one timer family, and all three are flagged fTC; only TN is a word
        // kind.
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_TC,
            MemSize = DEV_SIZE_TC,
            Name = "TC",
            ComName = "TC",
            Description = "タイマ コイル",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_TN,
            MemSize = DEV_SIZE_TN,
            Name = "TN",
            ComName = "TN",
            Description = "タイマ 現在値",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        // TN is a word kind without fWordBit, so a bit suffix such as "TN5.1" is rejected by
        // SeparateDevice.
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_SS,
            MemSize = DEV_SIZE_SS,
            Name = "SS",
            ComName = "SS",
            Description = "積算タイマ 接点",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_SC,
            MemSize = DEV_SIZE_SC,
            Name = "SC",
            ComName = "SC",
            Description = "積算タイマ コイル",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_SN,
            MemSize = DEV_SIZE_SN,
            Name = "SN",
            ComName = "SN",
            Description = "積算タイマ 現在値",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_CS,
            MemSize = DEV_SIZE_CS,
            Name = "CS",
            ComName = "CS",
            Description = "カウンタ 接点",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_CC,
            MemSize = DEV_SIZE_CC,
            Name = "CC",
            ComName = "CC",
            Description = "カウンタ コイル",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_CN,
            MemSize = DEV_SIZE_CN,
            Name = "CN",
            ComName = "CN",
            Description = "カウンタ 現在値",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_SB,
            MemSize = DEV_SIZE_SB,
            Name = "SB",
            ComName = "SB",
            Description = "リンク特殊リレー",
            fHex = true,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_SW,
            MemSize = DEV_SIZE_SW,
            Name = "SW",
            ComName = "SW",
            Description = "リンク特殊レジスタ",
            fHex = true,
            fBit = false,
            fWord = true,
            fWordBit = true,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_S,
            MemSize = DEV_SIZE_S,
            Name = "S",
            ComName = "S",
            Description = "ステップリレー",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_DX,
            MemSize = DEV_SIZE_DX,
            Name = "DX",
            ComName = "DX",
            Description = "ダイレクト入力リレー",
            fHex = true,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        // DX shares X's memory start in GetMemoryOffset, yet it is still listed here as a separate
        // kind with its own Index.
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_DY,
            MemSize = DEV_SIZE_DY,
            Name = "DY",
            ComName = "DY",
            Description = "ダイレクト出力リレー",
            fHex = true,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_Z,
            MemSize = DEV_SIZE_Z,
            Name = "Z",
            ComName = "Z",
            Description = "インデックスレジスタ",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = false,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_R,
            MemSize = DEV_SIZE_R,
            Name = "R",
            ComName = "R",
            Description = "ファイルレジスタ(バンク)",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = true,
            fDWord = false,
            fTC = false
        };
        // R and ZR are described separately although GetMemoryOffset gives them one start.
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_ZR,
            MemSize = DEV_SIZE_ZR,
            Name = "ZR",
            ComName = "ZR",
            Description = "ファイルレジスタ(連番)",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = true,
            fDWord = false,
            fTC = false
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LTS,
            MemSize = DEV_SIZE_LTS,
            Name = "LTS",
            ComName = "LTS",
            Description = "ロングタイマ 接点",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LTC,
            MemSize = DEV_SIZE_LTC,
            Name = "LTC",
            ComName = "LTC",
            Description = "ロングタイマ コイル",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LTN,
            MemSize = DEV_SIZE_LTN,
            Name = "LTN",
            ComName = "LTN",
            Description = "ロングタイマ 現在値",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = false,
            fDWord = true,
            fTC = true
        };
        // LTN is marked fDWord, but GetMemoryOffset still gives it one 4-byte slot per number,
        // like any other word kind.
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LSTS,
            MemSize = DEV_SIZE_LSTS,
            Name = "LSTS",
            ComName = "LSTS",
            Description = "ロング積算タイマ 接点",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LSTC,
            MemSize = DEV_SIZE_LSTC,
            Name = "LSTC",
            ComName = "LSTC",
            Description = "ロング積算タイマ コイル",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LSTN,
            MemSize = DEV_SIZE_LSTN,
            Name = "LSTN",
            ComName = "LSTN",
            Description = "ロング積算タイマ 現在値",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = false,
            fDWord = true,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LCS,
            MemSize = DEV_SIZE_LCS,
            Name = "LCS",
            ComName = "LCS",
            Description = "ロングカウンタ 接点",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LCC,
            MemSize = DEV_SIZE_LCC,
            Name = "LCC",
            ComName = "LCC",
            Description = "ロングカウンタ コイル",
            fHex = false,
            fBit = true,
            fWord = false,
            fWordBit = false,
            fDWord = false,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LCN,
            MemSize = DEV_SIZE_LCN,
            Name = "LCN",
            ComName = "LCN",
            Description = "ロングカウンタ 現在値",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = false,
            fDWord = true,
            fTC = true
        };
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_LZ,
            MemSize = DEV_SIZE_LZ,
            Name = "LZ",
            ComName = "LZ",
            Description = "ロングインデックスレジスタ",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = false,
            fDWord = true,
            fTC = false
        };
        // LZ's MemSize of 8 is also the number limit CheckDeviceNumber applies to LZ.
        List.Add(Info);

        Info = new PLCImitation.DeviceInformation
        {
            Index = DEV_IDX_RD,
            MemSize = DEV_SIZE_RD,
            Name = "RD",
            ComName = "RD",
            Description = "リフレッシュデータレジスタ",
            fHex = false,
            fBit = false,
            fWord = true,
            fWordBit = true,
            fDWord = false,
            fTC = false
        };
        // RD is appended last, at array position 38, matching DEV_IDX_RD.
        List.Add(Info);

        return List.ToArray();
    }

    /// <summary>
    /// Parses "prefix number" with an optional ".bit" suffix. It returns the kind, the number, and
    /// a bit number that is -1 when no suffix is given. Only a negative number is rejected here;
    /// upper bounds are left to CheckDeviceNumber. When it returns false, the outputs may hold 0 or
    /// values assigned before the failing step, so callers must ignore them.
    /// </summary>
    public static bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum)
    {
        // Outputs must be assigned before any return or throw, because they are out parameters.
        DevTyp = 0;
        DevNum = 0;
        BitNum = 0;

        try
        {
            // Splitting on '.' gives one part for "D100" and two parts for "D100.A". Any other
            // count, for example "D1.2.3", is rejected by the switch below.
            var sp = Device.Split('.');

            bool bitspc;
            // bitspc:ビット指定の有無
            switch (sp.Length)
            {
                case 1:
                    bitspc = false;
                    break;
                case 2:
                    bitspc = true;
                    break;
                default:
                    return false;
            }

            // 文字数は超えているがデータ数は少ない形式のもの
            // SM, D, X, Y, M, L, F, V, B, W, TS, TC, TN, SS, SC, SN, CS, CC, CN, SB, SW
            // S     Z R
            //
            sp[0] = sp[0].ToUpper();

            // The first character picks the family, and nested switches on later characters
            // resolve the longer prefixes. The string was uppercased first, so "d100" works. A
            // bare prefix such as "D" fails because Substring(1, 1) throws, and the catch below
            // turns that into false.
            switch (sp[0].Substring(0, 1))
            {
                case "X":
                    DevTyp = DEV_IDX_X;
                    // Hex number: "X1F" gives 31, while "XG" throws and returns false.
                    DevNum = int.Parse(sp[0][1..], System.Globalization.NumberStyles.HexNumber);
                    break;

                case "Y":
                    DevTyp = DEV_IDX_Y;
                    DevNum = int.Parse(sp[0][1..], System.Globalization.NumberStyles.HexNumber);
                    break;

                case "M":
                    DevTyp = DEV_IDX_M;
                    // Decimal number. Default int.Parse accepts a leading sign, so "M-1" parses to
                    // -1 and is rejected later by the negative check.
                    DevNum = int.Parse(sp[0][1..]);
                    break;

                case "F":
                    DevTyp = DEV_IDX_F;
                    DevNum = int.Parse(sp[0][1..]);
                    break;

                case "V":
                    DevTyp = DEV_IDX_V;
                    DevNum = int.Parse(sp[0][1..]);
                    break;

                case "B":
                    DevTyp = DEV_IDX_B;
                    DevNum = int.Parse(sp[0][1..], System.Globalization.NumberStyles.HexNumber);
                    break;

                case "W":
                    DevTyp = DEV_IDX_W;
                    DevNum = int.Parse(sp[0][1..], System.Globalization.NumberStyles.HexNumber);
                    break;

                case "R":
                    // RD
                    // R
                    if (sp[0].Substring(1, 1) == "D")
                    {
                        // "RD10" gives RD 10; any other "R…" falls through to R, so "R10" gives R
                        // 10.
                        DevTyp = DEV_IDX_RD;
                        DevNum = int.Parse(sp[0][2..]);
                    }
                    else
                    {
                        DevTyp = DEV_IDX_R;
                        DevNum = int.Parse(sp[0][1..]);
                    }

                    break;

                case "D":
                    // DX
                    // DY
                    // D
                    switch (sp[0].Substring(1, 1))
                    {
                        // "DX10" is hex, giving DX 16.
                        case "X":
                            DevTyp = DEV_IDX_DX;
                            DevNum = int.Parse(sp[0][2..], System.Globalization.NumberStyles.HexNumber);
                            break;
                        case "Y":
                            DevTyp = DEV_IDX_DY;
                            DevNum = int.Parse(sp[0][2..], System.Globalization.NumberStyles.HexNumber);
                            break;
                        // Every other "D…" is plain D in decimal. "D5" gives D 5, while "DA" fails
                        // in int.Parse.
                        default:
                            DevTyp = DEV_IDX_D;
                            DevNum = int.Parse(sp[0][1..]);
                            break;
                    }

                    break;

                case "T":
                    // TS
                    // TC
                    // TN
                    switch (sp[0].Substring(1, 1))
                    {
                        case "S":
                            DevTyp = DEV_IDX_TS;
                            DevNum = int.Parse(sp[0][2..]);
                            break;
                        case "C":
                            DevTyp = DEV_IDX_TC;
                            DevNum = int.Parse(sp[0][2..]);
                            break;
                        case "N":
                            DevTyp = DEV_IDX_TN;
                            DevNum = int.Parse(sp[0][2..]);
                            break;
                        // A bare "T" followed by digits, as in "T5", is read as TS 5.
                        default:
                            DevTyp = DEV_IDX_TS;
                            DevNum = int.Parse(sp[0][1..]);
                            break;
                    }

                    break;

                case "L":
                    // LT
                    // LST
                    // LC
                    // LZ
                    // L
                    switch (sp[0].Substring(1, 1))
                    {
                        // The third character selects the LT subtype. If there is none, as in
                        // "LT", Substring throws and the method returns false.
                        case "T":
                            switch (sp[0].Substring(2, 1))
                            {
                                case "S":       // LTS
                                    DevTyp = DEV_IDX_LTS;
                                    DevNum = int.Parse(sp[0][3..]);
                                    break;
                                case "C":       // LTC
                                    DevTyp = DEV_IDX_LTC;
                                    DevNum = int.Parse(sp[0][3..]);
                                    break;
                                case "N":       // LTN
                                    DevTyp = DEV_IDX_LTN;
                                    DevNum = int.Parse(sp[0][3..]);
                                    break;
                                // "LT7" with no subtype letter becomes LTS 7, read from index 2.
                                default:        // LTS
                                    DevTyp = DEV_IDX_LTS;
                                    DevNum = int.Parse(sp[0][2..]);
                                    break;
                            }
                            break;

                        case "S":       // LST
                            // An "LS" prefix is only valid as "LST…", so "LS5" returns false
                            // explicitly.
                            if (sp[0].Substring(2, 1) == "T")
                            {
                                switch (sp[0].Substring(3, 1))
                                {
                                    case "S":       // LSTS
                                        DevTyp = DEV_IDX_LSTS;
                                        DevNum = int.Parse(sp[0][4..]);
                                        break;
                                    case "C":       // LSTC
                                        DevTyp = DEV_IDX_LSTC;
                                        DevNum = int.Parse(sp[0][4..]);
                                        break;
                                    case "N":       // LSTN
                                        DevTyp = DEV_IDX_LSTN;
                                        DevNum = int.Parse(sp[0][4..]);
                                        break;
                                    // "LST3" with no subtype letter becomes LSTS 3, read from
                                    // index 3.
                                    default:        // LSTS
                                        DevTyp = DEV_IDX_LSTS;
                                        DevNum = int.Parse(sp[0][3..]);
                                        break;
                                }
                            }
                            else
                            {
                                return false;
                            }
                            break;

                        case "C":       // LC
                            switch (sp[0].Substring(2, 1))
                            {
                                case "S":       // LCS
                                    DevTyp = DEV_IDX_LCS;
                                    DevNum = int.Parse(sp[0][3..]);
                                    break;
                                case "C":       // LCC
                                    DevTyp = DEV_IDX_LCC;
                                    DevNum = int.Parse(sp[0][3..]);
                                    break;
                                case "N":       // LCN
                                    DevTyp = DEV_IDX_LCN;
                                    DevNum = int.Parse(sp[0][3..]);
                                    break;
                                // "LC4" becomes LCS 4, read from index 2.
                                default:        // LCS
                                    DevTyp = DEV_IDX_LCS;
                                    DevNum = int.Parse(sp[0][2..]);
                                    break;
                            }
                            break;

                        case "Z":
                            DevTyp = DEV_IDX_LZ;
                            DevNum = int.Parse(sp[0][2..]);
                            break;

                        // Any other "L…" is plain L, so "L100" gives L 100; "LX1" fails in
                        // int.Parse.
                        default:
                            DevTyp = DEV_IDX_L;
                            DevNum = int.Parse(sp[0][1..]);
                            break;
                    }

                    break;

                case "S":
                    // SM
                    // SD
                    // SS
                    // SC
                    // SN
                    // SB
                    // SW
                    // ST  SS, SC
                    // S
                    switch (sp[0].Substring(1, 1))
                    {
                        case "M":
                            DevTyp = DEV_IDX_SM;
                            DevNum = int.Parse(sp[0][2..]);
                            break;

                        case "D":
                            DevTyp = DEV_IDX_SD;
                            DevNum = int.Parse(sp[0][2..]);
                            break;

                        case "S":
                            DevTyp = DEV_IDX_SS;
                            DevNum = int.Parse(sp[0][2..]);
                            break;

                        case "C":
                            DevTyp = DEV_IDX_SC;
                            DevNum = int.Parse(sp[0][2..]);
                            break;

                        case "N":
                            DevTyp = DEV_IDX_SN;
                            DevNum = int.Parse(sp[0][2..]);
                            break;

                        // SB and SW are hex like B and W: "SB1F" gives 31.
                        case "B":
                            DevTyp = DEV_IDX_SB;
                            DevNum = int.Parse(sp[0][2..], System.Globalization.NumberStyles.HexNumber);
                            break;

                        case "W":
                            DevTyp = DEV_IDX_SW;
                            DevNum = int.Parse(sp[0][2..], System.Globalization.NumberStyles.HexNumber);
                            break;

                        // "ST" is an alias for the SS/SC/SN family: "STN3" gives SN 3, and "ST3"
                        // gives SS 3.
                        case "T":
                            switch (sp[0].Substring(2, 1))
                            {
                                case "S":       //SS
                                    DevTyp = DEV_IDX_SS;
                                    DevNum = int.Parse(sp[0][3..]);
                                    break;
                                case "C":       //SC
                                    DevTyp = DEV_IDX_SC;
                                    DevNum = int.Parse(sp[0][3..]);
                                    break;
                                case "N":       //SN
                                    DevTyp = DEV_IDX_SN;
                                    DevNum = int.Parse(sp[0][3..]);
                                    break;
                                default:        //SS
                                    DevTyp = DEV_IDX_SS;
                                    DevNum = int.Parse(sp[0][2..]);
                                    break;
                            }
                            break;

                        // "S10" gives S 10. A second letter not listed above, such as "SQ1", fails
                        // in int.Parse.
                        default:
                            DevTyp = DEV_IDX_S;
                            DevNum = int.Parse(sp[0][1..]);
                            break;
                    }
                    break;

                case "C":
                    // CS
                    // CC
                    // CN
                    switch (sp[0].Substring(1, 1))
                    {
                        case "S":
                            DevTyp = DEV_IDX_CS;
                            DevNum = int.Parse(sp[0][2..]);
                            break;
                        case "C":
                            DevTyp = DEV_IDX_CC;
                            DevNum = int.Parse(sp[0][2..]);
                            break;
                        case "N":
                            DevTyp = DEV_IDX_CN;
                            DevNum = int.Parse(sp[0][2..]);
                            break;
                        // A bare "C" with digits, as in "C5", becomes CS 5.
                        default:
                            DevTyp = DEV_IDX_CS;
                            DevNum = int.Parse(sp[0][1..]);
                            break;
                    }
                    break;

                case "Z":
                    // ZR
                    // Z
                    switch (sp[0].Substring(1, 1))
                    {
                        case "R":
                            DevTyp = DEV_IDX_ZR;
                            DevNum = int.Parse(sp[0][2..]);
                            break;
                        // "ZZ3" is accepted as another spelling of Z 3.
                        case "Z":
                            DevTyp = DEV_IDX_Z;
                            DevNum = int.Parse(sp[0][2..]);
                            break;
                        default:
                            DevTyp = DEV_IDX_Z;
                            DevNum = int.Parse(sp[0][1..]);
                            break;
                    }
                    break;

                // An unknown first letter, such as "A10", is not an address.
                default:
                    return false;
            }

            // 番号チェック
            //
            if (DevNum < 0)
            {
                // Negative numbers can only come from the decimal parses with a sign, and they are
                // rejected here.
                return false;
            }
            // Keeps DevTyp inside 0..38, the range of indexes into GetMemoryOffset's list.
            if (DevTyp < MIN_DEV || MAX_DEV < DevTyp)
            {
                return false;
            }

            // Only these seven word kinds accept a bit suffix; they are the same kinds
            // GetAvailableDeviceInfo flags fWordBit.
            switch (DevTyp)
            {
                case DEV_IDX_SD:
                case DEV_IDX_D:
                case DEV_IDX_W:
                case DEV_IDX_SW:
                case DEV_IDX_R:
                case DEV_IDX_ZR:
                case DEV_IDX_RD:
                    if (bitspc)
                    {
                        // The suffix is a single hex digit from 0 to F: "D100.A" gives bit 10, and
                        // "D100.10" gives 16 and is rejected. An empty suffix, as in "D100.",
                        // throws in int.Parse and returns false.
                        BitNum = int.Parse(sp[1], System.Globalization.NumberStyles.HexNumber);
                        if (BitNum < 0 || 15 < BitNum)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // -1 means the whole word; GetMemoryIndex and RemakeDevice both test
                        // BitNum < 0.
                        BitNum = -1;
                    }
                    return true;
                default:
                    // A bit suffix on any other kind fails, so "M10.1" returns false.
                    if (bitspc)
                    {
                        return false;
                    }
                    BitNum = -1;
                    return true;
            }
        }
        catch
        {
            // Covers a null Device, strings too short for the Substring calls, and digits that do
            // not parse.
            return false;
        }
    }

    /// <summary>
    /// デバイス種別番号からデバイス番号の有効性をチェックします。
    /// </summary>
    /// <param name="idx">デバイス種別番号</param>
    /// <param name="num">デバイス番号</param>
    public static bool CheckDeviceNumber(int idx, int num)
    {
        // A negative number is invalid for every kind.
        if (num < 0)
        {
            return false;
        }
        // For bit kinds the limit is 16 numbers per slot times the slot count, so that
        // GetMemoryIndex's (num >> 4) stays inside the region. For word kinds the limit is the
        // slot count itself. Example: M has 4096 slots, and its limit of 65536 puts M65535 in slot
        // 65535 >> 4 = 4095, the last one.
        switch (idx)
        {
            case DEV_IDX_SM:
                // SM has 128 slots × 16 bits per slot = 2048 numbers.
                if (num >= 2048)
                {
                    return false;
                }
                break;
            case DEV_IDX_SD:
                if (num >= DEV_SIZE_SD)
                {
                    return false;
                }
                break;
            case DEV_IDX_X:
                // X has 1024 slots × 16 = 16384 numbers, written here as a literal.
                if (num >= 16384)
                {
                    return false;
                }
                break;
            case DEV_IDX_Y:
                if (num >= 16384)
                {
                    return false;
                }
                break;
            case DEV_IDX_M:
                // DEV_SIZE_W's value of 65536 serves as the limit for M, L, F, V and B, each of
                // which has 4096 slots × 16.
                if (num >= DEV_SIZE_W)
                {
                    return false;
                }
                break;
            case DEV_IDX_L:
                if (num >= DEV_SIZE_W)
                {
                    return false;
                }
                break;
            case DEV_IDX_F:
                if (num >= DEV_SIZE_W)
                {
                    return false;
                }
                break;
            case DEV_IDX_V:
                if (num >= DEV_SIZE_W)
                {
                    return false;
                }
                break;
            case DEV_IDX_B:
                if (num >= DEV_SIZE_W)
                {
                    return false;
                }
                break;
            case DEV_IDX_D:
                if (num >= DEV_SIZE_D)
                {
                    return false;
                }
                break;
            case DEV_IDX_W:
                if (num >= DEV_SIZE_W)
                {
                    return false;
                }
                break;
            case DEV_IDX_TS:
                // DEV_SIZE_TN's value of 32768 is the limit for the 2048-slot bit kinds (2048 ×
                // 16) and for the 32768-slot word kinds alike.
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_TC:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_TN:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_SS:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_SC:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_SN:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_CS:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_CC:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_CN:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_SB:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_SW:
                // SW is a word kind, and this limit equals its own 32768-slot size.
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_S:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_DX:
                // DX shares X's region, so it has the same 16384 limit.
                if (num >= 16384)
                {
                    return false;
                }
                break;
            case DEV_IDX_DY:
                if (num >= 16384)
                {
                    return false;
                }
                break;
            case DEV_IDX_Z:
                if (num >= DEV_SIZE_Z)
                {
                    return false;
                }
                break;
            case DEV_IDX_R:
                // R stops at 32768 even though its start is shared with the larger ZR region.
                if (num >= DEV_SIZE_R)
                {
                    return false;
                }
                break;
            case DEV_IDX_ZR:
                if (num >= DEV_SIZE_ZR)
                {
                    return false;
                }
                break;
            case DEV_IDX_LTS:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_LTC:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_LTN:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_LSTS:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_LSTC:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_LSTN:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_LCS:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_LCC:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_LCN:
                if (num >= DEV_SIZE_TN)
                {
                    return false;
                }
                break;
            case DEV_IDX_LZ:
                // LZ allows only numbers 0 to 7.
                if (num >= DEV_SIZE_LZ)
                {
                    return false;
                }
                break;
            case DEV_IDX_RD:
                // The limit of 1048576 also equals DEV_SIZE_RD.
                if (num >= DEV_SIZE_ZR)
                {
                    return false;
                }
                break;
            default:
                // RSV (39) and any unknown kind number fail.
                return false;
        }
        return true;
    }

    /// <summary>
    /// Formats a kind and number as address text without a range check. It always uses the
    /// canonical prefix (TS rather than T, SS rather than ST) and writes hex for the same kinds the
    /// parser reads in hex, so the text parses back to the same kind and number.
    /// </summary>
    public static string RemakeDevice(int idx, int num)
    {
        if (num < 0)
        {
            // Negative numbers produce an empty string rather than text with a sign.
            return "";
        }

        string result;
        switch (idx)
        {
            case DEV_IDX_SM:
                result = "SM" + num;
                break;
            case DEV_IDX_SD:
                result = "SD" + num;
                break;
            case DEV_IDX_X:
                // Uppercase hex without padding: 31 becomes "X1F".
                result = "X" + num.ToString("X");
                break;
            case DEV_IDX_Y:
                result = "Y" + num.ToString("X");
                break;
            case DEV_IDX_M:
                result = "M" + num;
                break;
            case DEV_IDX_L:
                result = "L" + num;
                break;
            case DEV_IDX_F:
                result = "F" + num;
                break;
            case DEV_IDX_V:
                result = "V" + num;
                break;
            case DEV_IDX_B:
                result = "B" + num.ToString("X");
                break;
            case DEV_IDX_D:
                result = "D" + num;
                break;
            case DEV_IDX_W:
                result = "W" + num.ToString("X");
                break;
            case DEV_IDX_TS:
                result = "TS" + num;
                break;
            case DEV_IDX_TC:
                result = "TC" + num;
                break;
            case DEV_IDX_TN:
                result = "TN" + num;
                break;
            case DEV_IDX_SS:
                result = "SS" + num;
                break;
            case DEV_IDX_SC:
                result = "SC" + num;
                break;
            case DEV_IDX_SN:
                result = "SN" + num;
                break;
            case DEV_IDX_CS:
                result = "CS" + num;
                break;
            case DEV_IDX_CC:
                result = "CC" + num;
                break;
            case DEV_IDX_CN:
                result = "CN" + num;
                break;
            case DEV_IDX_SB:
                result = "SB" + num.ToString("X");
                break;
            case DEV_IDX_SW:
                result = "SW" + num.ToString("X");
                break;
            case DEV_IDX_S:
                result = "S" + num;
                break;
            case DEV_IDX_DX:
                result = "DX" + num.ToString("X");
                break;
            case DEV_IDX_DY:
                result = "DY" + num.ToString("X");
                break;
            case DEV_IDX_Z:
                result = "Z" + num;
                break;
            case DEV_IDX_R:
                result = "R" + num;
                break;
            case DEV_IDX_ZR:
                result = "ZR" + num;
                break;
            case DEV_IDX_LTS:
                result = "LTS" + num;
                break;
            case DEV_IDX_LTC:
                result = "LTC" + num;
                break;
            case DEV_IDX_LTN:
                result = "LTN" + num;
                break;
            case DEV_IDX_LSTS:
                result = "LSTS" + num;
                break;
            case DEV_IDX_LSTC:
                result = "LSTC" + num;
                break;
            case DEV_IDX_LSTN:
                result = "LSTN" + num;
                break;
            case DEV_IDX_LCS:
                result = "LCS" + num;
                break;
            case DEV_IDX_LCC:
                result = "LCC" + num;
                break;
            case DEV_IDX_LCN:
                result = "LCN" + num;
                break;
            case DEV_IDX_LZ:
                result = "LZ" + num;
                break;
            case DEV_IDX_RD:
                result = "RD" + num;
                break;
            default:
                // An unknown kind, including RSV, produces an empty string.
                result = "";
                break;
        }
        return result;
    }

    /// <summary>
    /// Parses an address and returns it shifted by Offset, using the bit or word rules of the
    /// four-argument overload. For example "D100" with 5 gives "D105", and "W1F.F" with 1 gives
    /// "W20.0". Unparsable text returns "".
    /// </summary>
    public static string RemakeDevice(string Device, int Offset = 0)
    {
        if (!SeparateDevice(Device, out int DevTyp, out int DevNum, out int BitNum))
        {
            return "";
        }

        // BitNum is -1 when there is no suffix, which selects the word path below.
        return RemakeDevice(DevTyp, DevNum, BitNum, Offset);
    }

    /// <summary>
    /// Shifts a parsed address and formats the result. With no bit, Offset counts whole device
    /// numbers. With a bit, Offset counts bits and carries into the device number every 16 bits.
    /// The result is "" when the shifted address is negative or outside CheckDeviceNumber's range.
    /// </summary>
    public static string RemakeDevice(int DevTyp, int DevNum, int BitNum, int Offset)
    {
        string result;

        if (BitNum < 0)
        {
            // "X1F" with offset 1 gives 32, which is written as "X20".
            int Adr = DevNum + Offset;

            if (Adr < 0)
            {
                return "";
            }
            // An overflow past the top gives "": "D131071" with offset 1 is outside D's range.
            if (!CheckDeviceNumber(DevTyp, Adr))
            {
                return "";
            }

            switch (DevTyp)
            {
                case DEV_IDX_SM:
                    result = "SM" + Adr;
                    break;
                case DEV_IDX_SD:
                    result = "SD" + Adr;
                    break;
                case DEV_IDX_X:
                    result = "X" + Adr.ToString("X");
                    break;
                case DEV_IDX_Y:
                    result = "Y" + Adr.ToString("X");
                    break;
                case DEV_IDX_M:
                    result = "M" + Adr;
                    break;
                case DEV_IDX_L:
                    result = "L" + Adr;
                    break;
                case DEV_IDX_F:
                    result = "F" + Adr;
                    break;
                case DEV_IDX_V:
                    result = "V" + Adr;
                    break;
                case DEV_IDX_B:
                    result = "B" + Adr.ToString("X");
                    break;
                case DEV_IDX_D:
                    result = "D" + Adr;
                    break;
                case DEV_IDX_W:
                    result = "W" + Adr.ToString("X");
                    break;
                case DEV_IDX_TS:
                    result = "TS" + Adr;
                    break;
                case DEV_IDX_TC:
                    result = "TC" + Adr;
                    break;
                case DEV_IDX_TN:
                    result = "TN" + Adr;
                    break;
                case DEV_IDX_SS:
                    result = "SS" + Adr;
                    break;
                case DEV_IDX_SC:
                    result = "SC" + Adr;
                    break;
                case DEV_IDX_SN:
                    result = "SN" + Adr;
                    break;
                case DEV_IDX_CS:
                    result = "CS" + Adr;
                    break;
                case DEV_IDX_CC:
                    result = "CC" + Adr;
                    break;
                case DEV_IDX_CN:
                    result = "CN" + Adr;
                    break;
                case DEV_IDX_SB:
                    result = "SB" + Adr.ToString("X");
                    break;
                case DEV_IDX_SW:
                    result = "SW" + Adr.ToString("X");
                    break;
                case DEV_IDX_S:
                    result = "S" + Adr;
                    break;
                case DEV_IDX_DX:
                    result = "DX" + Adr.ToString("X");
                    break;
                case DEV_IDX_DY:
                    result = "DY" + Adr.ToString("X");
                    break;
                case DEV_IDX_Z:
                    result = "Z" + Adr;
                    break;
                case DEV_IDX_R:
                    result = "R" + Adr;
                    break;
                case DEV_IDX_ZR:
                    result = "ZR" + Adr;
                    break;
                case DEV_IDX_LTS:
                    result = "LTS" + Adr;
                    break;
                case DEV_IDX_LTC:
                    result = "LTC" + Adr;
                    break;
                case DEV_IDX_LTN:
                    result = "LTN" + Adr;
                    break;
                case DEV_IDX_LSTS:
                    result = "LSTS" + Adr;
                    break;
                case DEV_IDX_LSTC:
                    result = "LSTC" + Adr;
                    break;
                case DEV_IDX_LSTN:
                    result = "LSTN" + Adr;
                    break;
                case DEV_IDX_LCS:
                    result = "LCS" + Adr;
                    break;
                case DEV_IDX_LCC:
                    result = "LCC" + Adr;
                    break;
                case DEV_IDX_LCN:
                    result = "LCN" + Adr;
                    break;
                case DEV_IDX_LZ:
                    result = "LZ" + Adr;
                    break;
                case DEV_IDX_RD:
                    result = "RD" + Adr;
                    break;
                default:
                    result = "";
                    break;
            }
        }
        else
        {
            // Combined bit position split into whole words and a remainder: bit 14 plus offset 3
            // is 17, giving 1 word and bit 1, so "D100.E" becomes "D101.1".
            int Adr = (BitNum + Offset) / 16;
            int Bit = (BitNum + Offset) % 16;
            // C# division truncates toward zero, so a negative remainder is moved up by one word.
            // For bit 2 with offset -5: -3 / 16 = 0 and -3 % 16 = -3, which becomes word -1 and
            // bit 13, so "D100.2" becomes "D99.D".
            if (Bit < 0)
            {
                Adr--;
                Bit += 16;
            }

            // The base number is added after the carry, and the range check below applies to that
            // sum.
            Adr += DevNum;

            if (Adr < 0)
            {
                return "";
            }
            if (!CheckDeviceNumber(DevTyp, Adr))
            {
                return "";
            }

            // Only the seven kinds that accept a bit suffix are formatted here; the bit is always
            // written as one hex digit.
            switch (DevTyp)
            {
                case DEV_IDX_SD:
                    result = "SD" + Adr + "." + Bit.ToString("X");
                    break;
                case DEV_IDX_D:
                    result = "D" + Adr + "." + Bit.ToString("X");
                    break;
                case DEV_IDX_W:
                    result = "W" + Adr.ToString("X") + "." + Bit.ToString("X");
                    break;
                case DEV_IDX_SW:
                    result = "SW" + Adr.ToString("X") + "." + Bit.ToString("X");
                    break;
                case DEV_IDX_R:
                    result = "R" + Adr + "." + Bit.ToString("X");
                    break;
                case DEV_IDX_ZR:
                    result = "ZR" + Adr + "." + Bit.ToString("X");
                    break;
                case DEV_IDX_RD:
                    result = "RD" + Adr + "." + Bit.ToString("X");
                    break;
                default:
                    // Other kinds reach this branch only if a caller passes BitNum ≥ 0 directly,
                    // because SeparateDevice sets -1 for them.
                    result = "";
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Resolves an address to a byte offset into the flat memory image and a mask over the 4-byte
    /// slot at that offset. It parses with SeparateDevice, checks the range, and then reads the
    /// start table. On failure Offset is -1 and Mask is 0.
    /// </summary>
    public static bool GetMemoryIndex(string Device, out long Offset, out int Mask)
    {
        Offset = -1;
        Mask = 0;

        if (!SeparateDevice(Device, out int DevTyp, out int DevNum, out int BitNum))
        {
            return false;
        }

        // デバイス番号のチェック
        if (!CheckDeviceNumber(DevTyp, DevNum))
        {
            // Without this range check the computed offset could fall into the next kind's region.
            return false;
        }

        if (_Ofs == null)
        {
            // The table is built on the first call and reused by every later call.
            _Ofs = GetMemoryOffset();
        }

        // Bit kinds pack 16 device numbers into each 4-byte slot, so two different numbers can
        // share one Offset and differ only in Mask.
        switch (DevTyp)
        {
            case DEV_IDX_SM:
            case DEV_IDX_X:
            case DEV_IDX_Y:
            case DEV_IDX_M:
            case DEV_IDX_L:
            case DEV_IDX_F:
            case DEV_IDX_V:
            case DEV_IDX_B:
            case DEV_IDX_TS:
            case DEV_IDX_TC:
            case DEV_IDX_SS:
            case DEV_IDX_SC:
            case DEV_IDX_CS:
            case DEV_IDX_CC:
            case DEV_IDX_SB:
            case DEV_IDX_S:
            case DEV_IDX_DX:
            case DEV_IDX_DY:
            case DEV_IDX_LTS:
            case DEV_IDX_LTC:
            case DEV_IDX_LSTS:
            case DEV_IDX_LSTC:
            case DEV_IDX_LCS:
            case DEV_IDX_LCC:
                // Example: M20 gives _Ofs[M] 16896 + (20 >> 4) × 4 = 16900.
                Offset = (_Ofs[DevTyp] + (DevNum >> 4) * 4);
                // Only bits 0 to 15 of a slot are used by bit kinds; M20 gets mask 1 << 4 = 16.
                Mask = 1 << (DevNum & 15);
                break;

            default:
                // Word kinds use one slot per number: D100 gives 98816 + 400 = 99216.
                Offset = _Ofs[DevTyp] + DevNum * 4;
                if (BitNum < 0)
                {
                    // -1 has all 32 bits set, selecting the whole slot.
                    Mask = -1;
                }
                else
                {
                    // "D100.A" gives bit 10 and mask 1024, at the same offset as D100.
                    Mask = 1 << BitNum;
                }
                break;
        }
        return true;
    }
}
