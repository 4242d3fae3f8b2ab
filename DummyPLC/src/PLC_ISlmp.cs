using System.Collections.Generic;

namespace DummyPLC
{
    /// <summary>
    /// 疑似 PLC クラス (三菱MCプロトコル ASCII,バイナリ形式)
    /// </summary>
    public class PLC_ISlmp : PLCImitation
    {
        #region コンストラクタ, 初期化メソッド

        /// <summary>
        /// 疑似 PLC クラスのコンストラクタ
        /// </summary>
        public PLC_ISlmp()
        {
            // 有効なデバイス情報を全てもってくる
            PLCImitation.DeviceInformation[] di = MCDev.GetAvailableDeviceInfo();

            // The list holds the device types this instance accepts. SeparateDevice, RemakeDevice,
            // RemakeDeviceWord and AdjustWordDevice reject any device whose type index is not
            // found here by comparing against DeviceInformation.Index.
            _DevInfo = new List<PLCImitation.DeviceInformation>();
            foreach (PLCImitation.DeviceInformation dit in di) {
                _DevInfo.Add(dit);
            }
        }

        #endregion

        #region publicフィールド (読出し専用プロパティ)

        /// <summary>
        /// PLCメーカー名
        /// </summary>
        public override int Vender { get { return 0; } }

        #endregion

        #region publicメソッド

        /// <summary>
        /// 受信データをチェックして応答データを返す
        /// </summary>
        /// <param name="rdat">受信データ</param>
        /// <param name="rlen">受信データの長さ</param>
        /// <param name="slen">[OUT]応答データの長さ</param>
        /// <param name="desc">[OUT]コマンド内容</param>
        /// <param name="fErr">エラー応答にするならTrue</param>
        /// <returns>応答データ</returns>
        public override byte[] CheckRecvData(byte[] rdat, int rlen, out int slen, out string desc, bool fErr)
        {
            // The fixed size is enough for the largest reply the count limits allow. For example,
            // 960 words in ASCII give 3840 data characters, and the longest ASCII header with
            // serial is 30 characters (4 + 8 + 10 routing + 4 length + 4 end code), for 3870 in
            // all. Callers must send only slen bytes of it.
            byte[] sdat = new byte[4096];
            int idx;
            // HEADER, COMMAND部チェック
            short endcode = 0, cmd, subcmd, serial = 0;

            // The out values start empty. Every reply builder resets slen to 0 and counts up, and
            // desc stays empty if the request fails before a handler sets it, for example on a bad
            // header or a malformed payload.
            slen = 0;
            desc = "";

            // The buffer is cut to the first rlen bytes so that HasData bounds checks use the
            // received length and not the size of the receive buffer. When rlen is negative or not
            // below rdat.Length, the buffer is used as it is.
            if (rlen >= 0 && rlen < rdat.Length) {
                byte[] buf = new byte[rlen];
                System.Array.Copy(rdat, buf, rlen);
                rdat = buf;
            }

            // A header that does not parse goes to the overload that writes fixed routing fields
            // instead of copying them from the request, because the request fields may be missing.
            // The serial is passed in so the reply can still carry it once _f4E was set.
            if (!CheckHeaderAndCommandData(ref rdat, rlen, out idx, out cmd, out subcmd, out endcode, out serial)) {
                MakeHeaderErrorData(endcode, serial, ref sdat, out slen);
                return sdat;
            }

            // Only sub-commands 2 and 3 get through, so the handlers see 2 for word units and 3
            // for bit units. Any other value gets an error reply that copies the routing fields
            // and command from the already-parsed request header.
            if (subcmd != 2 && subcmd != 3) {
                MakeHeaderErrorData(-16295, ref rdat, ref sdat, out slen);
                return sdat;
            }

            // idx now points just past the sub-command, where the command's own data starts. Each
            // handler reads onward from there and fills sdat, slen and desc through ref. An
            // unknown command is answered with the same error code as an unknown sub-command.
            switch (cmd) {
            case 0x0401:        // 一括読出し(ワード単位読出し\ビット単位読出し)
                CheckBlockReading(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                break;

            case 0x1401:        // 一括書込み(ワード単位書込み\ビット単位書込み)
                CheckBlockWriting(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                break;

            case 0x0403:        // ランダム読出し
                CheckRandomReading(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                break;

            case 0x1402:        // ランダム書込み
                CheckRandomWriting(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                break;

            default:
                MakeHeaderErrorData(-16295, ref rdat, ref sdat, out slen);
                break;
            }

            // The full 4096-byte buffer is returned on every path; only the first slen bytes form
            // the reply.
            return sdat;
        }

        /// <summary>
        /// 有効なデバイス情報を全て返す
        /// </summary>
        public override PLCImitation.DeviceInformation[] GetAvailableDeviceInfo()
        {
            // List.ToArray returns a new array, so callers cannot add to or remove from the device
            // list through the result.
            return _DevInfo.ToArray();
        }

        /// <summary>
        /// デバイス文字列からデバイスの種類と番号に分けて番号を10進数として返す
        /// </summary>
        /// <param name="Device">デバイス文字列</param>
        /// <param name="DevTyp">[OUT]デバイスのインデックス</param>
        /// <param name="DevNum">[OUT]番号部分</param>
        /// <param name="BitNum">[OUT]ビット No</param>
        /// <returns>成功するとTrue</returns>
        public override bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum)
        {
            // Success needs two things: MCDev must parse the string, and the parsed type must be
            // one of the types in _DevInfo. A string MCDev understands but whose type is missing
            // from the list returns false, with the out values as MCDev set them.
            if (MCDev.SeparateDevice(Device, out DevTyp, out DevNum, out BitNum)) {
                // 有効なデバイスか?
                foreach (PLCImitation.DeviceInformation dt in _DevInfo) {
                    if (dt.Index == DevTyp) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// デバイス文字列のデバイスの種類と番号を結合して、デバイス文字列を作成する
        /// </summary>
        /// <param name="Device">デバイス文字列</param>
        /// <param name="Offset">オフセット値</param>
        /// <returns>作成されたデバイス文字列、失敗すると ""</returns>
        public override string RemakeDevice(string Device, int Offset = 0)
        {
            int DevTyp;
            int DevNum;
            int BitNum;

            // SeparateDevice has already checked membership in _DevInfo, so the loop finds a match
            // whenever this branch is taken. The offset is passed through to MCDev unchanged, in
            // the device's own units.
            if (SeparateDevice(Device, out DevTyp, out DevNum, out BitNum)) {
                foreach (PLCImitation.DeviceInformation dt in _DevInfo) {
                    if (dt.Index == DevTyp) {
                        return MCDev.RemakeDevice(DevTyp, DevNum, BitNum, Offset);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Offset 値もワード単位として再生成する
        /// </summary>
        /// <param name="Device">デバイス文字列</param>
        /// <param name="Offset">オフセット値(ワード単位)</param>
        /// <returns>再生成されたデバイス文字列</returns>
        public override string RemakeDeviceWord(string Device, int Offset)
        {
            int DevTyp;
            int DevNum;
            int BitNum;

            if (SeparateDevice(Device, out DevTyp, out DevNum, out BitNum)) {
                foreach (PLCImitation.DeviceInformation dt in _DevInfo) {
                    if (dt.Index == DevTyp) {
                        // For bit devices the word offset is turned into bit points, because a
                        // word spans 16 points. For example, an offset of 2 is passed as 32. Word
                        // devices keep the offset as given.
                        if (IsBitDev(DevTyp)) {
                            Offset *= 16;
                        }

                        return MCDev.RemakeDevice(DevTyp, DevNum, BitNum, Offset);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// デバイス文字列をワード単位で調整して、デバイス文字列を再生成する
        /// </summary>
        /// <param name="Device">デバイス文字列</param>
        /// <returns>調整されたデバイス文字列、失敗すると ""</returns>
        public override string AdjustWordDevice(string Device)
        {
            int DevTyp;
            int DevNum;
            int BitNum;

            if (SeparateDevice(Device, out DevTyp, out DevNum, out BitNum)) {
                foreach (PLCImitation.DeviceInformation dt in _DevInfo) {
                    if (dt.Index == DevTyp) {
                        if (IsBitDev(DevTyp)) {
                            // Clearing the low four bits moves a bit device down to the start of
                            // its 16-point word, for example device number 37 becomes 32 and 0x1F
                            // becomes 0x10.
                            DevNum &= ~0xF;   // 16 bit
                        }
                        else {
                            // Word devices drop any bit number so the rebuilt string names the
                            // whole word.
                            BitNum = -1;    // ワードアドレスにビットは、ありえない
                        }

                        return MCDev.RemakeDevice(DevTyp, DevNum, BitNum, 0);  // 再生成
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// デフォルトのデバイス文字列を返す
        /// </summary>
        public override string GetDefaultDevice() { return "D0"; }

        /// <summary>
        /// デバイス文字列からメモリのオフセット値とビットマスク値を求める
        /// </summary>
        /// <param name="Device">デバイス文字列</param>
        /// <param name="Offset">[OUT]メモリのオフセット</param>
        /// <param name="Mask">[OUT]ビットマスク値, int.MaxValue の場合は、全ビット有効</param>
        /// <returns>正しく計算できれば、Trueを返す</returns>
        public override bool GetMemoryIndex(string Device, out long Offset, out int Mask)
        {
            // Unlike SeparateDevice, this goes straight to MCDev without checking the type against
            // _DevInfo.
            return MCDev.GetMemoryIndex(Device, out Offset, out Mask);
        }

        #endregion

        #region privateメソッド

        /// <summary>
        /// ブロック一括読み出し
        /// </summary>
        /// <param name="subcmd">サブコマンド</param>
        /// <param name="rdat">受信データ</param>
        /// <param name="idx">受信データのインデックス</param>
        /// <param name="sdat">応答データ</param>
        /// <param name="slen">応答データの長さ</param>
        /// <param name="desc">コマンドの説明</param>
        /// <param name="fErr">エラー応答にするならTrue</param>
        void CheckBlockReading(short subcmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            bool fBit;

            // Of the values CheckRecvData lets through, 3 selects bit units and 2 selects word
            // units.
            if (subcmd == 1 || subcmd == 3) {
                fBit = true;
            }
            else {
                fBit = false;   // word unit
            }

            int i, j;
            string dev;
            int devidx, devnum;

            // The device entry comes before the point count in the request. CheckDeviceInfo
            // advances idx past it, by 12 characters in ASCII or 6 bytes in binary.
            if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum)) {
                MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                return;
            }

            short dnum;
            // The point count is a two-unit field (4 hex characters or 2 bytes) read into a short,
            // so an ASCII count of FFFF parses as -1 and fails the dnum < 1 test below.
            if (!CheckData2Info(ref rdat, ref idx, out dnum)) {
                MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);
                return;
            }

            // The limits are 960 points for word units, 3584 for bit units in ASCII and 7168 for
            // bit units in binary. They match the reply sizes: 3584 ASCII bits take one character
            // each, and 7168 binary bits pack into 3584 bytes.
            if (dnum < 1 ||
                    (!fBit && (dnum > 960)) ||           // No of device points wrong (word)
                    ((fBit && IsAscii && dnum > 3584)) ||   // No of device points wrong (bit ascii)
                    ((fBit && !IsAscii && dnum > 7168))) {    // No of device points wrong (bit binary)
                MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);
                return;
            }

            // LTS, LTC, LSTS, LSTC and LZ cannot be block-read. LTN and LSTN must be read as whole
            // devices of 4 points, and LCN as whole devices of 2 points.
            if (devidx == MCDev.DEV_IDX_LTS || devidx == MCDev.DEV_IDX_LTC ||
                devidx == MCDev.DEV_IDX_LSTS || devidx == MCDev.DEV_IDX_LSTC ||
                devidx == MCDev.DEV_IDX_LZ ||
                (devidx == MCDev.DEV_IDX_LTN && dnum % 4 != 0) ||
                (devidx == MCDev.DEV_IDX_LSTN && dnum % 4 != 0) ||
                (devidx == MCDev.DEV_IDX_LCN && dnum % 2 != 0)) {
                MakeHeaderErrorData(-16292, ref rdat, ref sdat, out slen);
                return;
            }

            // The description is set before the remaining checks, so replies for a bit-unit
            // request on a word device or a forced error still carry a description.
            desc = "ブロック読出: " + dev + ", " + dnum.ToString() + "点";
            if (fBit) {
                desc += "(ビット単位)";
                // Bit-unit access to a word device is refused here. This check comes after the
                // LTN, LSTN and LCN count checks, so those devices reach it only with counts that
                // already passed.
                if (IsWordDev(devidx)) {
                    MakeHeaderErrorData(-16292, ref rdat, ref sdat, out slen);
                    return;
                }
            }
            else {
                desc += "(ワード単位)";
            }

            // fErr forces an error reply only after the request has fully passed validation, so a
            // forced error never hides a real request fault and never touches memory.
            if (fErr) {
                MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                return;
            }

            short reslen;

            // LTN and LSTN are read as whole devices of 4 points each: a 32-bit current value plus
            // a status word built from the matching LTC/LSTC and LTS/LSTS bits.
            if (devidx == MCDev.DEV_IDX_LTN || devidx == MCDev.DEV_IDX_LSTN) {
                long offs_dv, offs_ts, offs_tc;
                int mask_ts, mask_tc;
                int dmyMask;
                int i4v, tsv, tcv, dv;
                string hex;

                // The contact and coil flags come from the LTC/LTS (LSTN: LSTC/LSTS) bits at the
                // same device number. Their masks advance one bit per device and wrap to the next
                // memory word, 4 bytes on, at 65536.
                if (!MCDev.CheckDeviceNumber(devidx, (devnum + dnum / 4) - 1)
                    || !MCDev.GetMemoryIndex(dev, out offs_dv, out dmyMask)
                    || !MCDev.GetMemoryIndex((devidx == MCDev.DEV_IDX_LTN ? "LTC" : "LSTC") + devnum.ToString(), out offs_tc, out mask_tc)
                    || !MCDev.GetMemoryIndex((devidx == MCDev.DEV_IDX_LTN ? "LTS" : "LSTS") + devnum.ToString(), out offs_ts, out mask_ts)) {
                    // This is reached when the last of the dnum/4 devices is out of range, for
                    // example LTN10 with dnum 8 must have LTN11, or when one of the three memory
                    // lookups fails.
                    MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                    return;
                }

                if (IsAscii) {
                    // Each device sends 16 characters, so dnum 8 (two devices) gives 32 data
                    // characters and reslen 36, with the 4 extra for the end code.
                    reslen = (short)(dnum * 4 + 4);
                    MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
                    // The earlier dnum % 4 check makes dnum/4 exact, so no partial device is left
                    // over.
                    for (i = 0; i < dnum / 4; i++) {
                        dv = PLCMemory.ReadMemoryINT32L(Index, offs_dv);
                        // 8 hex digits for the 32-bit value, low word first as in binary, then
                        // the status as 4 digits and 4 zero characters. That is 16 characters per
                        // device, or 4 per point, which matches reslen = dnum*4 + 4.
                        hex = dv.ToString("X8");
                        // Example: a value of 0x00012345 formats as 00012345 and is sent as
                        // 23450001.
                        hex = hex.Substring(4) + hex.Substring(0, 4);   // 下位ワードを先に送る
                        for (j = 0; j < hex.Length; j++) {
                            sdat[slen + j] = (byte)hex[j];
                        }
                        slen += 8;
                        offs_dv += 4;
                        // Only the flag bit for this device survives the mask, so tcv and tsv are
                        // either 0 or that single bit.
                        tcv = PLCMemory.ReadMemoryINT16(Index, offs_tc) & mask_tc;
                        tsv = PLCMemory.ReadMemoryINT16(Index, offs_ts) & mask_ts;

                        // dv is reused to build the status: bit 0 is set when the LTC/LSTC bit is
                        // set, and bit 1 when the LTS/LSTS bit is set.
                        dv = 0;
                        if (tcv != 0) {
                            dv |= 1;
                        }
                        if (tsv != 0) {
                            dv |= 2;
                        }
                        // With only the LTC/LSTC bit set the status is 1, sent as 00010000.
                        hex = dv.ToString("X4") + "0000";
                        for (j = 0; j < hex.Length; j++) {
                            sdat[slen + j] = (byte)hex[j];
                        }
                        slen += 8;

                        // The flag masks advance in step with the device number. A mask of 0x8000
                        // shifts to 65536, so it restarts at 1 in the next 4-byte slot.
                        mask_tc <<= 1;
                        if (mask_tc >= 65536) {
                            mask_tc = 1;
                            offs_tc += 4;
                        }
                        mask_ts <<= 1;
                        if (mask_ts >= 65536) {
                            mask_ts = 1;
                            offs_ts += 4;
                        }
                    }
                    return;
                }

                // Each device takes 8 bytes (4 for the value, 4 for the status), which is 2 per
                // point. So dnum 8 gives 16 data bytes and reslen 18.
                reslen = (short)(dnum * 2 + 2);
                MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
                for (i = 0; i < dnum / 4; i++) {
                    i4v = PLCMemory.ReadMemoryINT32L(Index, offs_dv);
                    // The 32-bit value goes out as 4 bytes, and the status follows as another 4
                    // bytes.
                    CopyMemory(ref sdat, slen, i4v, 4);
                    slen += 4;
                    offs_dv += 4;
                    tcv = PLCMemory.ReadMemoryINT16(Index, offs_tc) & mask_tc;
                    tsv = PLCMemory.ReadMemoryINT16(Index, offs_ts) & mask_ts;
                    i4v = 0;
                    if (tcv != 0) {
                        i4v |= 1;
                    }
                    if (tsv != 0) {
                        i4v |= 2;
                    }
                    // Only the low two bits of the status can be set. The upper bytes are zero,
                    // matching the 4 zero characters of the ASCII form.
                    CopyMemory(ref sdat, slen, i4v, 4);
                    slen += 4;

                    mask_tc <<= 1;
                    if (mask_tc >= 65536) {
                        mask_tc = 1;
                        offs_tc += 4;
                    }
                    mask_ts <<= 1;
                    if (mask_ts >= 65536) {
                        mask_ts = 1;
                        offs_ts += 4;
                    }
                }
                return;
            }
            else if (devidx == MCDev.DEV_IDX_LCN) {
                long offset;
                int mask;
                int i4v;
                string hex;
                // LCN is read as whole 2-point devices, so the last device touched is devnum +
                // dnum/2 - 1. For example, LCN0 with dnum 4 checks LCN1.
                if (!MCDev.CheckDeviceNumber(devidx, devnum + dnum / 2 - 1) ||
                    !MCDev.GetMemoryIndex(dev, out offset, out mask)) {
                    MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                    return;
                }

                if (IsAscii) {
                    // Each 32-bit LCN device sends 8 characters, which is 4 per point, so dnum 4
                    // gives 16 data characters and reslen 20.
                    reslen = (short)(dnum * 4 + 4);
                    MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
                    for (i = 0; i < dnum / 2; i++) {
                        // mask is reused here to hold the value just read, not a bit mask.
                        mask = PLCMemory.ReadMemoryINT32L(Index, offset);
                        hex = mask.ToString("X8");
                        hex = hex.Substring(4) + hex.Substring(0, 4);   // 下位ワードを先に送る
                        for (j = 0; j < hex.Length; j++) {
                            sdat[slen + j] = (byte)hex[j];
                        }
                        slen += 8;
                        offset += 4;
                    }
                    return;
                }

                // Each LCN device takes 4 bytes, which is 2 per point, so dnum 4 gives 8 data
                // bytes and reslen 10.
                reslen = (short)(dnum * 2 + 2);
                MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
                for (i = 0; i < dnum / 2; i++) {
                    i4v = PLCMemory.ReadMemoryINT32L(Index, offset);
                    CopyMemory(ref sdat, slen, i4v, 4);
                    slen += 4;
                    offset += 4;
                }
                return;
            }

            long ofs;
            int msk;

            // Word units: for a bit device, each requested word packs 16 consecutive points; for a
            // word device, each is one stored word.
            if (!fBit) {
                if (IsBitDev(devidx)) {
                    // A word of a bit device covers 16 points, so the last point is devnum +
                    // dnum*16 - 1. For example, M100 with dnum 2 checks M131.
                    if (!MCDev.CheckDeviceNumber(devidx, (devnum + dnum * 16) - 1) ||
                        !MCDev.GetMemoryIndex(dev, out ofs, out msk)) {
                        MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                        return;
                    }

                    int bv;
                    int data;
                    int work;
                    string hex, resstr;

                    if (IsAscii) {
                        reslen = (short)(dnum * 4 + 4);
                        MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
                        // Each word is built from 16 points, starting at whatever bit the first
                        // device's mask selects, with the first point in bit 0 of the result.
                        for (i = 0; i < dnum; i++) {
                            bv = 0;

                            data = PLCMemory.ReadMemoryINT16(Index, ofs);
                            work = 1;
                            for (j = 0; j < 16; j++) {
                                if ((data & msk) != 0) {
                                    bv |= work;
                                }

                                // When the mask passes bit 15, reading continues at bit 0 of the
                                // next 4-byte slot. So a start at bit 8 takes 8 points from one
                                // slot and 8 from the next.
                                msk <<= 1;
                                if (msk >= 65536) {
                                    msk = 1;
                                    ofs += 4;
                                    data = PLCMemory.ReadMemoryINT16(Index, ofs);
                                }
                                work <<= 1;
                            }

                            // X8 followed by the last four digits leaves the 16-bit word as four
                            // hex digits, for example 0x00A5 becomes 00A5.
                            hex = bv.ToString("X8");
                            resstr = hex.Substring(4, hex.Length - 4);

                            for (j = 0; j < resstr.Length; j++) {
                                sdat[slen + j] = (byte)resstr[j];
                            }
                            slen += 4;
                        }
                        return;
                    }

                    // The binary reply takes 2 bytes per word, so dnum 3 gives reslen 8.
                    reslen = (short)(dnum * 2 + 2);
                    MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
                    for (i = 0; i < dnum; i++) {
                        bv = 0;

                        data = PLCMemory.ReadMemoryINT16(Index, ofs);
                        work = 1;
                        for (j = 0; j < 16; j++) {
                            if ((data & msk) != 0) {
                                bv |= work;
                            }

                            msk <<= 1;
                            if (msk >= 65536) {
                                msk = 1;
                                ofs += 4;
                                data = PLCMemory.ReadMemoryINT16(Index, ofs);
                            }
                            work <<= 1;
                        }

                        // Only the low 2 bytes of bv are copied; the loop never sets a bit above
                        // 15.
                        CopyMemory(ref sdat, slen, bv, 2);
                        slen += 2;
                    }
                    return;
                }
                else {
                    // For a word device each point is one word, so the last device touched is
                    // devnum + dnum - 1.
                    if (!MCDev.CheckDeviceNumber(devidx, (devnum + dnum) - 1) ||
                        !MCDev.GetMemoryIndex(dev, out ofs, out msk)) {
                        MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                        return;
                    }

                    string hex, resstr;

                    if (IsAscii) {
                        reslen = (short)(dnum * 4 + 4);
                        MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
                        for (i = 0; i < dnum; i++) {
                            // msk is reused to hold the word value. Each word takes one 4-byte
                            // step in memory, hence the += 4 below.
                            msk = PLCMemory.ReadMemoryINT16(Index, ofs);
                            hex = msk.ToString("X8");
                            resstr = hex.Substring(4, hex.Length - 4);
                            for (j = 0; j < resstr.Length; j++) {
                                sdat[slen + j] = (byte)resstr[j];
                            }
                            slen += 4;
                            // The next word starts 4 bytes on, even though only 16 bits of each
                            // slot are sent.
                            ofs += 4;
                        }
                        return;
                    }
                    reslen = (short)(dnum * 2 + 2);
                    MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
                    for (i = 0; i < dnum; i++) {
                        msk = PLCMemory.ReadMemoryINT16(Index, ofs);
                        CopyMemory(ref sdat, slen, msk, 2);
                        slen += 2;
                        ofs += 4;
                    }
                    return;
                }
            }

            // Bit units on a bit device: one point per requested point, so the last device touched
            // is devnum + dnum - 1.
            if (!MCDev.CheckDeviceNumber(devidx, (devnum + dnum) - 1) ||
                !MCDev.GetMemoryIndex(dev, out ofs, out msk)) {
                MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                return;
            }

            int rdata;
            if (IsAscii) {
                // ASCII bit replies take one character per point, so dnum 5 gives reslen 9.
                reslen = (short)(dnum + 4);
                MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
                // The current 16-bit slot is read once and read again only when the mask moves
                // into the next slot.
                rdata = PLCMemory.ReadMemoryINT16(Index, ofs);
                for (i = 0; i < dnum; i++) {
                    if ((rdata & msk) != 0) {
                        // One byte is written per point: 0x31 when the point is set and 0x30 when
                        // it is clear.
                        sdat[slen] = 0x31;
                    }
                    else {
                        sdat[slen] = 0x30;
                    }
                    slen++;

                    msk <<= 1;
                    if (msk >= 65536) {
                        msk = 1;
                        ofs += 4;
                        rdata = PLCMemory.ReadMemoryINT16(Index, ofs);
                    }
                }
                return;
            }

            // Binary bit replies pack two points per byte, so dnum 3 needs (3+1)/2 = 2 bytes, and
            // reslen is 4 including the end code.
            reslen = (short)((dnum + 1) / 2 + 2);
            MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);
            rdata = PLCMemory.ReadMemoryINT16(Index, ofs);
            for (i = 0; i < dnum; i++) {
                // An even point starts a new byte, which sets or clears the 0x10 position. The
                // following odd point ORs 0x01 into the same byte and only then moves slen on.
                if (i % 2 == 0) {
                    if ((rdata & msk) != 0) {
                        sdat[slen] = 0x10;
                    }
                    else {
                        sdat[slen] = 0;
                    }
                }
                else {
                    if ((rdata & msk) != 0) {
                        sdat[slen] |= 0x01;
                    }
                    slen++;
                }

                msk <<= 1;
                if (msk >= 65536) {
                    msk = 1;
                    ofs += 4;
                    rdata = PLCMemory.ReadMemoryINT16(Index, ofs);
                }
            }
            // With an odd count the last byte holds only its even point and was never counted by
            // the loop, so it is counted here. For example, dnum 3 ends with slen covering 2
            // bytes.
            if (dnum % 2 != 0) {
                slen++;
            }

            return;
        }

        /// <summary>
        /// ブロック一括書込み
        /// </summary>
        /// <param name="subCmd">サブコマンド</param>
        /// <param name="rdat">受信データ</param>
        /// <param name="idx">受信データのインデックス</param>
        /// <param name="sdat">応答データ</param>
        /// <param name="slen">応答データの長さ</param>
        /// <param name="desc">コマンドの説明</param>
        /// <param name="fErr">エラー応答にするならTrue</param>
        void CheckBlockWriting(short subCmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            bool fBit;

            if (subCmd == 1 || subCmd == 3) {
                fBit = true;
            }
            else {
                fBit = false;   // word unit
            }

            int i, j;
            string dev;
            int devidx, devnum;

            // Parsing follows the same order as block read: device entry, then point count, then
            // the data to write.
            if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum)) {
                MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);    // Device name unavailable
                return;
            }

            short dnum;
            if (!CheckData2Info(ref rdat, ref idx, out dnum)) {
                MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);   // data acquisition failed
                return;
            }

            // The same point limits as block read apply, here to the data the request carries
            // rather than to the reply.
            if (dnum < 1 ||
                    (!fBit && (dnum > 960)) ||           // No of device points wrong (word)
                    ((fBit && IsAscii && dnum > 3584)) ||   // No of device points wrong (bit ascii)
                    ((fBit && !IsAscii && dnum > 7168))) {    // No of device points wrong (bit binary)
                MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                return;
            }

            // Writes refuse LTS to LSTN and LZ outright, including LTN and LSTN, which can be read.
            // LCN needs an even count.
            if (devidx == MCDev.DEV_IDX_LTS || devidx == MCDev.DEV_IDX_LTC || devidx == MCDev.DEV_IDX_LTN || devidx == MCDev.DEV_IDX_LSTS ||
                devidx == MCDev.DEV_IDX_LSTC || devidx == MCDev.DEV_IDX_LSTN || devidx == MCDev.DEV_IDX_LZ ||
                (devidx == MCDev.DEV_IDX_LCN && dnum % 2 != 0)) {
                MakeHeaderErrorData(-16292, ref rdat, ref sdat, out slen);
                return;
            }

            // All data is parsed into dv before any memory is written, so a malformed payload
            // fails with nothing changed. At that point desc is still empty, because it is set
            // only after parsing.
            List<short> dv = new List<short>();

            if (!fBit) {
                // ワード単位の時
                for (i = 0; i < dnum; i++) {
                    short sv;

                    // Each word value is a two-unit field: 4 hex characters in ASCII or 2 bytes in
                    // binary.
                    if (!CheckData2Info(ref rdat, ref idx, out sv)) {
                        MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);   // data acquisition failed
                        return;
                    }

                    dv.Add(sv);
                }
            }
            else {
                // ビット単位の時
                if (IsAscii) {
                    for (i = 0; i < dnum; i++) {
                        // ASCII bit data is one byte per point, and only 0x30 (clear) or 0x31
                        // (set) is accepted.
                        if (!HasData(rdat, idx, 1) || (rdat[idx] != 0x30 && rdat[idx] != 0x31)) {
                            MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);   // data acquisition failed
                            return;
                        }

                        if (rdat[idx] == 0x30) {
                            dv.Add(0);
                        }
                        else {
                            dv.Add(1);
                        }

                        idx++;
                    }
                }
                else {
                    for (i = 0; i < dnum; i++) {
                        // Binary bit data packs two points per byte in the 0x10 and 0x01
                        // positions. Masking with 0xEE refuses any other bit, so 0x11 is accepted
                        // and 0x12 is refused.
                        if (!HasData(rdat, idx, 1) || (rdat[idx] & 0xEE) != 0) {
                            MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);   // data acquisition failed
                            return;
                        }

                        // The even point is read from the 0x10 position and the odd point from the
                        // 0x01 position of the same byte, and idx moves on only after the odd
                        // point. With an odd count, the last byte is read for its even point and
                        // idx stays on it.
                        if (i % 2 == 0) {
                            if ((rdat[idx] & 0x10) != 0) {
                                dv.Add(1);
                            }
                            else {
                                dv.Add(0);
                            }
                        }
                        else {
                            if ((rdat[idx] & 0x01) != 0) {
                                dv.Add(1);
                            }
                            else {
                                dv.Add(0);
                            }

                            idx++;
                        }
                    }
                }
            }

            // The description is set only after the payload parsed, so a bit-unit write to a word
            // device still carries it when refused.
            desc = "ブロック書込: " + dev + ", " + dnum.ToString() + "点";
            if (fBit) {
                desc += "(ビット単位)";
                // Bit-unit writes to word devices are refused only here, after the whole payload
                // was parsed.
                if (IsWordDev(devidx)) {
                    MakeHeaderErrorData(-16292, ref rdat, ref sdat, out slen);
                    return;
                }
            }
            else {
                desc += "(ワード単位)";
            }

            // A forced error returns before any write, so memory is left as it was.
            if (fErr) {
                MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                return;
            }

            long ofs;
            int msk;

            // LCN is written as 32-bit devices, and the even count checked earlier guarantees that
            // dv[i + 1] exists for every pair.
            if (devidx == MCDev.DEV_IDX_LCN) {
                int i4v;
                // Each LCN device takes two words, so the last device touched is devnum + dnum/2 -
                // 1.
                if (!MCDev.CheckDeviceNumber(devidx, devnum + dnum / 2 - 1)
                    || !MCDev.GetMemoryIndex(dev, out ofs, out msk)) {
                    MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                    return;
                }

                // Two consecutive 16-bit values form one 32-bit value, low word first in both
                // ASCII and binary.
                if (IsAscii) {
                    // The ASCII and binary paths here do the same work; the framing only mattered
                    // while parsing dv.
                    for (i = 0; i < dnum; i += 2) {
                        i4v = CommonLib.DataConvert.Word2DoubleWord(dv[i], dv[i + 1]);
                        PLCMemory.WriteMemoryL(Index, ofs, i4v);
                        ofs += 4;
                    }
                }
                else {
                    for (i = 0; i < dnum; i += 2) {
                        i4v = CommonLib.DataConvert.Word2DoubleWord(dv[i], dv[i + 1]);
                        PLCMemory.WriteMemoryL(Index, ofs, i4v);
                        ofs += 4;
                    }
                }
            }
            else if (!fBit) {
                // ワード単位
                if (IsBitDev(devidx)) {
                    // ビットデバイスをワードで指定時
                    if (!MCDev.CheckDeviceNumber(devidx, (devnum + dnum * 16) - 1)
                        || !MCDev.GetMemoryIndex(dev, out ofs, out msk)) {
                        MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                        return;
                    }

                    int data;
                    int work;
                    int outData;

                    // Writing packs 16 points per word into 16-bit slots with read-modify-write,
                    // so points outside the written range keep their values. The first slot is
                    // read before the loop.
                    outData = PLCMemory.ReadMemoryINT16(Index, ofs);
                    // Bit j of each word goes to the point at the current mask, with the mask
                    // moving one point per bit.
                    for (i = 0; i < dnum; i++) {
                        data = dv[i];
                        work = 1;
                        for (j = 0; j < 16; j++) {
                            if ((data & work) != 0) {
                                outData |= msk;
                            }
                            else {
                                outData &= ~msk;
                            }

                            // When the mask passes bit 15, the finished slot is written back and
                            // the next slot is read, so its untouched points are kept.
                            msk <<= 1;
                            if (msk >= 65536) {
                                PLCMemory.WriteMemoryL(Index, ofs, outData & 0xFFFF);
                                msk = 1;
                                ofs += 4;
                                outData = PLCMemory.ReadMemoryINT16(Index, ofs);
                            }
                            work <<= 1;
                        }

                        // A word that did not end on a slot boundary leaves a partly changed slot,
                        // which is written here. For example, a start at bit 5 writes its first
                        // slot after 11 points and the second after the remaining 5. When the word
                        // ends exactly on a boundary, msk is 1 and the wrap already wrote it.
                        if (msk != 1) {
                            PLCMemory.WriteMemoryL(Index, ofs, outData & 0xFFFF);
                        }
                    }
                }
                else {
                    if (!MCDev.CheckDeviceNumber(devidx, (devnum + dnum) - 1)
                        || !MCDev.GetMemoryIndex(dev, out ofs, out msk)) {
                        MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                        return;
                    }

                    // Word devices take the parsed values as one array of dnum shorts starting at
                    // the device's offset.
                    PLCMemory.WriteMemory(Index, ofs, dv.ToArray(), dnum);
                }
            }
            else {
                // ビット単位
                int outData;
                if (!MCDev.CheckDeviceNumber(devidx, (devnum + dnum) - 1)
                    || !MCDev.GetMemoryIndex(dev, out ofs, out msk)) {
                    MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                    return;
                }

                // Each point is a separate read-modify-write of its 16-bit slot, so the other bits
                // in the slot keep their values.
                for (i = 0; i < dnum; i++) {
                    outData = PLCMemory.ReadMemoryINT16(Index, ofs);
                    if (dv[i] != 0) {
                        outData |= msk;
                    }
                    else {
                        outData &= ~msk;
                    }
                    PLCMemory.WriteMemoryL(Index, ofs, outData & 0xFFFF);

                    msk <<= 1;
                    if (msk >= 65536) {
                        msk = 1;
                        ofs += 4;
                    }
                }
            }

            // A successful write replies with the end code only: 4 characters in ASCII or 2 bytes
            // in binary, which is the length given here.
            if (IsAscii) {
                MakeHeaderData(ref rdat, 4, 0, ref sdat, out slen);
            }
            else {
                MakeHeaderData(ref rdat, 2, 0, ref sdat, out slen);
            }

            return;
        }

        /// <summary>
        /// ランダム読出し
        /// </summary>
        /// <param name="subCmd">サブコマンド</param>
        /// <param name="rdat">受信データ</param>
        /// <param name="idx">受信データのインデックス</param>
        /// <param name="sdat">応答データ</param>
        /// <param name="slen">応答データの長さ</param>
        /// <param name="desc">コマンドの説明</param>
        /// <param name="fErr">エラー応答にするならTrue</param>
        void CheckRandomReading(short subCmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            int datanum, i;
            short wnum, lnum;

            // The word-entry count and the double-word-entry count are one-unit fields (2 hex
            // characters or 1 byte), read in that order.
            if (!CheckData1Info(ref rdat, ref idx, out wnum)) {
                MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);
                return;
            }

            if (!CheckData1Info(ref rdat, ref idx, out lnum)) {
                MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);
                return;
            }

            // Example: 3 word entries and 2 double-word entries give 5. At least one entry and at
            // most 96 in total are allowed.
            datanum = wnum + lnum;  // ワード単位指定数 + ダブルワード(ロング)単位指定数
            // Both counts come from one-unit fields that cannot parse to a negative value, so the
            // range check on their sum is what limits them.
            if (datanum < 1 || wnum < 0 || lnum < 0 || datanum > 96) {  // 点数が無茶
                MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);
                return;
            }

            string dev;
            int devidx, devnum;
            List<int> wtyp = new List<int>();
            List<int> wnums = new List<int>();
            List<string> wdev = new List<string>();
            List<int> ltyp = new List<int>();
            List<int> lnums = new List<int>();
            List<string> ldev = new List<string>();

            // All word entries come first in the request, followed by all double-word entries.
            // Each entry is a device specification with no data.
            for (i = 0; i < wnum; i++) {
                // ワード単位デバイス
                if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum)) {
                    MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                    return;
                }

                // A word entry covers 16 points of a bit device, so devnum + 15 must be valid, or
                // one word of a word device. For example, M100 checks M115.
                if (IsBitDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 15) ||
                    IsWordDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum)) {
                    MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                    return;
                }

                // Devices LTS to LZ cannot be word entries.
                if (devidx == MCDev.DEV_IDX_LTS || devidx == MCDev.DEV_IDX_LTC || devidx == MCDev.DEV_IDX_LTN || devidx == MCDev.DEV_IDX_LSTS ||
                    devidx == MCDev.DEV_IDX_LSTC || devidx == MCDev.DEV_IDX_LSTN || devidx == MCDev.DEV_IDX_LCS || devidx == MCDev.DEV_IDX_LCC ||
                    devidx == MCDev.DEV_IDX_LCN || devidx == MCDev.DEV_IDX_LZ ||
                    (IsBitDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 15) ||
                    (IsWordDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum)))) {
                    MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                    return;
                }

                // The three lists stay parallel: index i in each belongs to the same word entry
                // and is used again when building the reply.
                wtyp.Add(devidx);
                wnums.Add(devnum);
                wdev.Add(dev);
            }

            // Double-word entries follow the word entries in the same request.
            for (i = 0; i < lnum; i++) {
                // ロング(ダブルワード)単位デバイス
                if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum)) {
                    MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                    return;
                }

                // A double-word entry covers 32 points of a bit device (devnum + 31) or two words
                // of a word device (devnum + 1). For example, D10 checks D11.
                if (IsBitDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 31) ||
                    IsWordDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 1)) {
                    MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                    return;
                }

                // For double-word entries only LTS, LTC, LSTS, LSTC, LCS and LCC are refused. LTN,
                // LSTN, LCN and LZ are read below as single 32-bit values.
                if (devidx == MCDev.DEV_IDX_LTS || devidx == MCDev.DEV_IDX_LTC || devidx == MCDev.DEV_IDX_LSTS ||
                    devidx == MCDev.DEV_IDX_LSTC || devidx == MCDev.DEV_IDX_LCS || devidx == MCDev.DEV_IDX_LCC ||
                    (IsBitDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 31) ||
                    (IsWordDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 1)))) {
                    MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                    return;
                }

                // These parallel lists are read back together in the reply loops.
                ltyp.Add(devidx);
                lnums.Add(devnum);
                ldev.Add(dev);
            }

            // Because the total is at least 1, whichever count is nonzero has an entry at index 0.
            // When lnum is 0, wdev[0] exists; when wnum is 0, ldev[0] exists.
            if (lnum == 0) {
                desc = "ランダム読出: " + wdev[0] + ", " + wnum.ToString() + "点(ワード)";
            }
            else if (wnum == 0) {
                desc = "ランダム読出: " + ldev[0] + ", " + lnum.ToString() + "点(ダブルワード)";
            }
            else {
                desc = "ランダム読出: " + wdev[0] + "/" + ldev[0] + ", " + wnum.ToString() + "/" + lnum.ToString() + "点(ワード/ダブル)";
            }

            // As in the other handlers, a forced error comes only after every entry has been
            // checked.
            if (fErr) {
                MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                return;
            }

            long offset;
            int work, bv, data;
            string hex, resstr;
            short reslen;

            if (IsAscii) {
                // Each word entry sends 4 characters and each double-word entry sends 8. For
                // example, 2 words and 1 double word give 16 data characters and reslen 20.
                reslen = (short)(wnum * 4 + lnum * 8 + 4);
                MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);

                for (i = 0; i < wnum; i++) {
                    // ワード単位デバイス
                    MCDev.GetMemoryIndex(wdev[i], out offset, out work);

                    // The return value of GetMemoryIndex is not checked here. work starts as the
                    // bit mask it returned and is then shifted across the 16 points of this entry.
                    if (IsBitDev(wtyp[i])) {
                        bv = 0x00000000;
                        int bit = 1;
                        data = PLCMemory.ReadMemoryINT16(Index, offset);
                        for (int j = 0; j < 16; j++) {
                            if ((data & work) != 0) {
                                bv |= bit;
                            }

                            work <<= 1;
                            if (work >= 65536) {
                                work = 1;
                                offset += 4;
                                data = PLCMemory.ReadMemoryINT16(Index, offset);
                            }
                            bit <<= 1;
                        }

                        // The last four of the eight hex digits are the 16-bit word, for example
                        // 00001234 gives 1234.
                        hex = bv.ToString("X8");
                        resstr = hex.Substring(4, hex.Length - 4);
                    }
                    else {
                        // A word device sends its stored 16-bit value, formatted the same way as
                        // the bit case.
                        hex = PLCMemory.ReadMemoryINT16(Index, offset).ToString("X8");
                        resstr = hex.Substring(4, hex.Length - 4);
                    }

                    // devidx is no longer needed for device lookups here and serves as the
                    // character counter.
                    for (devidx = 0; devidx < resstr.Length; devidx++) {
                        sdat[slen + devidx] = (byte)resstr[devidx];
                    }
                    slen += 4;
                }

                for (i = 0; i < lnum; i++) {
                    // ロング(ダブルワード)単位デバイス
                    MCDev.GetMemoryIndex(ldev[i], out offset, out work);

                    // LTN, LSTN, LCN and LZ are read as one 32-bit value from their offset. Their
                    // 8 hex digits go out in the order ToString gives, with no word swap.
                    if (ltyp[i] == MCDev.DEV_IDX_LTN || ltyp[i] == MCDev.DEV_IDX_LSTN || ltyp[i] == MCDev.DEV_IDX_LCN || ltyp[i] == MCDev.DEV_IDX_LZ) {
                        resstr = PLCMemory.ReadMemoryINT32L(Index, offset).ToString("X8");
                    }
                    else if (IsBitDev(ltyp[i])) {
                        bv = 0x00000000;
                        int bit = 1;
                        data = PLCMemory.ReadMemoryINT16(Index, offset);
                        // 32 points can span up to three 16-bit slots. For example, a start at bit
                        // 5 takes 11 points, then 16, then 5.
                        for (int j = 0; j < 32; j++) {
                            if ((data & work) != 0) {
                                bv |= bit;
                            }

                            work <<= 1;
                            if (work >= 65536) {
                                work = 1;
                                offset += 4;
                                data = PLCMemory.ReadMemoryINT16(Index, offset);
                            }
                            bit <<= 1;
                        }

                        // All eight digits are sent, with point 0 in the lowest bit of the value.
                        resstr = bv.ToString("X8");
                    }
                    else {
                        // Other word devices are read as a 32-bit value starting at the entry's
                        // offset.
                        resstr = PLCMemory.ReadMemoryINT32(Index, offset).ToString("X8");
                    }

                    for (devidx = 0; devidx < resstr.Length; devidx++) {
                        sdat[slen + devidx] = (byte)resstr[devidx];
                    }
                    slen += 8;
                }
                return;
            }

            // In binary, each word entry takes 2 bytes and each double word 4. For example, 2
            // words and 1 double word give reslen 10.
            reslen = (short)(wnum * 2 + lnum * 4 + 2);
            MakeHeaderData(ref rdat, reslen, 0, ref sdat, out slen);

            for (i = 0; i < wnum; i++) {
                // ワード単位デバイス
                MCDev.GetMemoryIndex(wdev[i], out offset, out work);
                int outData;

                // The same 16-point gathering as the ASCII path, with bv as the output bit and
                // outData as the word being built.
                if (IsBitDev(wtyp[i])) {
                    data = PLCMemory.ReadMemoryINT16(Index, offset);
                    outData = 0x0000;
                    bv = 1;
                    for (int j = 0; j < 16; j++) {
                        if ((data & work) != 0) {
                            outData |= bv;
                        }

                        work <<= 1;
                        if (work >= 65536) {
                            work = 1;
                            offset += 4;
                            data = PLCMemory.ReadMemoryINT16(Index, offset);
                        }
                        bv <<= 1;
                    }
                }
                else {
                    outData = PLCMemory.ReadMemoryINT16(Index, offset);
                }

                // Only the low 2 bytes of the built word are sent.
                CopyMemory(ref sdat, slen, outData, 2);
                slen += 2;
            }

            for (i = 0; i < lnum; i++) {
                // ロング(ダブルワード)単位デバイス
                MCDev.GetMemoryIndex(ldev[i], out offset, out work);
                int outData;

                // The same four 32-bit device types are read whole here as in the ASCII path.
                if (ltyp[i] == MCDev.DEV_IDX_LTN || ltyp[i] == MCDev.DEV_IDX_LSTN || ltyp[i] == MCDev.DEV_IDX_LCN || ltyp[i] == MCDev.DEV_IDX_LZ) {
                    outData = PLCMemory.ReadMemoryINT32L(Index, offset);
                }
                else if (IsBitDev(ltyp[i])) {
                    data = PLCMemory.ReadMemoryINT16(Index, offset);
                    outData = 0;
                    bv = 1;
                    for (int j = 0; j < 32; j++) {
                        if ((data & work) != 0) {
                            outData |= bv;
                        }

                        work <<= 1;
                        if (work >= 65536) {
                            work = 1;
                            offset += 4;
                            data = PLCMemory.ReadMemoryINT16(Index, offset);
                        }
                        bv <<= 1;
                    }
                }
                else {
                    outData = PLCMemory.ReadMemoryINT32(Index, offset);
                }

                // Each double-word entry adds 4 bytes.
                CopyMemory(ref sdat, slen, outData, 4);
                slen += 4;
            }
        }

        /// <summary>
        /// ランダム書込み
        /// </summary>
        /// <param name="subCmd">サブコマンド</param>
        /// <param name="rdat">受信データ</param>
        /// <param name="idx">受信データのインデックス</param>
        /// <param name="sdat">応答データ</param>
        /// <param name="slen">応答データの長さ</param>
        /// <param name="desc">コマンドの説明</param>
        /// <param name="fErr">エラー応答にするならTrue</param>
        void CheckRandomWriting(short subCmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            bool fBit;

            // 2 selects word and double-word entries, and 3 selects single-bit entries. The two
            // modes have different request layouts.
            if (subCmd == 1 || subCmd == 3) {
                fBit = true;
            }
            else {
                fBit = false;   // word unit
            }

            int i, j;

            if (!fBit) {
                short wnum, lnum;
                // In word mode the request gives the number of word entries, then the number of
                // double-word entries, each as a one-unit field.
                if (!CheckData1Info(ref rdat, ref idx, out wnum)) {
                    MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);
                    return;
                }

                if (!CheckData1Info(ref rdat, ref idx, out lnum)) {
                    MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);
                    return;
                }

                // The counts are weighted, 12 per word entry and 14 per double-word entry, up to
                // 960. With lnum 0 the largest accepted wnum is 80, and no entry at all gives 0.
                int datanum = wnum * 12 + lnum * 14;
                if (datanum < 1 || wnum < 0 || lnum < 0 || datanum > 960) { // 点数が無茶
                    MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);
                    return;
                }

                string dev;
                int devidx, devnum;
                List<int> wtyp = new List<int>();
                List<int> wnums = new List<int>();
                List<string> wdev = new List<string>();
                List<short> wdat = new List<short>();
                List<int> ltyp = new List<int>();
                List<int> lnums = new List<int>();
                List<string> ldev = new List<string>();
                List<int> ldat = new List<int>();

                // Each word entry is a device specification followed directly by its two-unit
                // value, so entries and values are interleaved.
                for (i = 0; i < wnum; i++) {
                    if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum)) {
                        MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);    // Device name unavailable
                        return;
                    }

                    // The range rules match random read: 16 points from a bit device or one word
                    // from a word device.
                    if (IsBitDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 15) ||
                        IsWordDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum)) {
                        MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                        return;
                    }

                    // Devices LTS to LZ are refused as word entries. The range part repeats the
                    // check just made, so that check's -16303 always wins for out-of-range
                    // entries.
                    if (devidx == MCDev.DEV_IDX_LTS || devidx == MCDev.DEV_IDX_LTC || devidx == MCDev.DEV_IDX_LTN || devidx == MCDev.DEV_IDX_LSTS ||
                        devidx == MCDev.DEV_IDX_LSTC || devidx == MCDev.DEV_IDX_LSTN || devidx == MCDev.DEV_IDX_LCS || devidx == MCDev.DEV_IDX_LCC ||
                        devidx == MCDev.DEV_IDX_LCN || devidx == MCDev.DEV_IDX_LZ ||
                        (IsBitDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 15) ||
                        (IsWordDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum)))) {
                        MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                        return;
                    }

                    short sv;
                    // Each word entry's value is parsed right after its device, before the next
                    // entry.
                    if (!CheckData2Info(ref rdat, ref idx, out sv)) {
                        MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);
                        return;
                    }

                    // These parallel lists keep device type, number, name and value together by
                    // index for the write loops.
                    wtyp.Add(devidx);
                    wnums.Add(devnum);
                    wdev.Add(dev);
                    wdat.Add(sv);
                }

                // Double-word entries follow; each is a device specification and then a four-unit
                // value (8 hex characters or 4 bytes).
                for (i = 0; i < lnum; i++) {
                    if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum)) {
                        MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);    // Device name unavailable
                        return;
                    }

                    // A double-word entry covers 32 points of a bit device or two words of a word
                    // device.
                    if (IsBitDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 31) ||
                        IsWordDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 1)) {
                        MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                        return;
                    }

                    // As in random read, only LTS, LTC, LSTS, LSTC, LCS and LCC are refused here.
                    // LTN, LSTN, LCN and LZ are written as 32-bit values below.
                    if (devidx == MCDev.DEV_IDX_LTS || devidx == MCDev.DEV_IDX_LTC || devidx == MCDev.DEV_IDX_LSTS ||
                        devidx == MCDev.DEV_IDX_LSTC || devidx == MCDev.DEV_IDX_LCS || devidx == MCDev.DEV_IDX_LCC ||
                        (IsBitDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 31) ||
                        (IsWordDev(devidx) && !MCDev.CheckDeviceNumber(devidx, devnum + 1)))) {
                        MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                        return;
                    }

                    int lv;
                    // An ASCII value of FFFFFFFF parses to -1, so every 32-bit pattern can be
                    // written.
                    if (!CheckData4Info(ref rdat, ref idx, out lv)) {
                        MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);    // data acquisition failed
                        return;
                    }

                    ltyp.Add(devidx);
                    lnums.Add(devnum);
                    ldev.Add(dev);
                    ldat.Add(lv);
                }

                // The description picks index 0 of whichever list the counts show is nonempty; at
                // least one entry is guaranteed.
                if (lnum == 0) {
                    desc = "ランダム書込: " + wdev[0] + ", " + wnum.ToString() + "点(ワード)";
                }
                else if (wnum == 0) {
                    desc = "ランダム書込: " + ldev[0] + ", " + lnum.ToString() + "点(ダブルワード)";
                }
                else {
                    desc = "ランダム書込: " + wdev[0] + "/" + ldev[0] + ", " + wnum.ToString() + "/" + lnum.ToString() + "点(ワード/ダブル)";
                }

                // All entries were parsed and checked before this point, so a forced error leaves
                // memory unchanged.
                if (fErr) {
                    MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                    return;
                }

                long offset;
                int work, bv;

                // ワード単位デバイス
                for (i = 0; i < wnum; i++) {
                    MCDev.GetMemoryIndex(wdev[i], out offset, out work);

                    // The same 16-point read-modify-write as block write: bit j of the value sets
                    // or clears the point at the current mask.
                    if (IsBitDev(wtyp[i])) {
                        bv = PLCMemory.ReadMemoryINT16(Index, offset);
                        int data = wdat[i];
                        int val = 1;
                        for (j = 0; j < 16; j++) {
                            if ((data & val) != 0) {
                                bv |= work;
                            }
                            else {
                                bv &= ~work;
                            }

                            work <<= 1;
                            if (work >= 65536) {
                                PLCMemory.WriteMemoryL(Index, offset, bv & 0xFFFF);
                                work = 1;
                                offset += 4;
                                bv = PLCMemory.ReadMemoryINT16(Index, offset);
                            }
                            val <<= 1;
                        }

                        // A word that did not end on a slot boundary leaves a partly updated slot,
                        // which is written here; one that ended on a boundary was already written
                        // at the wrap.
                        if (work != 1) {
                            PLCMemory.WriteMemoryL(Index, offset, bv & 0xFFFF);
                        }
                    }
                    else {
                        // A word device gets the 16-bit value written directly at its offset.
                        PLCMemory.WriteMemory(Index, offset, wdat[i]);
                    }
                }

                // ロング(ダブルワード)単位デバイス
                for (i = 0; i < lnum; i++) {
                    MCDev.GetMemoryIndex(ldev[i], out offset, out work);

                    // These four device types take the 32-bit value in one write at their offset.
                    if (ltyp[i] == MCDev.DEV_IDX_LTN || ltyp[i] == MCDev.DEV_IDX_LSTN || ltyp[i] == MCDev.DEV_IDX_LCN || ltyp[i] == MCDev.DEV_IDX_LZ) {
                        PLCMemory.WriteMemoryL(Index, offset, ldat[i]);
                    }
                    else if (IsBitDev(ltyp[i])) {
                        // 32 points are spread over up to three slots, with a write-back at each
                        // wrap and one after the loop for a partial last slot.
                        int data = ldat[i];
                        int val = 1;
                        bv = PLCMemory.ReadMemoryINT16(Index, offset);
                        for (j = 0; j < 32; j++) {
                            if ((data & val) != 0) {
                                bv |= work;
                            }
                            else {
                                bv &= ~work;
                            }

                            work <<= 1;
                            if (work >= 65536) {
                                PLCMemory.WriteMemoryL(Index, offset, bv & 0xFFFF);
                                work = 1;
                                offset += 4;
                                bv = PLCMemory.ReadMemoryINT16(Index, offset);
                            }
                            val <<= 1;
                        }

                        if (work != 1) {
                            PLCMemory.WriteMemoryL(Index, offset, bv & 0xFFFF);
                        }
                    }
                    else {
                        // Other word devices take the 32-bit value at their offset.
                        PLCMemory.WriteMemory(Index, offset, ldat[i]);
                    }
                }
            }
            else {
                // ビット
                short bnum;
                // In bit mode a single one-unit count comes first, followed by that many entries,
                // each a device and a value.
                if (!CheckData1Info(ref rdat, ref idx, out bnum)) {
                    MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);    // data acquisition failed
                    return;
                }

                // At least 1 and at most 94 bit entries are accepted.
                if (bnum < 1 || bnum > 94) {    // 点数が無茶
                    MakeHeaderErrorData(-16303, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                    return;
                }

                List<int> devtyp = new List<int>();
                List<int> devnum = new List<int>();
                List<string> devname = new List<string>();
                List<short> data = new List<short>();

                for (i = 0; i < bnum; i++) {
                    string dev;
                    int devidx, devno;
                    if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devno)) {
                        MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);    // Device name unavailable
                        return;
                    }

                    // Only bit devices whose own number is in range are accepted. A word device
                    // here gets the same error code as an unknown device.
                    if (!IsBitDev(devidx) ||
                        !MCDev.CheckDeviceNumber(devidx, devno)) {
                        MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);    // No of device points or device No. wrong
                        return;
                    }

                    short sv;
                    // Each bit entry carries a two-unit value (4 characters or 2 bytes). Any
                    // nonzero value sets the bit.
                    if (!CheckData2Info(ref rdat, ref idx, out sv)) {
                        MakeHeaderErrorData(-16203, ref rdat, ref sdat, out slen);    // data acquisition failed
                        return;
                    }

                    // These parallel lists keep each bit entry's type, number, name and value
                    // together for the write loop.
                    devtyp.Add(devidx);
                    devnum.Add(devno);
                    devname.Add(dev);
                    data.Add(sv);
                }

                // devname[0] exists because bnum is at least 1.
                desc = "ランダム書込: " + devname[0] + ", " + bnum.ToString() + "点(ビット)";

                if (fErr) {
                    MakeHeaderErrorData(-16293, ref rdat, ref sdat, out slen);
                    return;
                }

                // Each entry is a read-modify-write of one bit in its 16-bit slot, so several
                // entries in the same slot each see the writes made before them.
                for (i = 0; i < bnum; i++) {
                    long offset;
                    int bf;
                    MCDev.GetMemoryIndex(devname[i], out offset, out bf);
                    int rdata = PLCMemory.ReadMemoryINT16(Index, offset);
                    if (data[i] != 0) {
                        rdata |= bf;
                    }
                    else {
                        rdata &= ~bf;
                    }
                    PLCMemory.WriteMemoryL(Index, offset, rdata & 0xFFFF);
                }
            }

            // 書込み応答はエンドコードのみ
            MakeHeaderData(ref rdat, (short)(IsAscii ? 4 : 2), 0, ref sdat, out slen);
        }

        /// <summary>
        /// HEADER, COMMAND部チェック
        /// </summary>
        /// <param name="rdat">受信データ</param>
        /// <param name="rlen">受信データの長さ</param>
        /// <param name="idx">[OUT]受信データのインデックス</param>
        /// <param name="cmd">[OUT]コマンド</param>
        /// <param name="subcmd">[OUT]サブコマンド</param>
        /// <param name="endcode">[OUT]エンドコード</param>
        /// <param name="serial">[OUT]リクエスト追番</param>
        /// <returns>正常ならTrue</returns>
        bool CheckHeaderAndCommandData(ref byte[] rdat, int rlen, out int idx, out short cmd, out short subcmd, out short endcode, out short serial)
        {
            // _f4E is cleared at the start of every parse, so a request that fails before its
            // subheader is recognised gets an error reply without a serial, whatever the previous
            // request was.
            idx = 0;
            endcode = 0;
            cmd = 0;
            subcmd = 0;
            serial = 0;
            _f4E = false;

            if (IsAscii) {
                short i;
                int j;
                // The subheader takes 4 characters. A shorter request cannot be answered with its
                // routing fields, so it gets the fixed-field error reply.
                if (!HasData(rdat, idx, 4)) {
                    endcode = -16287;  // 要求データに異常あり
                    return false;
                }
                string s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]) + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3]);
                // Only the two subheaders are accepted; 5400 means a serial number and 4 fixed
                // characters follow before the routing fields.
                if (s != "5000" && s != "5400") {
                    endcode = 0x0050;  // サブヘッダ異常
                    return false;
                }

                idx += 4;

                // _f4E is set only after the serial parses, so a serial that does not parse is
                // reported in the form without a serial.
                if (s == "5400") {
                    if (!HasData(rdat, idx, 4)) {
                        endcode = -16287;  // 要求データに異常あり
                        return false;
                    }
                    s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]) + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3]);
                    if (!short.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out i)) {
                        endcode = -16203;  // データ取得失敗
                        return false;
                    }
                    _f4E = true;
                    serial = i;
                    idx += 8;   // 追番の後の固定値 0000 を読み飛ばす
                }

                // The routing fields and the length field take 14 characters: 2 + 2 + 4 + 2 for
                // routing and 4 for the length.
                if (!HasData(rdat, idx, 14)) {
                    endcode = -16287;  // 要求データに異常あり
                    return false;
                }

                s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]);        // 接続先局番号
                if (!int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out j)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }

                // Each routing field is parsed as hex and checked against its accepted range
                // before idx moves on, so the first bad field decides the error code.
                if (j < 0 || j > 0xF0) {
                    endcode = -16193;  // 要求データが異常
                    return false;
                }
                idx += 2;

                s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]);        // 要求先ユニットI/Oアドレス
                if (!int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out j)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }

                // Values from 0x01 to 0x78 are accepted, and 0xFF is also allowed.
                if (j < 0x1 || j > 0x78) {
                    if (j != 0xFF) {
                        endcode = -16193;  // 要求データが異常
                        return false;
                    }
                }
                idx += 2;

                s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]) + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3]);  // 要求元ネットワーク番号
                if (!int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out j)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }

                // Values up to 0x2FF are accepted, along with the five listed values above that
                // range.
                if (j < 0 || j > 0x2FF) {
                    if (j != 0x3FF && j != 0x3E0 && j != 0x3E1 && j != 0x3E2 && j != 0x3E3) {
                        endcode = -16193;  // 要求データが異常
                        return false;
                    }
                }
                idx += 4;

                s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]);        // 要求元ステーション番号
                if (!int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out j)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }

                // Values from 0 to 0x1F are accepted.
                if (j < 0 || j > 0x1F) {
                    endcode = -16193;  // 要求データが異常
                    return false;
                }
                idx += 2;

                // The length field is parsed here and checked against rlen in the next step.
                s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]) + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3]);
                if (!int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out j)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }

                // The length field counts everything after itself. Without a serial the field
                // starts at idx 14, so rlen must equal 18 + j. With a serial and its 0000 it starts
                // at 22, so rlen must equal 26 + j.
                if (j + idx + 4 != rlen) {
                    endcode = -16287;  // 要求データに異常あり
                    return false;
                }
                idx += 4;

                // The timer, command and sub-command take 4 characters each, 12 in all.
                if (!HasData(rdat, idx, 12)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }

                // The timer value is parsed only so that non-hex characters are refused; it is not
                // used afterwards.
                s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]) + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3]);  // 要求モニタタイマ
                if (!int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out j)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }
                idx += 4;

                // The command and sub-command parse as hex shorts, so for example 0401 becomes
                // 0x0401, the value CheckRecvData switches on.
                s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]) + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3]);  // コマンド
                if (!short.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out cmd)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }
                idx += 4;

                s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]) + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3]);  // サブコマンド
                if (!short.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out subcmd)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }
                idx += 4;
            }
            else {
                // The binary subheader is 2 bytes: 0x50 or 0x54, followed by 0x00.
                if (!HasData(rdat, idx, 2)) {
                    endcode = -16287;  // 要求データに異常あり
                    return false;
                }
                if ((rdat[idx] != 0x50 && rdat[idx] != 0x54) ||
                    rdat[idx + 1] != 0x00) {
                    endcode = 0x0050;  // サブヘッダ異常
                    return false;
                }
                idx += 2;

                short i;
                int j;
                // Only a 0x54 subheader has a 2-byte serial and 2 fixed bytes, hence idx += 4
                // after the serial is read.
                if (rdat[idx - 2] == 0x54) {
                    if (!HasData(rdat, idx, 2)) {
                        endcode = -16287;  // 要求データに異常あり
                        return false;
                    }
                    _f4E = true;
                    CopyMemory(out serial, rdat, idx);
                    idx += 4;   // 追番の後の固定値 0000 を読み飛ばす
                }

                // The routing fields and the length take 7 bytes: 1 + 1 + 2 + 1 for routing and 2
                // for the length.
                if (!HasData(rdat, idx, 7)) {
                    endcode = -16287;  // 要求データに異常あり
                    return false;
                }

                // A single byte cannot be negative, so only the upper bound matters here.
                j = rdat[idx];        // 接続先局番号
                if (j < 0 || j > 0xF0) {
                    endcode = -16193;  // 要求データが異常
                    return false;
                }
                idx++;

                j = rdat[idx];        // 要求先ユニットI/Oアドレス
                if (j < 0x1 || j > 0x78) {
                    if (j != 0xFF) {
                        endcode = -16193;  // 要求データが異常
                        return false;
                    }
                }
                idx++;

                // The network number is read as a 2-byte short and accepts the same values as in
                // the ASCII form.
                CopyMemory(out i, rdat, idx);      // 要求元ネットワーク番号
                if (i < 0 || i > 0x2FF) {
                    if (i != 0x3FF && i != 0x3E0 && i != 0x3E1 && i != 0x3E2 && i != 0x3E3) {
                        endcode = -16193;  // 要求データが異常
                        return false;
                    }
                }
                idx += 2;

                j = rdat[idx];        // 要求元ステーション番号
                if (j < 0 || j > 0x1F) {
                    endcode = -16193;  // 要求データが異常
                    return false;
                }
                idx++;

                CopyMemory(out i, rdat, idx);
                // Same rule as the ASCII form: the length counts the bytes after the length field.
                // Without a serial it sits at idx 7, so rlen = 9 + i. With a serial and its 0000 it
                // sits at 11, so rlen = 13 + i.
                if (i + idx + 2 != rlen) {
                    endcode = -16287;  // 要求データに異常あり
                    return false;
                }
                idx += 2;

                // The timer, command and sub-command take 2 bytes each, 6 in all.
                if (!HasData(rdat, idx, 6)) {
                    endcode = -16203;  // データ取得失敗
                    return false;
                }

                // The 2-byte timer is skipped without being read.
                idx += 2;
                CopyMemory(out cmd, rdat, idx);  // コマンド
                idx += 2;
                CopyMemory(out subcmd, rdat, idx);  // サブコマンド
                idx += 2;
            }
            // On success idx points at the first byte of the command data, and the out values hold
            // the parsed command and sub-command.
            return true;
        }

        /// <summary>
        /// デバイスコード, デバイス番号チェック
        /// </summary>
        /// <param name="rdat">受信データ</param>
        /// <param name="idx">受信データのインデックス</param>
        /// <param name="dev">[OUT]デバイス名文字列</param>
        /// <param name="devidx">[OUT]デバイスのインデックス</param>
        /// <param name="devnum">[OUT]デバイス番号</param>
        /// <returns>デバイス確認できればTrue</returns>
        bool CheckDeviceInfo(ref byte[] rdat, ref int idx, out string dev, out int devidx, out int devnum)
        {
            // The out values start as "no device": an empty name and index -1.
            dev = "";
            devidx = -1;
            devnum = 0;

            // A device entry is 12 characters in ASCII (4 for the code, 8 for the number) or 6
            // bytes in binary. idx is advanced only after this check passes.
            if (!HasData(rdat, idx, IsAscii ? 12 : 6)) {
                return false;
            }

            if (IsAscii) {
                // The device code is matched as exactly 4 characters, so shorter codes must be
                // padded, with either asterisks or spaces as listed below.
                string s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1])
                    + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3]);    // デバイスコード
                idx += 4;

                // The 8-character number is parsed in hex or decimal depending on the device type
                // chosen by the code.
                string n = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1])
                        + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3])
                        + ((char)rdat[idx + 4]) + ((char)rdat[idx + 5])
                        + ((char)rdat[idx + 6]) + ((char)rdat[idx + 7]);  // デバイス番号
                idx += 8;

                try {
                    int x;
                    // The name built here, such as D100, is what the handlers later pass to
                    // MCDev.GetMemoryIndex. Each code accepts both padding forms, and hex devices
                    // print their number in hex.
                    switch (s) {
                    case "SM**":
                    case "SM  ":
                        x = int.Parse(n);
                        dev = "SM" + x.ToString();
                        devidx = MCDev.DEV_IDX_SM;
                        break;

                    case "SD**":
                    case "SD  ":
                        x = int.Parse(n);
                        dev = "SD" + x.ToString();
                        devidx = MCDev.DEV_IDX_SD;
                        break;

                    case "X***":
                    case "X   ":
                        // Example: X*** with 0000001A gives 26, so dev becomes X1A.
                        x = int.Parse(n, System.Globalization.NumberStyles.HexNumber);
                        dev = "X" + x.ToString("X");
                        devidx = MCDev.DEV_IDX_X;
                        break;

                    case "Y***":
                    case "Y   ":
                        x = int.Parse(n, System.Globalization.NumberStyles.HexNumber);
                        dev = "Y" + x.ToString("X");
                        devidx = MCDev.DEV_IDX_Y;
                        break;

                    case "M***":
                    case "M   ":
                        // Example: M*** with 00000100 gives 100, so dev becomes M100.
                        x = int.Parse(n);
                        dev = "M" + x.ToString();
                        devidx = MCDev.DEV_IDX_M;
                        break;

                    case "L***":
                    case "L   ":
                        x = int.Parse(n);
                        dev = "L" + x.ToString();
                        devidx = MCDev.DEV_IDX_L;
                        break;

                    case "F***":
                    case "F   ":
                        x = int.Parse(n);
                        dev = "F" + x.ToString();
                        devidx = MCDev.DEV_IDX_F;
                        break;

                    case "V***":
                    case "V   ":
                        x = int.Parse(n);
                        dev = "V" + x.ToString();
                        devidx = MCDev.DEV_IDX_V;
                        break;

                    case "B***":
                    case "B   ":
                        x = int.Parse(n, System.Globalization.NumberStyles.HexNumber);
                        dev = "B" + x.ToString("X");
                        devidx = MCDev.DEV_IDX_B;
                        break;

                    case "D***":
                    case "D   ":
                        x = int.Parse(n);
                        dev = "D" + x.ToString();
                        devidx = MCDev.DEV_IDX_D;
                        break;

                    case "W***":
                    case "W   ":
                        x = int.Parse(n, System.Globalization.NumberStyles.HexNumber);
                        dev = "W" + x.ToString("X");
                        devidx = MCDev.DEV_IDX_W;
                        break;

                    case "TS**":
                    case "TS  ":
                        x = int.Parse(n);
                        dev = "TS" + x.ToString();
                        devidx = MCDev.DEV_IDX_TS;
                        break;

                    case "TC**":
                    case "TC  ":
                        x = int.Parse(n);
                        dev = "TC" + x.ToString();
                        devidx = MCDev.DEV_IDX_TC;
                        break;

                    case "TN**":
                    case "TN  ":
                        x = int.Parse(n);
                        dev = "TN" + x.ToString();
                        devidx = MCDev.DEV_IDX_TN;
                        break;

                    case "STS*":
                    case "STS ":
                        x = int.Parse(n);
                        // The code STS is stored under the name SS, just as STC becomes SC and STN
                        // becomes SN below.
                        dev = "SS" + x.ToString();
                        devidx = MCDev.DEV_IDX_SS;
                        break;

                    case "STC*":
                    case "STC ":
                        x = int.Parse(n);
                        dev = "SC" + x.ToString();
                        devidx = MCDev.DEV_IDX_SC;
                        break;

                    case "STN*":
                    case "STN ":
                        x = int.Parse(n);
                        dev = "SN" + x.ToString();
                        devidx = MCDev.DEV_IDX_SN;
                        break;

                    case "CS**":
                    case "CS  ":
                        x = int.Parse(n);
                        dev = "CS" + x.ToString();
                        devidx = MCDev.DEV_IDX_CS;
                        break;

                    case "CC**":
                    case "CC  ":
                        x = int.Parse(n);
                        dev = "CC" + x.ToString();
                        devidx = MCDev.DEV_IDX_CC;
                        break;

                    case "CN**":
                    case "CN  ":
                        x = int.Parse(n);
                        dev = "CN" + x.ToString();
                        devidx = MCDev.DEV_IDX_CN;
                        break;

                    case "SB**":
                    case "SB  ":
                        x = int.Parse(n, System.Globalization.NumberStyles.HexNumber);
                        dev = "SB" + x.ToString("X");
                        devidx = MCDev.DEV_IDX_SB;
                        break;

                    case "SW**":
                    case "SW  ":
                        x = int.Parse(n, System.Globalization.NumberStyles.HexNumber);
                        dev = "SW" + x.ToString("X");
                        devidx = MCDev.DEV_IDX_SW;
                        break;

                    case "S***":
                    case "S   ":
                        x = int.Parse(n);
                        dev = "S" + x.ToString();
                        devidx = MCDev.DEV_IDX_S;
                        break;

                    case "DX**":
                    case "DX  ":
                        x = int.Parse(n, System.Globalization.NumberStyles.HexNumber);
                        dev = "DX" + x.ToString("X");
                        devidx = MCDev.DEV_IDX_DX;
                        break;

                    case "DY**":
                    case "DY  ":
                        x = int.Parse(n, System.Globalization.NumberStyles.HexNumber);
                        dev = "DY" + x.ToString("X");
                        devidx = MCDev.DEV_IDX_DY;
                        break;

                    case "Z***":
                    case "Z   ":
                        x = int.Parse(n);
                        dev = "Z" + x.ToString();
                        devidx = MCDev.DEV_IDX_Z;
                        break;

                    case "R***":
                    case "R   ":
                        x = int.Parse(n);
                        dev = "R" + x.ToString();
                        devidx = MCDev.DEV_IDX_R;
                        break;

                    case "ZR**":
                    case "ZR  ":
                        x = int.Parse(n, System.Globalization.NumberStyles.HexNumber);
                        dev = "ZR" + x.ToString();
                        devidx = MCDev.DEV_IDX_ZR;
                        break;

                    case "LTS*":
                    case "LTS ":
                        x = int.Parse(n);
                        dev = "LTS" + x.ToString();
                        devidx = MCDev.DEV_IDX_LTS;
                        break;

                    case "LTC*":
                    case "LTC ":
                        x = int.Parse(n);
                        dev = "LTC" + x.ToString();
                        devidx = MCDev.DEV_IDX_LTC;
                        break;

                    case "LTN*":
                    case "LTN ":
                        x = int.Parse(n);
                        dev = "LTN" + x.ToString();
                        devidx = MCDev.DEV_IDX_LTN;
                        break;

                    // LSTS, LSTC and LSTN fill all 4 characters, so each has only one spelling.
                    case "LSTS":
                        x = int.Parse(n);
                        dev = "LSTS" + x.ToString();
                        devidx = MCDev.DEV_IDX_LSTS;
                        break;

                    case "LSTC":
                        x = int.Parse(n);
                        dev = "LSTC" + x.ToString();
                        devidx = MCDev.DEV_IDX_LSTC;
                        break;

                    case "LSTN":
                        x = int.Parse(n);
                        dev = "LSTN" + x.ToString();
                        devidx = MCDev.DEV_IDX_LSTN;
                        break;

                    case "LCS*":
                    case "LCS ":
                        x = int.Parse(n);
                        dev = "LCS" + x.ToString();
                        devidx = MCDev.DEV_IDX_LCS;
                        break;

                    case "LCC*":
                    case "LCC ":
                        x = int.Parse(n);
                        dev = "LCC" + x.ToString();
                        devidx = MCDev.DEV_IDX_LCC;
                        break;

                    case "LCN*":
                    case "LCN ":
                        x = int.Parse(n);
                        dev = "LCN" + x.ToString();
                        devidx = MCDev.DEV_IDX_LCN;
                        break;

                    case "LZ**":
                    case "LZ  ":
                        x = int.Parse(n);
                        dev = "LZ" + x.ToString();
                        devidx = MCDev.DEV_IDX_LZ;
                        break;

                    case "RD**":
                    case "RD  ":
                        x = int.Parse(n);
                        dev = "RD" + x.ToString();
                        devidx = MCDev.DEV_IDX_RD;
                        break;

                    // An unknown code returns false with idx already past the entry and devidx
                    // still -1.
                    default:
                        return false;
                    }
                    // devnum is set only for a known code, so it stays 0 on every failure.
                    devnum = x;
                    return true;
                }
                catch {
                    // int.Parse throws on non-numeric characters; such a number is reported as an
                    // unknown device.
                    return false;
                }
            }

            int i;
            short lw;
            // The binary entry uses 6 bytes: 4 read at idx into the device number, then 2 at idx+4
            // into the device code.
            CopyMemory(out i, rdat, idx);     // デバイス番号
            idx += 4;
            CopyMemory(out lw, rdat, idx);    // デバイスコード
            idx += 2;

            // The binary code selects the same device indices and name spellings as the ASCII
            // path, with hex devices again printed in hex.
            switch (lw) {
            case 0x0091:                    // SM
                dev = "SM" + i.ToString();
                devidx = MCDev.DEV_IDX_SM;
                break;

            case 0x00A9:                    // SD
                dev = "SD" + i.ToString();
                devidx = MCDev.DEV_IDX_SD;
                break;

            case 0x009C:                    // X(16)
                dev = "X" + i.ToString("X");
                devidx = MCDev.DEV_IDX_X;
                break;

            case 0x009D:                    // Y(16)
                dev = "Y" + i.ToString("X");
                devidx = MCDev.DEV_IDX_Y;
                break;

            case 0x0090:                    // M
                dev = "M" + i.ToString();
                devidx = MCDev.DEV_IDX_M;
                break;

            case 0x0092:                    // L
                dev = "L" + i.ToString();
                devidx = MCDev.DEV_IDX_L;
                break;

            case 0x0093:                    // F
                dev = "F" + i.ToString();
                devidx = MCDev.DEV_IDX_F;
                break;

            case 0x0094:                    // V
                dev = "V" + i.ToString();
                devidx = MCDev.DEV_IDX_V;
                break;

            case 0x00A0:                    // B(16)
                dev = "B" + i.ToString("X");
                devidx = MCDev.DEV_IDX_B;
                break;

            case 0x00A8:                    // D
                dev = "D" + i.ToString();
                devidx = MCDev.DEV_IDX_D;
                break;

            case 0x00B4:                    // W(16)
                dev = "W" + i.ToString("X");
                devidx = MCDev.DEV_IDX_W;
                break;

            case 0x00C1:                    // TS
                dev = "TS" + i.ToString();
                devidx = MCDev.DEV_IDX_TS;
                break;

            case 0x00C0:                    // TC
                dev = "TC" + i.ToString();
                devidx = MCDev.DEV_IDX_TC;
                break;

            case 0x00C2:                    // TN
                dev = "TN" + i.ToString();
                devidx = MCDev.DEV_IDX_TN;
                break;

            case 0x00C7:                    // SS
                dev = "SS" + i.ToString();
                devidx = MCDev.DEV_IDX_SS;
                break;

            case 0x00C6:                    // SC
                dev = "SC" + i.ToString();
                devidx = MCDev.DEV_IDX_SC;
                break;

            case 0x00C8:                    // SN
                dev = "SN" + i.ToString();
                devidx = MCDev.DEV_IDX_SN;
                break;

            case 0x00C4:                    // CS
                dev = "CS" + i.ToString();
                devidx = MCDev.DEV_IDX_CS;
                break;

            case 0x00C3:                    // CC
                dev = "CC" + i.ToString();
                devidx = MCDev.DEV_IDX_CC;
                break;

            case 0x00C5:                    // CN
                dev = "CN" + i.ToString();
                devidx = MCDev.DEV_IDX_CN;
                break;

            case 0x00A1:                    // SB(16)
                dev = "SB" + i.ToString("X");
                devidx = MCDev.DEV_IDX_SB;
                break;

            case 0x00B5:                    // SW(16)
                dev = "SW" + i.ToString("X");
                devidx = MCDev.DEV_IDX_SW;
                break;

            case 0x0098:                    // S
                dev = "S" + i.ToString();
                devidx = MCDev.DEV_IDX_S;
                break;

            case 0x00A2:                    // DX(16)
                dev = "DX" + i.ToString("X");
                devidx = MCDev.DEV_IDX_DX;
                break;

            case 0x00A3:                    // DY(16)
                dev = "DY" + i.ToString("X");
                devidx = MCDev.DEV_IDX_DY;
                break;

            case 0x00CC:                    // Z
                dev = "Z" + i.ToString();
                devidx = MCDev.DEV_IDX_Z;
                break;

            case 0x00AF:                    // R
                dev = "R" + i.ToString();
                devidx = MCDev.DEV_IDX_R;
                break;

            case 0x00B0:                    // ZR
                dev = "ZR" + i.ToString();
                devidx = MCDev.DEV_IDX_ZR;
                break;

            case 0x0051:                    // LTS
                dev = "LTS" + i.ToString();
                devidx = MCDev.DEV_IDX_LTS;
                break;

            case 0x0050:                    // LTC
                dev = "LTC" + i.ToString();
                devidx = MCDev.DEV_IDX_LTC;
                break;

            case 0x0052:                    // LTN
                dev = "LTN" + i.ToString();
                devidx = MCDev.DEV_IDX_LTN;
                break;

            case 0x0059:                    // LSTS
                dev = "LSTS" + i.ToString();
                devidx = MCDev.DEV_IDX_LSTS;
                break;

            case 0x0058:                    // LSTC
                dev = "LSTC" + i.ToString();
                devidx = MCDev.DEV_IDX_LSTC;
                break;

            case 0x005A:                    // LSTN
                dev = "LSTN" + i.ToString();
                devidx = MCDev.DEV_IDX_LSTN;
                break;

            case 0x0055:                    // LCS
                dev = "LCS" + i.ToString();
                devidx = MCDev.DEV_IDX_LCS;
                break;

            case 0x0054:                    // LCC
                dev = "LCC" + i.ToString();
                devidx = MCDev.DEV_IDX_LCC;
                break;

            case 0x0056:                    // LCN
                dev = "LCN" + i.ToString();
                devidx = MCDev.DEV_IDX_LCN;
                break;

            case 0x0062:                    // LZ
                dev = "LZ" + i.ToString();
                devidx = MCDev.DEV_IDX_LZ;
                break;

            case 0x002C:                    // RD
                dev = "RD" + i.ToString();
                devidx = MCDev.DEV_IDX_RD;
                break;

            default:
                return false;
            }
            // Binary numbers are taken as read, with no parse step that could fail.
            devnum = i;
            return true;
        }

        /// <summary>
        /// ビット指定デバイスか?
        /// </summary>
        /// <param name="typ">デバイスインデックス</param>
        /// <returns>ビットデバイスならTrue</returns>
        static bool IsBitDev(int typ)
        {
            // Together with IsWordDev this splits indices SM to RD with no overlap. The range
            // checks in the handlers test both functions, so a new index that is in neither would
            // skip those checks.
            switch (typ) {
            case MCDev.DEV_IDX_SM:
            case MCDev.DEV_IDX_X:
            case MCDev.DEV_IDX_Y:
            case MCDev.DEV_IDX_M:
            case MCDev.DEV_IDX_L:
            case MCDev.DEV_IDX_F:
            case MCDev.DEV_IDX_V:
            case MCDev.DEV_IDX_B:
            case MCDev.DEV_IDX_TS:
            case MCDev.DEV_IDX_TC:
            case MCDev.DEV_IDX_SS:
            case MCDev.DEV_IDX_SC:
            case MCDev.DEV_IDX_CS:
            case MCDev.DEV_IDX_CC:
            case MCDev.DEV_IDX_SB:
            case MCDev.DEV_IDX_S:
            case MCDev.DEV_IDX_DX:
            case MCDev.DEV_IDX_DY:
            case MCDev.DEV_IDX_LTS:
            case MCDev.DEV_IDX_LTC:
            case MCDev.DEV_IDX_LSTS:
            case MCDev.DEV_IDX_LSTC:
            case MCDev.DEV_IDX_LCS:
            case MCDev.DEV_IDX_LCC:
                return true;
            }
            return false;
        }

        /// <summary>
        /// ワード指定デバイスか?
        /// </summary>
        /// <param name="typ">デバイスインデックス</param>
        /// <returns>ワードデバイスならTrue</returns>
        static bool IsWordDev(int typ)
        {
            // LTN, LSTN, LCN and LZ count as word devices here even though the handlers move them
            // as 32-bit values.
            switch (typ) {
            case MCDev.DEV_IDX_SD:
            case MCDev.DEV_IDX_D:
            case MCDev.DEV_IDX_W:
            case MCDev.DEV_IDX_TN:
            case MCDev.DEV_IDX_SN:
            case MCDev.DEV_IDX_CN:
            case MCDev.DEV_IDX_SW:
            case MCDev.DEV_IDX_Z:
            case MCDev.DEV_IDX_R:
            case MCDev.DEV_IDX_ZR:
            case MCDev.DEV_IDX_LTN:
            case MCDev.DEV_IDX_LSTN:
            case MCDev.DEV_IDX_LCN:
            case MCDev.DEV_IDX_LZ:
            case MCDev.DEV_IDX_RD:
                return true;
            }
            return false;
        }

        /// <summary>
        /// データチェック１
        /// </summary>
        /// <param name="rdat">受信データ</param>
        /// <param name="idx">受信データのインデックス</param>
        /// <param name="dat">[OUT]データ</param>
        /// <returns>取得できればTrue</returns>
        bool CheckData1Info(ref byte[] rdat, ref int idx, out short dat)
        {
            // A one-unit field is 2 hex characters in ASCII or 1 byte in binary, so the result
            // lies between 0 and 255 in either form.
            if (!HasData(rdat, idx, IsAscii ? 2 : 1)) {
                dat = 0;
                return false;
            }

            if (IsAscii) {
                // ASCII
                string s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1]);
                idx += 2;
                // Example: 1A parses to 26. idx has already moved on, even when the parse fails.
                return short.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }

            // binary
            dat = rdat[idx];          // 要素数
            // The byte is taken unsigned, so the binary value also lies between 0 and 255.
            idx++;

            return true;
        }

        /// <summary>
        /// データチェック２
        /// </summary>
        /// <param name="rdat">受信データ</param>
        /// <param name="idx">受信データのインデックス</param>
        /// <param name="dat">[OUT]データ</param>
        /// <returns>取得できればTrue</returns>
        bool CheckData2Info(ref byte[] rdat, ref int idx, out short dat)
        {
            // A two-unit field is 4 hex characters or 2 bytes.
            if (!HasData(rdat, idx, IsAscii ? 4 : 2)) {
                dat = 0;
                return false;
            }

            if (IsAscii) {
                // ASCII
                string s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1])
                    + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3]);
                idx += 4;
                // Hex parsing into a short maps 8000 to FFFF onto negative values, for example
                // FFFF gives -1.
                return short.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }

            // binary
            CopyMemory(out dat, rdat, idx);           // 要素数の値
            // The binary value is the two bytes at idx as CopyMemory assembles them.
            idx += 2;
            return true;
        }

        /// <summary>
        /// データチェック４
        /// </summary>
        /// <param name="rdat">受信データ</param>
        /// <param name="idx">受信データのインデックス</param>
        /// <param name="dat">データ</param>
        /// <returns>取得できればTrue</returns>
        bool CheckData4Info(ref byte[] rdat, ref int idx, out int dat)
        {
            // A four-unit field is 8 hex characters or 4 bytes.
            if (!HasData(rdat, idx, IsAscii ? 8 : 4)) {
                dat = 0;
                return false;
            }

            if (IsAscii) {
                // ASCII
                string s = "" + ((char)rdat[idx]) + ((char)rdat[idx + 1])
                        + ((char)rdat[idx + 2]) + ((char)rdat[idx + 3])
                        + ((char)rdat[idx + 4]) + ((char)rdat[idx + 5])
                        + ((char)rdat[idx + 6]) + ((char)rdat[idx + 7]);
                idx += 8;

                // Example: 0000FFFF gives 65535 and FFFFFFFF gives -1.
                return int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }

            // binary
            CopyMemory(out dat, rdat, idx);           // 値
            idx += 4;
            return true;
        }

        /// <summary>
        /// 受信データに指定バイト数が残っているか?
        /// </summary>
        /// <param name="rdat">受信データ</param>
        /// <param name="idx">受信データのインデックス</param>
        /// <param name="count">必要なバイト数</param>
        /// <returns>残っていればTrue</returns>
        static bool HasData(byte[] rdat, int idx, int count)
        {
            // Example: with a 10-byte buffer, idx 6 and count 4 pass (6 <= 6), and idx 7 fails. A
            // negative idx or count always fails.
            return idx >= 0 && count >= 0 && idx <= rdat.Length - count;
        }

        /// <summary>
        /// ヘッダとエラー情報のみのエラー応答を作成する
        /// </summary>
        /// <param name="endcode">エラーコード</param>
        /// <param name="serial">リクエスト追番</param>
        /// <param name="sdat">応答データ</param>
        /// <param name="slen">応答データの長さ</param>
        void MakeHeaderErrorData(short endcode, short serial, ref byte[] sdat, out int slen)
        {
            // This form builds the whole error reply from fixed routing values and needs nothing
            // from the request, so it works even when the header did not parse.
            slen = 0;

            if (IsAscii) {
                string hex, resstr;

                // Without the serial flag the reply starts with a 4-character subheader only. With
                // it, the serial and 4 fixed characters follow.
                if (!_f4E) {
                    sdat[slen] = 0x44;
                    sdat[slen + 1] = 0x30;
                    sdat[slen + 2] = 0x30;
                    sdat[slen + 3] = 0x30;
                    slen += 4;
                }
                else {
                    sdat[slen] = 0x44;
                    sdat[slen + 1] = 0x34;
                    sdat[slen + 2] = 0x30;
                    sdat[slen + 3] = 0x30;
                    slen += 4;

                    // The serial goes out as four hex digits, for example 0x1234 gives 00001234
                    // and then 1234.
                    hex = serial.ToString("X8");
                    resstr = hex.Substring(4, hex.Length - 4);
                    sdat[slen] = (byte)resstr[0];
                    sdat[slen + 1] = (byte)resstr[1];
                    sdat[slen + 2] = (byte)resstr[2];
                    sdat[slen + 3] = (byte)resstr[3];
                    slen += 4;

                    sdat[slen] = 0x30;      // 追番の後の固定値 0000
                    sdat[slen + 1] = 0x30;
                    sdat[slen + 2] = 0x30;
                    sdat[slen + 3] = 0x30;
                    slen += 4;
                }

                // These fixed fields take the place of the routing fields that a successful reply
                // copies from the request.
                sdat[slen] = 0x30;
                sdat[slen + 1] = 0x30;
                slen += 2;

                sdat[slen] = 0x46;
                sdat[slen + 1] = 0x46;
                slen += 2;

                sdat[slen] = 0x30;
                sdat[slen + 1] = 0x33;
                sdat[slen + 2] = 0x46;
                sdat[slen + 3] = 0x46;
                slen += 4;

                sdat[slen] = 0x30;
                sdat[slen + 1] = 0x30;
                slen += 2;

                // This is the length field. It counts what follows: 4 end-code characters and 10
                // characters of fixed fields, 14 in all.
                sdat[slen] = 0x30;
                sdat[slen + 1] = 0x30;
                sdat[slen + 2] = 0x30;
                sdat[slen + 3] = 0x45;
                slen += 4;

                // endcode
                hex = endcode.ToString("X8");
                // The last four of the eight digits hold the 16-bit end code, including negative
                // codes as their 16-bit pattern.
                resstr = hex.Substring(4, hex.Length - 4);
                sdat[slen] = (byte)resstr[0];
                sdat[slen + 1] = (byte)resstr[1];
                sdat[slen + 2] = (byte)resstr[2];
                sdat[slen + 3] = (byte)resstr[3];
                slen += 4;

                // The fixed routing fields are repeated after the end code, in the same order as
                // before.
                sdat[slen] = 0x30;
                sdat[slen + 1] = 0x30;
                slen += 2;

                sdat[slen] = 0x46;
                sdat[slen + 1] = 0x46;
                slen += 2;

                sdat[slen] = 0x30;
                sdat[slen + 1] = 0x33;
                sdat[slen + 2] = 0x46;
                sdat[slen + 3] = 0x46;
                slen += 4;

                sdat[slen] = 0x30;
                sdat[slen + 1] = 0x30;
                slen += 2;
                return;
            }

            // The binary form has the same layout as the ASCII form, with single bytes and 2-byte
            // values in place of hex digits.
            if (!_f4E) {
                sdat[slen] = 0xD0;
                sdat[slen + 1] = 0x00;
                slen += 2;
            }
            else {
                sdat[slen] = 0xD4;
                sdat[slen + 1] = 0x00;
                slen += 2;

                // The 2-byte serial is followed by 2 zero bytes.
                CopyMemory(ref sdat, slen, serial, 2);
                sdat[slen + 2] = 0x00;      // 追番の後の固定値 0000
                sdat[slen + 3] = 0x00;
                slen += 4;
            }

            // These four fixed fields take 5 bytes, the same size as the copied routing fields in
            // the other builders.
            sdat[slen] = 0x00;
            slen++;

            sdat[slen] = 0xFF;
            slen++;

            short sv = 0x03FF;
            CopyMemory(ref sdat, slen, sv, 2);
            slen += 2;

            sdat[slen] = 0x00;
            slen++;

            // The length is 7: 2 bytes of end code plus the 5 bytes of fixed fields after it.
            sv = 0x07;
            CopyMemory(ref sdat, slen, sv, 2);
            slen += 2;

            // The end code is copied as 2 bytes.
            CopyMemory(ref sdat, slen, endcode, 2);
            slen += 2;

            // The fixed fields after the end code repeat those written before the length.
            sdat[slen] = 0x00;
            slen++;

            sdat[slen] = 0xFF;
            slen++;

            sv = 0x03FF;
            CopyMemory(ref sdat, slen, sv, 2);
            slen += 2;

            sdat[slen] = 0x00;
            slen++;
        }

        /// <summary>
        /// ヘッダとエラー情報のみのエラー応答を作成する
        /// </summary>
        /// <param name="endcode">エラーコード</param>
        /// <param name="rdat">受信データ</param>
        /// <param name="sdat">応答データ</param>
        /// <param name="slen">応答データの長さ</param>
        void MakeHeaderErrorData(short endcode, ref byte[] rdat, ref byte[] sdat, out int slen)
        {
            // This form copies the routing fields, command and sub-command from the request. It is
            // used only after CheckHeaderAndCommandData succeeded, so every index it reads lies
            // inside rdat.
            int ridx = 0;
            slen = 0;

            if (IsAscii) {
                // ridx follows the request layout and slen the reply layout. They move together
                // until the length and timer, which are skipped in the request.
                if (!_f4E) {
                    sdat[slen] = 0x44;
                    sdat[slen + 1] = 0x30;
                    sdat[slen + 2] = 0x30;
                    sdat[slen + 3] = 0x30;
                    slen += 4;
                    ridx += 4;
                }
                else {
                    sdat[slen] = 0x44;
                    sdat[slen + 1] = 0x34;
                    sdat[slen + 2] = 0x30;
                    sdat[slen + 3] = 0x30;
                    slen += 4;
                    ridx += 4;

                    // The serial characters are copied unchanged from the request, then 4 fixed
                    // characters follow.
                    sdat[slen] = rdat[ridx];
                    sdat[slen + 1] = rdat[ridx + 1];
                    sdat[slen + 2] = rdat[ridx + 2];
                    sdat[slen + 3] = rdat[ridx + 3];
                    slen += 4;
                    ridx += 4;

                    sdat[slen] = 0x30;      // 追番の後の固定値 0000
                    sdat[slen + 1] = 0x30;
                    sdat[slen + 2] = 0x30;
                    sdat[slen + 3] = 0x30;
                    slen += 4;
                    ridx += 4;
                }

                // rc keeps the start of the routing fields, so they can be copied a second time
                // after the end code.
                int rc = ridx;
                sdat[slen] = rdat[ridx];        // 接続先局番号 recv data in transmission
                sdat[slen + 1] = rdat[ridx + 1];
                slen += 2;
                ridx += 2;

                sdat[slen] = rdat[ridx];        // 要求先ユニットI/Oアドレス
                sdat[slen + 1] = rdat[ridx + 1];
                slen += 2;
                ridx += 2;

                sdat[slen] = rdat[ridx];        // 要求元ネットワーク番号
                sdat[slen + 1] = rdat[ridx + 1];
                sdat[slen + 2] = rdat[ridx + 2];
                sdat[slen + 3] = rdat[ridx + 3];
                slen += 4;
                ridx += 4;

                sdat[slen] = rdat[ridx];        // 要求元ステーション番号
                sdat[slen + 1] = rdat[ridx + 1];
                slen += 2;
                ridx += 2;

                // This skips the request's 4-character length and 4-character timer, leaving ridx
                // on the command.
                ridx += 8;

                // These four fixed characters are the length field. It counts 4 end-code
                // characters, 10 repeated routing characters and 8 characters of command and
                // sub-command, 22 in all.
                sdat[slen] = 0x30;
                sdat[slen + 1] = 0x30;
                sdat[slen + 2] = 0x31;
                sdat[slen + 3] = 0x36;
                slen += 4;

                // The end code is sent as four hex digits taken from its 16-bit pattern.
                string hex = endcode.ToString("X8");
                string resstr = hex.Substring(4, hex.Length - 4);
                sdat[slen] = (byte)resstr[0];
                sdat[slen + 1] = (byte)resstr[1];
                sdat[slen + 2] = (byte)resstr[2];
                sdat[slen + 3] = (byte)resstr[3];
                slen += 4;

                // The second copy of the 10 routing characters is taken from rc, which the first
                // copy left untouched.
                sdat[slen] = rdat[rc];        // 接続先局番号 recv data in transmission
                sdat[slen + 1] = rdat[rc + 1];
                slen += 2;
                rc += 2;
                
                sdat[slen] = rdat[rc];        // 要求先ユニットI/Oアドレス
                sdat[slen + 1] = rdat[rc + 1];
                slen += 2;
                rc += 2;

                sdat[slen] = rdat[rc];        // 要求元ネットワーク番号
                sdat[slen + 1] = rdat[rc + 1];
                sdat[slen + 2] = rdat[rc + 2];
                sdat[slen + 3] = rdat[rc + 3];
                slen += 4;
                rc += 4;

                sdat[slen] = rdat[rc];        // 要求元ステーション番号
                sdat[slen + 1] = rdat[rc + 1];
                slen += 2;

                // The request's command and sub-command are echoed last, 4 characters each.
                sdat[slen] = rdat[ridx];
                sdat[slen + 1] = rdat[ridx + 1];
                sdat[slen + 2] = rdat[ridx + 2];
                sdat[slen + 3] = rdat[ridx + 3];
                slen += 4;
                ridx += 4;

                sdat[slen] = rdat[ridx];
                sdat[slen + 1] = rdat[ridx + 1];
                sdat[slen + 2] = rdat[ridx + 2];
                sdat[slen + 3] = rdat[ridx + 3];
                slen += 4;
                return;
            }

            // The binary form follows the same layout as the ASCII one: subheader, optional
            // serial, routing fields, length, end code, repeated routing fields, then command and
            // sub-command.
            if (!_f4E) {
                sdat[slen] = 0xD0;
                sdat[slen + 1] = 0x00;
                slen += 2;
                ridx += 2;
            }
            else {
                sdat[slen] = 0xD4;
                sdat[slen + 1] = 0x00;
                slen += 2;
                ridx += 2;

                // The 2 serial bytes are copied from the request and followed by 2 zero bytes.
                sdat[slen] = rdat[ridx];
                sdat[slen + 1] = rdat[ridx + 1];
                sdat[slen + 2] = 0x00;      // 追番の後の固定値 0000
                sdat[slen + 3] = 0x00;
                slen += 4;
                ridx += 4;
            }

            // ss keeps the start of the 5 routing bytes for the copy after the end code.
            int ss = ridx;
            sdat[slen] = rdat[ridx];        // 接続先局番号 recv data in transmission
            slen++;
            ridx++;

            sdat[slen] = rdat[ridx];        // 要求先ユニットI/Oアドレス
            slen++;
            ridx++;

            sdat[slen] = rdat[ridx];        // 要求元ネットワーク番号
            sdat[slen + 1] = rdat[ridx + 1];
            slen += 2;
            ridx += 2;

            sdat[slen] = rdat[ridx];        // 要求元ステーション番号
            slen ++;
            ridx ++;

            // This skips the request's 2-byte length and 2-byte timer.
            ridx += 4;

            // The length is 11: 2 bytes of end code, 5 routing bytes, and 2 bytes each of command
            // and sub-command.
            short sv = 11;
            CopyMemory(ref sdat, slen, sv, 2);
            slen += 2;

            CopyMemory(ref sdat, slen, endcode, 2);
            slen += 2;

            // The routing bytes are repeated from ss in the same order as before.
            sdat[slen] = rdat[ss];        // 接続先局番号 recv data in transmission
            slen++;
            ss++;

            sdat[slen] = rdat[ss];        // 要求先ユニットI/Oアドレス
            slen++;
            ss++;

            sdat[slen] = rdat[ss];        // 要求元ネットワーク番号
            sdat[slen + 1] = rdat[ss + 1];
            slen += 2;
            ss += 2;

            sdat[slen] = rdat[ss];        // 要求元ステーション番号
            slen++;

            // The command and sub-command are copied from the request bytes, so they match what
            // was received exactly.
            sdat[slen] = rdat[ridx];          // コマンド
            sdat[slen + 1] = rdat[ridx + 1];
            slen += 2;
            ridx += 2;

            sdat[slen] = rdat[ridx];          // サブコマンド
            sdat[slen + 1] = rdat[ridx + 1];
            slen += 2;
        }

        /// <summary>
        /// ヘッダ付きのデータを作成
        /// </summary>
        /// <param name="rdat">受信データ</param>
        /// <param name="reslen">読み出したデータ長(バイト単位)</param>
        /// <param name="endcode">エラーコード</param>
        /// <param name="sdat">応答データ</param>
        /// <param name="slen">応答データの長さ</param>
        void MakeHeaderData(ref byte[] rdat, short reslen, short endcode, ref byte[] sdat, out int slen)
        {
            // This writes only the reply header, length and end code. The caller appends the data
            // at slen, and reslen must already count the end code together with that data.
            int ridx = 0;
            slen = 0;

            if (IsAscii) {
                // The reply subheader is fixed, and ridx skips the request's own subheader.
                if (!_f4E) {
                    sdat[slen] = 0x44;
                    sdat[slen + 1] = 0x30;
                    sdat[slen + 2] = 0x30;
                    sdat[slen + 3] = 0x30;
                    slen += 4;
                    ridx += 4;
                }
                else {
                    sdat[slen] = 0x44;
                    sdat[slen + 1] = 0x34;
                    sdat[slen + 2] = 0x30;
                    sdat[slen + 3] = 0x30;
                    slen += 4;
                    ridx += 4;

                    // The request's serial characters are echoed, followed by 4 fixed characters.
                    sdat[slen] = rdat[ridx];
                    sdat[slen + 1] = rdat[ridx + 1];
                    sdat[slen + 2] = rdat[ridx + 2];
                    sdat[slen + 3] = rdat[ridx + 3];
                    slen += 4;
                    ridx += 4;

                    sdat[slen] = 0x30;      // 追番の後の固定値 0000
                    sdat[slen + 1] = 0x30;
                    sdat[slen + 2] = 0x30;
                    sdat[slen + 3] = 0x30;
                    slen += 4;
                    ridx += 4;
                }

                // The 10 routing characters are copied from the request in order, so the reply
                // goes back to the station that sent it.
                sdat[slen] = rdat[ridx];        // 接続先局番号 recv data in transmission
                sdat[slen + 1] = rdat[ridx + 1];
                slen += 2;
                ridx += 2;

                sdat[slen] = rdat[ridx];        // 要求先ユニットI/Oアドレス
                sdat[slen + 1] = rdat[ridx + 1];
                slen += 2;
                ridx += 2;

                sdat[slen] = rdat[ridx];        // 要求元ネットワーク番号
                sdat[slen + 1] = rdat[ridx + 1];
                sdat[slen + 2] = rdat[ridx + 2];
                sdat[slen + 3] = rdat[ridx + 3];
                slen += 4;
                ridx += 4;

                sdat[slen] = rdat[ridx];        // 要求元ステーション番号
                sdat[slen + 1] = rdat[ridx + 1];
                slen += 2;

                string hex, resstr;

                // Example: reslen 16 gives 00000010, sent as 0010.
                hex = reslen.ToString("X8");
                resstr = hex.Substring(4, hex.Length - 4);
                sdat[slen] = (byte)resstr[0];
                sdat[slen + 1] = (byte)resstr[1];
                sdat[slen + 2] = (byte)resstr[2];
                sdat[slen + 3] = (byte)resstr[3];
                slen += 4;

                // Successful replies pass endcode 0, which goes out as four zero digits.
                hex = endcode.ToString("X8");
                resstr = hex.Substring(4, hex.Length - 4);
                sdat[slen] = (byte)resstr[0];
                sdat[slen + 1] = (byte)resstr[1];
                sdat[slen + 2] = (byte)resstr[2];
                sdat[slen + 3] = (byte)resstr[3];
                slen += 4;
                return;
            }

            // The binary header has the same layout, with the serial as 2 request bytes followed
            // by 2 zero bytes.
            if (!_f4E) {
                sdat[slen] = 0xD0;
                sdat[slen + 1] = 0x00;
                slen += 2;
                ridx += 2;
            }
            else {
                sdat[slen] = 0xD4;
                sdat[slen + 1] = 0x00;
                slen += 2;
                ridx += 2;

                // The 2 serial bytes come from the request.
                sdat[slen] = rdat[ridx];
                sdat[slen + 1] = rdat[ridx + 1];
                sdat[slen + 2] = 0x00;      // 追番の後の固定値 0000
                sdat[slen + 3] = 0x00;
                slen += 4;
                ridx += 4;
            }

            // The 5 routing bytes are copied from the request in order.
            sdat[slen] = rdat[ridx];        // 接続先局番号 recv data in transmission
            slen++;
            ridx++;

            sdat[slen] = rdat[ridx];        // 要求先ユニットI/Oアドレス
            slen++;
            ridx++;

            sdat[slen] = rdat[ridx];        // 要求元ネットワーク番号
            sdat[slen + 1] = rdat[ridx + 1];
            slen += 2;
            ridx += 2;

            sdat[slen] = rdat[ridx];        // 要求元ステーション番号
            slen++;

            // The 2-byte length and then the 2-byte end code complete the header; the data goes
            // right after, at slen.
            CopyMemory(ref sdat, slen, reslen, 2);
            slen += 2;

            CopyMemory(ref sdat, slen, endcode, 2);
            slen += 2;
        }

        #endregion

        #region privateフィールド

        /// <summary>
        /// デバイス情報
        /// </summary>
        List<PLCImitation.DeviceInformation> _DevInfo;

        /// <summary>
        /// 4Eフレームかのフラグ
        /// </summary>
        bool _f4E;

        #endregion
    }
}
