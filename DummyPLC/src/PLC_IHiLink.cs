/*
 * Emulates a text-command PLC link on top of PLCMemory. CheckRecvData takes one received ASCII
 * frame, splits it into a command word and space-separated tokens, and sends RD, RDS and RDE to
 * CheckBlockReading and WR, WRS and WRE to CheckBlockWriting. Both handlers first resolve the
 * device token through CheckDeviceInfo into a canonical device name, device index, number and
 * data-type suffix. They then check the point count against GetMaxAccessSize and the end address
 * against KVDev, and only after that touch memory. Reads answer fixed-width decimal or hex text,
 * writes answer "OK", and any failure replaces the reply with a short "E" code from
 * MakeErrorResponse. The public overrides for splitting, offsetting and locating devices delegate
 * to KVDev, and most of them are limited to the device types held in _DevInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DummyPLC
{
	/// <summary>
	/// The class keeps only the device list as its own state; values are read and written through
	/// PLCMemory with the Index value it passes, so the request handlers hold no data between
	/// calls.
	/// </summary>
	public class PLC_IHiLink : PLCImitation
	{
		/// <summary>デバイス情報</summary>
		readonly private List<DeviceInformation> _DevInfo;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PLC_IHiLink()
		{
			// デバイス情報を取得する
			DeviceInformation[] devinfo = KVDev.GetAvailableDeviceInfo();
			_DevInfo = new List<DeviceInformation>();
			// Each entry is copied into the list once, and SeparateDevice, RemakeDevice,
			// RemakeDeviceWord and AdjustWordDevice later test device types against this fixed
			// list.
			foreach (DeviceInformation di in devinfo)
			{
				_DevInfo.Add(di);
			}
		}
		//---------------------------------------------------------------------
		/// <summary>PLC種類(CScanAlloc.Vender)</summary>
		public override int Vender { get { return 2; } }
		//---------------------------------------------------------------------
		/// <summary>
		/// 受信データに対して、正否をチェックし、送信データを作成する
		/// </summary>
		/// <param name="rdat">受信データ</param>
		/// <param name="rlen">受信データのバイト長</param>
		/// <param name="slen">戻り値：送信データのバイト長(戻り値がfalseなら0)</param>
		/// <param name="desc">説明</param>
		/// <param name="fErr">trueならエラーを返す</param>
		/// <returns>送信データ</returns>
		override public byte[] CheckRecvData(byte[] rdat, int rlen, out int slen, out string desc, bool fErr)
		{
			// 送信データ
			byte[] sdat = new byte[16384];
			// 文字列変換用
			StringBuilder strCmd = new StringBuilder();

			// コマンドを作る
			slen = 0;
			// desc stays empty when the frame is rejected in this method; the handlers fill it
			// only after the device token has parsed.
			desc = "";
			// 半角英数、CR以外があると異常
			for (int i = 0; i < rlen; i++)
			{
				// Accepts bytes 0x20 to 0x7F plus CR and LF; any other byte, such as a tab or a
				// byte above 0x7F, rejects the whole frame with error code 1 before any parsing.
				if ((rdat[i] > 0x7F) || ((rdat[i] < 0x20) && (rdat[i] != 0x0D) && (rdat[i] != 0x0A)))
				{
					MakeErrorResponse(1, ref sdat, out slen);
					return sdat;
				}
				// 改行文字以外なら、文字列変換用につめていく
				if (rdat[i] != 0x0A)
				{
					// LF is dropped and CR kept, so "RD DM0\r\n" becomes "RD DM0\r" ahead of the
					// split.
					strCmd.Append((char)rdat[i]);
				}
			}
			// 半角英数をCR区切りで分割
			string[] str = strCmd.ToString().Replace('\n', '\r').Split("\r", StringSplitOptions.RemoveEmptyEntries);
			// Empty pieces are removed, so trailing CRs add nothing: "RDS DM10 3\r" yields exactly
			// one command, while "RD DM0\rRD DM1\r" yields two and is rejected.
			if (str.Length != 1)
			{
				// CRがなかったり、コマンドが2つ以上あると不正
				MakeErrorResponse(1, ref sdat, out slen);
				return sdat;
			}
			// コマンドをスペース区切りに分割
			string[] recv = str[0].Split(" ");
			// Splitting on single spaces keeps empty tokens, so a doubled space leaves an empty
			// token that later fails device or number parsing. "RDS DM10 3" gives the tokens RDS,
			// DM10 and 3; a bare command word gives one token and is refused here.
			if (recv.Length < 2)
			{
				// スペースがなかったり、最後のスペースが最後にあると不正
				MakeErrorResponse(1, ref sdat, out slen);
				return sdat;
			}
			// 動作判定
			switch (recv[0])
			{
				// The plain forms handle one point and the S and E forms take a point count as the
				// third token; both forms of each pair share one handler.
				case "RD":
				case "RDS":
				case "RDE":
					// 絶対アドレス指定
					CheckBlockReading(ref recv, ref sdat, ref slen, ref desc, fErr);
					break;
				case "WR":
				case "WRS":
				case "WRE":
					// 絶対アドレス指定
					CheckBlockWriting(ref recv, ref sdat, ref slen, ref desc, fErr);
					break;
				// The match is case-sensitive, so "rd" or any other command word answers error
				// code 1.
				default:
					MakeErrorResponse(1, ref sdat, out slen);
					break;
			}

			// sdat is always the full 16384-byte buffer; only its first slen bytes form the reply.
			return sdat;
		}

		/// <summary>
		/// デバイス情報の拡張子
		/// </summary>
		private const int SUF_B = 0;
		/// <summary>
		/// Suffix codes 0 to 5 stand for bit access and the .U, .S, .D, .L and .H forms;
		/// CheckDeviceInfo picks a default per device, a dot suffix overrides it, and every read
		/// and write switch branches on these values.
		/// </summary>
		private const int SUF_U = 1;
		private const int SUF_S = 2;
		private const int SUF_D = 3;
		private const int SUF_L = 4;
		private const int SUF_H = 5;

		/// <summary>
		/// ブロック読み出しの確認
		/// </summary>
		/// <param name="recv">コマンドを解析した結果</param>
		/// <param name="sdat">送信データ</param>
		/// <param name="slen">送信データのバイト長(戻り値がfalseなら0)</param>
		/// <param name="desc">説明</param>
		/// <param name="fErr">trueならエラーを返す</param>
		private void CheckBlockReading(ref string[] recv, ref byte[] sdat , ref int slen , ref string desc, bool fErr)
		{
			// idx walks the tokens: token 1 is the device, token 2 the count for RDS and RDE, and
			// the final idx must equal the token count, so no extra tokens are tolerated.
			int idx = 1;

			// デバイス情報
			if (CheckDeviceInfo(recv[idx], out string dev, out int devidx, out int devnum, out int suffix) == false)
			{
				// An unparsable device answers error code 0, unlike the count and format errors
				// below, which answer code 1.
				MakeErrorResponse(0, ref sdat, out slen);
				return;
			}
			idx++;

			// データ長
			int datlen;
			if (recv[0] == "RD")
			{
				// RD reads one point and takes no count; a third token after RD makes the
				// token-count check below fail.
				datlen = 1;
				desc = "1点読出: " + dev;
			}
			else
			{
				// 点数がない、数値でない、1未満なら返答エラー
				if ((recv.Length <= idx) || (CheckDataLInfo(recv[idx], out datlen) == false) || (datlen < 1))
				{
					// A missing, non-numeric, zero or negative count ends here; CheckDataLInfo
					// serves as a plain int parser for the count.
					MakeErrorResponse(1, ref sdat, out slen);
					return;
				}
				idx++;
				desc = "ブロック読出: " + dev +", " + datlen.ToString() + "点";
			}

			// 既に取得したデータの数と一致することと、次にデータ長を超えないことを確認する
			if ((recv.Length != idx) || (datlen > GetMaxAccessSize(devidx, suffix)))
			{
				// Reaching this means trailing tokens were sent or the count exceeds
				// GetMaxAccessSize for this device and width, e.g. 1001 word points from DM0 or
				// 501 doubleword points.
				MakeErrorResponse(1, ref sdat, out slen);
				return;
			}

			// 最終アドレスを確保
			string lastDevice;
			// The offset to the last point depends on width and device kind: one bit per point for
			// bit access, 16 or 32 bits per point for word or doubleword access on a bit device,
			// and one or two words per point on word devices.
			if (suffix == SUF_B)
			{	// ビット単位
				// Bit access is allowed only for device indexes at or below DEV_IDX_VB, the same
				// test the read code uses to treat a device as bit-addressed.
				if (devidx > KVDev.DEV_IDX_VB)
				{	// データレジスでビット単位アクセスは返答エラー
					MakeErrorResponse(1, ref sdat, out slen);
					return;
				}
				desc += "(ビット単位)";
				// For "RDS R100 20" the last point is offset 19 from R100.
				lastDevice = KVDev.RemakeDevice(dev, datlen - 1);
			}
			else if ((suffix == SUF_D) || (suffix == SUF_L))
			{	// 32bitデータ
				desc += "(ダブルワード単位)";
				if (devidx <= KVDev.DEV_IDX_VB)
				{
					// Two doubleword points from a bit device span 64 bits, giving offset 63.
					lastDevice = KVDev.RemakeDevice(dev, datlen * 32 - 1);
				}
				else
				{
					// A doubleword read on a word device takes two words per point, so 3 points
					// from DM10 end at DM15. Z～CTC*(1スロットに32bit)は1点1スロット
					lastDevice = KVDev.RemakeDevice(dev, datlen * (((devidx >= KVDev.DEV_IDX_Z) && (devidx <= KVDev.DEV_IDX_CTCS)) ? 1 : 2) - 1);
				}
			}
			else
			{	// 16bitデータ
				desc += "(ワード単位)";
				if (devidx <= KVDev.DEV_IDX_VB)
				{
					// Three word points from a bit device span 48 bits, giving offset 47.
					lastDevice = KVDev.RemakeDevice(dev, datlen * 16 - 1);
				}
				else
				{
					// Word devices advance one word per point: 5 points from DM0 give offset 4.
					lastDevice = KVDev.RemakeDevice(dev, datlen - 1);
				}
			}
			// KVのデバイスとして解析
			if (KVDev.SeparateDevice(lastDevice, out int devidx2, out int devnum2, out int bitnum2) == false)
			{
				// The computed end device must parse again; a failure here answers error code 0,
				// like an invalid start device.
				MakeErrorResponse(0, ref sdat, out slen);
				return;
			}
			// デバイスは範囲内か？
			if (KVDev.CheckDeviceNumber(devidx, devnum2) == false)
			{
				// The last point's number is checked against the range KVDev allows for the
				// starting device's index, so a block running past the end is refused before
				// anything is read.
				MakeErrorResponse(0, ref sdat, out slen);
				return;
			}


			// デバイス番号の確認を終わる
			if (fErr)
			{
				// 通信エラー
				MakeErrorResponse(1, ref sdat, out slen);
				// fErr forces error code 1 only after the request has passed every check, so
				// malformed requests still get their own error codes.
				return;
			}

			// 取得する
			if (devidx == KVDev.DEV_IDX_T)
			{   // T
				// indexR and mask locate the contact bit, while the TC and TS words for the
				// same number are read in parallel; all three advance by one memory slot (4 bytes)
				// per step.
				KVDev.GetMemoryIndex(dev, out long indexR, out int mask);
				// The current and set value slots are found by building "TC" and "TS" names from
				// the same number, so point i of the reply pairs contact i with its two values.
				KVDev.GetMemoryIndex(("TC" + devnum.ToString()), out long indexC, out _);
				KVDev.GetMemoryIndex(("TS" + devnum.ToString()), out long indexS, out _);
				// The contact slot is read once and reread only when the mask wraps, so points in
				// the same 16-bit slot share one read.
				int indat = PLCMemory.ReadMemoryINT16(Index, indexR);
				for (int i = 0; i < datlen; i++)
				{
					// 区切り
					if (i > 0)
					{
						// Every point after the first is prefixed by a space, and the two values
						// bring their own leading spaces, so one point with the default D suffix
						// reads like "1 0000000005 0000000010".
						sdat[slen] = 0x20;          // " "
						slen++;
					}
					// ビット値
					if ((indat & mask) != 0)
					{
						sdat[slen] = 0x30 + 1;      // "1"
					}
					else
					{
						sdat[slen] = 0x30 + 0;      // "0"
					}
					slen++;
					// 次のビットマスク
					mask <<= 1;
					// After bit 15 (mask 0x8000) the next shift gives 0x10000, so the mask
					// restarts at bit 0 of the next slot, 4 bytes further on.
					if (mask >= 0x10000)
					{
						mask = 1;
						indexR += 4 * 1;
						indat = PLCMemory.ReadMemoryINT16(Index, indexR);
					}
					// データ値
					string str, strC, strT;
					// The suffix only changes how the two values are printed: U and S as 16-bit
					// decimal, D and L as 32-bit decimal read from one slot, H as four hex digits.
					switch (suffix)
					{
						case SUF_U:
							strC = MakeDataString(PLCMemory.ReadMemoryUINT16(Index, indexC));
							strT = MakeDataString(PLCMemory.ReadMemoryUINT16(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						case SUF_S:
							strC = MakeDataString(PLCMemory.ReadMemoryINT16(Index, indexC));
							strT = MakeDataString(PLCMemory.ReadMemoryINT16(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						case SUF_D:
							strC = MakeDataString(PLCMemory.ReadMemoryUINT32L(Index, indexC));
							strT = MakeDataString(PLCMemory.ReadMemoryUINT32L(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						case SUF_L:
							strC = MakeDataString(PLCMemory.ReadMemoryINT32L(Index, indexC));
							strT = MakeDataString(PLCMemory.ReadMemoryINT32L(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						case SUF_H:
							strC = MakeHexDataString(PLCMemory.ReadMemoryUINT16(Index, indexC));
							strT = MakeHexDataString(PLCMemory.ReadMemoryUINT16(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						default:
							MakeErrorResponse(1, ref sdat, out slen);
							return;
					}
					for (int j = 0; j < str.Length; j++)
					{
						sdat[slen] = (byte)str[j];
						slen++;
					}
					// 次のデータ値
					indexC += 4 * 1;
					indexS += 4 * 1;
				}
			}
			else if (devidx == KVDev.DEV_IDX_C)
			{   // C
				// C uses the same layout as T, pairing each contact bit with the CC and CS slots
				// of the same number.
				KVDev.GetMemoryIndex(dev, out long indexR, out int mask);
				KVDev.GetMemoryIndex(("CC" + devnum.ToString()), out long indexC, out _);
				KVDev.GetMemoryIndex(("CS" + devnum.ToString()), out long indexS, out _);
				int indat = PLCMemory.ReadMemoryINT16(Index, indexR);
				for (int i = 0; i < datlen; i++)
				{
					// 区切り
					if (i > 0)
					{
						sdat[slen] = 0x20;          // " "
						slen++;
					}
					// ビット値
					if ((indat & mask) != 0)
					{
						sdat[slen] = 0x30 + 1;      // "1"
					}
					else
					{
						sdat[slen] = 0x30 + 0;      // "0"
					}
					slen++;
					// 次のビットマスク
					mask <<= 1;
					if (mask >= 0x10000)
					{
						mask = 1;
						indexR += 4 * 1;
						indat = PLCMemory.ReadMemoryINT16(Index, indexR);
					}
					// データ値
					string str, strC, strS;
					switch (suffix)
					{
						case SUF_U:
							strC = MakeDataString(PLCMemory.ReadMemoryUINT16(Index, indexC));
							strS = MakeDataString(PLCMemory.ReadMemoryUINT16(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						case SUF_S:
							strC = MakeDataString(PLCMemory.ReadMemoryINT16(Index, indexC));
							strS = MakeDataString(PLCMemory.ReadMemoryINT16(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						case SUF_D:
							strC = MakeDataString(PLCMemory.ReadMemoryUINT32L(Index, indexC));
							strS = MakeDataString(PLCMemory.ReadMemoryUINT32L(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						case SUF_L:
							strC = MakeDataString(PLCMemory.ReadMemoryINT32L(Index, indexC));
							strS = MakeDataString(PLCMemory.ReadMemoryINT32L(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						case SUF_H:
							strC = MakeHexDataString(PLCMemory.ReadMemoryUINT16(Index, indexC));
							strS = MakeHexDataString(PLCMemory.ReadMemoryUINT16(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						default:
							MakeErrorResponse(1, ref sdat, out slen);
							return;
					}
					for (int j = 0; j < str.Length; j++)
					{
						sdat[slen] = (byte)str[j];
						slen++;
					}
					// 次のデータ値
					indexC += 4 * 1;
					indexS += 4 * 1;
				}
			}
			else if (devidx == KVDev.DEV_IDX_CTH)
			{   // CTH
				// CTH uses the same layout as T, with CTHC and CTHS as its value slots.
				KVDev.GetMemoryIndex(dev, out long indexR, out int mask);
				KVDev.GetMemoryIndex(("CTHC" + devnum.ToString()), out long indexC, out _);
				KVDev.GetMemoryIndex(("CTHS" + devnum.ToString()), out long indexS, out _);
				int indat = PLCMemory.ReadMemoryINT16(Index, indexR);
				for (int i = 0; i < datlen; i++)
				{
					// 区切り
					if (i > 0)
					{
						sdat[slen] = 0x20;          // " "
						slen++;
					}
					// ビット値
					if ((indat & mask) != 0)
					{
						sdat[slen] = 0x30 + 1;      // "1"
					}
					else
					{
						sdat[slen] = 0x30 + 0;      // "0"
					}
					slen++;
					// 次のビットマスク
					mask <<= 1;
					if (mask >= 0x10000)
					{
						mask = 1;
						indexR += 4 * 1;
						indat = PLCMemory.ReadMemoryINT16(Index, indexR);
					}
					// データ値
					string str, strC, strT;
					switch (suffix)
					{
						case SUF_U:
							strC = MakeDataString(PLCMemory.ReadMemoryUINT16(Index, indexC));
							strT = MakeDataString(PLCMemory.ReadMemoryUINT16(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						case SUF_S:
							strC = MakeDataString(PLCMemory.ReadMemoryINT16(Index, indexC));
							strT = MakeDataString(PLCMemory.ReadMemoryINT16(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						case SUF_D:
							strC = MakeDataString(PLCMemory.ReadMemoryUINT32L(Index, indexC));
							strT = MakeDataString(PLCMemory.ReadMemoryUINT32L(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						case SUF_L:
							strC = MakeDataString(PLCMemory.ReadMemoryINT32L(Index, indexC));
							strT = MakeDataString(PLCMemory.ReadMemoryINT32L(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						case SUF_H:
							strC = MakeHexDataString(PLCMemory.ReadMemoryUINT16(Index, indexC));
							strT = MakeHexDataString(PLCMemory.ReadMemoryUINT16(Index, indexS));
							str = " " + strC + " " + strT;
							break;
						default:
							MakeErrorResponse(1, ref sdat, out slen);
							return;
					}
					for (int j = 0; j < str.Length; j++)
					{
						sdat[slen] = (byte)str[j];
						slen++;
					}
					// 次のデータ値
					indexC += 4 * 1;
					indexS += 4 * 1;
				}
			}
			else if (devidx == KVDev.DEV_IDX_CTC)
			{   // CTC
				// CTC uses the same layout as T, with CTCC and CTCS as its value slots.
				KVDev.GetMemoryIndex(dev, out long indexR, out int mask);
				KVDev.GetMemoryIndex(("CTCC" + devnum.ToString()), out long indexC, out _);
				KVDev.GetMemoryIndex(("CTCS" + devnum.ToString()), out long indexS, out _);
				int indat = PLCMemory.ReadMemoryINT16(Index, indexR);
				for (int i = 0; i < datlen; i++)
				{
					// 区切り
					if (i > 0)
					{
						sdat[slen] = 0x20;          // " "
						slen++;
					}
					// ビット値
					if ((indat & mask) != 0)
					{
						sdat[slen] = 0x30 + 1;      // "1"
					}
					else
					{
						sdat[slen] = 0x30 + 0;      // "0"
					}
					slen++;
					// 次のビットマスク
					mask <<= 1;
					if (mask >= 0x10000)
					{
						mask = 1;
						indexR += 4 * 1;
						indat = PLCMemory.ReadMemoryINT16(Index, indexR);
					}
					// データ値
					string str, strC, strS;
					switch (suffix)
					{
						case SUF_U:
							strC = MakeDataString(PLCMemory.ReadMemoryUINT16(Index, indexC));
							strS = MakeDataString(PLCMemory.ReadMemoryUINT16(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						case SUF_S:
							strC = MakeDataString(PLCMemory.ReadMemoryINT16(Index, indexC));
							strS = MakeDataString(PLCMemory.ReadMemoryINT16(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						case SUF_D:
							strC = MakeDataString(PLCMemory.ReadMemoryUINT32L(Index, indexC));
							strS = MakeDataString(PLCMemory.ReadMemoryUINT32L(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						case SUF_L:
							strC = MakeDataString(PLCMemory.ReadMemoryINT32L(Index, indexC));
							strS = MakeDataString(PLCMemory.ReadMemoryINT32L(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						case SUF_H:
							strC = MakeHexDataString(PLCMemory.ReadMemoryUINT16(Index, indexC));
							strS = MakeHexDataString(PLCMemory.ReadMemoryUINT16(Index, indexS));
							str = " " + strC + " " + strS;
							break;
						default:
							MakeErrorResponse(1, ref sdat, out slen);
							return;
					}
					for (int j = 0; j < str.Length; j++)
					{
						sdat[slen] = (byte)str[j];
						slen++;
					}
					// 次のデータ値
					indexC += 4 * 1;
					indexS += 4 * 1;
				}

			}
			else
			{
				// All other devices start at the slot and bit mask of dev. f32L marks devices that
				// keep a 32-bit value in one 4-byte slot, and it decides below whether a
				// doubleword point takes one slot or two.
				KVDev.GetMemoryIndex(dev, out long index, out int mask);
				// 1スロットに32bitを持つデバイス(Z, TC, TS, CC, CS, CTH*, CTC*)
				bool f32L = (devidx == KVDev.DEV_IDX_Z) || (devidx == KVDev.DEV_IDX_TC) || (devidx == KVDev.DEV_IDX_TS) || (devidx == KVDev.DEV_IDX_CC) || (devidx == KVDev.DEV_IDX_CS)
					|| (devidx == KVDev.DEV_IDX_CTHC) || (devidx == KVDev.DEV_IDX_CTHS) || (devidx == KVDev.DEV_IDX_CTCC) || (devidx == KVDev.DEV_IDX_CTCS);
				// Each case emits points separated by single spaces, in the value formats of
				// MakeDataString and MakeHexDataString.
				switch (suffix)
				{
					case SUF_B:
					{
						// Bit reads print one "0" or "1" per point; e.g. 3 points starting at bit
						// 14 of a slot read bits 14 and 15, then bit 0 of the next slot.
						int indat = PLCMemory.ReadMemoryINT16(Index, index);
						for (int i = 0; i < datlen; i++)
						{
							// 区切り
							if (i > 0)
							{
								sdat[slen] = 0x20;          // " "
								slen++;
							}
							// ビット値
							if ((indat & mask) != 0)
							{
								sdat[slen] = 0x30 + 1;      // "1"
							}
							else
							{
								sdat[slen] = 0x30 + 0;      // "0"
							}
							slen++;
							// 次のビットマスク
							mask <<= 1;
							if (mask >= 0x10000)
							{
								mask = 1;
								index += 4 * 1;
								indat = PLCMemory.ReadMemoryINT16(Index, index);
							}
						}
					}
					break;
					case SUF_U:
					{
						// ビットデバイス(R, B, MR, LR, CR, VB)はアドレスのビットから16点をワードにする
						if (devidx <= KVDev.DEV_IDX_VB)
						{
							// Each word point collects 16 consecutive bits from the addressed bit
							// on, bit j of the run becoming bit j of the value; a run starting at
							// bit 8 takes bits 8 to 15 of one slot and 0 to 7 of the next.
							for (int i = 0; i < datlen; i++)
							{
								int bit = 0;
								// indat is reread at the start of each point, while index and mask
								// carry over, so each word starts right where the previous one
								// ended.
								int indat = PLCMemory.ReadMemoryINT16(Index, index);
								int bitflag = 1;
								for (int j = 0; j < 16; j++)
								{
									if ((indat & mask) != 0)
									{
										bit |= bitflag;
									}
									mask <<= 1;
									if (mask >= 0x10000)
									{
										mask = 1;
										index += 4 * 1;
										indat = PLCMemory.ReadMemoryINT16(Index, index);
									}
									bitflag <<= 1;
								}
								// データ値
								string str = MakeDataString((ushort)bit);
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
						else
						{
							// Word devices read one 16-bit value per 4-byte slot; with U, 7 prints
							// as "00007".
							for (int i = 0; i < datlen; i++)
							{
								// データ値
								string str = MakeDataString(PLCMemory.ReadMemoryUINT16(Index, index));
								index += 4 * 1;
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
					}
					break;
					case SUF_S:
					{
						// S on a bit device assembles the 16 bits as for U, then prints the short
						// from DoubleWord2Word in the signed format, where a non-negative value
						// gets a leading "+".
						if (devidx <= KVDev.DEV_IDX_VB)
						{
							for (int i = 0; i < datlen; i++)
							{
								int bit = 0;
								int indat = PLCMemory.ReadMemoryINT16(Index, index);
								int bitflag = 1;
								for (int j = 0; j < 16; j++)
								{
									if ((indat & mask) != 0)
									{
										bit |= bitflag;
									}
									mask <<= 1;
									if (mask >= 0x10000)
									{
										mask = 1;
										index += 4 * 1;
										indat = PLCMemory.ReadMemoryINT16(Index, index);
									}
									bitflag <<= 1;
								}
								// データ値
								CommonLib.DataConvert.DoubleWord2Word(bit, out short dat, out _);
								string str = MakeDataString(dat);
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
						else
						{
							// Word devices read each slot as a signed 16-bit value, so -123 prints
							// as "-00123" and 123 as "+00123".
							for (int i = 0; i < datlen; i++)
							{
								// データ値
								string str = MakeDataString(PLCMemory.ReadMemoryINT16(Index, index));
								index += 4 * 1;
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
					}
					break;
					case SUF_D:
					{
						// Doubleword points on bit devices gather 32 consecutive bits, which span
						// three slots when they start mid-slot: from bit 8 they take 8 bits, then
						// 16, then 8.
						if (devidx <= KVDev.DEV_IDX_VB)
						{
							for (int i = 0; i < datlen; i++)
							{
								int dword = 0;
								int indat = PLCMemory.ReadMemoryINT16(Index,index);
								int bitflag = 1;
								for (int j = 0; j < 32; j++)
								{
									if ((indat & mask) != 0)
									{
										dword |= bitflag;
									}
									mask <<= 1;
									if (mask >= 0x10000)
									{
										mask = 1;
										index += 4 * 1;
										indat = PLCMemory.ReadMemoryINT16(Index, index);
									}
									bitflag <<= 1;
								}
								// データ値
								string str = MakeDataString(CommonLib.DataConvert.S2U(dword));
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
						else
						{
							// On word devices a point is read from one slot with the 32L reader
							// when f32L holds, otherwise as a 32-bit pair over two slots, so index
							// steps 4 or 8 bytes; this matches the one-or-two multiplier used for
							// the end address.
							for (int i = 0; i < datlen; i++)
							{
								// データ値
								string str = MakeDataString(f32L ? PLCMemory.ReadMemoryUINT32L(Index, index) : PLCMemory.ReadMemoryUINT32(Index, index));
								index += 4 * (f32L ? 1 : 2);
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
					}
					break;
					case SUF_L:
					{
						if (devidx <= KVDev.DEV_IDX_VB)
						{
							for (int i = 0; i < datlen; i++)
							{
								int dword = 0;
								int indat = PLCMemory.ReadMemoryINT16(Index,index);
								int bitflag = 1;
								for (int j = 0; j < 32; j++)
								{
									if ((indat & mask) != 0)
									{
										dword |= bitflag;
									}
									mask <<= 1;
									if (mask >= 0x10000)
									{
										mask = 1;
										index += 4 * 1;
										indat = PLCMemory.ReadMemoryINT16(Index, index);
									}
									bitflag <<= 1;
								}
								// データ値
								string str = MakeDataString(dword);
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
						else
						{
							// Same stepping as D, printed signed with ten digits and a sign, e.g.
							// 5 as "+0000000005".
							for (int i = 0; i < datlen; i++)
							{
								// データ値
								string str = MakeDataString(f32L ? PLCMemory.ReadMemoryINT32L(Index, index) : PLCMemory.ReadMemoryINT32(Index, index));
								index += 4 * (f32L ? 1 : 2);
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
					}
					break;
					case SUF_H:
					{
						if (devidx <= KVDev.DEV_IDX_VB)
						{
							// H on a bit device builds the 16-bit word as for U and prints it as
							// four hex digits.
							for (int i = 0; i < datlen; i++)
							{
								int bit = 0;
								int indat = PLCMemory.ReadMemoryINT16(Index,index);
								int bitflag = 1;
								for (int j = 0; j < 16; j++)
								{
									if ((indat & mask) != 0)
									{
										bit |= bitflag;
									}
									mask <<= 1;
									if (mask >= 0x10000)
									{
										mask = 1;
										index += 4 * 1;
										indat = PLCMemory.ReadMemoryINT16(Index, index);
									}
									bitflag <<= 1;
								}
								// データ値
								string str = MakeHexDataString(bit);
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
						else
						{
							// Word devices print the slot's 16 bits as four uppercase hex digits,
							// e.g. 0x12AB as "12AB".
							for (int i = 0; i < datlen; i++)
							{
								// データ値
								string str = MakeHexDataString(PLCMemory.ReadMemoryINT16(Index, index));
								index += 4 * 1;
								// 区切り
								if (i > 0)
								{
									str = " " + str;
								}
								for (int j = 0; j < str.Length; j++)
								{
									sdat[slen] = (byte)str[j];
									slen++;
								}
							}
						}
					}
					break;
					default:
						MakeErrorResponse(1, ref sdat, out slen);
						return;
				}
			}
			// 戻り値
			sdat[slen] = 0x0D;
			// CR LF closes a successful read; error paths return earlier and carry their own CR
			// LF.
			sdat[slen + 1] = 0x0A;
			slen += 2;
		}

		/// <summary>
		/// ブロック書き込みの確認
		/// </summary>
		/// <param name="recv">コマンドを解析した結果</param>
		/// <param name="sdat">送信データ</param>
		/// <param name="slen">送信データのバイト長(戻り値がfalseなら0)</param>
		/// <param name="desc">説明</param>
		/// <param name="fErr">trueならエラーを返す</param>
		private void CheckBlockWriting(ref string[] recv, ref byte[] sdat , ref int slen , ref string desc, bool fErr)
		{
			// As in reads, idx counts tokens: command, device, optional count, then exactly datlen
			// values.
			int idx = 1;

			// デバイス情報
			if (CheckDeviceInfo(recv[idx], out string dev, out int devidx, out int devnum, out int suffix) == false)
			{
				MakeErrorResponse(0, ref sdat, out slen);
				return;
			}
			idx++;

			// データ長
			int datlen;
			if (recv[0] == "WR")
			{
				// WR writes one point, so "WR DM0 5" carries its single value as token 2.
				datlen = 1;
				desc = "1点書込: " + dev;
			}
			else
			{
				// 点数がない、数値でない、1未満なら返答エラー
				if ((recv.Length <= idx) || (CheckDataLInfo(recv[idx], out datlen) == false) || (datlen < 1))
				{
					MakeErrorResponse(1, ref sdat, out slen);
					return;
				}
				idx++;
				desc = "ブロック書込: " + dev +", " + datlen.ToString() + "点";
			}

			// データを確認する
			if ((recv.Length != idx + datlen) || (datlen > GetMaxAccessSize(devidx, suffix)))
			{
				// The token count must equal idx plus datlen: "WRS DM0 3 10 20 30" has 6 tokens
				// with idx 3, so exactly three values; missing or extra values are refused, as is
				// a count above GetMaxAccessSize.
				MakeErrorResponse(1, ref sdat, out slen);
				return;
			}

			// 最終アドレスを確保
			string lastDevice;
			// The end address is worked out as in CheckBlockReading, so a block write covers the
			// same span as a block read of that length.
			if (suffix == SUF_B)
			{	// ビット単位
				if (devidx > KVDev.DEV_IDX_VB)
				{	// データレジスでビット単位アクセスは返答エラー
					MakeErrorResponse(1, ref sdat, out slen);
					return;
				}
				desc += "(ビット単位)";
				lastDevice = KVDev.RemakeDevice(dev, datlen - 1);
			}
			else if ((suffix == SUF_D) || (suffix == SUF_L))
			{	// 32bitデータ
				desc += "(ダブルワード単位)";
				if (devidx <= KVDev.DEV_IDX_VB)
				{
					lastDevice = KVDev.RemakeDevice(dev, datlen * 32 - 1);
				}
				else
				{
					lastDevice = KVDev.RemakeDevice(dev, datlen * (((devidx >= KVDev.DEV_IDX_Z) && (devidx <= KVDev.DEV_IDX_CTCS)) ? 1 : 2) - 1);
				}
			}
			else
			{	// 16bitデータ
				desc += "(ワード単位)";
				if (devidx <= KVDev.DEV_IDX_VB)
				{
					lastDevice = KVDev.RemakeDevice(dev, datlen * 16 - 1);
				}
				else
				{
					lastDevice = KVDev.RemakeDevice(dev, datlen - 1);
				}
			}
			// KVのデバイスとして解析
			if (KVDev.SeparateDevice(lastDevice, out int devidx2, out int devnum2, out int bitnum2) == false)
			{
				MakeErrorResponse(0, ref sdat, out slen);
				return;
			}
			// デバイスは範囲内か？
			if (KVDev.CheckDeviceNumber(devidx, devnum2) == false)
			{
				MakeErrorResponse(0, ref sdat, out slen);
				return;
			}

			// 指定データ長の分、値の形式が合うか確認し、値を取得する
			List<int> vals = new();
			// All values are parsed into vals before anything is written, so a bad value anywhere
			// in the list leaves memory unchanged.
			for (int i = 0; i < datlen; i++)
			{
				// CheckDataValue screens the token with its suffix's range first; the switch below
				// parses it again to get the value.
				if (CheckDataValue(recv[idx] , suffix) == false)
				{
					MakeErrorResponse(1, ref sdat, out slen);
					return;
				}
				switch (suffix)
				{
					case SUF_B:
					{
						// Bit values must parse to 0 or 1; "01" and "+1" also pass, since
						// short.TryParse accepts them and yields 1.
						if (CheckData1Info(recv[idx], out short val) == false)
						{
							MakeErrorResponse(1, ref sdat, out slen);
							return;
						}
						vals.Add(val);
					}
					break;
					case SUF_U:
					{
						if (CheckDataUInfo(recv[idx], false, out ushort val) == false)
						{
							MakeErrorResponse(1, ref sdat, out slen);
							return;
						}
						vals.Add(val);
					}
					break;
					case SUF_S:
					{
						if (CheckDataSInfo(recv[idx], false, out short val) == false)
						{
							MakeErrorResponse(1, ref sdat, out slen);
							return;
						}
						vals.Add(val);
					}
					break;
					case SUF_D:
					{
						if (CheckDataDInfo(recv[idx], out uint val) == false)
						{
							MakeErrorResponse(1, ref sdat, out slen);
							return;
						}
						// D values are parsed as uint and passed through U2S so they fit the int
						// list used by every suffix.
						vals.Add(CommonLib.DataConvert.U2S(val));
					}
					break;
					case SUF_L:
					{
						if (CheckDataLInfo(recv[idx], out int val) == false)
						{
							MakeErrorResponse(1, ref sdat, out slen);
							return;
						}
						vals.Add(val);
					}
					break;
					case SUF_H:
					{
						// H values parse as hexadecimal without a prefix, so "FFFF" gives 65535
						// and "0xFF" fails.
						if (CheckDataUInfo(recv[idx], true, out ushort val) == false)
						{
							MakeErrorResponse(1, ref sdat, out slen);
							return;
						}
						vals.Add(val);
					}
					break;
					default:
						MakeErrorResponse(1, ref sdat, out slen);
						return;
				}
				// 次のデータ
				idx++;
			}

			// 通信エラー
			if (fErr)
			{
				// fErr is checked only after every value has parsed, and answers error code 4
				// where the read path answers 1.
				MakeErrorResponse(4, ref sdat, out slen);
				return;
			}

			// 変更する
			if (devidx == KVDev.DEV_IDX_T)
			{   // T
				// A write to a T, C or CTH number targets its TC, CC or CTHC slot, and a write to
				// CTC targets its CTCS slot, so the writes below go to value slots rather than
				// contact bits.
				dev = "TC" + devnum.ToString();
				devidx = KVDev.DEV_IDX_TC;
			}
			else if (devidx == KVDev.DEV_IDX_C)
			{   // C
				dev = "CC" + devnum.ToString();
				devidx = KVDev.DEV_IDX_CC;
			}
			else if (devidx == KVDev.DEV_IDX_CTH)
			{   // CTH
				dev = "CTHC" + devnum.ToString();
				devidx = KVDev.DEV_IDX_CTHC;
			}
			else if (devidx == KVDev.DEV_IDX_CTC)
			{   // CTC
				dev = "CTCS" + devnum.ToString();
				devidx = KVDev.DEV_IDX_CTCS;
			}
			// index and mask are taken after the redirect, so they address the value slot of a T,
			// C, CTH or CTC number.
			KVDev.GetMemoryIndex(dev, out long index, out int mask);
			{
				switch (suffix)
				{
					case SUF_B:
					{
						for (int i = 0; i < datlen; i++)
						{
							// Bit writes read, change and store one slot per point; only the low
							// 16 bits are stored through WriteMemoryL.
							int indat = PLCMemory.ReadMemoryINT16(Index, index);
							if (vals[i] != 0)
							{
								indat |= mask;
							}
							else
							{
								indat &= ~mask;
							}
							PLCMemory.WriteMemoryL(Index, index, indat & 0xFFFF);
							mask <<= 1;
							// Crossing bit 15 moves to the next slot, which the next point reads
							// fresh.
							if (mask >= 0x10000)
							{
								mask = 1;
								index += 4 * 1;
							}
						}
					}
					break;
					case SUF_U:
					case SUF_S:
					case SUF_H:
					{
						if (devidx <= KVDev.DEV_IDX_VB)
						{
							// indat is read once and carried across values; a slot is stored when
							// the mask wraps and again after each value that ends mid-slot, so
							// neighbouring values sharing a slot keep each other's bits.
							int indat = PLCMemory.ReadMemoryINT16(Index, index);
							for (int i = 0; i < datlen; i++)
							{
								int val = vals[i];
								int bitflag = 1;
								for (int j = 0; j < 16; j++)
								{
									if ((val & bitflag) != 0)
									{
										indat |= mask;
									}
									else
									{
										indat &= ~mask;
									}
									mask <<= 1;
									if (mask >= 0x10000)
									{
										PLCMemory.WriteMemoryL(Index, index, indat & 0xFFFF);
										mask = 1;
										index += 4 * 1;
										indat = PLCMemory.ReadMemoryINT16(Index, index);
									}
									bitflag <<= 1;
								}
								// itg格納
								if (mask != 1)
								{
									// mask is 1 only right after a wrap, when the slot has already
									// been stored and the next one read.
									PLCMemory.WriteMemoryL(Index, index, indat & 0xFFFF);
								}
							}
						}
						else
						{
							for (int i = 0; i < datlen; i++)
							{
								// Word devices store one 16-bit value per 4-byte slot, taking the
								// short output of DoubleWord2Word for the parsed int.
								CommonLib.DataConvert.DoubleWord2Word(vals[i], out short h, out _);
								PLCMemory.WriteMemory(Index, index, h);
								index += 4 * 1;
							}
						}
					}
					break;
					case SUF_D:
					case SUF_L:
					{
						if (devidx <= KVDev.DEV_IDX_VB)
						{
							// Doubleword writes to bit devices spread the 32 bits over consecutive
							// bits, storing slots the same way as the 16-bit case.
							int indat = PLCMemory.ReadMemoryINT16(Index, index);
							for (int i = 0; i < datlen; i++)
							{
								int val = vals[i];
								int bitflag = 1;
								for (int j = 0; j < 32; j++)
								{
									if ((val & bitflag) != 0)
									{
										indat |= mask;
									}
									else
									{
										indat &= ~mask;
									}
									mask <<= 1;
									if (mask >= 0x10000)
									{
										PLCMemory.WriteMemoryL(Index, index, indat & 0xFFFF);
										mask = 1;
										index += 4 * 1;
										indat = PLCMemory.ReadMemoryINT16(Index, index);
									}
									bitflag <<= 1;
								}
								// itg格納
								if (mask != 1)
								{
									PLCMemory.WriteMemoryL(Index ,index, indat & 0xFFFF);
								}
							}
						}
						else
						{
							// These are the same devices f32L lists in the read path: one 32-bit
							// value per slot, stepping 4 bytes; other word devices take a 32-bit
							// pair over two slots, stepping 8.
							if (((devidx == KVDev.DEV_IDX_TC) || (devidx == KVDev.DEV_IDX_TS))
							|| ((devidx == KVDev.DEV_IDX_CC) || (devidx == KVDev.DEV_IDX_CS))
							|| ((devidx == KVDev.DEV_IDX_CTHC) || (devidx == KVDev.DEV_IDX_CTHS))
							|| ((devidx == KVDev.DEV_IDX_CTCC) || (devidx == KVDev.DEV_IDX_CTCS))
							|| (devidx == KVDev.DEV_IDX_Z))
							{	// Z, TC, TS, CC, CS, CTH*, CTC*
								for (int i = 0; i < datlen; i++)
								{
									PLCMemory.WriteMemoryL(Index, index, vals[i]);
									index += 4 * 1;
								}
							}
							else
							{
								for (int i = 0; i < datlen; i++)
								{
									PLCMemory.WriteMemory(Index, index, vals[i]);
									index += 4 * 2;
								}
							}
						}
					}
					break;
				}
			}
			// 戻りデータセット
			sdat[slen] = (byte)'O';
			// A successful write answers "OK" followed by CR LF, four bytes in all.
			sdat[slen+1] = (byte)'K';
			slen += 2;
			// 戻り値
			sdat[slen] = 0x0D;
			sdat[slen + 1] = 0x0A;
			slen += 2;
		}

		/// <summary>
		/// KVのデバイスを確認し、アドレスの確認を行う
		/// </summary>
		/// <param name="recv">受信データ</param>
		/// <param name="dev">戻り値：デバイスをKVタイプに変換した文字列</param>
		/// <param name="devidx">戻り値：KVのデバイス番号</param>
		/// <param name="devnum">戻り値：KVのデバイス番号の数値</param>
		/// <param name="suffix">戻り値：拡張子番号</param>
		/// <returns>戻り値：true=OK, false=NG</returns>
		private static bool CheckDeviceInfo(string recv, out string dev, out int devidx, out int devnum, out int suffix)
		{
			// The outputs are preset so every false return leaves an empty device, index -1,
			// number 0 and the bit suffix.
			dev = "";
			devidx = -1;
			devnum = 0;
			suffix = SUF_B;

			// 接尾辞のチェック
			string[] elmt = recv.Split('.');
			// At most one dot is allowed: "DM100.H" gives suffix H, "DM100" keeps the device
			// default, and "DM1.H.U" is refused.
			if ((elmt.Length != 1) && (elmt.Length != 2))
			{
				return false;
			}

			// Every parse runs inside the try, so a non-numeric number, an empty token or a token
			// with no digits, such as "R", returns false instead of throwing.
			try
			{
				string bit;
				string num;
				// Branches on the first letter, then tests the longer prefixes inside each branch
				// before falling back to the one-letter form, so "CTH5", "CC5" and "C5" map to
				// different devices.
				switch (elmt[0].Substring(0, 1))
				{
					case "R":
						num = elmt[0];
						devnum = int.Parse(num.Substring(1, num.Length - 1));
						dev = ("R" + devnum.ToString());
						devidx = KVDev.DEV_IDX_R;
						suffix = SUF_B;
						break;
					case "B":
						num = elmt[0];
						// B numbers are hexadecimal and are printed back in uppercase hex, so
						// "B1f" becomes "B1F".
						devnum = int.Parse(num.Substring(1, num.Length - 1), System.Globalization.NumberStyles.HexNumber);
						dev = ("B" + devnum.ToString("X"));
						devidx = KVDev.DEV_IDX_B;
						suffix = SUF_B;
						break;
					case "M":
						if (elmt[0].StartsWith("MR"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("MR" + devnum.ToString());
							devidx = KVDev.DEV_IDX_MR;
							suffix = SUF_B;
						}
						else
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(1, num.Length - 1));
							// A bare M number is parsed as decimal and then split into a 16-bit
							// group and a bit: "M20" gives 20, which is group 1 and bit 4, hence
							// MR104.
							devnum = ((devnum >> 4) * 100) + (devnum & 15);
							dev = ("MR" + devnum.ToString());
							devidx = KVDev.DEV_IDX_MR;
							suffix = SUF_B;
						}
						break;
					case "L":
						if (elmt[0].StartsWith("LR"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("LR" + devnum.ToString());
							devidx = KVDev.DEV_IDX_LR;
							suffix = SUF_B;
						}
						else
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(1, num.Length - 1));
							// The same split applies to L: "L35" gives group 2 and bit 3, hence
							// LR203.
							devnum = ((devnum >> 4) * 100) + (devnum & 15);
							dev = ("LR" + devnum.ToString());
							devidx = KVDev.DEV_IDX_LR;
							suffix = SUF_B;
						}
						break;
					case "C":
						if (elmt[0].StartsWith("CR"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("CR" + devnum.ToString());
							devidx = KVDev.DEV_IDX_CR;
							suffix = SUF_B;
						}
						else if (elmt[0].StartsWith("CM"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("CM" + devnum.ToString());
							devidx = KVDev.DEV_IDX_CM;
							// CM, VM, DM, EM, FM, ZF, Z, W and TM default to the U suffix; T, TC,
							// TS, C, CC, CS, CTH, CTC and AT default to D; R, B, MR, LR, CR and
							// VB, as well as X, Y and bare numbers, default to bit access.
							suffix = SUF_U;
						}
						else if (elmt[0].StartsWith("CC"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("CC" + devnum.ToString());
							devidx = KVDev.DEV_IDX_CC;
							suffix = SUF_D;
						}
						else if (elmt[0].StartsWith("CS"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("CS" + devnum.ToString());
							devidx = KVDev.DEV_IDX_CS;
							suffix = SUF_D;
						}
						else if (elmt[0].StartsWith("CTH"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(3, num.Length - 3));
							dev = ("CTH" + devnum.ToString());
							devidx = KVDev.DEV_IDX_CTH;
							suffix = SUF_D;
						}
						else if (elmt[0].StartsWith("CTC"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(3, num.Length - 3));
							dev = ("CTC" + devnum.ToString());
							devidx = KVDev.DEV_IDX_CTC;
							suffix = SUF_D;
						}
						else
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(1, num.Length - 1));
							dev = ("C" + devnum.ToString());
							devidx = KVDev.DEV_IDX_C;
							suffix = SUF_D;
						}
						break;
					case "V":
						if (elmt[0].StartsWith("VB"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2), System.Globalization.NumberStyles.HexNumber);
							dev = ("VB" + devnum.ToString("X"));
							devidx = KVDev.DEV_IDX_VB;
							suffix = SUF_B;
						}
						else if (elmt[0].StartsWith("VM"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("VM" + devnum.ToString());
							devidx = KVDev.DEV_IDX_VM;
							suffix = SUF_U;
						}
						else
						{
							return false;
						}
						break;
					case "D":
						if (elmt[0].StartsWith("DM"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("DM" + devnum.ToString());
							devidx = KVDev.DEV_IDX_DM;
							suffix = SUF_U;
						}
						else
						{
							// A bare D, E or F prefix is taken as DM, EM or FM, so "D10" and
							// "DM10" both become DM10.
							num = elmt[0];
							devnum = int.Parse(num.Substring(1, num.Length - 1));
							dev = ("DM" + devnum.ToString());
							devidx = KVDev.DEV_IDX_DM;
							suffix = SUF_U;
						}
						break;
					case "E":
						if (elmt[0].StartsWith("EM"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("EM" + devnum.ToString());
							devidx = KVDev.DEV_IDX_EM;
							suffix = SUF_U;
						}
						else
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(1, num.Length - 1));
							dev = ("EM" + devnum.ToString());
							devidx = KVDev.DEV_IDX_EM;
							suffix = SUF_U;
						}
						break;
					case "F":
						if (elmt[0].StartsWith("FM"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("FM" + devnum.ToString());
							devidx = KVDev.DEV_IDX_FM;
							suffix = SUF_U;
						}
						else
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(1, num.Length - 1));
							dev = ("FM" + devnum.ToString());
							devidx = KVDev.DEV_IDX_FM;
							suffix = SUF_U;
						}
						break;
					case "Z":
						if (elmt[0].StartsWith("ZF"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("ZF" + devnum.ToString());
							devidx = KVDev.DEV_IDX_ZF;
							suffix = SUF_U;
						}
						else
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(1, num.Length - 1));
							dev = ("Z" + devnum.ToString());
							devidx = KVDev.DEV_IDX_Z;
							suffix = SUF_U;
							// Z needs a number of at least 1, so "Z0" is refused while "ZF0" is
							// accepted.
							if (devnum < 1) return false;
						}
						break;
					case "W":
						num = elmt[0];
						// W numbers are hexadecimal, like B and VB.
						devnum = int.Parse(num.Substring(1, num.Length - 1), System.Globalization.NumberStyles.HexNumber);
						dev = ("W" + devnum.ToString("X"));
						devidx = KVDev.DEV_IDX_W;
						suffix = SUF_U;
						break;
					case "T":
						if (elmt[0].StartsWith("TM"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("TM" + devnum.ToString());
							devidx = KVDev.DEV_IDX_TM;
							suffix = SUF_U;
						}
						else if (elmt[0].StartsWith("TC"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("TC" + devnum.ToString());
							devidx = KVDev.DEV_IDX_TC;
							suffix = SUF_D;
						}
						else if (elmt[0].StartsWith("TS"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("TS" + devnum.ToString());
							devidx = KVDev.DEV_IDX_TS;
							suffix = SUF_D;
						}
						else
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(1, num.Length - 1));
							dev = ("T" + devnum.ToString());
							devidx = KVDev.DEV_IDX_T;
							suffix = SUF_D;
						}
						break;
					case "A":
						if (elmt[0].StartsWith("AT"))
						{
							num = elmt[0];
							devnum = int.Parse(num.Substring(2, num.Length - 2));
							dev = ("AT" + devnum.ToString());
							devidx = KVDev.DEV_IDX_AT;
							suffix = SUF_D;
						}
						else
						{
							return false;
						}
						break;
					case "X":
					case "Y":
					{
						string word;
						// X and Y take the last character as a hexadecimal bit and the characters
						// between the letter and it as a decimal word: "X1A" gives 1*100+10, i.e.
						// R110, and the two-character "X5" uses word 0 for R5.
						if (elmt[0].Length > 2)
						{
							num = elmt[0];
							word = num.Substring(1, num.Length - 1 - 1);
						}
						else
						{
							word = "0";
						}
						num = elmt[0];
						bit = num.Substring(num.Length - 1, 1);
						devnum = (int.Parse(word) * 100) + int.Parse(bit, System.Globalization.NumberStyles.HexNumber);
						dev = ("R" + devnum.ToString());
						devidx = KVDev.DEV_IDX_R;
						suffix = SUF_B;
					}
					break;
					default:
						// A token starting with a digit or with an unlisted letter is parsed whole
						// as a decimal R number: "1005" becomes R1005, while "dm0" makes int.Parse
						// throw and the catch return false.
						devnum = int.Parse(elmt[0]);
						dev = ("R" + devnum.ToString());
						devidx = KVDev.DEV_IDX_R;
						suffix = SUF_B;
						break;
				}

				// ビットアドレスの扱いが利用できるデバイス
				if ((devidx == KVDev.DEV_IDX_R) || (devidx == KVDev.DEV_IDX_MR) || (devidx == KVDev.DEV_IDX_LR) || (devidx == KVDev.DEV_IDX_CR))
				{
					// R, MR, LR and CR numbers keep the bit in their last two decimal digits,
					// which must be 0 to 15: R1015 passes and R1016 is refused.
					int val = devnum % 100;
					if ((val < 0) || (val > 15)) return false;
				}

				// 拡張子の指定
				if (elmt.Length == 2)
				{
					// A dot suffix replaces the default for any device, bit devices included;
					// there is no ".B" form, and any other letter is refused.
					switch (elmt[1])
					{
						case "U": suffix = SUF_U; break;
						case "S": suffix = SUF_S; break;
						case "D": suffix = SUF_D; break;
						case "L": suffix = SUF_L; break;
						case "H": suffix = SUF_H; break;
						default: return false;
					}
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// アクセス可能な最大アクセス点数を返す
		/// </summary>
		/// <param name="typ">デバイスのタイプ</param>
		/// <param name="suf">ラベルのタイプ</param>
		/// <returns>アクセス可能な最大アクセス点数</returns>
		private static int GetMaxAccessSize(int typ, int suf)
		{
			int rt;
			// Doubleword access allows half the word-access limit for TM (256 against 512) and for
			// unlisted devices (500 against 1000); Z, the timer and counter groups, CTH, CTC and
			// AT have the same limit either way.
			if ((suf == SUF_D) || (suf == SUF_L))
			{	// ダブルワードアクセス
				rt = typ switch
				{
					KVDev.DEV_IDX_TM => 256,
					KVDev.DEV_IDX_Z => 12,
					KVDev.DEV_IDX_T or KVDev.DEV_IDX_TC or KVDev.DEV_IDX_TS or KVDev.DEV_IDX_C or KVDev.DEV_IDX_CC or KVDev.DEV_IDX_CS => 120,
					KVDev.DEV_IDX_CTH or KVDev.DEV_IDX_CTHC or KVDev.DEV_IDX_CTHS => 4,
					KVDev.DEV_IDX_CTC or KVDev.DEV_IDX_CTCC or KVDev.DEV_IDX_CTCS => 8,
					KVDev.DEV_IDX_AT => 8,
					_ => 500,
				};
			}
			else
			{
				rt = typ switch
				{
					KVDev.DEV_IDX_TM => 512,
					KVDev.DEV_IDX_Z => 12,
					KVDev.DEV_IDX_T or KVDev.DEV_IDX_TC or KVDev.DEV_IDX_TS or KVDev.DEV_IDX_C or KVDev.DEV_IDX_CC or KVDev.DEV_IDX_CS => 120,
					KVDev.DEV_IDX_CTH or KVDev.DEV_IDX_CTHC or KVDev.DEV_IDX_CTHS => 4,
					KVDev.DEV_IDX_CTC or KVDev.DEV_IDX_CTCC or KVDev.DEV_IDX_CTCS => 8,
					KVDev.DEV_IDX_AT => 8,
					_ => 1000,
				};
			}
			return rt;
		}

		/// <summary>
		/// デバイスからビットデバイスかを確認する
		/// </summary>
		/// <param name="typ">デバイスのタイプ</param>
		/// <returns>true=ビットデバイス</returns>
		private static bool IsBitDev(int typ)
		{
			// Lists the bit-addressed devices, including T, C, CTH and CTC, whose contacts the
			// read path reads by bit mask; RemakeDeviceWord and AdjustWordDevice use it to decide
			// how to scale or align.
			return typ switch
			{
				KVDev.DEV_IDX_R or KVDev.DEV_IDX_B or KVDev.DEV_IDX_MR or KVDev.DEV_IDX_LR or KVDev.DEV_IDX_CR or KVDev.DEV_IDX_VB or KVDev.DEV_IDX_T or KVDev.DEV_IDX_C or KVDev.DEV_IDX_CTH or KVDev.DEV_IDX_CTC => true,
				_ => false,
			};
		}

		/// <summary>
		/// ビット単位アクセスでの書き込みデータ値が有効か確認する
		/// </summary>
		/// <param name="recv">受信データ</param>
		/// <param name="dat">戻り値：数値</param>
		/// <returns>戻り値：true=OK, false=NG</returns>
		private static bool CheckData1Info(string recv, out short dat)
		{
			// Exact "0" and "1" are taken directly; other spellings go through short.TryParse, so
			// " 1" or "+0" also pass, while "2" fails and dat is reset to 0.
			if (recv == "0")
			{
				dat = 0;
				return true;
			}
			else if (recv == "1")
			{
				dat = 1;
				return true;
			}
			if (short.TryParse(recv, out dat))
			{
				if ((dat == 0) || (dat == 1)) return true;
			}
			dat = 0;
			return false;
		}

		/// <summary>
		/// UTYPEアクセスでの書き込みデータ値が有効か確認し、値を取得する
		/// </summary>
		/// <param name="recv">受信データ</param>
		/// <param name="fHex">true=16進数</param>
		/// <param name="dat">戻り値：数値</param>
		/// <returns>戻り値：true=OK, false=NG</returns>
		private static bool CheckDataUInfo(string recv, bool fHex , out ushort dat)
		{
			if (fHex)
			{
				// HexNumber takes hex digits with surrounding white space but no sign or "0x"
				// prefix; "FFFF" gives 65535.
				return ushort.TryParse(recv, System.Globalization.NumberStyles.HexNumber, null, out dat);
			}
			return ushort.TryParse(recv, out dat);
		}

		/// <summary>
		/// STYPEアクセスでの書き込みデータ値が有効か確認し、値を取得する
		/// </summary>
		/// <param name="recv">受信データ</param>
		/// <param name="fHex">true=16進数</param>
		/// <param name="dat">戻り値：数値</param>
		/// <returns>戻り値：true=OK, false=NG</returns>
		private static bool CheckDataSInfo(string recv, bool fHex, out short dat)
		{
			if (fHex)
			{
				return short.TryParse(recv, System.Globalization.NumberStyles.HexNumber, null , out dat);
			}
			return short.TryParse(recv, out dat);
		}

		/// <summary>
		/// DTYPEアクセスでの書き込みデータ値(10進数に限る)が有効か確認し、値を取得する
		/// </summary>
		/// <param name="recv">受信データ</param>
		/// <param name="dat">戻り値：数値</param>
		/// <returns>戻り値：true=OK, false=NG</returns>
		private static bool CheckDataDInfo(string recv, out uint dat)
		{
			// Decimal only, range 0 to 4294967295.
			return uint.TryParse(recv, out dat);
		}

		/// <summary>
		/// LTYPEアクセスでの書き込みデータ値(10進数に限る)が有効か確認し、値を取得する
		/// </summary>
		/// <param name="recv">受信データ</param>
		/// <param name="dat">戻り値：数値</param>
		/// <returns>戻り値：true=OK, false=NG</returns>
		private static bool CheckDataLInfo(string recv, out int dat)
		{
			// Both handlers also use this to parse the point count.
			return int.TryParse(recv, out dat);
		}

		/// <summary>
		/// 拡張子のタイプに対して、値が合っているか
		/// </summary>
		/// <param name="recv">受信データ</param>
		/// <param name="suf">スーフィックス</param>
		/// <returns>true=OK</returns>
		private static bool CheckDataValue(string recv , int suf)
		{
			// Screens a write value against its suffix: B only 0 or 1, U 0 to 65535, S -32768 to
			// 32767, D the uint range, L the int range, and H as hex parsed into a short, where
			// "FFFF" is taken as -1.
			switch (suf)
			{
				case SUF_B:
					if (short.TryParse(recv, out short v0) == false) return false;
					if ((v0 == 0) || (v0 == 1)) return true;
					return false;
				case SUF_U:
					return ushort.TryParse(recv, out _);
				case SUF_S:
					return short.TryParse(recv, out _);
				case SUF_D:
					return uint.TryParse(recv, out _);
				case SUF_L:
					return int.TryParse(recv, out _);
				case SUF_H:
					return short.TryParse(recv, System.Globalization.NumberStyles.HexNumber, null, out _);
			}
			return false;
		}

		/// <summary>
		/// 読みだした値から符号付き数値データの返答文字列を作る
		/// </summary>
		/// <param name="dat">読みだした値</param>
		/// <returns>返答するデータの文字列(先頭に符号をつける)</returns>
		private static string MakeDataString(short dat)
		{
			if (dat < 0)
			{
				// D5 pads the digits to five, so -123 prints as "-00123" and 123 as "+00123";
				// every 16-bit value fits in five digits.
				return dat.ToString("D5");
			}
			else
			{
				return ("+" + dat.ToString("D5"));
			}
		}

		/// <summary>
		/// 読みだした値から数値データの返答文字列を作る
		/// </summary>
		/// <param name="dat">読みだした値</param>
		/// <returns>返答するデータの文字列</returns>
		private static string MakeDataString(ushort dat)
		{
			// Unsigned values carry no sign: 7 prints as "00007".
			return dat.ToString("D5");
		}

		/// <summary>
		/// 読みだした値から符号付き数値データの返答文字列を作る
		/// </summary>
		/// <param name="dat">読みだした値</param>
		/// <returns>返答するデータの文字列(先頭に符号をつける)</returns>
		private static string MakeDataString(int dat)
		{
			if (dat < 0)
			{
				// Ten digits cover the whole 32-bit range: -5 prints as "-0000000005" and 5 as
				// "+0000000005".
				return dat.ToString("D10");
			}
			else
			{
				return ("+" + dat.ToString("D10"));
			}
		}

		/// <summary>
		/// 読みだした値から数値データの返答文字列を作る
		/// </summary>
		/// <param name="dat">読みだした値</param>
		/// <returns>返答するデータの文字列</returns>
		private static string MakeDataString(uint dat)
		{
			return dat.ToString("D10");
		}

		/// <summary>
		/// 読みだした値からHEXの返答文字列を作る
		/// </summary>
		/// <param name="dat">読みだした値</param>
		/// <returns>返答するデータの文字列</returns>
		private static string MakeHexDataString(short dat)
		{
			// X8 pads to eight hex digits and the slice keeps the last four, so the reply is
			// always four digits; a short -1 formats as "0000FFFF" and yields "FFFF".
			string str = dat.ToString("X8");
			return str[4..];
		}

		/// <summary>
		/// 読みだした値からHEXの返答文字列を作る
		/// </summary>
		/// <param name="dat">読みだした値</param>
		/// <returns>返答するデータの文字列</returns>
		private static string MakeHexDataString(int dat)
		{
			// An int such as 0x12345 formats as "00012345" and is cut to "2345", keeping only the
			// low 16 bits.
			string str = dat.ToString("X8");
			return str[4..];
		}
		/// <summary>
		/// エラー返答を生成する
		/// </summary>
		/// <param name="errres">エラーの種類(0～6)</param>
		/// <param name="sdat">送信データ</param>
		/// <param name="slen">戻り値：送信データのバイト長</param>
		private static void MakeErrorResponse(int errres , ref byte[] sdat , out int slen)
		{
			// slen restarts at 0, so any partial read output already in sdat is overwritten and
			// the reply is only the four error bytes.
			slen = 0;
			// Codes outside 0 to 6 become 1, and the code is written as one digit, e.g. code 4
			// gives "E4" then CR LF.
			if ((errres > 6) || (errres < 0)) errres = 1;
			// エラー通知
			sdat[slen] = (byte)'E';
			sdat[slen + 1] = (byte)('0' + errres);
			sdat[slen + 2] = 0x0D;
			sdat[slen + 3] = 0x0A;
			slen += 4;
		}

		/// <summary>
		/// 利用可能なデバイスの情報を返す
		/// </summary>
		/// <returns>デバイス情報</returns>
		public override DeviceInformation[] GetAvailableDeviceInfo()
		{
			// ToArray returns a new array on each call, so callers cannot change _DevInfo through
			// it.
			return _DevInfo.ToArray();
		}

		/// <summary>
		/// デバイスを3パートに分ける
		/// </summary>
		/// <param name="Device">パートに分けたいデバイス番号</param>
		/// <param name="DevTyp">戻り値：デバイスタイプ番号</param>
		/// <param name="DevNum">戻り値：デバイス番号(10進数)</param>
		/// <param name="BitNum">戻り値：デバイスビット(数値:0～15, 無は-1)</param>
		/// <returns>戻り値：true=OK, false=NG</returns>
		public override bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum)
		{
			// A device passes only if KVDev can split it and its type index appears in _DevInfo;
			// when the type is not listed, false is returned with KVDev's out values left in
			// place.
			if (KVDev.SeparateDevice(Device, out DevTyp, out DevNum, out BitNum) == false)
			{
				return false;
			}
			
			// 設定できるデバイスの検索
			foreach (DeviceInformation d in _DevInfo)
			{
				if (d.Index == DevTyp)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// デバイスを再構築する
		/// </summary>
		/// <param name="Device">オフセット供する前のデバイス番号</param>
		/// <param name="Offset">オフセット(0で無し)</param>
		/// <returns>オフセット補正したデバイス</returns>
		public override string RemakeDevice(string Device, int Offset = 0)
		{
			// Returns an empty string when the device fails SeparateDevice; otherwise KVDev
			// rebuilds it from its parts with Offset applied.
			if (SeparateDevice(Device, out int DevTyp, out int DevNum, out int BitNum))
			{
				foreach (DeviceInformation d in _DevInfo)
				{
					if (d.Index == DevTyp)
					{
						return KVDev.RemakeDevice(DevTyp, DevNum, BitNum, Offset);
					}
				}
			}
			return "";
		}

		/// <summary>
		/// デバイスを再構築する
		/// </summary>
		/// <param name="Device">オフセット供する前のデバイス番号</param>
		/// <param name="Offset">1すると次のワードデバイス</param>
		/// <returns>オフセット補正したデバイス</returns>
		public override string RemakeDeviceWord(string Device, int Offset)
		{
			if (SeparateDevice(Device, out int DevTyp, out int DevNum, out int BitNum))
			{
				foreach (DeviceInformation d in _DevInfo)
				{
					if (d.Index == DevTyp)
					{
						// ワードデバイスか確認し、ビットデバイスの時だけ補正を入れる
						if (IsBitDev(DevTyp))
						{
							// On bit devices one word is 16 bits, so an Offset of 1 becomes 16
							// before rebuilding; word devices use Offset as given.
							Offset *= 16;
						}
						return KVDev.RemakeDevice(DevTyp, DevNum, BitNum, Offset);
					}
				}
			}
			return "";
		}

		/// <summary>
		/// デバイスを調整する
		/// </summary>
		/// <param name="Device">オフセット供する前のデバイス番号</param>
		/// <returns>調整したデバイス</returns>
		public override string AdjustWordDevice(string Device)
		{
			if (SeparateDevice(Device, out int DevTyp, out int DevNum, out int BitNum))
			{
				foreach (DeviceInformation d in _DevInfo)
				{
					if (d.Index == DevTyp)
					{
						// ワードデバイスか確認し、ビットデバイスの時だけ補正を入れる
						if (IsBitDev(DevTyp))
						{
							// Aligns a bit device to the start of its word: R, MR, LR and CR
							// numbers drop their last two decimal digits (1012 becomes 1000),
							// other bit devices clear the low four bits (0x1F becomes 0x10), and
							// word devices keep their number but drop the bit part via BitNum -1.
							if (DevTyp is KVDev.DEV_IDX_R or KVDev.DEV_IDX_MR or KVDev.DEV_IDX_LR or KVDev.DEV_IDX_CR)
							{
								DevNum = ((DevNum / 100) * 100);
							}
							else
							{
								DevNum = (DevNum & ~0xF);
							}
						}
						else
						{
							BitNum = -1;
						}
						return KVDev.RemakeDevice(DevTyp, DevNum, BitNum, 0);
					}
				}
			}
			return "";
		}

		/// <summary>
		/// 読み込みと書き込みを行うデバイスの見本
		/// </summary>
		/// <returns>見本のデバイス</returns>
		public override string GetDefaultDevice()
		{
			return "DM0";
		}

		/// <summary>
		/// メモリ番地を取得する
		/// </summary>
		/// <param name="Device">デバイス文字列</param>
		/// <param name="Offset">戻り値：オフセットアドレス</param>
		/// <param name="Mask">戻り値：マスク情報(ビット単位0～15、ワード単位-1)</param>
		/// <returns>true=正常, false=異常</returns>
		public override bool GetMemoryIndex(string Device, out long Offset, out int Mask)
		{
			// Unlike SeparateDevice, this delegates straight to KVDev without checking the type
			// against _DevInfo.
			return KVDev.GetMemoryIndex(Device, out Offset, out Mask);
		}
	}
}
