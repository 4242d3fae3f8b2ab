/*
 * Handles device addresses for an imitated PLC's memory. It parses strings such as "X20301", "TU5"
 * or "D100.3" into a type index, a device number and a bit number, checks the number against the
 * size of that area, and rebuilds address strings after shifting them by an offset. It also maps
 * an address to a byte offset and a bit mask inside one flat memory block. SeparateDevice feeds
 * both RemakeDevice and GetMemoryIndex, and CheckDeviceNumber is the range check they share.
 * GetMemoryIndex lays out the block through GetMemoryOffset, and the result is cached in _Ofs on
 * the first call.
 */
using System;
using System.Collections.Generic;

using static DummyPLC.PLCImitation;

namespace DummyPLC {
	public class F3Dev {
		public const long DEV_SIZE_X = 512;
		public const long DEV_SIZE_Y = 512;
		public const long DEV_SIZE_I = 256 * 16;
		public const long DEV_SIZE_E = 16 * 16;
		public const long DEV_SIZE_M = 64 * 16;
		public const long DEV_SIZE_TU = 48 * 4;
		public const long DEV_SIZE_CU = 48 * 4;
		public const long DEV_SIZE_L = 64 * 16;
		public const long DEV_SIZE_D = 4096 * 16;
		public const long DEV_SIZE_B = 4096 * 64;
		public const long DEV_SIZE_F = 4096 * 128;
		public const long DEV_SIZE_R = 4096 * 1;
		public const long DEV_SIZE_V = 16 * 16;
		public const long DEV_SIZE_Z = 64 * 16;
		public const long DEV_SIZE_W = 4096 * 16;
		public const long DEV_SIZE_TS = 16 * 192;
		public const long DEV_SIZE_TP = 16 * 192;
		public const long DEV_SIZE_TI = 16 * 192;
		public const long DEV_SIZE_CS = 16 * 192;
		public const long DEV_SIZE_CP = 16 * 192;
		public const long DEV_SIZE_CI = 16 * 192;
		public const long DEV_SIZE_RSV = 1672320;
		/// <summary>
		/// These indexes give both the layout order in GetMemoryOffset and the position in the
		/// offset list. SeparateDevice depends on their order: anything below DEV_IDX_D is a bit
		/// area, and anything from DEV_IDX_TS upward is a timer or counter word.
		/// </summary>
		public const int DEV_IDX_X = 0;
		public const int DEV_IDX_Y = 1;
		public const int DEV_IDX_I = 2;
		public const int DEV_IDX_E = 3;
		public const int DEV_IDX_M = 4;
		public const int DEV_IDX_TU = 5;
		public const int DEV_IDX_CU = 6;
		public const int DEV_IDX_L = 7;
		public const int DEV_IDX_D = 8;
		public const int DEV_IDX_B = 9;
		public const int DEV_IDX_F = 10;
		public const int DEV_IDX_R = 11;
		public const int DEV_IDX_V = 12;
		public const int DEV_IDX_Z = 13;
		public const int DEV_IDX_W = 14;
		public const int DEV_IDX_TS = 15;
		public const int DEV_IDX_TP = 16;
		public const int DEV_IDX_TI = 17;
		public const int DEV_IDX_CS = 18;
		public const int DEV_IDX_CP = 19;
		public const int DEV_IDX_CI = 20;
		const int MIN_DEV = DEV_IDX_X;
		const int MAX_DEV = DEV_IDX_CI;

		/// <summary>
		/// Holds the byte offset of each area, indexed by DEV_IDX. It stays null until
		/// GetMemoryIndex first needs it.
		/// </summary>
		static List<long> _Ofs = null;


		public static List<long> GetMemoryOffset() {
			var Ofs = new List<long>();
			long pos = 0;

			// DEV_IDX_X
			Ofs.Add(pos); pos += DEV_SIZE_X * 4;
			// DEV_IDX_Y
			Ofs.Add(pos); pos += DEV_SIZE_Y * 4;
			// DEV_IDX_I
			Ofs.Add(pos); pos += DEV_SIZE_I * 4;
			// DEV_IDX_E
			Ofs.Add(pos); pos += DEV_SIZE_E * 4;
			// DEV_IDX_M
			Ofs.Add(pos); pos += DEV_SIZE_M * 4;
			// DEV_IDX_TU
			Ofs.Add(pos); pos += DEV_SIZE_TU * 4;
			// DEV_IDX_CU
			Ofs.Add(pos); pos += DEV_SIZE_CU * 4;
			// DEV_IDX_L
			Ofs.Add(pos); pos += DEV_SIZE_L * 4;
			// DEV_IDX_D
			Ofs.Add(pos); pos += DEV_SIZE_D * 4;
			// DEV_IDX_B
			Ofs.Add(pos); pos += DEV_SIZE_B * 4;
			// DEV_IDX_F
			Ofs.Add(pos); pos += DEV_SIZE_F * 4;
			// DEV_IDX_R
			Ofs.Add(pos); pos += DEV_SIZE_R * 4;
			// DEV_IDX_V
			Ofs.Add(pos); pos += DEV_SIZE_V * 4;
			// DEV_IDX_Z
			Ofs.Add(pos); pos += DEV_SIZE_Z * 4;
			// DEV_IDX_W
			Ofs.Add(pos); pos += DEV_SIZE_W * 4;
			// DEV_IDX_TS
			Ofs.Add(pos); pos += DEV_SIZE_TS * 4;
			// DEV_IDX_TP
			Ofs.Add(pos); pos += DEV_SIZE_TP * 4;
			// DEV_IDX_TI
			Ofs.Add(pos); pos += DEV_SIZE_TI * 4;
			// DEV_IDX_CS
			Ofs.Add(pos); pos += DEV_SIZE_CS * 4;
			// DEV_IDX_CP
			Ofs.Add(pos); pos += DEV_SIZE_CP * 4;
			// DEV_IDX_CI
			Ofs.Add(pos);

			return Ofs;
		}

		/// <summary>
		/// Returns one descriptor per area, in index order. fWordBit is set exactly for D, B, F, R,
		/// Z and W, the types for which SeparateDevice accepts a ".bit" suffix. V is a word area
		/// without bit access. TU, CU and TS through CI carry fTC.
		/// </summary>
		public static DeviceInformation[] GetAvailableDeviceInfo() {
			var Infos = new List<DeviceInformation>();
			// bit
			DeviceInformation Info = new DeviceInformation() { Index = DEV_IDX_X, MemSize = DEV_SIZE_X, Name = "X", ComName = "X", Description = "入力リレー", fHex = false, fBit = true, fWord = false, fWordBit = false, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_Y, MemSize = DEV_SIZE_Y, Name = "Y", ComName = "Y", Description = "出力リレー", fHex = false, fBit = true, fWord = false, fWordBit = false, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_I, MemSize = DEV_SIZE_I, Name = "I", ComName = "I", Description = "内部リレー", fHex = false, fBit = true, fWord = false, fWordBit = false, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_E, MemSize = DEV_SIZE_E, Name = "E", ComName = "E", Description = "共有リレー", fHex = false, fBit = true, fWord = false, fWordBit = false, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_M, MemSize = DEV_SIZE_M, Name = "M", ComName = "M", Description = "特殊リレー", fHex = false, fBit = true, fWord = false, fWordBit = false, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_TU, MemSize = DEV_SIZE_TU, Name = "TU", ComName = "TU", Description = "タイマリレー", fHex = false, fBit = true, fWord = false, fWordBit = false, fDWord = false, fTC = true };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_CU, MemSize = DEV_SIZE_CU, Name = "CU", ComName = "CU", Description = "カウンタリレー", fHex = false, fBit = true, fWord = false, fWordBit = false, fDWord = false, fTC = true };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_L, MemSize = DEV_SIZE_L, Name = "L", ComName = "L", Description = "リンクリレー", fHex = false, fBit = true, fWord = false, fWordBit = false, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_D, MemSize = DEV_SIZE_D, Name = "D", ComName = "D", Description = "データレジスタ", fHex = false, fBit = false, fWord = true, fWordBit = true, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_B, MemSize = DEV_SIZE_B, Name = "B", ComName = "B", Description = "ファイルレジスタ", fHex = false, fBit = false, fWord = true, fWordBit = true, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_F, MemSize = DEV_SIZE_F, Name = "F", ComName = "F", Description = "キャッシュレジスタ", fHex = false, fBit = false, fWord = true, fWordBit = true, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_R, MemSize = DEV_SIZE_R, Name = "R", ComName = "R", Description = "共有レジスタ", fHex = false, fBit = false, fWord = true, fWordBit = true, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_V, MemSize = DEV_SIZE_V, Name = "V", ComName = "V", Description = "インデックスレジスタ", fHex = false, fBit = false, fWord = true, fWordBit = false, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_Z, MemSize = DEV_SIZE_Z, Name = "Z", ComName = "Z", Description = "特殊レジスタ", fHex = false, fBit = false, fWord = true, fWordBit = true, fDWord = false, fTC = false };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_W, MemSize = DEV_SIZE_W, Name = "W", ComName = "W", Description = "リンクレジスタ", fHex = false, fBit = false, fWord = true, fWordBit = true, fDWord = false, fTC = false };
			Infos.Add(Info);

			Info = new DeviceInformation() { Index = DEV_IDX_TS, MemSize = DEV_SIZE_TS, Name = "TS", ComName = "TS", Description = "タイマ 設定値", fHex = false, fBit = false, fWord = true, fWordBit = false, fDWord = false, fTC = true };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_TP, MemSize = DEV_SIZE_TP, Name = "TP", ComName = "TP", Description = "タイマ 現在値", fHex = false, fBit = false, fWord = true, fWordBit = false, fDWord = false, fTC = true };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_TI, MemSize = DEV_SIZE_TI, Name = "TI", ComName = "TI", Description = "タイマ 現在値(アップ)", fHex = false, fBit = false, fWord = true, fWordBit = false, fDWord = false, fTC = true };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_CS, MemSize = DEV_SIZE_CS, Name = "CS", ComName = "CS", Description = "カウンタ 設定値", fHex = false, fBit = false, fWord = true, fWordBit = false, fDWord = false, fTC = true };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_CP, MemSize = DEV_SIZE_CP, Name = "CP", ComName = "CP", Description = "カウンタ 現在値", fHex = false, fBit = false, fWord = true, fWordBit = false, fDWord = false, fTC = true };
			Infos.Add(Info);
			Info = new DeviceInformation() { Index = DEV_IDX_CI, MemSize = DEV_SIZE_CI, Name = "CI", ComName = "CI", Description = "カウンタ 現在値(アップ)", fHex = false, fBit = false, fWord = true, fWordBit = false, fDWord = false, fTC = true };
			Infos.Add(Info);

			return Infos.ToArray();
		}

		/// <summary>
		/// On success, DevTyp is a DEV_IDX value, DevNum is the 1-based number and BitNum is 0 to
		/// 15, or -1 when no bit suffix is given. Any failure returns false.
		/// </summary>
		public static bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum) {
			DevTyp = 0;
			DevNum = 0;
			BitNum = 0;
			try {
				// "D100.3" splits into "D100" and "3". A third part, as in "D1.2.3", is rejected.
				string[] Dev = Device.Split('.');
				int n = Dev.Length;
				if (n > 2) return false;
				bool fBitDev = n switch {
					1 => false,
					2 => true,
					_ => false,
				};
				// Upper-casing first lets lower-case input such as "d100" parse as well.
				Dev[0] = Dev[0].ToUpper();
				switch (Dev[0].Substring(0, 1)) {
					case "X":
						DevTyp = F3Dev.DEV_IDX_X;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "Y":
						DevTyp = F3Dev.DEV_IDX_Y;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "I":
						DevTyp = F3Dev.DEV_IDX_I;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "E":
						DevTyp = F3Dev.DEV_IDX_E;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "M":
						DevTyp = F3Dev.DEV_IDX_M;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "L":
						DevTyp = F3Dev.DEV_IDX_L;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "D":
						DevTyp = F3Dev.DEV_IDX_D;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "B":
						DevTyp = F3Dev.DEV_IDX_B;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "F":
						DevTyp = F3Dev.DEV_IDX_F;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "R":
						DevTyp = F3Dev.DEV_IDX_R;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "V":
						DevTyp = F3Dev.DEV_IDX_V;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "Z":
						DevTyp = F3Dev.DEV_IDX_Z;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "W":
						DevTyp = F3Dev.DEV_IDX_W;
						DevNum = int.Parse(Dev[0][1..]);
						break;
					case "T":
						// A second letter picks the timer subtype. With no known letter, "T5" is
						// read as TU5. A bare "T" makes Substring throw, and the catch turns that
						// into false.
						switch (Dev[0].Substring(1, 1)) {
							case "U":
								DevTyp = F3Dev.DEV_IDX_TU;
								DevNum = int.Parse(Dev[0][2..]);
								break;
							case "S":
								DevTyp = F3Dev.DEV_IDX_TS;
								DevNum = int.Parse(Dev[0][2..]);
								break;
							case "P":
								DevTyp = F3Dev.DEV_IDX_TP;
								DevNum = int.Parse(Dev[0][2..]);
								break;
							case "I":
								DevTyp = F3Dev.DEV_IDX_TI;
								DevNum = int.Parse(Dev[0][2..]);
								break;
							default:
								DevTyp = F3Dev.DEV_IDX_TU;
								DevNum = int.Parse(Dev[0][1..]);
								break;
						}
						break;
					case "C":
						switch (Dev[0].Substring(1, 1)) {
							case "U":
								DevTyp = F3Dev.DEV_IDX_CU;
								DevNum = int.Parse(Dev[0][2..]);
								break;
							case "S":
								DevTyp = F3Dev.DEV_IDX_CS;
								DevNum = int.Parse(Dev[0][2..]);
								break;
							case "P":
								DevTyp = F3Dev.DEV_IDX_CP;
								DevNum = int.Parse(Dev[0][2..]);
								break;
							case "I":
								DevTyp = F3Dev.DEV_IDX_CI;
								DevNum = int.Parse(Dev[0][2..]);
								break;
							default:
								DevTyp = F3Dev.DEV_IDX_CU;
								DevNum = int.Parse(Dev[0][1..]);
								break;
						}
						break;
					default:
						return false;
				}
				// Device numbers are 1-based, so 0 and negative numbers fail here.
				if (DevNum < 1) return false;
				// リレー番号の範囲チェック
				// bitリレー
				if (DevTyp is DEV_IDX_X or DEV_IDX_Y) {
					// X and Y numbers pack a unit, a slot and a point as unit*10000 + slot*100 +
					// point. For example, X20301 is unit 2, slot 3, point 1.
					int dec = DevNum / 10000;
					int sta = (DevNum % 10000) / 100;
					int cnt = DevNum % 100;
					if (dec < 0 || dec > 7) return false;
					if (sta < 1 || sta > 16) return false;
					if (cnt < 1 || cnt > 64) return false;
					// This rejects 101 to 164, so slot 1 of unit 0 is never addressable.
					if (DevNum < 201) return false;
				}
				// wordリレー
				if (DevTyp is DEV_IDX_L or DEV_IDX_W) {
					// L and W numbers pack unit*10000 + count, with the count running from 1 to
					// 8192. For example, W10001 is unit 1, count 1.
					int dec = DevNum / 10000;
					int cnt = DevNum % 10000;
					if (dec < 0 || dec > 7) return false;
					if (cnt < 1 || cnt > 8192) return false;
				}
				// X through L, including TU and CU, are pure bit devices, so a ".bit" suffix is
				// refused.
				if (DevTyp < DEV_IDX_D) {
					// bitリレー
					if (fBitDev) return false;
					BitNum = -1;
					return true;
				}
				// V and the timer/counter values are whole words with no bit access.
				if (DevTyp is DEV_IDX_V or >= DEV_IDX_TS) {
					// word TC
					if (fBitDev) return false;
					BitNum = -1;
					return true;
				}
				// wordリレー
				if (fBitDev) {
					// Only D, B, F, R, Z and W reach this point, and they allow bits 0 to 15.
					BitNum = int.Parse(Dev[1]);
					if (BitNum < 0 || BitNum > 15) return false;
				} else {
					BitNum = -1;
				}
				return true;
			}
			catch {
				// Exceptions from a null or empty string, a name too short for Substring, or a
				// non-numeric or overflowing number all end here. The out values may already be
				// partly set.
				return false;
			}
		}

		/// <summary>
		/// Assumes the unit, slot and point ranges were already enforced by SeparateDevice. This
		/// method only checks that the number fits the area size.
		/// </summary>
		public static bool CheckDeviceNumber(int idx, int num) {
			if (num < 1) return false;
			switch(idx) {
				case DEV_IDX_X:
				case DEV_IDX_Y:
					int dec = num / 10000;
					int sta = (num % 10000) / 100 - 1;
					int cnt = (num % 100) - 1;
					// This computes the 16-bit word position: 64 words per unit, 4 per slot and 16
					// points per word. For example, X70264 gives 448|4|3 = 455.
					if (((dec << 6) | (sta << 2) | (cnt >> 4)) > DEV_SIZE_X) return false;
					break;
				case DEV_IDX_I:
					// The size counts words, so the bit limit is size*16.
					if (num - 1 >= DEV_SIZE_I * 16) return false;
					break;
				case DEV_IDX_E:
					if (num - 1 >= DEV_SIZE_E * 16) return false;
					break;
				case DEV_IDX_M:
					if (num - 1 >= DEV_SIZE_M * 16) return false;
					break;
				case DEV_IDX_TU:
					if (num - 1 >= DEV_SIZE_TU * 16) return false;
					break;
				case DEV_IDX_CU:
					if (num - 1 >= DEV_SIZE_CU * 16) return false;
					break;
				case DEV_IDX_L:
					dec = num / 10000;
					cnt = (num % 10000) - 1;
					// There are 512 words per unit. With 1024 words, only units 0 and 1 pass:
					// L10001 gives 512 and passes, while L20001 gives 1024 and fails.
					if (((dec << 9) | (cnt >> 4)) >= DEV_SIZE_L) return false;
					break;
				case DEV_IDX_D:
					// Register areas use one slot per number, so valid numbers run from 1 to the
					// size.
					if (num - 1 >= DEV_SIZE_D) return false;
					break;
				case DEV_IDX_B:
					if (num - 1 >= DEV_SIZE_B) return false;
					break;
				case DEV_IDX_F:
					if (num - 1 >= DEV_SIZE_F) return false;
					break;
				case DEV_IDX_R:
					if (num - 1 >= DEV_SIZE_R) return false;
					break;
				case DEV_IDX_V:
					if (num - 1 >= DEV_SIZE_V) return false;
					break;
				case DEV_IDX_Z:
					if (num - 1 >= DEV_SIZE_Z) return false;
					break;
				case DEV_IDX_W:
					dec = num / 10000;
					cnt = (num % 10000) - 1;
					// Each unit spans 8192 words, so units 0 to 7 all fit: 7<<13 + 8191 = 65535.
					if (((dec << 13) + (cnt)) >= DEV_SIZE_W) return false;
					break;
				case DEV_IDX_TS:
					if (num - 1 >= DEV_SIZE_TS) return false;
					break;
				case DEV_IDX_TP:
					if (num - 1 >= DEV_SIZE_TP) return false;
					break;
				case DEV_IDX_TI:
					if (num - 1 >= DEV_SIZE_TI) return false;
					break;
				case DEV_IDX_CS:
					if (num - 1 >= DEV_SIZE_CS) return false;
					break;
				case DEV_IDX_CP:
					if (num - 1 >= DEV_SIZE_CP) return false;
					break;
				case DEV_IDX_CI:
					if (num - 1 >= DEV_SIZE_CI) return false;
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Only joins the prefix and the number, with no range check. A negative number or an
		/// unknown index gives "".
		/// </summary>
		public static string RemakeDevice(int idx, int num) {
			if (num < 0) return "";
			switch (idx) {
				case DEV_IDX_X:
					return "X" + num.ToString();
				case DEV_IDX_Y:
					return "Y" + num.ToString();
				case DEV_IDX_I:
					return "I" + num.ToString();
				case DEV_IDX_E:
					return "E" + num.ToString();
				case DEV_IDX_M:
					return "M" + num.ToString();
				case DEV_IDX_TU:
					return "TU" + num.ToString();
				case DEV_IDX_CU:
					return "CU" + num.ToString();
				case DEV_IDX_L:
					return "L" + num.ToString();
				case DEV_IDX_D:
					return "D" + num.ToString();
				case DEV_IDX_B:
					return "B" + num.ToString();
				case DEV_IDX_F:
					return "F" + num.ToString();
				case DEV_IDX_R:
					return "R" + num.ToString();
				case DEV_IDX_V:
					return "V" + num.ToString();
				case DEV_IDX_Z:
					return "Z" + num.ToString();
				case DEV_IDX_W:
					return "W" + num.ToString();
				case DEV_IDX_TS:
					return "TS" + num.ToString();
				case DEV_IDX_TP:
					return "TP" + num.ToString();
				case DEV_IDX_TI:
					return "TI" + num.ToString();
				case DEV_IDX_CS:
					return "CS" + num.ToString();
				case DEV_IDX_CP:
					return "CP" + num.ToString();
				case DEV_IDX_CI:
					return "CI" + num.ToString();
			}
			return "";
		}

		/// <summary>
		/// Returns "" when the string does not parse, and otherwise shifts it by Offset.
		/// </summary>
		public static string RemakeDevice(string Device, int Offset = 0) {
			if(!SeparateDevice(Device, out int DevTyp, out int DevNum, out int BitNum)) return "";
			return RemakeDevice(DevTyp, DevNum, BitNum, Offset);
		}

		/// <summary>
		/// Shifts a parsed address by Offset and formats it. The offset counts points for X/Y,
		/// counts for L/W, bits when BitNum is 0 or more, and plain numbers otherwise. Any result
		/// outside the area gives "".
		/// </summary>
		public static string RemakeDevice(int DevTyp, int DevNum, int BitNum, int Offset) {
			int ReNum;
			if(BitNum < 0) {
				// bitデバイス or wordデバイス
				if(DevTyp is DEV_IDX_X or DEV_IDX_Y) {
					// bit
					int dec = DevNum / 10000;
					int sta = (DevNum % 10000) / 100;
					int cnt = DevNum % 100;
					// 64 points make one slot. X20363 + 5 gives point 68, which carries to X20404.
					// With Offset -5, X20402 gives point -3, which borrows to X20361.
					sta += Offset / 64;
					cnt += Offset % 64;
					// Offset%64 lies between -63 and 63, so one carry or one borrow is always
					// enough to bring the point back into 1..64.
					if(cnt > 64) {
						cnt -= 64;
						sta++;
					}
					if (cnt < 1) {
						cnt += 64;
						sta--;
					}
					// Slots run 1 to 16 per unit, so the loops move whole units in either
					// direction. The unit range is checked only afterwards.
					while (sta > 16) {
						sta -= 16;
						dec++;
					}
					while (sta < 1) {
						sta += 16;
						dec--;
					}
					if (dec < 0 || dec > 7) return "";
					ReNum = dec * 10000 + sta * 100 + cnt;
					// This applies the same lower bound as SeparateDevice, so slot 1 of unit 0 can
					// never be produced.
					if (ReNum < 201) return "";
				} else if (DevTyp is DEV_IDX_L or DEV_IDX_W) {
					// word
					int dec = DevNum / 10000;
					int cnt = DevNum % 10000;
					// This is the same carry scheme as X/Y, with 8192 counts per unit.
					dec += Offset / 8192;
					cnt += Offset % 8192;
					if (cnt > 8192) {
						cnt -= 8192;
						dec++;
					}
					if (cnt < 1) {
						cnt += 8192;
						dec--;
					}
					if (dec < 0 || dec > 7) return "";
					ReNum = dec * 10000 + cnt;
				} else {
					// Other areas are numbered linearly, so the offset is simply added.
					ReNum = DevNum + Offset;
				}
				if (ReNum < 1) return "";
				// CheckDeviceNumber is the final size check. For example, I65536 + 1 fails here.
				if (!CheckDeviceNumber(DevTyp, ReNum)) return "";
				switch (DevTyp) {
					case DEV_IDX_X:
						return "X" + ReNum.ToString();
					case DEV_IDX_Y:
						return "Y" + ReNum.ToString();
					case DEV_IDX_I:
						return "I" + ReNum.ToString();
					case DEV_IDX_E:
						return "E" + ReNum.ToString();
					case DEV_IDX_M:
						return "M" + ReNum.ToString();
					case DEV_IDX_TU:
						return "TU" + ReNum.ToString();
					case DEV_IDX_CU:
						return "CU" + ReNum.ToString();
					case DEV_IDX_L:
						return "L" + ReNum.ToString();
					case DEV_IDX_D:
						return "D" + ReNum.ToString();
					case DEV_IDX_B:
						return "B" + ReNum.ToString();
					case DEV_IDX_F:
						return "F" + ReNum.ToString();
					case DEV_IDX_R:
						return "R" + ReNum.ToString();
					case DEV_IDX_V:
						return "V" + ReNum.ToString();
					case DEV_IDX_Z:
						return "Z" + ReNum.ToString();
					case DEV_IDX_W:
						return "W" + ReNum.ToString();
					case DEV_IDX_TS:
						return "TS" + ReNum.ToString();
					case DEV_IDX_TP:
						return "TP" + ReNum.ToString();
					case DEV_IDX_TI:
						return "TI" + ReNum.ToString();
					case DEV_IDX_CS:
						return "CS" + ReNum.ToString();
					case DEV_IDX_CP:
						return "CP" + ReNum.ToString();
					case DEV_IDX_CI:
						return "CI" + ReNum.ToString();
				}
			} else {
				// bit
				int BitPos;
				// For W bits, the offset moves through whole words of 16 bits. W10001.15 + 1 gives
				// bit 16, which becomes word 1 and bit 0, so the result is W10002.0.
				if (DevTyp is DEV_IDX_W) {
					int dec = DevNum / 10000;
					int cnt = DevNum % 10000;
					int ws = (BitNum + Offset) / 16;
					BitPos = (BitNum + Offset) % 16;
					// In C#, % keeps the sign of the dividend, so a negative remainder borrows one
					// word. W1.0 - 1 would then give count 0 and unit -1, and the result is "".
					if (BitPos < 0) {
						cnt--;
						BitPos += 16;
					}
					dec += ws / 8192;
					cnt += ws % 8192;
					if (cnt > 8192) {
						cnt -= 8192;
						dec++;
					}
					if (cnt < 1) {
						cnt += 8192;
						dec--;
					}
					if (dec < 0 || dec > 7) return "";
					ReNum = dec * 10000 + cnt;
				} else {
					// D100.3 with Offset -5 gives bit -2. That borrows to word -1 and bit 14, so
					// the result is D99.14.
					ReNum = (BitNum + Offset) / 16;
					BitPos = (BitNum + Offset) % 16;
					if (BitPos < 0) {
						ReNum--;
						BitPos += 16;
					}
					ReNum += DevNum;
					if (ReNum < 1) return "";
				}
				if(!CheckDeviceNumber(DevTyp, ReNum)) return "";
				// SeparateDevice yields a bit number only for these six types. Any other type
				// reaching this switch falls through to "".
				switch (DevTyp) {
					case DEV_IDX_D:
						return "D" + ReNum.ToString() + "." + BitPos.ToString();
					case DEV_IDX_B:
						return "B" + ReNum.ToString() + "." + BitPos.ToString();
					case DEV_IDX_F:
						return "F" + ReNum.ToString() + "." + BitPos.ToString();
					case DEV_IDX_R:
						return "R" + ReNum.ToString() + "." + BitPos.ToString();
					case DEV_IDX_Z:
						return "Z" + ReNum.ToString() + "." + BitPos.ToString();
					case DEV_IDX_W:
						return "W" + ReNum.ToString() + "." + BitPos.ToString();
				}
			}
			return "";
		}

		/// <summary>
		/// Maps an address to a byte offset in the flat memory and an int mask. The mask has one
		/// bit for a bit address, or -1 (all bits set) for a whole word. It returns false when the
		/// address does not parse or is out of range.
		/// </summary>
		public static bool GetMemoryIndex(string Device, out long Offset, out int Mask) {
			Offset = -1;
			Mask = 0;
			if(!SeparateDevice(Device, out int DevTyp, out int DevNum, out int BitNum)) return false;
			if(!CheckDeviceNumber(DevTyp, DevNum)) return false;
			// Builds the layout once and reuses it for later calls.
			if (_Ofs == null) _Ofs = GetMemoryOffset();
			switch(DevTyp) {
				case DEV_IDX_X:
				case DEV_IDX_Y:
					int dec = DevNum / 10000;
					int sta = (DevNum % 10000) / 100 - 1;
					int cnt = (DevNum % 100) - 1;
					// X20305 gives unit 2, slot index 2 and point index 4. That makes pos 128|8|0
					// = 136, offset 544 and mask 16.
					int pos = (dec << 6) | (sta << 2) | (cnt >> 4);
					Offset = _Ofs[DevTyp] + pos * 4;
					Mask = 1 << (cnt & 15);
					return true;
				case DEV_IDX_I:
				case DEV_IDX_E:
				case DEV_IDX_M:
				case DEV_IDX_TU:
				case DEV_IDX_CU:
					// This converts the 1-based number to a 0-based bit. I17 becomes bit 16, which
					// is word 1 and mask 1, giving offset 4096 + 4 = 4100.
					DevNum--;
					Offset = _Ofs[DevTyp] + (DevNum >> 4) * 4;
					Mask = 1 << (DevNum & 15);
					return true;
				case DEV_IDX_L:
					dec = DevNum / 10000;
					cnt = (DevNum % 10000) - 1;
					// Each L unit is 512 words, and the low 4 bits of the count pick the bit
					// within a word.
					pos = (dec << 9) | (cnt >> 4);
					Offset = _Ofs[DevTyp] + pos * 4;
					Mask = 1 << (cnt & 15);
					return true;
				case DEV_IDX_W:
					dec = DevNum / 10000;
					cnt = (DevNum % 10000) - 1;
					// Here each W count is a whole word, not a bit, and an optional BitNum picks a
					// bit inside it.
					pos = (dec << 13) | (cnt);
					Offset = _Ofs[DevTyp] + pos * 4;
					if(BitNum < 0) {
						Mask = -1;
					} else {
						Mask = 1 << BitNum;
					}
					return true;
				default:
					// Register and timer/counter value areas use one 4-byte slot per 1-based
					// number.
					DevNum--;
					Offset = _Ofs[DevTyp] + DevNum * 4;
					if (BitNum < 0) {
						Mask = -1;
					} else {
						Mask = 1 << BitNum;
					}
					return true;
			}

		}

	}
}
