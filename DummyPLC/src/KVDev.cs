/*
 * Turns device address strings into a device index, number and optional bit, and from there into a
 * byte offset and 32-bit mask inside one flat memory image. SeparateDevice parses and validates
 * the text, CheckDeviceNumber bounds the number, and GetMemoryIndex joins both with the offset
 * table from GetMemoryOffset, which it builds on first use and keeps in a static field. The
 * RemakeDevice overloads go the other way: from an index, number, optional bit and an offset to
 * add, back to a canonical string. GetAvailableDeviceInfo describes the same 28 devices, and the
 * DEV_IDX values link all of these as list positions.
 */
using System;
using System.Collections.Generic;

namespace DummyPLC
{
    /// <summary>
    /// Offset 対応テーブル
    /// </summary>
    public class KVDev
    {
        /// <summary>
        /// Unit counts per device. GetMemoryOffset gives every unit a 4-byte slot. For R, MR, LR
        /// and CR one unit is a word of 16 points, addressed as word*100+bit. For B, VB, T, C, CTH
        /// and CTC one unit also holds 16 points, addressed as number/16. For the rest one unit is
        /// one numbered word.
        /// </summary>
        public const long DEV_SIZE_R = 2048;
        public const long DEV_SIZE_B = 2048;
        public const long DEV_SIZE_MR = 4096;
        public const long DEV_SIZE_LR = 4096;
        public const long DEV_SIZE_CR = 128;
        public const long DEV_SIZE_VB = 2048;
        public const long DEV_SIZE_DM = 65536;
        public const long DEV_SIZE_EM = 65536;
        public const long DEV_SIZE_FM = 65536;
        public const long DEV_SIZE_ZF = 524288;
        public const long DEV_SIZE_W = 32768;
        public const long DEV_SIZE_TM = 512;
        public const long DEV_SIZE_Z = 32;
        public const long DEV_SIZE_T = 256;
        public const long DEV_SIZE_TC = 4096;
        public const long DEV_SIZE_TS = 4096;
        public const long DEV_SIZE_C = 256;
        public const long DEV_SIZE_CC = 4096;
        public const long DEV_SIZE_CS = 4096;
        public const long DEV_SIZE_CTH = 4;
        public const long DEV_SIZE_CTHC = 64;
        public const long DEV_SIZE_CTHS = 64;
        public const long DEV_SIZE_CTC = 4;
        public const long DEV_SIZE_CTCC = 64;
        public const long DEV_SIZE_CTCS = 64;
        public const long DEV_SIZE_AT = 8;
        public const long DEV_SIZE_CM = 6144;
        public const long DEV_SIZE_VM = 65536;
        public const long DEV_SIZE_RSV = 1829456;
        /// <summary>
        /// Indices run 0 to 27 in the same order that GetMemoryOffset adds entries and
        /// GetAvailableDeviceInfo adds records. GetMemoryIndex reads _Ofs[DevTyp] directly, so
        /// reordering these values without reordering both lists would send addresses to another
        /// device's bytes.
        /// </summary>
        public const int DEV_IDX_R = 0;
        public const int DEV_IDX_B = 1;
        public const int DEV_IDX_MR = 2;
        public const int DEV_IDX_LR = 3;
        public const int DEV_IDX_CR = 4;
        public const int DEV_IDX_VB = 5;
        public const int DEV_IDX_DM = 6;
        public const int DEV_IDX_EM = 7;
        public const int DEV_IDX_FM = 8;
        public const int DEV_IDX_ZF = 9;
        public const int DEV_IDX_W = 10;
        public const int DEV_IDX_TM = 11;
        public const int DEV_IDX_Z = 12;
        public const int DEV_IDX_T = 13;
        public const int DEV_IDX_TC = 14;
        public const int DEV_IDX_TS = 15;
        public const int DEV_IDX_C = 16;
        public const int DEV_IDX_CC = 17;
        public const int DEV_IDX_CS = 18;
        public const int DEV_IDX_CTH = 19;
        public const int DEV_IDX_CTHC = 20;
        public const int DEV_IDX_CTHS = 21;
        public const int DEV_IDX_CTC = 22;
        public const int DEV_IDX_CTCC = 23;
        public const int DEV_IDX_CTCS = 24;
        public const int DEV_IDX_AT = 25;
        public const int DEV_IDX_CM = 26;
        public const int DEV_IDX_VM = 27;
        private const int MIN_DEV = 0;
        private const int MAX_DEV = 27;

        /// <summary>
        /// Offset table used by GetMemoryIndex. It stays null until the first successful parse and
        /// range check there, then holds the list from GetMemoryOffset for later calls.
        /// </summary>
        private static List<long> _Ofs;

        /// <summary>
        /// デバイスメモリのオフセット配列を得る
        /// </summary>
        /// <returns>デバイスメモリ オフセット配列</returns>
        public static List<long> GetMemoryOffset()
        {
            // Each entry is added before its own size is added to the running total, so entry i
            // holds the start of device i. The end of the last device is never stored.
            List<long> Offset = new List<long>();
            long ofs = 0;

            // R starts the image at byte 0.
            Offset.Add(ofs);
            // Every size is counted in 4-byte slots. R's 2048 slots take 8192 bytes, so B starts
            // at 8192, MR at 16384, and LR at 32768.
            ofs += DEV_SIZE_R * 4;  // R

            Offset.Add(ofs);
            ofs += DEV_SIZE_B * 4;  // B

            Offset.Add(ofs);
            ofs += DEV_SIZE_MR * 4; // MR

            Offset.Add(ofs);
            ofs += DEV_SIZE_LR * 4; // LR

            Offset.Add(ofs);
            ofs += DEV_SIZE_CR * 4; // CR

            Offset.Add(ofs);
            ofs += DEV_SIZE_VB * 4; // VB

            // Adding CR (512 bytes) and VB (8192 bytes) after LR puts DM at 57856. EM follows at
            // 320000.
            Offset.Add(ofs);
            ofs += DEV_SIZE_DM * 4; // DM

            Offset.Add(ofs);
            ofs += DEV_SIZE_EM * 4; // EM

            // FM gets an entry but no size is added. FM and ZF therefore share the same start of
            // 582144, and FM n and ZF n map to the same 4 bytes. The 2097152 bytes added after ZF
            // are the space that follows both.
            Offset.Add(ofs);    // FM

            Offset.Add(ofs);
            ofs += DEV_SIZE_ZF * 4; // ZF

            Offset.Add(ofs);
            ofs += DEV_SIZE_W * 4;  // W

            Offset.Add(ofs);
            ofs += DEV_SIZE_TM * 4; // TM

            Offset.Add(ofs);
            ofs += DEV_SIZE_Z * 4;  // Z

            Offset.Add(ofs);
            ofs += DEV_SIZE_T * 4;  // T

            Offset.Add(ofs);
            ofs += DEV_SIZE_TC * 4; // TC

            Offset.Add(ofs);
            ofs += DEV_SIZE_TS * 4; // TS

            Offset.Add(ofs);
            ofs += DEV_SIZE_C * 4;  // C

            Offset.Add(ofs);
            ofs += DEV_SIZE_CC * 4; // CC

            Offset.Add(ofs);
            ofs += DEV_SIZE_CS * 4; // CS

            Offset.Add(ofs);
            ofs += DEV_SIZE_CTH * 4;    // CTH

            Offset.Add(ofs);
            ofs += DEV_SIZE_CTHC * 4;   // CTHC

            Offset.Add(ofs);
            ofs += DEV_SIZE_CTHS * 4;   // CTHS

            Offset.Add(ofs);
            ofs += DEV_SIZE_CTC * 4;    // CTC

            Offset.Add(ofs);
            ofs += DEV_SIZE_CTCC * 4;   // CTCC

            Offset.Add(ofs);
            ofs += DEV_SIZE_CTCS * 4;   // CTCS

            Offset.Add(ofs);
            ofs += DEV_SIZE_AT * 4; // AT

            Offset.Add(ofs);
            ofs += DEV_SIZE_CM * 4; // CM

            Offset.Add(ofs);
            ofs += DEV_SIZE_VM * 4; // VM

            // The list has 28 entries, one per DEV_IDX value from R (0) to VM (27).
            return Offset;
        }

        /// <summary>
        /// 使用可能なデバイスの情報一覧
        /// </summary>
        /// <returns>使用可能なデバイスの情報一覧</returns>
        public static PLCImitation.DeviceInformation[] GetAvailableDeviceInfo()
        {
            // Records are added in DEV_IDX order, so a record's position in the returned array
            // equals its Index.
            List<PLCImitation.DeviceInformation> list = new List<PLCImitation.DeviceInformation>();
            PLCImitation.DeviceInformation info;

            // MemSize repeats the DEV_SIZE constant, so it counts slots, not points or bytes. The
            // bit-only relays have fBit set and all word flags clear.
            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_R,
                MemSize = DEV_SIZE_R,
                Name = @"R",
                ComName = @"R",
                Description = @"リレー",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            // fHex is set for B, VB and W only. These are the same three devices whose numbers
            // SeparateDevice parses in hexadecimal and RemakeDevice prints with the "X" format.
            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_B,
                MemSize = DEV_SIZE_B,
                Name = @"B",
                ComName = @"B",
                Description = @"リンクリレー",
                fHex = true,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_MR,
                MemSize = DEV_SIZE_MR,
                Name = @"MR",
                ComName = @"MR",
                Description = @"内部補助リレー",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_LR,
                MemSize = DEV_SIZE_LR,
                Name = @"LR",
                ComName = @"LR",
                Description = @"ラッチリレー",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CR,
                MemSize = DEV_SIZE_CR,
                Name = @"CR",
                ComName = @"CR",
                Description = @"コントロールリレー",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_VB,
                MemSize = DEV_SIZE_VB,
                Name = @"VB",
                ComName = @"VB",
                Description = @"ワークリレー",
                fHex = true,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            // Word devices that can also take a ".bit" suffix have fWord and fWordBit set.
            // SeparateDevice accepts a bit only for this group: DM, EM, FM, ZF, W, TM, CM and VM.
            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_DM,
                MemSize = DEV_SIZE_DM,
                Name = @"DM",
                ComName = @"DM",
                Description = @"データメモリ",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_EM,
                MemSize = DEV_SIZE_EM,
                Name = @"EM",
                ComName = @"EM",
                Description = @"拡張データメモリ",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_FM,
                MemSize = DEV_SIZE_FM,
                Name = @"FM",
                ComName = @"FM",
                Description = @"ファイルレジスタ(カレント)",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_ZF,
                MemSize = DEV_SIZE_ZF,
                Name = @"ZF",
                ComName = @"ZF",
                Description = @"ファイルレジスタ(連番)",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_W,
                MemSize = DEV_SIZE_W,
                Name = @"W",
                ComName = @"W",
                Description = @"リンクレジスタ",
                fHex = true,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_TM,
                MemSize = DEV_SIZE_TM,
                Name = @"TM",
                ComName = @"TM",
                Description = @"テンポラリデータメモリ",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            // Z is the first device with fDWord set and fWordBit clear. SeparateDevice rejects a
            // bit suffix for it, as it does for every timer, counter and AT entry.
            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_Z,
                MemSize = DEV_SIZE_Z,
                Name = @"Z",
                ComName = @"Z",
                Description = @"インデックスレジスタ",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = false
            };
            list.Add(info);

            // fTC marks the timer and counter families: contacts (T, C, CTH, CTC) with fBit, and
            // current or set values with fWord and fDWord.
            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_T,
                MemSize = DEV_SIZE_T,
                Name = @"T",
                ComName = @"T",
                Description = @"タイマ 接点",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_TC,
                MemSize = DEV_SIZE_TC,
                Name = @"TC",
                ComName = @"TC",
                Description = @"タイマ 現在値",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_TS,
                MemSize = DEV_SIZE_TS,
                Name = @"TS",
                ComName = @"TS",
                Description = @"タイマ 設定値",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_C,
                MemSize = DEV_SIZE_C,
                Name = @"C",
                ComName = @"C",
                Description = @"カウンタ 接点",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CC,
                MemSize = DEV_SIZE_CC,
                Name = @"CC",
                ComName = @"CC",
                Description = @"カウンタ 現在値",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CS,
                MemSize = DEV_SIZE_CS,
                Name = @"CS",
                ComName = @"CS",
                Description = @"カウンタ 設定値",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CTH,
                MemSize = DEV_SIZE_CTH,
                Name = @"CTH",
                ComName = @"CTH",
                Description = @"高速カウンタ 接点",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CTHC,
                MemSize = DEV_SIZE_CTHC,
                Name = @"CTHC",
                ComName = @"CTHC",
                Description = @"高速カウンタ 現在値",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CTHS,
                MemSize = DEV_SIZE_CTHS,
                Name = @"CTHS",
                ComName = @"CTHS",
                Description = @"高速カウンタ 設定値",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CTC,
                MemSize = DEV_SIZE_CTC,
                Name = @"CTC",
                ComName = @"CTC",
                Description = @"高速カウンタ・コンパレータ 接点",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CTCC,
                MemSize = DEV_SIZE_CTCC,
                Name = @"CTCC",
                ComName = @"CTCC",
                Description = @"高速カウンタ・コンパレータ 現在値",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = true
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CTCS,
                MemSize = DEV_SIZE_CTCS,
                Name = @"CTCS",
                ComName = @"CTCS",
                Description = @"高速カウンタ・コンパレータ 設定値",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = true
            };
            list.Add(info);

            // AT shares the word/dword flags of the counter values but has fTC clear.
            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_AT,
                MemSize = DEV_SIZE_AT,
                Name = @"AT",
                ComName = @"AT",
                Description = @"デジタルトリマ",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = false,
                fDWord = true,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_CM,
                MemSize = DEV_SIZE_CM,
                Name = @"CM",
                ComName = @"CM",
                Description = @"コントロールメモリ",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            info = new PLCImitation.DeviceInformation
            {
                Index = DEV_IDX_VM,
                MemSize = DEV_SIZE_VM,
                Name = @"VM",
                ComName = @"VM",
                Description = @"ワークメモリ",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            list.Add(info);

            // The array holds 28 records, matching the count of GetMemoryOffset.
            return list.ToArray();
        }

        /// <summary>
        /// デバイスの文字列より, デバイス名, 番号, ビットを取得する
        /// </summary>
        /// <param name="Device">デバイスを表す文字列 (例 R123.4)</param>
        /// <param name="DevTyp">デバイス名 (文字列のデバイス部分をインデックスで返す)</param>
        /// <param name="DevNum">デバイス番号 (文字列の番号部分を返す)</param>
        /// <param name="BitNum">ビット番号 (文字列のビットを返す / ビットがなければ -1)</param>
        /// <returns>文字列が正しければ true</returns>
        public static bool SeparateDevice(string Device,
            out int DevTyp, out int DevNum, out int BitNum)
        {
            // The outputs are set to zero first so they are assigned on every path. A false result
            // can still leave a device and number written, as with "DM10.16", so callers must
            // ignore the outputs when the result is false.
            DevTyp = 0;
            DevNum = 0;
            BitNum = 0;

            // Null input, strings shorter than a prefix needs, and text that int.Parse rejects all
            // throw inside this block. The catch turns each of them into a false result.
            try
            {
                // At most one dot is allowed. "DM10.3" gives two parts and a bit, "DM10" gives one
                // part and no bit, and "DM1.2.3" is rejected just below.
                string[] aDev = Device.Split('.');
                int nParam = aDev.Length;
                bool fBit;
                switch (nParam)
                {
                    case 1:
                        fBit = false;
                        break;
                    case 2:
                        fBit = true;
                        break;
                    default:
                        return false;
                }
                // Upper-casing here makes every prefix check below case-insensitive, so "dm10"
                // parses like "DM10".
                aDev[0] = aDev[0].ToUpper();
                // The first letter picks a family. Substring(0, 1) throws on an empty string,
                // which ends in false.
                switch (aDev[0].Substring(0, 1))
                {
                    case "R":
                        DevTyp = DEV_IDX_R;
                        // R numbers are decimal in word*100+bit form, so R1005 is word 10, bit 5.
                        // The bit range is checked after the switch.
                        DevNum = int.Parse(aDev[0][1..]);
                        break;
                    case "B":
                        DevTyp = DEV_IDX_B;
                        // B numbers are hexadecimal, so B1F gives 31.
                        DevNum = int.Parse(aDev[0][1..], System.Globalization.NumberStyles.HexNumber);
                        break;
                    case "M":
                        // A lone "M" throws here because there is no second character, which gives
                        // false.
                        if (aDev[0].Substring(1, 1) == "R")
                        {
                            DevTyp = DEV_IDX_MR;
                            DevNum = int.Parse(aDev[0][2..]);
                        }
                        else
                        {
                            DevTyp = DEV_IDX_MR;
                            DevNum = int.Parse(aDev[0][1..]);
                            // Without the second letter, the number is split into a word part
                            // (16 bits per word) and a low nibble. The low nibble comes from masking
                            // with 15, and the result is rebuilt as d * 100 + n. For
                            // example, M20 gives d = 1 and n = 4, so DevNum = 104.
                            int d = (DevNum >> 4);
                            int n = (DevNum & 15);
                            DevNum = d * 100 + n;
                        }
                        break;
                    // L follows the same rules as M: "LR" takes a decimal word*100+bit number, and
                    // a bare "L" number is converted from a 16-points-per-word count.
                    case "L":
                        if (aDev[0].Substring(1, 1) == "R")
                        {
                            DevTyp = DEV_IDX_LR;
                            DevNum = int.Parse(aDev[0][2..]);
                        }
                        else
                        {
                            DevTyp = DEV_IDX_LR;
                            DevNum = int.Parse(aDev[0][1..]);
                            int d = (DevNum >> 4);
                            int n = (DevNum & 15);
                            DevNum = d * 100 + n;
                        }
                        break;
                    // After "C" the second letter selects CR, CM, CC or CS, with "CT" handled
                    // below. Any other character, typically a digit, means a counter contact
                    // number read from index 1.
                    case "C":
                        switch (aDev[0].Substring(1, 1))
                        {
                            case "R":
                                DevTyp = DEV_IDX_CR;
                                DevNum = int.Parse(aDev[0][2..]);
                                break;
                            case "M":
                                DevTyp = DEV_IDX_CM;
                                DevNum = int.Parse(aDev[0][2..]);
                                break;
                            case "C":
                                DevTyp = DEV_IDX_CC;
                                DevNum = int.Parse(aDev[0][2..]);
                                break;
                            case "S":
                                DevTyp = DEV_IDX_CS;
                                DevNum = int.Parse(aDev[0][2..]);
                                break;
                            case "T":
                                // "CTH" and "CTC" share a prefix, so the fourth character decides
                                // between the contact (number from index 3) and the current or set
                                // value (number from index 4).
                                if (aDev[0].StartsWith("CTH"))
                                {
                                    switch (aDev[0].Substring(3, 1))
                                    {
                                        case "C":
                                            DevTyp = DEV_IDX_CTHC;
                                            DevNum = int.Parse(aDev[0][4..]);
                                            break;
                                        case "S":
                                            DevTyp = DEV_IDX_CTHS;
                                            DevNum = int.Parse(aDev[0][4..]);
                                            break;
                                        // A digit after "CTH" means the contact itself, so "CTH2"
                                        // gives CTH number 2. "CTH" with nothing after it throws
                                        // at Substring(3, 1) and gives false.
                                        default:
                                            DevTyp = DEV_IDX_CTH;
                                            DevNum = int.Parse(aDev[0][3..]);
                                            break;
                                    }
                                }
                                else if (aDev[0].StartsWith("CTC"))
                                {
                                    switch (aDev[0].Substring(3, 1))
                                    {
                                        case "C":
                                            DevTyp = DEV_IDX_CTCC;
                                            DevNum = int.Parse(aDev[0][4..]);
                                            break;
                                        case "S":
                                            DevTyp = DEV_IDX_CTCS;
                                            DevNum = int.Parse(aDev[0][4..]);
                                            break;
                                        default:
                                            DevTyp = DEV_IDX_CTC;
                                            DevNum = int.Parse(aDev[0][3..]);
                                            break;
                                    }
                                }
                                else
                                {
                                    // A "CT" prefix followed by anything other than H or C cannot
                                    // be parsed, so "CT5" is rejected.
                                    return false;
                                }
                                break;
                            default:
                                DevTyp = DEV_IDX_C;
                                DevNum = int.Parse(aDev[0][1..]);
                                break;
                        }
                        break;
                    // Only "VB" (hex) and "VM" (decimal) exist under V. A bare "V" number is
                    // refused.
                    case "V":
                        switch (aDev[0].Substring(1, 1))
                        {
                            case "B":
                                DevTyp = DEV_IDX_VB;
                                DevNum = int.Parse(aDev[0][2..], System.Globalization.NumberStyles.HexNumber);
                                break;
                            case "M":
                                DevTyp = DEV_IDX_VM;
                                DevNum = int.Parse(aDev[0][2..]);
                                break;
                            default:
                                return false;
                        }
                        break;
                    case "D":
                        // D, E and F accept the number with or without the M, so "D100" and
                        // "DM100" both give DM 100.
                        if (aDev[0].Substring(1, 1) == "M")
                        {
                            DevTyp = DEV_IDX_DM;
                            DevNum = int.Parse(aDev[0][2..]);
                        }
                        else
                        {
                            DevTyp = DEV_IDX_DM;
                            DevNum = int.Parse(aDev[0][1..]);
                        }
                        break;
                    case "E":
                        if (aDev[0].Substring(1, 1) == "M")
                        {
                            DevTyp = DEV_IDX_EM;
                            DevNum = int.Parse(aDev[0][2..]);
                        }
                        else
                        {
                            DevTyp = DEV_IDX_EM;
                            DevNum = int.Parse(aDev[0][1..]);
                        }
                        break;
                    case "F":
                        if (aDev[0].Substring(1, 1) == "M")
                        {
                            DevTyp = DEV_IDX_FM;
                            DevNum = int.Parse(aDev[0][2..]);
                        }
                        else
                        {
                            DevTyp = DEV_IDX_FM;
                            DevNum = int.Parse(aDev[0][1..]);
                        }
                        break;
                    case "Z":
                        // "ZF" selects the file register. Any other "Z" string is the Z register,
                        // whose number must later be at least 1.
                        if (aDev[0].Substring(1, 1) == "F")
                        {
                            DevTyp = DEV_IDX_ZF;
                            DevNum = int.Parse(aDev[0][2..]);
                        }
                        else
                        {
                            DevTyp = DEV_IDX_Z;
                            DevNum = int.Parse(aDev[0][1..]);
                        }
                        break;
                    case "W":
                        DevTyp = DEV_IDX_W;
                        // W numbers are hexadecimal like B and VB, so "W10" gives 16.
                        DevNum = int.Parse(aDev[0][1..], System.Globalization.NumberStyles.HexNumber);
                        break;
                    case "T":
                        // After "T" the second letter selects TM, TC or TS. Otherwise the rest is
                        // a timer contact number, so "T5" gives T 5.
                        switch (aDev[0].Substring(1, 1))
                        {
                            case "M":
                                DevTyp = DEV_IDX_TM;
                                DevNum = int.Parse(aDev[0][2..]);
                                break;
                            case "C":
                                DevTyp = DEV_IDX_TC;
                                DevNum = int.Parse(aDev[0][2..]);
                                break;
                            case "S":
                                DevTyp = DEV_IDX_TS;
                                DevNum = int.Parse(aDev[0][2..]);
                                break;
                            default:
                                DevTyp = DEV_IDX_T;
                                DevNum = int.Parse(aDev[0][1..]);
                                break;
                        }
                        break;
                    case "A":
                        // "A" must be followed by "T". Any other A string returns false.
                        if (aDev[0].Substring(1, 1) == "T")
                        {
                            DevTyp = DEV_IDX_AT;
                            DevNum = int.Parse(aDev[0][2..]);
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    default:
                        // A string with no letter prefix is read as an R address, so "1005" gives
                        // R 1005. An unknown letter such as "X5" makes int.Parse throw and the
                        // result is false.
                        DevTyp = DEV_IDX_R;
                        DevNum = int.Parse(aDev[0]);
                        break;
                }
                // A negative number can come from a minus sign in decimal text ("DM-5") or from a
                // hex value with the top bit set ("BFFFFFFFF" parses to -1). Both are rejected
                // here.
                if (DevNum < 0)
                {
                    return false;
                }
                // Every assignment above stays within 0 to 27, so this range test passes once a
                // device has been set.
                if (DEV_IDX_R <= DevTyp && DevTyp <= DEV_IDX_VM)
                {
                    switch (DevTyp)
                    {
                        // Word devices that may take a bit leave the switch and go on to the bit
                        // parsing below.
                        case DEV_IDX_DM:
                        case DEV_IDX_EM:
                        case DEV_IDX_FM:
                        case DEV_IDX_ZF:
                        case DEV_IDX_W:
                        case DEV_IDX_TM:
                        case DEV_IDX_CM:
                        case DEV_IDX_VM:
                            break;
                        // Z, timers, counters and AT never take a bit. Each returns here with
                        // BitNum -1, and Z0 is refused because Z numbering starts at 1.
                        case DEV_IDX_Z:
                        case DEV_IDX_T:
                        case DEV_IDX_TC:
                        case DEV_IDX_TS:
                        case DEV_IDX_C:
                        case DEV_IDX_CC:
                        case DEV_IDX_CS:
                        case DEV_IDX_CTH:
                        case DEV_IDX_CTHC:
                        case DEV_IDX_CTHS:
                        case DEV_IDX_CTC:
                        case DEV_IDX_CTCC:
                        case DEV_IDX_CTCS:
                        case DEV_IDX_AT:
                            if (DevTyp == DEV_IDX_Z && DevNum < 1)
                            {
                                return false;
                            }
                            else if (fBit)
                            {
                                return false;
                            }
                            else
                            {
                                BitNum = -1;
                                return true;
                            }
                        // Only R, B, MR, LR, CR and VB reach this branch. These are point devices,
                        // so a ".bit" suffix is rejected.
                        default:
                            if (fBit)
                            {
                                return false;
                            }
                            // For the word*100+bit devices, the last two decimal digits are the
                            // bit and must be 0 to 15. R115 passes and R116 fails. A bare "M20"
                            // was already turned into 104, so it passes.
                            if (DevTyp == DEV_IDX_R || DevTyp == DEV_IDX_MR || DevTyp == DEV_IDX_LR || DevTyp == DEV_IDX_CR)
                            {
                                int Ofs = DevNum % 100;
                                if (Ofs < 0 || Ofs > 15)       // bit のオフセットは NNN00 - NNN15
                                {
                                    return false;
                                }
                            }
                            BitNum = -1;
                            return true;
                    }
                    if (fBit)
                    {
                        // The bit is always decimal, even for W. An empty part, as in "DM10.",
                        // makes int.Parse throw and gives false.
                        BitNum = int.Parse(aDev[1]);
                        // A 16-bit word only has bits 0 to 15, so "DM10.16" is refused.
                        if (BitNum < 0 || BitNum > 15)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        BitNum = -1;
                    }
                    return true;
                }
                // Returns false for a device index outside 0 to 27.
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// デバイスの番号が範囲内をチェックする
        /// </summary>
        /// <param name="idx">デバイスのインデックス</param>
        /// <param name="num">デバイスの番号</param>
        /// <returns>範囲内なら true</returns>
        public static bool CheckDeviceNumber(int idx, int num)
        {
            // Only the number is bounded here. Any bit or the word*100+bit layout is checked by
            // the callers.
            if (num < 0)
            {
                return false;
            }
            switch (idx)
            {
                case DEV_IDX_R:
                    // R, MR, LR and CR compare the word part (num/100) with their slot count.
                    // R204715 gives word 2047 and passes, while R204800 gives 2048 and fails.
                    if (num / 100 >= DEV_SIZE_R)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_B:
                    // B and VB numbers count points and are bounded by DEV_SIZE_W, 32768, which
                    // equals 2048 slots times 16 points. The highest value, 32767, lands in slot
                    // 2047 in GetMemoryIndex.
                    if (num >= DEV_SIZE_W)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_MR:
                    if (num / 100 >= DEV_SIZE_MR)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_LR:
                    if (num / 100 >= DEV_SIZE_LR)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CR:
                    if (num / 100 >= DEV_SIZE_CR)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_VB:
                    if (num >= DEV_SIZE_W)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_DM:
                    if (num >= DEV_SIZE_DM)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_EM:
                    if (num >= DEV_SIZE_EM)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_FM:
                    if (num >= DEV_SIZE_FM)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_ZF:
                    if (num >= DEV_SIZE_ZF)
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
                case DEV_IDX_TM:
                    if (num >= DEV_SIZE_TM)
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
                case DEV_IDX_T:
                    // The contact devices count 16 points per slot, so T and C allow 256*16 = 4096
                    // numbers (0 to 4095) and CTH and CTC allow 64.
                    if (num >= DEV_SIZE_T * 16)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_TC:
                    if (num >= DEV_SIZE_TC)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_TS:
                    if (num >= DEV_SIZE_TS)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_C:
                    if (num >= DEV_SIZE_C * 16)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CC:
                    if (num >= DEV_SIZE_CC)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CS:
                    if (num >= DEV_SIZE_CS)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CTH:
                    if (num >= DEV_SIZE_CTH * 16)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CTHC:
                    if (num >= DEV_SIZE_CTHC)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CTHS:
                    if (num >= DEV_SIZE_CTHS)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CTC:
                    if (num >= DEV_SIZE_CTC * 16)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CTCC:
                    if (num >= DEV_SIZE_CTCC)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CTCS:
                    if (num >= DEV_SIZE_CTCS)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_AT:
                    if (num >= DEV_SIZE_AT)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_CM:
                    if (num >= DEV_SIZE_CM)
                    {
                        return false;
                    }
                    break;
                case DEV_IDX_VM:
                    if (num >= DEV_SIZE_VM)
                    {
                        return false;
                    }
                    break;
                // An unknown index is out of range by definition, which lets RemakeDevice rely on
                // this check to reject bad device types.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// デバイスの情報から, デバイスを表す文字列を作成する (bit 以外)
        /// </summary>
        /// <param name="idx">デバイスのインデックス / 範囲外なら -1</param>
        /// <param name="num">デバイスの番号 / 特定するには >= 0</param>
        /// <returns>デバイスを表す文字列 / エラーなら "" (ヌルストリング)</returns>
        public static string RemakeDevice(int idx, int num)
        {
            // This overload only formats: it applies no range check and no word*100+bit split.
            // R1005 prints as "R1005", and an index outside the table gives "".
            if (num < 0)
            {
                return "";
            }
            string sDevice;
            switch (idx)
            {
                case DEV_IDX_R:
                    sDevice = "R" + num.ToString();
                    break;
                case DEV_IDX_B:
                    // Hex formatting uses upper-case digits without a prefix, so 31 prints as
                    // "B1F". This matches how SeparateDevice reads it back.
                    sDevice = "B" + num.ToString("X");
                    break;
                case DEV_IDX_MR:
                    sDevice = "MR" + num.ToString();
                    break;
                case DEV_IDX_LR:
                    sDevice = "LR" + num.ToString();
                    break;
                case DEV_IDX_CR:
                    sDevice = "CR" + num.ToString();
                    break;
                case DEV_IDX_VB:
                    sDevice = "VB" + num.ToString("X");
                    break;
                case DEV_IDX_DM:
                    sDevice = "DM" + num.ToString();
                    break;
                case DEV_IDX_EM:
                    sDevice = "EM" + num.ToString();
                    break;
                case DEV_IDX_FM:
                    sDevice = "FM" + num.ToString();
                    break;
                case DEV_IDX_ZF:
                    sDevice = "ZF" + num.ToString();
                    break;
                case DEV_IDX_W:
                    sDevice = "W" + num.ToString("X");
                    break;
                case DEV_IDX_TM:
                    sDevice = "TM" + num.ToString();
                    break;
                case DEV_IDX_Z:
                    sDevice = "Z" + num.ToString();
                    break;
                case DEV_IDX_T:
                    sDevice = "T" + num.ToString();
                    break;
                case DEV_IDX_TC:
                    sDevice = "TC" + num.ToString();
                    break;
                case DEV_IDX_TS:
                    sDevice = "TS" + num.ToString();
                    break;
                case DEV_IDX_C:
                    sDevice = "C" + num.ToString();
                    break;
                case DEV_IDX_CC:
                    sDevice = "CC" + num.ToString();
                    break;
                case DEV_IDX_CS:
                    sDevice = "CS" + num.ToString();
                    break;
                case DEV_IDX_CTC:
                    sDevice = "CTC" + num.ToString();
                    break;
                case DEV_IDX_CTCC:
                    sDevice = "CTCC" + num.ToString();
                    break;
                case DEV_IDX_CTCS:
                    sDevice = "CTCS" + num.ToString();
                    break;
                case DEV_IDX_CTH:
                    sDevice = "CTH" + num.ToString();
                    break;
                case DEV_IDX_CTHC:
                    sDevice = "CTHC" + num.ToString();
                    break;
                case DEV_IDX_CTHS:
                    sDevice = "CTHS" + num.ToString();
                    break;
                case DEV_IDX_AT:
                    sDevice = "AT" + num.ToString();
                    break;
                case DEV_IDX_CM:
                    sDevice = "CM" + num.ToString();
                    break;
                case DEV_IDX_VM:
                    sDevice = "VM" + num.ToString();
                    break;
                default:
                    sDevice = "";
                    break;
            }
            return sDevice;
        }

        /// <summary>
        /// デバイスの文字列に Offset を追加する
        /// </summary>
        /// <param name="Device">デバイスを表す文字列</param>
        /// <param name="Offset">Offset を追加する デフォルト 0</param>
        /// <returns>演算後の文字列 / エラーなら "" (ヌルストリング)</returns>
        public static string RemakeDevice(string Device, int Offset = 0)
        {
            // The string is parsed first, so this overload also normalises shorthand and case even
            // with Offset 0. "m20" becomes "MR104", "d100" becomes "DM100", and "b1f" becomes
            // "B1F".
            if (!SeparateDevice(Device, out int DevTyp, out int DevNum, out int BitNum))
            {
                return "";
            }
            // BitNum is -1 for plain addresses, or 0 to 15 for word-bit addresses, which picks the
            // branch in the overload below.
            return RemakeDevice(DevTyp, DevNum, BitNum, Offset);
        }

        /// <summary>
        /// デバイスの情報から, デバイスを表す文字列を作成する
        /// </summary>
        /// <param name="DevTyp">デバイスのインデックス</param>
        /// <param name="DevNum">デバイスの番号</param>
        /// <param name="BitNum">bit / なければ -1</param>
        /// <param name="Offset">加算する Offset / 0 でよい</param>
        /// <returns>デバイスを表す文字列 / エラーなら "" (ヌルストリング)</returns>
        public static string RemakeDevice(int DevTyp, int DevNum, int BitNum, int Offset)
        {
            // A negative BitNum means a whole device address; otherwise the offset is added in bit
            // units to a word.bit address.
            if (BitNum < 0)
            {
                int DevCnt;
                // For the word*100+bit devices the offset counts points, so it is added to the bit
                // part and carried into the word part.
                if (DevTyp == DEV_IDX_R || DevTyp == DEV_IDX_MR || DevTyp == DEV_IDX_LR || DevTyp == DEV_IDX_CR)
                {
                    DevCnt = DevNum / 100;
                    int Ofs = DevNum % 100;
                    // A bit part above 15 cannot be carried correctly, so such input is refused
                    // even when Offset is 0.
                    if (Ofs < 0 || Ofs > 15)
                    {
                        return "";
                    }
                    Ofs += Offset;
                    // The loops step by 16, with 15 as the top bit. This keeps Ofs in the range
                    // 0 to 15 for any Offset size.
                    while (Ofs > 15)
                    {
                        DevCnt++;
                        Ofs -= 16;
                    }
                    while (Ofs < 0)
                    {
                        DevCnt--;
                        Ofs += 16;
                    }
                    // For example, R1015 with Offset 3 gives bit 18, which carries to word 11 bit
                    // 2 ("R1102"). With Offset -20 it gives bit -5, which borrows to word 9 bit 11
                    // ("R911").
                    DevNum = DevCnt * 100 + Ofs;
                }
                else
                {
                    // All other devices add the offset directly to the number. B1F plus 1 becomes
                    // 0x20 and prints as "B20". For T, C, CTH and CTC this moves by single
                    // contacts, not by 16-point slots.
                    DevNum = DevNum + Offset;
                }
                // After the offset, Z must still be at least 1 and every other device at least 0.
                // For example, Z1 with Offset -1 gives "".
                if (DevTyp == DEV_IDX_Z)
                {
                    if (DevNum < 1)
                    {
                        return "";
                    }
                }
                else if (DevNum < 0)
                {
                    return "";
                }
                // The shifted number must also fit the device, so DM65535 with Offset 1 gives ""
                // rather than DM65536.
                if (!CheckDeviceNumber(DevTyp, DevNum))
                {
                    return "";
                }
                // Every index from 0 to 27 has a case. Once CheckDeviceNumber has passed, this
                // switch always returns, and B, VB and W print in hex.
                switch (DevTyp)
                {
                    case DEV_IDX_R:
                        return "R" + DevNum.ToString();
                    case DEV_IDX_B:
                        return "B" + DevNum.ToString("X");
                    case DEV_IDX_MR:
                        return "MR" + DevNum.ToString();
                    case DEV_IDX_LR:
                        return "LR" + DevNum.ToString();
                    case DEV_IDX_CR:
                        return "CR" + DevNum.ToString();
                    case DEV_IDX_VB:
                        return "VB" + DevNum.ToString("X");
                    case DEV_IDX_DM:
                        return "DM" + DevNum.ToString();
                    case DEV_IDX_EM:
                        return "EM" + DevNum.ToString();
                    case DEV_IDX_FM:
                        return "FM" + DevNum.ToString();
                    case DEV_IDX_ZF:
                        return "ZF" + DevNum.ToString();
                    case DEV_IDX_W:
                        return "W" + DevNum.ToString("X");
                    case DEV_IDX_TM:
                        return "TM" + DevNum.ToString();
                    case DEV_IDX_Z:
                        return "Z" + DevNum.ToString();
                    case DEV_IDX_T:
                        return "T" + DevNum.ToString();
                    case DEV_IDX_TC:
                        return "TC" + DevNum.ToString();
                    case DEV_IDX_TS:
                        return "TS" + DevNum.ToString();
                    case DEV_IDX_C:
                        return "C" + DevNum.ToString();
                    case DEV_IDX_CC:
                        return "CC" + DevNum.ToString();
                    case DEV_IDX_CS:
                        return "CS" + DevNum.ToString();
                    case DEV_IDX_CTH:
                        return "CTH" + DevNum.ToString();
                    case DEV_IDX_CTHC:
                        return "CTHC" + DevNum.ToString();
                    case DEV_IDX_CTHS:
                        return "CTHS" + DevNum.ToString();
                    case DEV_IDX_CTC:
                        return "CTC" + DevNum.ToString();
                    case DEV_IDX_CTCC:
                        return "CTCC" + DevNum.ToString();
                    case DEV_IDX_CTCS:
                        return "CTCS" + DevNum.ToString();
                    case DEV_IDX_AT:
                        return "AT" + DevNum.ToString();
                    case DEV_IDX_CM:
                        return "CM" + DevNum.ToString();
                    case DEV_IDX_VM:
                        return "VM" + DevNum.ToString();
                }
            }
            else
            {
                // A bit address is normalised to 16 bits per word, with 16 as the
                // divisor. A negative remainder borrows one word. For example, DM10.2 with Offset
                // -5 gives -3 / 16 = 0 and -3 % 16 = -3, which becomes word 9, bit 13.
                int DevCnt = (BitNum + Offset) / 16;
                int Ofs = (BitNum + Offset) % 16;
                if (Ofs < 0)
                {
                    DevCnt--;
                    Ofs += 16;
                }
                // The word carry is added to the original word, so DM10.15 with Offset 1 gives 16
                // / 16 = 1 and bit 0, which is "DM11.0".
                DevCnt += DevNum;
                // A borrow past word 0, such as DM0.0 with Offset -1, gives word -1 and returns
                // "".
                if (DevCnt < 0)
                {
                    return "";
                }
                // Only the word is checked. The bit is already in 0 to 15 after the normalisation
                // above.
                if (!CheckDeviceNumber(DevTyp, DevCnt))
                {
                    return "";
                }
                // Bit addresses are formatted only for the eight word devices that SeparateDevice
                // lets take a bit. Any other type, such as an R index with a bit, falls through to
                // the empty result.
                switch (DevTyp)
                {
                    case DEV_IDX_DM:
                        return "DM" + DevCnt.ToString() + "." + Ofs.ToString();
                    case DEV_IDX_EM:
                        return "EM" + DevCnt.ToString() + "." + Ofs.ToString();
                    case DEV_IDX_FM:
                        return "FM" + DevCnt.ToString() + "." + Ofs.ToString();
                    case DEV_IDX_ZF:
                        return "ZF" + DevCnt.ToString() + "." + Ofs.ToString();
                    case DEV_IDX_W:
                        // As in the whole-word path, the W word number is printed in hex while the
                        // bit stays decimal, so word 31 bit 2 gives "W1F.2".
                        return "W" + DevCnt.ToString("X") + "." + Ofs.ToString();
                    case DEV_IDX_TM:
                        return "TM" + DevCnt.ToString() + "." + Ofs.ToString();
                    case DEV_IDX_CM:
                        return "CM" + DevCnt.ToString() + "." + Ofs.ToString();
                    case DEV_IDX_VM:
                        return "VM" + DevCnt.ToString() + "." + Ofs.ToString();
                }
            }
            // Reached only when the bit path gets a device that cannot take a bit.
            return "";
        }

        /// <summary>
        /// デバイス(Memory) 先頭アドレスからのオフセットにする
        /// </summary>
        /// <param name="Device">デバイス記号文字列</param>
        /// <param name="Offset">オフセット (int型) 範囲外なら エラー</param>
        /// <param name="Mask">アクセスマスク 32 bit</param>
        /// <returns>正常なら true / 範囲外などエラーなら false</returns>
        public static bool GetMemoryIndex(string Device, out long Offset, out Int32 Mask)
        {
            // On any failure the caller sees Offset -1 and Mask 0.
            Offset = -1;
            Mask = 0;
            if (!SeparateDevice(Device, out int DevTyp, out int DevNum, out int BitNum))
            {
                return false;
            }
            // The number is checked before the table is used, so the index into _Ofs and the
            // computed slot stay inside the device's own area.
            if (!CheckDeviceNumber(DevTyp, DevNum))
            {
                return false;
            }
            // The table is built only once and shared by every later call.
            if (null == _Ofs)
            {
                _Ofs = GetMemoryOffset();
            }
            switch (DevTyp)
            {
                case DEV_IDX_R:
                case DEV_IDX_MR:
                case DEV_IDX_LR:
                case DEV_IDX_CR:
                    // The word part picks the 4-byte slot and the bit part picks the mask. MR1005
                    // gives 16384 + 10*4 = 16424 with mask 1 << 5 = 32, and the bare form M20
                    // (MR104) gives 16388 with mask 16.
                    Offset = _Ofs[DevTyp] + (DevNum / 100 * 4);
                    // SeparateDevice limits the bit part to 15, so only the low 16 bits of the
                    // 32-bit slot are used.
                    Mask = 1 << (DevNum % 100);
                    break;
                case DEV_IDX_B:
                case DEV_IDX_VB:
                case DEV_IDX_T:
                case DEV_IDX_C:
                case DEV_IDX_CTH:
                case DEV_IDX_CTC:
                    // B, VB, T, C, CTH and CTC pack 16 points per 4-byte slot, and 15 is used as
                    // the low-nibble mask. For example, B1F gives slot 1, so the offset
                    // is the base plus 4, and the mask is 1 << 15.
                    Offset = _Ofs[DevTyp] + ((DevNum >> 4) * 4);
                    Mask = 1 << (DevNum & 15);
                    break;
                default:
                    // Word and dword devices use one 4-byte slot per number. DM100.3 gives 57856 +
                    // 400 = 58256 with mask 1 << 3 = 8. Because FM shares ZF's start, FM5 and ZF5
                    // both give 582144 + 20 = 582164.
                    Offset = _Ofs[DevTyp] + DevNum * 4;
                    if (BitNum < 0)
                    {
                        // A whole-word access selects all 32 bits of the slot, so the mask is -1.
                        Mask = ~0;
                    }
                    else
                    {
                        // BitNum comes from SeparateDevice and is 0 to 15 here, so the mask covers
                        // one of the low 16 bits.
                        Mask = 1 << BitNum;
                    }
                    break;
            }
            return true;
        }
    }
}
