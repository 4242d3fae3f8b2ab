using System;
using System.Collections.Generic;
using static DummyPLC.PLCImitation;

namespace DummyPLC
{
    /// <summary>
    /// オムロンPLCのデバイス構成を定義するクラス
    /// 値は、概略値
    /// 無論、主な目的はテストのため、力の入れ加減は少な目
    /// </summary>
    public class FinsDev
    {
        /// <summary>
        /// デバイスサイズなどの情報概略値
        /// </summary>
        public const long DEV_SIZE_IO = 6144;           // IOリレー
        public const long DEV_SIZE_W = 512;             // ワークエリア
        public const long DEV_SIZE_H = 1536;            // ホールドリレー
        public const long DEV_SIZE_D = 0x8000;          // データメモリ
        public const long DEV_SIZE_T = 0x100;           // タイマ アップフラグ
        public const long DEV_SIZE_TN = 0x1000;         // タイマ 現在値
        public const long DEV_SIZE_C = 0x100;           // カウンタ アップフラグ
        public const long DEV_SIZE_CN = 0x1000;         // カウンタ 現在値
        public const long DEV_SIZE_A = 0x4000;          // 特殊リレー
        public const long DEV_SIZE_E = 0x8000;          // EM(カレントバンク)
        public const long DEV_SIZE_E0 = 0x8000;         // EM 拡張データメモリ
        public const long MAX_EBANK = 32;               // EM拡張データメモリ バンク数
        public const long DEV_SIZE_RSV = 1506816;

        /* 内部デバイスTYPも、過去、これまでを使い続けて欲しく、数値は変えない */
        // typ=0-39はビット単位デバイス(8-39はEMバンク)
        public const int DEV_BIT_IO = 0;                // IO, num.bit
        public const int DEV_BIT_W = 1;                 // W
        public const int DEV_BIT_H = 2;                 // H
        public const int DEV_BIT_A = 3;                 // A
        public const int DEV_BIT_T = 4;                 // T
        public const int DEV_BIT_C = 5;                 // C
        public const int DEV_BIT_D = 6;                 // D
        public const int DEV_BIT_E = 7;                 // E(カレント)
        public const int DEV_BIT_E0 = 8;                // E0_
        public const int DEV_BIT_E1 = 9;
        public const int DEV_BIT_E2 = 10;
        public const int DEV_BIT_E3 = 11;
        public const int DEV_BIT_E4 = 12;
        public const int DEV_BIT_E5 = 13;
        public const int DEV_BIT_E6 = 14;
        public const int DEV_BIT_E7 = 15;
        public const int DEV_BIT_E8 = 16;
        public const int DEV_BIT_E9 = 17;
        public const int DEV_BIT_EA = 18;
        public const int DEV_BIT_EB = 19;
        public const int DEV_BIT_EC = 20;
        public const int DEV_BIT_ED = 21;
        public const int DEV_BIT_EE = 22;
        public const int DEV_BIT_EF = 23;
        public const int DEV_BIT_E10 = 24;
        public const int DEV_BIT_E11 = 25;
        public const int DEV_BIT_E12 = 26;
        public const int DEV_BIT_E13 = 27;
        public const int DEV_BIT_E14 = 28;
        public const int DEV_BIT_E15 = 29;
        public const int DEV_BIT_E16 = 30;
        public const int DEV_BIT_E17 = 31;
        public const int DEV_BIT_E18 = 32;
        public const int DEV_BIT_E19 = 33;
        public const int DEV_BIT_E1A = 34;
        public const int DEV_BIT_E1B = 35;
        public const int DEV_BIT_E1C = 36;
        public const int DEV_BIT_E1D = 37;
        public const int DEV_BIT_E1E = 38;
        public const int DEV_BIT_E1F = 39;              // E1F_
        // typ=100-139はワード単位デバイス
        public const int DEV_WORD_IO = 100;             // IO
        public const int DEV_WORD_W = 101;              // W
        public const int DEV_WORD_H = 102;              // H
        public const int DEV_WORD_A = 103;              // A
        public const int DEV_WORD_T = 104;              // TN
        public const int DEV_WORD_C = 105;              // CN
        public const int DEV_WORD_D = 106;              // D
        public const int DEV_WORD_E = 107;              // E(カレント)
        public const int DEV_WORD_E0 = 108;             // E0_
        public const int DEV_WORD_E1 = 109;
        public const int DEV_WORD_E2 = 110;
        public const int DEV_WORD_E3 = 111;
        public const int DEV_WORD_E4 = 112;
        public const int DEV_WORD_E5 = 113;
        public const int DEV_WORD_E6 = 114;
        public const int DEV_WORD_E7 = 115;
        public const int DEV_WORD_E8 = 116;
        public const int DEV_WORD_E9 = 117;
        public const int DEV_WORD_EA = 118;
        public const int DEV_WORD_EB = 119;
        public const int DEV_WORD_EC = 120;
        public const int DEV_WORD_ED = 121;
        public const int DEV_WORD_EE = 122;
        public const int DEV_WORD_EF = 123;
        public const int DEV_WORD_E10 = 124;
        public const int DEV_WORD_E11 = 125;
        public const int DEV_WORD_E12 = 126;
        public const int DEV_WORD_E13 = 127;
        public const int DEV_WORD_E14 = 128;
        public const int DEV_WORD_E15 = 129;
        public const int DEV_WORD_E16 = 130;
        public const int DEV_WORD_E17 = 131;
        public const int DEV_WORD_E18 = 132;
        public const int DEV_WORD_E19 = 133;
        public const int DEV_WORD_E1A = 134;
        public const int DEV_WORD_E1B = 135;
        public const int DEV_WORD_E1C = 136;
        public const int DEV_WORD_E1D = 137;
        public const int DEV_WORD_E1E = 138;
        public const int DEV_WORD_E1F = 139;            // E1F_
        /// <summary>
        /// デバイスタイプの範囲値
        /// </summary>
        private const int MIN_BIT_DEV = 0;
        private const int MAX_BIT_DEV = 39;
        private const int MIN_WORD_DEV = 100;
        private const int MAX_WORD_DEV = 139;
        /// <summary>
        /// メモリーオフセット格納用の静的変数
        /// </summary>
        private static List<long> _Ofs;
        

        public static List<long> GetMemoryOffset()
        {
            List<long> Retn = new List<long>();
            long ofs = 0;
            Retn.Add(ofs);  // IO
            ofs += DEV_SIZE_IO * 4;
            Retn.Add(ofs);  // W
            ofs += DEV_SIZE_W * 4;
            Retn.Add(ofs);  // H
            ofs += DEV_SIZE_H * 4;
            Retn.Add(ofs);  // D
            ofs += DEV_SIZE_D * 4;
            Retn.Add(ofs);  // T
            ofs += DEV_SIZE_T * 4;
            Retn.Add(ofs);  // TN
            ofs += DEV_SIZE_TN * 4;
            Retn.Add(ofs);  // C
            ofs += DEV_SIZE_C * 4;
            Retn.Add(ofs);  // CN
            ofs += DEV_SIZE_CN * 4;
            Retn.Add(ofs);  // A
            ofs += DEV_SIZE_A * 4;
            Retn.Add(ofs);  // E(カレント、E0と同じ位置)
            for (int i = 0; i < MAX_EBANK; i++)
            {
                Retn.Add(ofs);  // E(バンク)
                ofs += DEV_SIZE_E0 * 4;
            }
            return Retn; 
        }

        public static DeviceInformation[] GetAvailableDeviceInfo()
        {
            List<DeviceInformation> Retn = new List<DeviceInformation>();
            DeviceInformation dif;

            // I/O: [<CIO>|<IO>]
                dif = new DeviceInformation()
            {
                Index = DEV_BIT_IO,
                MemSize = DEV_SIZE_IO,
                Name = "CIO",
                ComName = "",
                Description = "入出力リレー",
                fHex = false,
                fBit = false,
                fWord = false,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            Retn.Add(dif);
            // W: [W]
            dif = new DeviceInformation()
            {
                Index = DEV_BIT_W,
                MemSize = DEV_SIZE_W,
                Name = "W",
                ComName = "W",
                Description = "内部リレー",
                fHex = false,
                fBit = false,
                fWord = false,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            Retn.Add(dif);
            // H: [H]
            dif = new DeviceInformation()
            {
                Index = DEV_BIT_H,
                MemSize = DEV_SIZE_H,
                Name = "H",
                ComName = "H",
                Description = "保持リレー",
                fHex = false,
                fBit = false,
                fWord = false,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            Retn.Add(dif);
            // A: [A]
            dif = new DeviceInformation()
            {
                Index = DEV_BIT_A,
                MemSize = DEV_SIZE_A,
                Name = "A",
                ComName = "A",
                Description = "特殊リレー",
                fHex = false,
                fBit = false,
                fWord = false,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            Retn.Add(dif);
            // T: [T<TIMER>|TS<STATE>]
            dif = new DeviceInformation()
            {
                Index = DEV_BIT_T,
                MemSize = DEV_SIZE_T,
                Name = "T",
                ComName = "T",
                Description = "タイマ アップフラグ",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = true
            };
            Retn.Add(dif);
            // TN: [TN|T]
            dif = new DeviceInformation()
            {
                Index = DEV_WORD_T,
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
            Retn.Add(dif);
            // C: [C<CNT>|CS<STATE>]
            dif = new DeviceInformation()
            {
                Index = DEV_BIT_C,
                MemSize = DEV_SIZE_C,
                Name = "C",
                ComName = "C",
                Description = "カウンタ アップフラグ",
                fHex = false,
                fBit = true,
                fWord = false,
                fWordBit = false,
                fDWord = false,
                fTC = true
            };
            Retn.Add(dif);
            // CN: [CN|C]
            dif = new DeviceInformation()
            {
                Index = DEV_WORD_C,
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
            Retn.Add(dif);
            // D: [D]
            dif = new DeviceInformation()
            {
                Index = DEV_BIT_D,
                MemSize = DEV_SIZE_D,
                Name = "D",
                ComName = "D",
                Description = "データメモリ",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            Retn.Add(dif);
            // E: [E]
            dif = new DeviceInformation()
            {
                Index = DEV_BIT_E,
                MemSize = DEV_SIZE_E0,
                Name = "E",
                ComName = "E",
                Description = "拡張データメモリ(カレント)",
                fHex = false,
                fBit = false,
                fWord = true,
                fWordBit = true,
                fDWord = false,
                fTC = false
            };
            Retn.Add(dif);
            // E0..E1F: [E0_0..]
            for (int i = 0; i < MAX_EBANK; i++)
            {
                string nm = "E" + i.ToString("X");
                dif = new DeviceInformation()
                {
                    Index = DEV_BIT_E0 + i,
                    MemSize = DEV_SIZE_E0,
                    Name = nm,
                    ComName = nm + "_",
                    Description = "拡張データメモリ(" + nm + "バンク)",
                    fHex = false,
                    fBit = false,
                    fWord = true,
                    fWordBit = true,
                    fDWord = false,
                    fTC = false
                };
                Retn.Add(dif);
            }
            return Retn.ToArray();
        }

        /// <summary>
        /// 文字列のデバイス指定を所定のTYP/NUM/BITに分解
        /// </summary>
        public static bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum)
        {
            DevTyp = 0; DevNum = 0; BitNum = 0;

            try
            {
                string[] sts;
                bool fDot;
                sts = Device.Split('.');
                switch (sts.Length)
                {
                    case 1: fDot = false; break;
                    case 2: fDot = true; break;
                    default: return false;
                }
                // 0 dev, 1 num, 2 bit
                sts[0] = sts[0].ToUpper();
                switch (sts[0].Substring(0,1))
                {
                    case "W":
                        if (fDot)
                        {
                            DevTyp = DEV_BIT_W;
                            DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                            BitNum = int.Parse(sts[1]);
                        }
                        else
                        {
                            DevTyp = DEV_WORD_W;
                            DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                            BitNum = -1;
                        }
                        break;
                    case "H":
                        if (fDot)
                        {
                            DevTyp = DEV_BIT_H;
                            DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                            BitNum = int.Parse(sts[1]);
                        }
                        else
                        {
                            DevTyp = DEV_WORD_H;
                            DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                            BitNum = -1;
                        }
                        break;
                    case "A":
                        if (fDot)
                        {
                            DevTyp = DEV_BIT_A;
                            DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                            BitNum = int.Parse(sts[1]);
                        }
                        else
                        {
                            DevTyp = DEV_WORD_A;
                            DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                            BitNum = -1;
                        }
                        break;
                    case "T":
                        {
                            if (fDot) return false;
                            switch(sts[0].Substring(1,1))
                            {
                                case "N":
                                    DevTyp = DEV_WORD_T;
                                    DevNum = int.Parse(sts[0].Substring(2, sts[0].Length - 2));
                                    BitNum = -1;
                                    break;
                                case "S":
                                    DevTyp = DEV_BIT_T;
                                    DevNum = int.Parse(sts[0].Substring(2, sts[0].Length - 2));
                                    BitNum = -1;
                                    break;
                                default:
                                    DevTyp = DEV_BIT_T;
                                    DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                                    BitNum = -1;
                                    break;
                            }
                        }
                        break;
                    case "C":
                        {
                            if (fDot) return false;
                            switch (sts[0].Substring(1, 1))
                            {
                                case "N":
                                    DevTyp = DEV_WORD_C;
                                    DevNum = int.Parse(sts[0].Substring(2, sts[0].Length - 2));
                                    BitNum = -1;
                                    break;
                                case "S":
                                    DevTyp = DEV_BIT_C;
                                    DevNum = int.Parse(sts[0].Substring(2, sts[0].Length - 2));
                                    BitNum = -1;
                                    break;
                                default:
                                    DevTyp = DEV_BIT_C;
                                    DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                                    BitNum = -1;
                                    break;
                            }
                        }
                        break;
                    case "D":
                        if (fDot)
                        {
                            DevTyp = DEV_BIT_D;
                            DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                            BitNum = int.Parse(sts[1]);
                        }
                        else
                        {
                            DevTyp = DEV_WORD_D;
                            DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                            BitNum = -1;
                        }
                        break;
                    case "E":
                        {
                            string[] tmp = sts[0].Split("_".ToCharArray());
                            switch (tmp.Length)
                            {
                                case 1:
                                    if (fDot)
                                    {
                                        DevTyp = DEV_BIT_E;
                                        DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                                        BitNum = int.Parse(sts[1]);
                                    }
                                    else
                                    {
                                        DevTyp = DEV_WORD_E;
                                        DevNum = int.Parse(sts[0].Substring(1, sts[0].Length - 1));
                                        BitNum = -1;
                                    }
                                    break;
                                case 2:
                                    int bnk = int.Parse(tmp[0].Substring(1, tmp[0].Length - 1), System.Globalization.NumberStyles.HexNumber);
                                    if (bnk < 0 || bnk >= MAX_EBANK) return false;
                                    if (fDot)
                                    {
                                        DevTyp = DEV_BIT_E0 + bnk;
                                        DevNum = int.Parse(tmp[1]);
                                        BitNum = int.Parse(sts[1]);
                                    }
                                    else
                                    {
                                        DevTyp = DEV_WORD_E0 + bnk;
                                        DevNum = int.Parse(tmp[1]);
                                        BitNum = -1;
                                    }
                                    break;
                                default:
                                    return false;
                            }
                        }
                        break;
                    default:
                        if (fDot)
                        {
                            DevTyp = DEV_BIT_IO;
                            DevNum = int.Parse(sts[0]);
                            BitNum = int.Parse(sts[1]);
                        }
                        else
                        {
                            DevTyp = DEV_WORD_IO;
                            DevNum = int.Parse(sts[0]);
                            BitNum = -1;
                        }
                        break;
                }
                if (DevNum < 0) return false;
                if (DevTyp == DEV_BIT_T || DevTyp == DEV_BIT_C)
                {
                    if (BitNum != -1) return false;
                }
                else if (MIN_BIT_DEV <= DevTyp && DevTyp <= MAX_BIT_DEV)
                {
                    if (0 > BitNum || BitNum > 15) return false;
                }
                else if (MIN_WORD_DEV <= DevTyp && DevTyp <= MAX_WORD_DEV)
                {
                    if (BitNum != -1) return false;
                }
                else return false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// デバイスの許容範囲チェック
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static bool CheckDeviceNumber(int idx, int num)
        {
            if (num < 0) return false;

            switch (idx)
            {
                case DEV_BIT_IO:
                case DEV_WORD_IO:
                    if (num >= DEV_SIZE_IO) return false;
                    break;
                case DEV_BIT_W:
                case DEV_WORD_W:
                    if (num >= DEV_SIZE_W) return false;
                    break;
                case DEV_BIT_H:
                case DEV_WORD_H:
                    if (num >= DEV_SIZE_H) return false;
                    break;
                case DEV_BIT_A:
                case DEV_WORD_A:
                    if (num >= DEV_SIZE_A) return false;
                    break;
                case DEV_BIT_T:
                case DEV_WORD_T:
                    if (num >= DEV_SIZE_TN) return false;
                    break;
                case DEV_BIT_C:
                case DEV_WORD_C:
                    if (num >= DEV_SIZE_CN) return false;
                    break;
                case DEV_BIT_D:
                case DEV_WORD_D:
                    if (num >= DEV_SIZE_D) return false;
                    break;
                case DEV_BIT_E:
                case DEV_WORD_E:
                    if (num >= DEV_SIZE_E0) return false;
                    break;
                default:
                    if (DEV_BIT_E0 <= idx && idx <= DEV_BIT_E1F)
                    {
                        if (num >= DEV_SIZE_E0) return false;
                    }
                    else if (DEV_WORD_E0 <= idx && idx <= DEV_WORD_E1F)
                    {
                        if (num >= DEV_SIZE_E0) return false;
                    }
                    else return false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// 典型的なデバイス指定に変換する処理
        /// </summary>
        public static string RemakeDevice(int idx, int num)
        {
            if (num < 0) return "";
            string sts;
            switch (idx)
            {
                case DEV_WORD_IO:
                    sts = num.ToString();
                    break;
                case DEV_WORD_W:
                    sts = "W" + num.ToString();
                    break;
                case DEV_WORD_H:
                    sts = "H" + num.ToString();
                    break;
                case DEV_WORD_A:
                    sts = "A" + num.ToString();
                    break;
                case DEV_WORD_T:
                    sts = "TN" + num.ToString();
                    break;
                case DEV_WORD_C:
                    sts = "CN" + num.ToString();
                    break;
                case DEV_WORD_D:
                    sts = "D" + num.ToString();
                    break;
                case DEV_WORD_E:
                    sts = "E" + num.ToString();
                    break;
                case DEV_WORD_E0:
                    sts = "E0_" + num.ToString();
                    break;
                case DEV_WORD_E1:
                    sts = "E1_" + num.ToString();
                    break;
                case DEV_WORD_E2:
                    sts = "E2_" + num.ToString();
                    break;
                case DEV_WORD_E3:
                    sts = "E3_" + num.ToString();
                    break;
                case DEV_WORD_E4:
                    sts = "E4_" + num.ToString();
                    break;
                case DEV_WORD_E5:
                    sts = "E5_" + num.ToString();
                    break;
                case DEV_WORD_E6:
                    sts = "E6_" + num.ToString();
                    break;
                case DEV_WORD_E7:
                    sts = "E7_" + num.ToString();
                    break;
                case DEV_WORD_E8:
                    sts = "E8_" + num.ToString();
                    break;
                case DEV_WORD_E9:
                    sts = "E9_" + num.ToString();
                    break;
                case DEV_WORD_EA:
                    sts = "EA_" + num.ToString();
                    break;
                case DEV_WORD_EB:
                    sts = "EB_" + num.ToString();
                    break;
                case DEV_WORD_EC:
                    sts = "EC_" + num.ToString();
                    break;
                case DEV_WORD_ED:
                    sts = "ED_" + num.ToString();
                    break;
                case DEV_WORD_EE:
                    sts = "EE_" + num.ToString();
                    break;
                case DEV_WORD_EF:
                    sts = "EF_" + num.ToString();
                    break;
                case DEV_WORD_E10:
                    sts = "E10_" + num.ToString();
                    break;
                case DEV_WORD_E11:
                    sts = "E11_" + num.ToString();
                    break;
                case DEV_WORD_E12:
                    sts = "E12_" + num.ToString();
                    break;
                case DEV_WORD_E13:
                    sts = "E13_" + num.ToString();
                    break;
                case DEV_WORD_E14:
                    sts = "E14_" + num.ToString();
                    break;
                case DEV_WORD_E15:
                    sts = "E15_" + num.ToString();
                    break;
                case DEV_WORD_E16:
                    sts = "E16_" + num.ToString();
                    break;
                case DEV_WORD_E17:
                    sts = "E17_" + num.ToString();
                    break;
                case DEV_WORD_E18:
                    sts = "E18_" + num.ToString();
                    break;
                case DEV_WORD_E19:
                    sts = "E19_" + num.ToString();
                    break;
                case DEV_WORD_E1A:
                    sts = "E1A_" + num.ToString();
                    break;
                case DEV_WORD_E1B:
                    sts = "E1B_" + num.ToString();
                    break;
                case DEV_WORD_E1C:
                    sts = "E1C_" + num.ToString();
                    break;
                case DEV_WORD_E1D:
                    sts = "E1D_" + num.ToString();
                    break;
                case DEV_WORD_E1E:
                    sts = "E1E_" + num.ToString();
                    break;
                case DEV_WORD_E1F:
                    sts = "E1F_" + num.ToString();
                    break;
                default:
                    sts = "";
                    break;
            }
            return sts;
        }
        public static string RemakeDevice(string Device, int Offset = 0)
        {
            int typ, num, bit;
            if (!SeparateDevice(Device, out typ, out num, out bit))
            {
                return "";
            }
            else
            {
                return RemakeDevice(typ, num, bit, Offset);
            }
        }
        /// <summary>
        /// 内部処理用にデバイス・タイプとオフセットを所定のアドレスに展開
        /// </summary>
        public static string RemakeDevice(int DevTyp, int DevNum, int BitNum, int Offset)
        {
            if (DevTyp == DEV_BIT_T || DevTyp == DEV_BIT_C || DevTyp == DEV_WORD_T || DevTyp == DEV_WORD_C)
            {
                int num = DevNum + Offset;
                if (num < 0) return "";
                if (!CheckDeviceNumber(DevTyp, num)) return "";
                if (DevTyp == DEV_BIT_T) return "T" + num.ToString();
                else if (DevTyp == DEV_BIT_C) return "C" + num.ToString();
                else if (DevTyp == DEV_WORD_T) return "TN" + num.ToString();
                else return "CN" + num.ToString();
            }
            else if (DevTyp < MIN_WORD_DEV)
            {
                int num = (BitNum + Offset) / 16;
                int bit = (BitNum + Offset) % 16;
                if (bit < 0)
                {
                    num--;
                    bit += 16;
                }
                num += DevNum;
                if (num < 0) return "";
                if (!CheckDeviceNumber(DevTyp, num)) return "";
                switch (DevTyp)
                {
                    case DEV_BIT_IO:
                        return num.ToString() + "." + bit.ToString();
                    case DEV_BIT_W:
                        return "W" + num.ToString() + "." + bit.ToString();
                    case DEV_BIT_H:
                        return "H" + num.ToString() + "." + bit.ToString();
                    case DEV_BIT_A:
                        return "A" + num.ToString() + "." + bit.ToString();
                    case DEV_BIT_D:
                        return "D" + num.ToString() + "." + bit.ToString();
                    case DEV_BIT_E:
                        return "E" + num.ToString() + "." + bit.ToString();
                    default:
                        if (DEV_BIT_E0 <= DevTyp && DevTyp <= DEV_BIT_E1F)
                            return "E" + (DevTyp - DEV_BIT_E0).ToString("X") + "_" + num.ToString() + "." + bit.ToString();
                        break;
                }
            }
            else
            {
                int num = DevNum + Offset;
                if (num < 0) return "";
                if (!CheckDeviceNumber(DevTyp, num)) return "";
                switch (DevTyp)
                {
                    case DEV_WORD_IO:
                        return num.ToString();
                    case DEV_WORD_W:
                        return "W" + num.ToString();
                    case DEV_WORD_H:
                        return "H" + num.ToString();
                    case DEV_WORD_A:
                        return "A" + num.ToString();
                    case DEV_WORD_D:
                        return "D" + num.ToString();
                    case DEV_WORD_E:
                        return "E" + num.ToString();
                    default:
                        if (DEV_WORD_E0 <= DevTyp && DevTyp <= DEV_WORD_E1F)
                            return "E" + (DevTyp - DEV_WORD_E0).ToString("X") + "_" + num.ToString();
                        break;
                }
            }
            return "";

        }

        /// <summary>
        /// 仮想メモリ上で、デバイスが格納されている場所を特定する
        /// </summary>
        /// <param name="Device">デバイス指定文字列</param>
        /// <param name="Offset">メモリ上でのオフセット(バイト単位)</param>
        /// <param name="Mask">４バイト形式で使用するマスク or -1</param>
        /// <returns></returns>
        public static bool GetMemoryIndex(string Device, out long Offset, out int Mask)
        {
            Offset = -1; Mask = 0;

            int typ, num, bit;
            if (!SeparateDevice(Device, out typ, out num, out bit)) return false;

            // デバイス番号の範囲チェック
            if (!CheckDeviceNumber(typ, num))
            {
                return false;
            }
            if (_Ofs == null)
            {
                _Ofs = GetMemoryOffset();   // 初回必要
            }

            int idx;
            if (typ <= MAX_BIT_DEV)
            {
                // bit
                switch (typ)
                {
                    case DEV_BIT_IO:
                    case DEV_BIT_W:
                    case DEV_BIT_H:
                    case DEV_BIT_T:
                        idx = typ;
                        break;
                    case DEV_BIT_D:
                        idx = 3;    // D
                        break;
                    case DEV_BIT_A:
                        idx = 8;    // A
                        break;
                    case DEV_BIT_C:
                        idx = typ + 1;
                        break;
                    case DEV_BIT_E:
                        idx = typ + 2;
                        break;
                    default:
                        if (DEV_BIT_E0 <= typ && typ <= DEV_BIT_E1F)
                        {
                            idx = typ + 2;
                        }
                        else idx = 0;
                        break;
                }
            }
            else
            {
                // word
                switch (typ)
                {
                    case DEV_WORD_IO:
                    case DEV_WORD_W:
                    case DEV_WORD_H:
                        idx = typ - DEV_WORD_IO;
                        break;
                    case DEV_WORD_D:
                        idx = 3;    // D
                        break;
                    case DEV_WORD_T:
                        idx = 5;    // TN
                        break;
                    case DEV_WORD_C:
                        idx = 7;    // CN
                        break;
                    case DEV_WORD_A:
                        idx = 8;    // A
                        break;
                    case DEV_WORD_E:
                        idx = typ - DEV_WORD_IO + 2;
                        break;
                    default:
                        if (DEV_WORD_E0 <= typ && typ <= DEV_WORD_E1F)
                        {
                            idx = typ - DEV_WORD_IO + 2;
                        }
                        else idx = 0;
                        break;
                }
            }
            if (typ == DEV_BIT_T || typ == DEV_BIT_C)
            {
                Offset = _Ofs[idx] + ((num >> 4) * 4);
            }
            else
            {
                Offset = _Ofs[idx] + (num * 4);
            }
            if (typ == DEV_BIT_T || typ == DEV_BIT_C)
            {
                Mask = 1 << (num & 0xF);
            }
            else if (bit < 0)
            {
                Mask = -1;
            }
            else
            {
                Mask = 1 << bit;
            }
            return true;
        }
    }
}
