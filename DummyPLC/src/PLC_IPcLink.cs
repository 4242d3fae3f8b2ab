/*
 * Simulates a PLC that answers link commands held in a received byte buffer, in ASCII or binary
 * framing as the inherited IsAscii flag selects. CheckRecvData clamps the request length into
 * _RecvLen, which every HasRecvData bounds check reads, then validates the header and dispatches
 * on the command code to one of eight bit or word, block or random, read or write handlers. Each
 * handler advances a shared idx cursor through the request with the Check*Info parsers and fills
 * in desc. Only then, unless fErr forces an error, does it touch PLCMemory and build the reply in
 * the 2048-byte sdat buffer with MakeHeaderData or MakeHeaderErrorData. The public overrides at
 * the end wrap F3Dev device-name handling, limited to the device kinds collected by the
 * constructor.
 */
using CommonLib;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace DummyPLC
{
    public class PLC_IPcLink : PLCImitation
    {
        /// <summary>
        /// Device kinds this instance accepts, filled once by the constructor. SeparateDevice,
        /// RemakeDevice, RemakeDeviceWord and AdjustWordDevice return failure for any device whose
        /// type index is not in this list.
        /// </summary>
        private readonly List<DeviceInformation> _DevInfo;
        /// <summary>
        /// Usable length of the request being handled, set at the start of each CheckRecvData call.
        /// HasRecvData checks every read of the request against it, so it holds per-request state
        /// and is only meaningful during one CheckRecvData call.
        /// </summary>
        private int _RecvLen;

        /// <summary>
        /// Copies F3Dev's available device list into _DevInfo so later lookups can scan it by
        /// DeviceInformation.Index.
        /// </summary>
        public PLC_IPcLink()
        {
            DeviceInformation[] dev;
            dev = F3Dev.GetAvailableDeviceInfo();
            _DevInfo = new List<DeviceInformation>();
            foreach (var info in dev)
            {
                _DevInfo.Add(info);
            }
        }
        public override int Vender
        {
            get
            {
                return 3;
            }
        }
        /// <summary>
        /// Parses one request of rlen bytes and returns the reply buffer, of which only the first
        /// slen bytes are valid. desc stays empty when the header is rejected; otherwise a handler
        /// sets it once its parse succeeds. When fErr is true, a request that parses fully still
        /// gets an error reply with end code 0x02, and memory is left unchanged.
        /// </summary>
        public override byte[] CheckRecvData(byte[] rdat, int rlen, out int slen, out string desc, bool fErr)
        {
            // Fixed reply buffer. The largest reply built here is 262 bytes in ASCII: a 4-byte
            // header, 256 bit characters and CR LF.
            byte[] sdat = new byte[2048];
            int idx;
            byte cmd;
            byte endcode;
            slen = 0;
            desc = "";
            // Clamps the usable length to the real buffer size, so the bounds checks never index
            // past rdat. For example, rlen 100 with a 64-byte rdat gives 64, and a negative rlen
            // gives 0.
            _RecvLen = Math.Max(0, Math.Min(rlen, rdat.Length));
            // When the header is bad, the handler is never run, and the end code chosen by the
            // header check goes back as the error reply.
            if (!CheckHeaderAndCommandData(ref rdat, _RecvLen, out idx, out cmd, out endcode))
            {
                MakeHeaderErrorData(cmd, endcode, ref sdat, out slen);
                return sdat;
            }
            // At this point idx sits just past the header: 5 bytes into an ASCII request, or 4
            // bytes into a binary one.
            switch (cmd)
            {
                case 0x01:  //ビットブロック読出
                    CheckBitBlockReading(cmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                case 0x02:  //ビットブロック書込
                    CheckBitBlockWriting(cmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                case 0x04:  //ビットランダム読出
                    CheckBitRandomReading(cmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                case 0x05:  //ビットランダム書込
                    CheckBitRandomWriting(cmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                case 0x11:  //ワードブロック読出
                    CheckWordBlockReading(cmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                case 0x12:  //ワードブロック書込
                    CheckWordBlockWriting(cmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                case 0x14:  //ワードランダム読出
                    CheckWordRandomReading(cmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                case 0x15:  //ワードランダム書込
                    CheckWordRandomWriting(cmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                // Command codes that the header check accepts but that have no case here, such as
                // ASCII BFL mapped to 0x03, get end code 0x02.
                default:
                    MakeHeaderErrorData(cmd, 0x02, ref sdat, out slen);
                    break;
            }
            return sdat;
        }
        /// <summary>
        /// Bit block read: one device, a count of 1 to 256, and one reply byte per bit, taken in
        /// order starting from that device. Failures use end code 0x03 for a bad device, 0x08 for a
        /// word-kind device, 0x04 for an unreadable count, and 0x05 for a count or range that is
        /// out of bounds.
        /// </summary>
        private void CheckBitBlockReading(byte cmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            int devidx;
            int devnum;
            string dev;
            short len;
            int j;
            long offset;
            int mask;
            int regdata;

            //デバイスコード情報
            if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
            {
                MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                return;
            }
            //ファイルレジスタを読み出した場合
            if (devidx >= F3Dev.DEV_IDX_D)
            {
                MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                return;
            }
            //長さ情報
            if (!CheckLenDataInfo(ref rdat, true, ref idx, out len))
            {
                MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                return;
            }
            // Counts such as "000" or "257" in ASCII, or 0 or 300 in binary, are answered with end
            // code 0x05.
            if (len < 1 || len > 256)
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            desc = "ブロック読出: " + dev + ", " + len.ToString() + "点(ビット単位)";
            // desc has already been set, so the caller can log the request even when fErr forces
            // the error reply, and no memory is read.
            if (fErr)
            {
                MakeHeaderErrorData(cmd, 0x02, ref sdat, out slen);
                return;
            }
            // Check the last bit, len-1 devices on, so the whole run must exist, not just the
            // starting device. Example: a start of 100 with len 16 checks device 115.
            if (F3Dev.RemakeDevice(dev, len-1) == "" || !F3Dev.GetMemoryIndex(dev, out offset, out mask))
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            //データ作成
            MakeHeaderData(ref rdat, len, ref sdat, out slen);
            if (IsAscii)
            {
                //ASCII形式
                regdata = PLCMemory.ReadMemoryINT16(Index, offset);
                for (j = 0; j < len; j++)
                {
                    if ((regdata & mask) != 0)
                    {
                        sdat[slen] = 0x31;
                    }
                    else
                    {
                        sdat[slen] = 0x30;
                    }
                    slen++;

                    mask <<= 1;
                    // When the mask moves past bit 15, it restarts at bit 0 of the next word,
                    // which is 4 offset units further on. For example, a start mask of 0x4000 with
                    // len 4 reports bits 0x4000 and 0x8000 of the first word, then bits 0x0001 and
                    // 0x0002 of the next.
                    if (mask >= 0x10000)
                    {
                        mask = 1;
                        offset += 4;
                        regdata = PLCMemory.ReadMemoryINT16(Index, offset);
                    }
                }
                //終了
                sdat[slen] = 0x0D;
                sdat[slen + 1] = 0x0A;
                slen += 2;
            }
            else
            {
                //2進形式
                int dat = PLCMemory.ReadMemoryINT16(Index, offset);
                for (j = 0; j < len; j++)
                {
                    if ((dat & mask) != 0)
                    {
                        sdat[slen] = 0x01;
                    }
                    else
                    {
                        sdat[slen] = 0x00;
                    }
                    slen++;

                    mask <<= 1;
                    if (mask >= 0x10000)
                    {
                        mask = 1;
                        offset += 4;
                        dat = PLCMemory.ReadMemoryINT16(Index, offset);
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Bit block write: one device, a count of 1 to 256, then that many 0/1 values. Every value
        /// is parsed and the whole range is checked before the first bit is written, so a malformed
        /// request leaves memory unchanged.
        /// </summary>
        private void CheckBitBlockWriting(byte cmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            int devidx;
            int devnum;
            string dev;
            short len;
            int j;
            long offset;
            int mask;
            int regdata;
            List<short> vals = new List<short>();

            //デバイスコード情報
            if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
            {
                MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                return;
            }
            //Xまたはファイルレジスタの場合はエラー
            if (devidx == F3Dev.DEV_IDX_X || devidx >= F3Dev.DEV_IDX_D)
            {
                MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                return;
            }
            //長さ情報
            if (!CheckLenDataInfo(ref rdat, true, ref idx, out len))
            {
                MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                return;
            }
            if (len < 1 || len > 256)
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            //デリミタを吸収
            if (IsAscii)
            {
                // ASCII needs exactly one space or comma between the three-digit count and the
                // values. Anything else, or the end of the data, gives end code 0x08.
                if (!HasRecvData(idx, 1) || (rdat[idx] != 0x20 && rdat[idx] != 0x2C))
                {
                    MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                    return;
                }
                idx++;
            }
            //書込値
            for (j = 0; j < len; j++)
            {
                short val;
                if (!CheckData1Info(ref rdat, ref idx, out val) || (val != 0 && val != 1))
                {
                    MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                    return;
                }
                vals.Add(val);
            }
            desc = "ブロック書込: " + dev + ", " + len.ToString() + "点(ビット単位)";
            if (fErr)
            {
                MakeHeaderErrorData(cmd, 0x02, ref sdat, out slen);
                return;
            }
            // The same range check as the block read: device len-1 past the start must exist, or
            // the reply is end code 0x05 and nothing is written.
            if (F3Dev.RemakeDevice(dev, len-1) == "" || !F3Dev.GetMemoryIndex(dev, out offset, out mask))
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            // Each bit is a read-modify-write of its word, so the other bits in that word keep
            // their values.
            for (j = 0; j < len; j++)
            {
                regdata = PLCMemory.ReadMemoryINT16(Index, offset);
                if (vals[j] != 0)
                {
                    regdata |= mask;
                }
                else
                {
                    regdata &= ~mask;
                }
                // ReadMemoryINT16 returns a signed 16-bit value, and widening it to int
                // sign-extends it. For example, word 0x8000 arrives as 0xFFFF8000, setting bit 0
                // gives 0xFFFF8001, and masking with 0xffff stores 0x8001.
                PLCMemory.WriteMemoryL(Index, offset, regdata & 0xffff);
                mask <<= 1;
                if (mask >= 0x10000)
                {
                    mask = 1;
                    offset += 4;
                }
            }
            //データ作成
            MakeHeaderData(ref rdat, 0x0000, ref sdat, out slen);
            if (IsAscii)
            {
                //ASCII形式
                //終了
                sdat[slen] = 0x0D;
                sdat[slen + 1] = 0x0A;
                slen += 2;
            }
            return;
        }
        /// <summary>
        /// Bit random read: a two-character count of 1 to 32, then that many devices, each answered
        /// with one reply byte. In ASCII each device ends in the space, comma or CR that
        /// CheckDeviceInfo consumes, so no separate delimiter step is needed here.
        /// </summary>
        private void CheckBitRandomReading(byte cmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            int i;
            int devidx;
            int devnum;
            string dev;
            List<int> devtbl = new List<int>();
            List<int> numtbl = new List<int>();
            List<string> devname = new List<string>();
            short retlen;
            long offset;
            int mask;
            int regdata;
            short len;

            //長さ情報
            if (!CheckLenDataInfo(ref rdat, false, ref idx, out len))
            {
                MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                return;
            }
            if (len < 1 || len > 32)
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            for (i = 0; i < len; i++)
            {
                //デバイスコード情報
                if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
                {
                    MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                    return;
                }
                //F3ではファイルレジスタを読み出した場合はエラー
                if (devidx >= F3Dev.DEV_IDX_D)
                {
                    MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                    return;
                }
                // Each point must also pass F3Dev.CheckDeviceNumber. A number it rejects gives end
                // code 0x03, the same as a device that cannot be parsed.
                if (!F3Dev.CheckDeviceNumber(devidx, devnum))
                {
                    MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                    return;
                }
                devtbl.Add(devidx);
                numtbl.Add(devnum);
                devname.Add(dev);
            }
            // devname[0] is always there because len is at least 1.
            desc = "ランダム読出: " + devname[0] + ", " + len.ToString() + "点(ビット単位)";
            if (fErr)
            {
                MakeHeaderErrorData(cmd, 0x02, ref sdat, out slen);
                return;
            }
            // One reply byte per point, so the binary length field equals the point count.
            retlen = len;
            //データ作成
            MakeHeaderData(ref rdat, retlen, ref sdat, out slen);
            if (IsAscii)
            {
                for (i = 0; i < len; i++)
                {
                    // Each point is looked up again by its canonical name, and its single bit is
                    // tested in that word with its own mask.
                    F3Dev.GetMemoryIndex(devname[i], out offset, out mask);
                    regdata = PLCMemory.ReadMemoryINT16(Index, offset);
                    if ((regdata & mask) != 0)
                    {
                        sdat[slen] = 0x31;
                    }
                    else
                    {
                        sdat[slen] = 0x30;
                    }
                    slen++;
                }
                //終了
                sdat[slen] = 0x0D;
                sdat[slen + 1] = 0x0A;
                slen += 2;
            }
            else
            {
                for (i = 0; i < len; i++)
                {
                    F3Dev.GetMemoryIndex(devname[i], out offset, out mask);
                    regdata = PLCMemory.ReadMemoryINT16(Index, offset);
                    if ((regdata & mask) != 0)
                    {
                        sdat[slen] = 0x01;
                    }
                    else
                    {
                        sdat[slen] = 0x00;
                    }
                    slen++;
                }
            }
            return;
        }
        /// <summary>
        /// Bit random write: for each of 1 to 32 points, a device followed by its 0/1 value. In
        /// ASCII a separator comes before each further device. Nothing is written until every pair
        /// has parsed.
        /// </summary>
        private void CheckBitRandomWriting(byte cmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            int i;
            int devidx;
            int devnum;
            string dev;
            List<int> devtbl = new List<int>();
            List<int> numtbl = new List<int>();
            List<string> devname = new List<string>();
            List<short> vals = new List<short>();
            short len;
            long offset;
            int mask;
            int regdata;

            //長さ情報
            if (!CheckLenDataInfo(ref rdat, false, ref idx, out len))
            {
                MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                return;
            }
            if (len < 1 || len > 32)
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            for (i = 0; i < len; i++)
            {
                //2点目以降はデバイスの前のデリミタを吸収
                if (IsAscii && i > 0)
                {
                    if (!HasRecvData(idx, 1) || (rdat[idx] != 0x20 && rdat[idx] != 0x2C))
                    {
                        MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                        return;
                    }
                    idx++;
                }
                //デバイスコード情報
                if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
                {
                    MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                    return;
                }
                //Xまたはファイルレジスタを書き込んだ場合はエラー
                if (devidx == F3Dev.DEV_IDX_X || devidx >= F3Dev.DEV_IDX_D)
                {
                    MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                    return;
                }
                if (!F3Dev.CheckDeviceNumber(devidx, devnum))
                {
                    MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                    return;
                }
                //書込値
                short val;
                // The value follows straight after the device's terminator, which CheckDeviceInfo
                // has already consumed, for example "Y00201,1".
                if (!CheckData1Info(ref rdat, ref idx, out val) || (val != 0 && val != 1))
                {
                    MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                    return;
                }
                devtbl.Add(devidx);
                numtbl.Add(devnum);
                devname.Add(dev);
                vals.Add(val);
            }
            desc = "ランダム書込: " + devname[0] + ", " + len.ToString() + "点(ビット単位)";
            if (fErr)
            {
                MakeHeaderErrorData(cmd, 0x02, ref sdat, out slen);
                return;
            }
            // Runs only after every pair has parsed and passed its checks. Each point is a
            // read-modify-write of one bit, masked to 16 bits before it is stored.
            for (i = 0; i < len; i++)
            {
                F3Dev.GetMemoryIndex(devname[i], out offset, out mask);
                regdata = PLCMemory.ReadMemoryINT16(Index, offset);
                if (vals[i] != 0)
                {
                    regdata |= mask;
                }
                else
                {
                    regdata &= ~mask;
                }
                PLCMemory.WriteMemoryL(Index, offset, regdata & 0xffff);
            }
            //データ作成
            MakeHeaderData(ref rdat, 0x0000, ref sdat, out slen);
            if (IsAscii)
            {
                //ASCII形式
                //終了
                sdat[slen] = 0x0D;
                sdat[slen + 1] = 0x0A;
                slen += 2;
            }
            return;
        }
        /// <summary>
        /// Word block read: one device and a count of 1 to 64 words. Word-kind devices (index
        /// DEV_IDX_D and above) are read one word each. Bit-kind devices are read 16 consecutive
        /// bits at a time, packed into one word each.
        /// </summary>
        private void CheckWordBlockReading(byte cmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            int devidx;
            int devnum;
            string dev;
            int j;
            int i;
            short len;
            short retlen;
            string buf;
            long getofs;
            int mask;

            //デバイスコード情報
            if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
            {
                MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                return;
            }
            //長さ情報
            if (!CheckLenDataInfo(ref rdat, false, ref idx, out len))
            {
                MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                return;
            }
            if (len < 1 || len > 64)
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            // desc is set before the range checks that follow, so it names the request even when
            // those checks reject it.
            desc = "ブロック読出: " + dev + ", " + len.ToString() + "点(ワード単位)";
            if (fErr)
            {
                MakeHeaderErrorData(cmd, 0x02, ref sdat, out slen);
                return;
            }
            // Binary reply data is 2 bytes per word; for example, len 64 gives a length field of
            // 128.
            retlen = (short)(len * 2);
            if (devidx >= F3Dev.DEV_IDX_D)
            {
                //ワード単位
                if (!F3Dev.CheckDeviceNumber(devidx, devnum+len-1) || !F3Dev.GetMemoryIndex(dev, out getofs, out mask))
                {
                    MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                    return;
                }
                //データ作成
                MakeHeaderData(ref rdat, retlen, ref sdat, out slen);
                if (IsAscii)
                {
                    //ASCII形式
                    for (i = 0; i < len; i++)
                    {
                        short dt = PLCMemory.ReadMemoryINT16(Index, getofs);
                        // X8 on a short prints its 16-bit two's complement padded to eight digits,
                        // and the substring keeps the last four. For example, 0x1234 gives
                        // "00001234" and then "1234", and -1 gives "0000FFFF" and then "FFFF".
                        buf = dt.ToString("X8");
                        string buf2 = buf.Substring(4, buf.Length - 4);
                        for (j = 0; j < buf2.Length; j++)
                        {
                            sdat[slen + j] = (byte)buf2[j];
                        }
                        slen += 4;
                        // Consecutive words lie 4 offset units apart in PLCMemory.
                        getofs += 4;
                    }
                }
                else
                {
                    //2進形式
                    for (i = 0; i < len; i++)
                    {
                        short dt = PLCMemory.ReadMemoryINT16(Index, getofs);
                        // Converts to big-endian so that CopyMemory writes the high byte first.
                        dt = IPAddress.HostToNetworkOrder(dt);
                        CopyMemory(ref sdat, slen, dt, 2);
                        slen += 2;
                        getofs += 4;
                    }
                }
            }
            else
            {
                //ビット単位
                if (F3Dev.RemakeDevice(dev, (len * 16)-1) == "" || !F3Dev.GetMemoryIndex(dev, out getofs, out mask))
                {
                    MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                    return;
                }
                //データ作成
                MakeHeaderData(ref rdat, retlen, ref sdat, out slen);
                if (IsAscii)
                {
                    //ASCII形式
                    for (i = 0; i < len; i++)
                    {
                        // Packs 16 consecutive bits into one word, with the first device in bit 0.
                        // For example, a start mask of 0x0010 puts source bits 4 to 15 into result
                        // bits 0 to 11, and bits 0 to 3 of the next word into result bits 12 to
                        // 15.
                        int dt = 0;
                        int dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                        int m = 0x0001;
                        for (j = 0; j < 16; j++)
                        {
                            if ((dt2 & mask) != 0)
                            {
                                dt |= m;
                            }
                            mask <<= 1;
                            if (mask >= 0x10000)
                            {
                                mask = 1;
                                getofs += 4;
                                dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                            }
                            m <<= 1;
                        }
                        buf = dt.ToString("X8");
                        string buf2 = buf.Substring(4, buf.Length - 4);
                        for (j = 0; j < buf2.Length; j++)
                        {
                            sdat[slen + j] = (byte)buf2[j];
                        }
                        slen += 4;
                    }
                }
                else
                {
                    //2進形式
                    for (i = 0; i < len; i++)
                    {
                        int dt = 0;
                        int dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                        int m = 0x0001;
                        for (j = 0; j < 16; j++)
                        {
                            if ((dt2 & mask) != 0)
                            {
                                dt |= m;
                            }
                            mask <<= 1;
                            if (mask >= 0x10000)
                            {
                                mask = 1;
                                getofs += 4;
                                dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                            }
                            m <<= 1;
                        }
                        short wd1, wd2;
                        // dt holds only 16 bits, and only wd1 from the split goes into the reply.
                        DataConvert.DoubleWord2Word(dt, out wd1, out wd2);

                        wd1 = IPAddress.HostToNetworkOrder(wd1);
                        CopyMemory(ref sdat, slen, wd1, 2);
                        slen += 2;
                    }
                }
            }
            // The CR LF terminator is shared by both the word-kind and bit-kind ASCII branches.
            if (IsAscii)
            {
                //終了
                sdat[slen] = 0x0D;
                sdat[slen + 1] = 0x0A;
                slen += 2;
            }
            return;
        }
        /// <summary>
        /// Word block write: one device, a count of 1 to 64, then that many 16-bit values. Unlike
        /// the bit block write, word-kind devices from DEV_IDX_D up are accepted here, and only X
        /// is rejected. Every value is parsed before anything is written.
        /// </summary>
        private void CheckWordBlockWriting(byte cmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            int devidx;
            int devnum;
            string dev;
            int j;
            int i;
            short len;
            long putofs;
            int mask;
            List<short> vals = new List<short>();

            //デバイスコード情報
            if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
            {
                MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                return;
            }
            //Xを書き込んだ場合はエラー
            if (devidx == F3Dev.DEV_IDX_X)
            {
                MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                return;
            }
            //長さ情報
            if (!CheckLenDataInfo(ref rdat, false, ref idx, out len))
            {
                MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                return;
            }
            if (len < 1 || len > 64)
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            //デリミタを吸収
            if (IsAscii)
            {
                if (!HasRecvData(idx, 1) || (rdat[idx] != 0x20 && rdat[idx] != 0x2C))
                {
                    MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                    return;
                }
                idx++;
            }
            //書込値
            for (j = 0; j < len; j++)
            {
                short val;
                if (!CheckData2Info(ref rdat, ref idx, out val))
                {
                    MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                    return;
                }
                vals.Add(val);
            }
            desc = "ブロック書込: " + dev + ", " + len.ToString() + "点(ワード単位)";
            if (fErr)
            {
                MakeHeaderErrorData(cmd, 0x02, ref sdat, out slen);
                return;
            }
            if (devidx >= F3Dev.DEV_IDX_D)
            {
                //ワード単位
                if (!F3Dev.CheckDeviceNumber(devidx, devnum+len-1) || !F3Dev.GetMemoryIndex(dev, out putofs, out mask))
                {
                    MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                    return;
                }
                // Word-kind devices take the parsed values in one call, starting at the first
                // device's offset.
                PLCMemory.WriteMemory(Index, putofs, vals.ToArray(), len);
            }
            else
            {
                //ビット単位
                if (F3Dev.RemakeDevice(dev, (len * 16)-1) == "" || !F3Dev.GetMemoryIndex(dev, out putofs, out mask))
                {
                    MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                    return;
                }
                // Bit-kind devices get each value spread over 16 consecutive bits, bit 0 first,
                // starting at the first device's bit position. The words are updated in place, so
                // their other bits keep their values.
                int dt = PLCMemory.ReadMemoryINT16(Index, putofs);
                for (i = 0; i < len; i++)
                {
                    int dt2 = vals[i];
                    int m = 0x0001;
                    for (j = 0; j < 16; j++)
                    {
                        if ((dt2 & m) != 0)
                        {
                            dt |= mask;
                        }
                        else
                        {
                            dt &= ~mask;
                        }
                        mask <<= 1;
                        if (mask >= 0x10000)
                        {
                            // Once the mask moves past bit 15, the finished word is stored before
                            // moving to the next word and reading it in.
                            PLCMemory.WriteMemoryL(Index, putofs, dt & 0xffff);
                            mask = 1;
                            putofs += 4;
                            dt = PLCMemory.ReadMemoryINT16(Index, putofs);
                        }
                        m <<= 1;
                    }
                    // After each value, a word that is only partly updated is stored too, so the
                    // last word is written even when the run does not end on a word boundary. When
                    // the run started at mask 1, the wrap has already stored it, and mask is back
                    // at 1.
                    if (mask != 1)
                    {
                        PLCMemory.WriteMemoryL(Index, putofs, dt & 0xffff);
                    }
                }
            }
            //データ作成
            MakeHeaderData(ref rdat, 0, ref sdat, out slen);
            if (IsAscii)
            {
                //終了
                sdat[slen] = 0x0D;
                sdat[slen + 1] = 0x0A;
                slen += 2;
            }
            return;
        }
        /// <summary>
        /// Word random read: a two-character count of 1 to 32, then that many devices, each
        /// answered with one 16-bit word. A bit-kind device yields the 16 bits starting at it, and
        /// a word-kind device yields its own word.
        /// </summary>
        private void CheckWordRandomReading(byte cmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            int j;
            int i;
            int devidx;
            int devnum;
            string dev;
            List<int> devtbl = new List<int>();
            List<int> numtbl = new List<int>();
            List<string> devname = new List<string>();
            string buf;
            int regdata;
            short retlen;
            long getofs;
            int mask;
            short len;

            //長さ情報
            if (!CheckLenDataInfo(ref rdat, false, ref idx, out len))
            {
                MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                return;
            }
            if (len < 1 || len > 32)
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            for (i = 0; i < len; i++)
            {
                //デバイスコード情報
                if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
                {
                    MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                    return;
                }
                // A bit-kind device needs the device 15 bits past it to exist, so that a full
                // 16-bit group can be read. A word-kind device must pass CheckDeviceNumber. Either
                // failure gives end code 0x05.
                if ((devidx <= F3Dev.DEV_IDX_L && F3Dev.RemakeDevice(dev, 15) == "") || (devidx >= F3Dev.DEV_IDX_D && !F3Dev.CheckDeviceNumber(devidx, devnum)))
                {
                    MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                    return;
                }
                devtbl.Add(devidx);
                numtbl.Add(devnum);
                devname.Add(dev);
            }
            desc = "ランダム読出: " + devname[0] + ", " + len.ToString() + "点(ワード単位)";
            if (fErr)
            {
                MakeHeaderErrorData(cmd, 0x02, ref sdat, out slen);
                return;
            }
            // Two reply bytes per point in binary.
            retlen = (short)(len * 2);
            //データ作成
            MakeHeaderData(ref rdat, retlen, ref sdat, out slen);
            if (IsAscii)
            {
                for (i = 0; i < len; i++)
                {
                    F3Dev.GetMemoryIndex(devname[i], out getofs, out mask);
                    // The same 16-bit packing as the block read, done separately for each point
                    // from that point's own mask.
                    if (devtbl[i] <= F3Dev.DEV_IDX_L)
                    {
                        regdata = 0;
                        int dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                        int m = 0x00000001;
                        for (j = 0; j < 16; j++)
                        {
                            if ((dt2 & mask) != 0)
                            {
                                regdata |= m;
                            }
                            mask <<= 1;
                            if (mask >= 0x10000)
                            {
                                mask = 1;
                                getofs += 4;
                                dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                            }
                            m <<= 1;
                        }
                        buf = regdata.ToString("X8");
                        string buf2 = buf.Substring(4, buf.Length - 4);
                        //データ作成
                        for (j = 0; j < buf2.Length; j++)
                        {
                            sdat[slen + j] = (byte)buf2[j];
                        }
                        slen += 4;
                    }
                    else
                    {
                        // Formatted to four hex digits in the same way as the word block read.
                        short dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                        buf = dt2.ToString("X8");
                        string buf2 = buf.Substring(4, buf.Length - 4);
                        for (j = 0; j < buf2.Length; j++)
                        {
                            sdat[slen + j] = (byte)buf2[j];
                        }
                        slen += 4;
                    }
                }
                //終了
                sdat[slen] = 0x0D;
                sdat[slen + 1] = 0x0A;
                slen += 2;
            }
            else
            {
                for (i = 0; i < len; i++)
                {
                    F3Dev.GetMemoryIndex(devname[i], out getofs, out mask);
                    if (devtbl[i] <= F3Dev.DEV_IDX_L)
                    {
                        regdata = 0;
                        int dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                        int m = 0x00000001;
                        for (j = 0; j < 16; j++)
                        {
                            if ((dt2 & mask) != 0)
                            {
                                regdata |= m;
                            }
                            mask <<= 1;
                            if (mask >= 0x10000)
                            {
                                mask = 1;
                                getofs += 4;
                                dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                            }
                            m <<= 1;
                        }
                        short wd1, wd2;
                        DataConvert.DoubleWord2Word(regdata, out wd1, out wd2);
                        wd1 = IPAddress.HostToNetworkOrder(wd1);
                        CopyMemory(ref sdat, slen, wd1, 2);
                        slen += 2;
                    }
                    else
                    {
                        short dt2 = PLCMemory.ReadMemoryINT16(Index, getofs);
                        dt2 = IPAddress.HostToNetworkOrder(dt2);
                        CopyMemory(ref sdat, slen, dt2, 2);
                        slen += 2;
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Word random write: a two-character count of 1 to 32, then that many device and value
        /// pairs. In ASCII a space or comma comes before every device after the first, and each
        /// value is four hex characters placed right after its device's terminator. Every pair is
        /// parsed before anything is written.
        /// </summary>
        private void CheckWordRandomWriting(byte cmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            int j;
            int i;
            int devidx;
            int devnum;
            string dev;
            List<int> devtbl = new List<int>();
            List<int> numtbl = new List<int>();
            List<string> devname = new List<string>();
            List<short> vals = new List<short>();
            short len;
            long putofs;
            int mask;

            //長さ情報
            if (!CheckLenDataInfo(ref rdat, false, ref idx, out len))
            {
                MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                return;
            }
            if (len < 1 || len > 32)
            {
                MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                return;
            }
            for (i = 0; i < len; i++)
            {
                //2点目以降はデバイスの前のデリミタを吸収
                if (IsAscii && i > 0)
                {
                    if (!HasRecvData(idx, 1) || (rdat[idx] != 0x20 && rdat[idx] != 0x2C))
                    {
                        MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                        return;
                    }
                    idx++;
                }
                //デバイスコード情報
                if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
                {
                    MakeHeaderErrorData(cmd, 0x03, ref sdat, out slen);
                    return;
                }
                //Xを書き込んだ場合はエラー
                if (devidx == F3Dev.DEV_IDX_X)
                {
                    MakeHeaderErrorData(cmd, 0x08, ref sdat, out slen);
                    return;
                }
                // The same range rule as the random read. X was already refused with end code 0x08
                // before this check.
                if ((devidx <= F3Dev.DEV_IDX_L && F3Dev.RemakeDevice(dev, 15) == "") || (devidx >= F3Dev.DEV_IDX_D && !F3Dev.CheckDeviceNumber(devidx, devnum)))
                {
                    MakeHeaderErrorData(cmd, 0x05, ref sdat, out slen);
                    return;
                }
                //書込値
                short val;
                if (!CheckData2Info(ref rdat, ref idx, out val))
                {
                    MakeHeaderErrorData(cmd, 0x04, ref sdat, out slen);
                    return;
                }
                devtbl.Add(devidx);
                numtbl.Add(devnum);
                devname.Add(dev);
                vals.Add(val);
            }
            desc = "ランダム書込: " + devname[0] + ", " + len.ToString() + "点(ワード単位)";
            if (fErr)
            {
                MakeHeaderErrorData(cmd, 0x02, ref sdat, out slen);
                return;
            }
            // Each point is written on its own, so a bit-kind point overlapping an earlier point's
            // bits overwrites them in request order.
            for (i = 0; i < len; i++)
            {
                int regdata;
                F3Dev.GetMemoryIndex(devname[i], out putofs, out mask);
                // Bit-kind points spread the value over 16 bits with the same read-modify-write
                // scheme as the block write. The word is stored on each wrap, and once more at the
                // end when the point is not word-aligned.
                if (devtbl[i] <= F3Dev.DEV_IDX_L)
                {
                    //ビット単位
                    regdata = PLCMemory.ReadMemoryINT16(Index, putofs);
                    int dt2 = vals[i];
                    int m = 0x00000001;
                    for (j = 0; j < 16; j++)
                    {
                        if ((dt2 & m) != 0)
                        {
                            regdata |= mask;
                        }
                        else
                        {
                            regdata &= ~mask;
                        }
                        mask <<= 1;
                        if (mask >= 0x10000)
                        {
                            PLCMemory.WriteMemoryL(Index, putofs, regdata & 0xffff);
                            mask = 1;
                            putofs += 4;
                            regdata = PLCMemory.ReadMemoryINT16(Index, putofs);
                        }
                        m <<= 1;
                    }
                    if (mask != 1)
                    {
                        PLCMemory.WriteMemoryL(Index, putofs, regdata & 0xffff);
                    }
                }
                else
                {
                    //ワード単位
                    PLCMemory.WriteMemory(Index, putofs, vals[i]);
                }
            }
            //データ作成
            MakeHeaderData(ref rdat, 0x0000, ref sdat, out slen);
            if (IsAscii)
            {
                //終了
                sdat[slen] = 0x0D;
                sdat[slen + 1] = 0x0A;
                slen += 2;
            }
            return;
        }
        /// <summary>
        /// Checks the frame header and sets cmd. ASCII needs '0', a character from '1' to '4', a
        /// three-letter command, and CR LF as the last two bytes of the request. Binary needs a
        /// command byte with bit 7 clear, a byte from 1 to 4, and a big-endian length that matches
        /// the bytes remaining. endcode is 0x01 when the second byte is out of range, and 0x02 for
        /// any other failure.
        /// </summary>
        private bool CheckHeaderAndCommandData(ref byte[] rdat, int rlen, out int idx, out byte cmd, out byte endcode)
        {
            idx = 0;
            cmd = 0;
            endcode = 0;
            if (IsAscii)
            {
                //ASCII形式
                if (!HasRecvData(idx, 5))
                {
                    endcode = 0x02;
                    return false;
                }
                //ヘッダー確認
                if (rdat[idx] != 0x30)
                {
                    endcode = 0x02;
                    return false;
                }
                // Only the second header byte gives end code 0x01. For example, "05BRD..." fails
                // here.
                if (rdat[idx + 1] < 0x31 || rdat[idx + 1] > 0x34)
                {
                    endcode = 0x01;
                    return false;
                }
                idx += 2;
                //コマンド確認
                switch ((char)rdat[idx] + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString())
                {
                    // Some commands map to codes that CheckRecvData has no case for, and those end
                    // in its default branch.
                    case "BRD":
                        cmd = 0x01;
                        break;
                    case "BWR":
                        cmd = 0x02;
                        break;
                    case "BFL":
                        cmd = 0x03;
                        break;
                    case "BRR":
                        cmd = 0x04;
                        break;
                    case "BRW":
                        cmd = 0x05;
                        break;
                    case "BRS":
                        cmd = 0x06;
                        break;
                    case "BRM":
                        cmd = 0x07;
                        break;
                    case "WRD":
                        cmd = 0x11;
                        break;
                    case "WWR":
                        cmd = 0x12;
                        break;
                    case "WFL":
                        cmd = 0x13;
                        break;
                    case "WRR":
                        cmd = 0x14;
                        break;
                    case "WRW":
                        cmd = 0x15;
                        break;
                    case "WRS":
                        cmd = 0x16;
                        break;
                    case "WRM":
                        cmd = 0x17;
                        break;
                    default:
                        endcode = 0x02;
                        return false;
                }
                idx += 3;
                // The terminator is checked at the end of the whole received frame, using the
                // clamped length, not just after the command.
                if (rdat[rlen - 2] != 0x0D || rdat[rlen - 1] != 0x0A)
                {
                    endcode = 0x02;
                    return false;
                }
            }
            else
            {
                //2進形式
                if (!HasRecvData(idx, 4))
                {
                    endcode = 0x02;
                    return false;
                }
                //ヘッダー確認
                if ((rdat[idx] & 0x80) != 0)
                {
                    endcode = 0x02;
                    return false;
                }
                // In binary the command byte is stored before the next check, so an error reply
                // for a bad second byte can echo it. Failures before this point leave cmd at 0.
                cmd = rdat[idx];
                idx++;
                if (rdat[idx] < 1 || rdat[idx] > 4)
                {
                    endcode = 0x01;
                    return false;
                }
                idx++;
                short tmpslen;
                // The length field counts the bytes after the 4-byte header. For example, a
                // 10-byte request must carry 6 here.
                CopyMemory(out tmpslen, rdat, idx);
                tmpslen = IPAddress.NetworkToHostOrder(tmpslen);
                idx += 2;
                if (tmpslen != rlen - idx)
                {
                    endcode = 0x02;
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Reads one device reference and returns its canonical name, its kind index and its
        /// number. In ASCII it is text ended by a space, comma or CR, and in binary a 2-byte type
        /// code followed by a 4-byte number. The number must then be at least 1 and pass the extra
        /// layout checks for X, Y, L and W.
        /// </summary>
        private bool CheckDeviceInfo(ref byte[] rdat, ref int idx, out string dev, out int devidx, out int devnum)
        {
            int temp;
            dev = "";
            devidx = 0;
            devnum = 0;
            if (IsAscii)
            {
                //ASCII形式
                string str = "";
                StringBuilder sb = new StringBuilder();
                // Reads at most 8 characters. The terminator is consumed along with the name, so
                // callers continue with whatever follows it.
                for (int i = 0; i < 8; i++)
                {
                    if (!HasRecvData(idx, 1))
                    {
                        return false;
                    }
                    if (rdat[idx] == 0x20 || rdat[idx] == 0x2C || rdat[idx] == 0x0D)
                    {
                        str = sb.ToString();
                        idx++;
                        break;
                    }
                    sb.Append((char)rdat[idx]);
                    idx++;
                }
                // An empty name, or one with no terminator within 8 characters, leaves str empty
                // and fails.
                if (str == "")
                {
                    return false;
                }
                // int.Parse both checks and normalizes the number. For example, "D0100" becomes
                // "D100", while "D" or "DX1" throws and returns false.
                try
                {
                    switch (str.Substring(0, 1))
                    {
                        case "X":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "X" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_X;
                            break;
                        case "Y":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "Y" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_Y;
                            break;
                        case "I":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "I" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_I;
                            break;
                        case "E":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "E" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_E;
                            break;
                        case "M":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "M" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_M;
                            break;
                        case "T":
                            // T and C need a second letter to choose the kind. For example, "TS5"
                            // gives "TS5" with DEV_IDX_TS, and "T5" is rejected.
                            if (str.StartsWith("TU"))
                            {
                                temp = int.Parse(str.Substring(2, str.Length - 2));
                                dev = "TU" + temp.ToString();
                                devidx = F3Dev.DEV_IDX_TU;
                            }
                            else if (str.StartsWith("TS"))
                            {
                                temp = int.Parse(str.Substring(2, str.Length - 2));
                                dev = "TS" + temp.ToString();
                                devidx = F3Dev.DEV_IDX_TS;
                            }
                            else if (str.StartsWith("TP"))
                            {
                                temp = int.Parse(str.Substring(2, str.Length - 2));
                                dev = "TP" + temp.ToString();
                                devidx = F3Dev.DEV_IDX_TP;
                            }
                            else if (str.StartsWith("TI"))
                            {
                                temp = int.Parse(str.Substring(2, str.Length - 2));
                                dev = "TI" + temp.ToString();
                                devidx = F3Dev.DEV_IDX_TI;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        case "C":
                            if (str.StartsWith("CU"))
                            {
                                temp = int.Parse(str.Substring(2, str.Length - 2));
                                dev = "CU" + temp.ToString();
                                devidx = F3Dev.DEV_IDX_CU;
                            }
                            else if (str.StartsWith("CS"))
                            {
                                temp = int.Parse(str.Substring(2, str.Length - 2));
                                dev = "CS" + temp.ToString();
                                devidx = F3Dev.DEV_IDX_CS;
                            }
                            else if (str.StartsWith("CP"))
                            {
                                temp = int.Parse(str.Substring(2, str.Length - 2));
                                dev = "CP" + temp.ToString();
                                devidx = F3Dev.DEV_IDX_CP;
                            }
                            else if (str.StartsWith("CI"))
                            {
                                temp = int.Parse(str.Substring(2, str.Length - 2));
                                dev = "CI" + temp.ToString();
                                devidx = F3Dev.DEV_IDX_CI;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        case "L":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "L" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_L;
                            break;
                        case "D":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "D" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_D;
                            break;
                        case "B":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "B" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_B;
                            break;
                        case "F":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "F" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_F;
                            break;
                        case "R":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "R" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_R;
                            break;
                        case "V":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "V" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_V;
                            break;
                        case "Z":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "Z" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_Z;
                            break;
                        case "W":
                            temp = int.Parse(str.Substring(1, str.Length - 1));
                            dev = "W" + temp.ToString();
                            devidx = F3Dev.DEV_IDX_W;
                            break;
                        default:
                            return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                //2進形式
                if (!HasRecvData(idx, 6))
                {
                    return false;
                }
                // The binary reference is 6 bytes: a big-endian 2-byte type code, then a
                // big-endian 4-byte device number.
                short type;
                CopyMemory(out type, rdat, idx);
                type = IPAddress.NetworkToHostOrder(type);
                idx += 2;
                CopyMemory(out temp, rdat, idx);
                temp = IPAddress.NetworkToHostOrder(temp);
                idx += 4;
                // Type codes with no case here are rejected, and the number builds the same
                // canonical name that the ASCII branch produces.
                switch (type)
                {
                    case 0x18:
                        dev = "X" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_X;
                        break;
                    case 0x19:
                        dev = "Y" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_Y;
                        break;
                    case 0x09:
                        dev = "I" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_I;
                        break;
                    case 0x05:
                        dev = "E" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_E;
                        break;
                    case 0x0D:
                        dev = "M" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_M;
                        break;
                    case 0x14:
                        dev = "TU" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_TU;
                        break;
                    case 0x03:
                        dev = "CU" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_CU;
                        break;
                    case 0x0C:
                        dev = "L" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_L;
                        break;
                    case 0x04:
                        dev = "D" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_D;
                        break;
                    case 0x02:
                        dev = "B" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_B;
                        break;
                    case 0x06:
                        dev = "F" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_F;
                        break;
                    case 0x12:
                        dev = "R" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_R;
                        break;
                    case 0x16:
                        dev = "V" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_V;
                        break;
                    case 0x1A:
                        dev = "Z" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_Z;
                        break;
                    case 0x17:
                        dev = "W" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_W;
                        break;
                    case 0x20:
                        dev = "TS" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_TS;
                        break;
                    case 0x21:
                        dev = "TP" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_TP;
                        break;
                    case 0x25:
                        dev = "TI" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_TI;
                        break;
                    case 0x30:
                        dev = "CS" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_CS;
                        break;
                    case 0x31:
                        dev = "CP" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_CP;
                        break;
                    case 0x35:
                        dev = "CI" + temp.ToString();
                        devidx = F3Dev.DEV_IDX_CI;
                        break;
                    default:
                        return false;
                }
            }
            // devnum is assigned before the range checks, so on failure it still holds the parsed
            // number.
            devnum = temp;
            if (temp < 1)
            {
                return false;
            }
            // X and Y numbers are split into three decimal fields. For example, 10305 gives x 1, y
            // 3 and z 5. The fields must fall in 0 to 7, 1 to 16 and 1 to 64, and numbers below
            // 201 are rejected outright, such as 105.
            if (devidx == F3Dev.DEV_IDX_X || devidx == F3Dev.DEV_IDX_Y)
            {
                if (temp < 201)
                {
                    return false;
                }
                int x = temp / 10000;
                int y = (temp % 10000) / 100;
                int z = temp % 100;
                if (x < 0 || x > 7)
                {
                    return false;
                }
                if (y < 1 || y > 16)
                {
                    return false;
                }
                if (z < 1 || z > 64)
                {
                    return false;
                }
            }
            else if (devidx == F3Dev.DEV_IDX_L || devidx == F3Dev.DEV_IDX_W)
            {
                // L and W numbers are split into x = number / 10000 and y = the last four digits.
                // For example, 10100 gives x 1 and y 100, which must fall in 0 to 7 and 1 to 8192.
                int x = temp / 10000;
                int y = temp % 10000;
                if (x < 0 || x > 7)
                {
                    return false;
                }
                if (y < 1 || y > 8192)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Reads a point count at idx and advances past it. In ASCII that is three decimal digits
        /// when fMulti is true, or two when it is false. Binary always uses two big-endian bytes.
        /// </summary>
        private bool CheckLenDataInfo(ref byte[] rdat, bool fMulti, ref int idx, out short dat)
        {
            string str;
            dat = 0;
            if (IsAscii)
            {
                //ASCII形式
                //長さ情報
                if (!HasRecvData(idx, fMulti ? 3 : 2))
                {
                    return false;
                }
                if (fMulti)
                {
                    str = ((char)rdat[idx]) + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString();
                    idx = idx + 3;
                }
                else
                {
                    str = ((char)rdat[idx]) + ((char)rdat[idx + 1]).ToString();
                    idx = idx + 2;
                }
                // Parsed as decimal text, so "016" gives 16. The caller checks the range.
                return short.TryParse(str, out dat);
            }
            if (!HasRecvData(idx, 2))
            {
                return false;
            }
            short tempdat;
            CopyMemory(out tempdat, rdat, idx);
            dat = IPAddress.NetworkToHostOrder(tempdat);
            idx = idx + 2;
            return true;
        }
        /// <summary>
        /// Reads one bit value: one character parsed as a decimal digit in ASCII, or one raw byte
        /// in binary. Callers reject any result other than 0 or 1.
        /// </summary>
        private bool CheckData1Info(ref byte[] rdat, ref int idx, out short dat)
        {
            dat = 0;
            if (!HasRecvData(idx, 1))
            {
                return false;
            }
            if (IsAscii)
            {
                string str = ((char)rdat[idx]).ToString();
                idx++;
                return short.TryParse(str, out dat);
            }
            dat = rdat[idx];
            idx++;
            return true;
        }
        /// <summary>
        /// True when count bytes starting at idx lie inside the clamped request. For example, with
        /// _RecvLen 10, idx 8 and count 2 it is true, but count 3 is false.
        /// </summary>
        private bool HasRecvData(int idx, int count)
        {
            return idx >= 0 && count >= 0 && idx <= _RecvLen - count;
        }
        /// <summary>
        /// Reads one 16-bit value: four hex characters in ASCII, or two big-endian bytes in binary.
        /// </summary>
        private bool CheckData2Info(ref byte[] rdat, ref int idx, out short dat)
        {
            dat = 0;
            if (!HasRecvData(idx, IsAscii ? 4 : 2))
            {
                return false;
            }
            if (IsAscii)
            {
                string str = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString();
                idx = idx + 4;
                // A hex parse into a short keeps the 16-bit pattern, so "FFFF" becomes -1 and the
                // write stores 0xFFFF.
                return short.TryParse(str, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }
            else
            {
                CopyMemory(out dat, rdat, idx);
                dat = IPAddress.NetworkToHostOrder(dat);
                idx = idx + 2;
            }
            return true;
        }
        /// <summary>
        /// Writes an error reply over the start of sdat and resets slen. ASCII gives "11ER" plus
        /// the end code in two hex digits plus CR LF; for example, end code 0x05 gives "11ER05" and
        /// CR LF, 8 bytes. Binary gives the command byte with bit 7 set, the end code, and a zero
        /// length field, 4 bytes.
        /// </summary>
        private void MakeHeaderErrorData(byte cmd, byte endcode, ref byte[] sdat, out int slen)
        {
            slen = 0;
            if (IsAscii)
            {
                //ASCII形式
                sdat[slen] = 0x31;
                sdat[slen + 1] = 0x31;
                slen += 2;
                //終了コード
                string buf = ("ER" + endcode.ToString("X2"));
                sdat[slen] = (byte)buf[0];
                sdat[slen + 1] = (byte)buf[1];
                sdat[slen + 2] = (byte)buf[2];
                sdat[slen + 3] = (byte)buf[3];
                slen += 4;
                //終了
                sdat[slen] = 0x0D;
                sdat[slen + 1] = 0x0A;
                slen += 2;
            }
            else
            {
                //2進形式
                sdat[slen] = (byte)(cmd | 0x80);
                slen++;
                sdat[slen] = endcode;
                slen++;
                short tmpslen = 0;
                tmpslen = IPAddress.HostToNetworkOrder(tmpslen);
                CopyMemory(ref sdat, slen, tmpslen, 2);
                slen += 2;
            }
            return;
        }
        /// <summary>
        /// Writes a success header and sets slen to its length, 4 bytes in both formats. ASCII
        /// gives '1', the request's second header character, then "OK", and ignores reslen. Binary
        /// gives the request's command byte with bit 7 set, a zero byte, then reslen big-endian;
        /// for example, command 0x11 is answered with 0x91.
        /// </summary>
        private void MakeHeaderData(ref byte[] rdat, short reslen, ref byte[] sdat, out int slen)
        {
            int idx = 0;
            slen = 0;
            if (IsAscii)
            {
                //ASCII形式
                sdat[slen] = 0x31;
                sdat[slen + 1] = rdat[idx + 1];
                slen += 2;
                sdat[slen] = 0x4F;
                sdat[slen + 1] = 0x4B;
                slen += 2;
            }
            else
            {
                //2進形式
                sdat[slen] = (byte)(rdat[idx] | 0x80);
                slen++;
                sdat[slen] = 0x00;
                slen++;
                // reslen is the count of data bytes the handler adds after this header.
                short tmpslen = IPAddress.HostToNetworkOrder(reslen);
                CopyMemory(ref sdat, slen, tmpslen, 2);
                slen += 2;
            }
        }
        //PLCシミュレータ用
        public override DeviceInformation[] GetAvailableDeviceInfo()
        {
            // Returns the list as a new array.
            return _DevInfo.ToArray();
        }
        /// <summary>
        /// Succeeds only when F3Dev can parse the name and the parsed kind index appears in
        /// _DevInfo. The out values come from F3Dev either way.
        /// </summary>
        public override bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum)
        {
            if (F3Dev.SeparateDevice(Device, out DevTyp, out DevNum, out BitNum))
            {
                foreach (DeviceInformation info in _DevInfo)
                {
                    if (info.Index == DevTyp)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Rebuilds a device name Offset positions on from Device. Returns an empty string for
        /// names that fail SeparateDevice.
        /// </summary>
        public override string RemakeDevice(string Device, int Offset = 0)
        {
            int devidx, num, bitnum;
            if (SeparateDevice(Device, out devidx, out num, out bitnum))
            {
                foreach (DeviceInformation info in _DevInfo)
                {
                    if (info.Index == devidx)
                    {
                        return F3Dev.RemakeDevice(devidx, num, bitnum, Offset);
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Offset counts words. For bit-kind devices, up to DEV_IDX_L, it is multiplied by 16, so
        /// an offset of 2 moves 32 bits.
        /// </summary>
        public override string RemakeDeviceWord(string Device, int Offset)
        {
            int devidx, num, bitnum;
            if (SeparateDevice(Device, out devidx, out num, out bitnum))
            {
                foreach (DeviceInformation info in _DevInfo)
                {
                    if (info.Index == devidx)
                    {
                        if (devidx <= F3Dev.DEV_IDX_L)
                        {
                            Offset = Offset * 16;
                        }
                        return F3Dev.RemakeDevice(devidx, num, bitnum, Offset);
                    }
                }
            }
            return "";
        }
        //ワード単位のデバイス№として調整
        public override string AdjustWordDevice(string Device)
        {
            // Moves a bit-kind device number down to the start of its 16-bit group, counting from
            // 1, by subtracting 1, clearing the low four bits and adding 1 again. For example, 20
            // becomes 19, then 16, then 17. Word-kind devices keep their number, and bitnum is set
            // to -1 before the rebuild.
            int devidx, num, bitnum;
            if(SeparateDevice(Device, out devidx, out num, out bitnum))
            {
                foreach (DeviceInformation info in _DevInfo)
                {
                    if (info.Index == devidx)
                    {
                        if (devidx <= F3Dev.DEV_IDX_L)
                        {
                            // For X and Y only the last two digits are aligned. For example, 10335
                            // has 35, which becomes 34, then 32, then 33, so the result is 10333.
                            if (devidx == F3Dev.DEV_IDX_X || devidx == F3Dev.DEV_IDX_Y)
                            {
                                //X / Yの場合
                                int dec = num / 10000;
                                int sta = (num % 10000) / 100;
                                int cnt = num % 100;
                                cnt--;
                                cnt &= ~(16 - 1);
                                cnt++;
                                num = dec * 10000 + sta * 100 + cnt;
                            }
                            else if (devidx == F3Dev.DEV_IDX_L)
                            {
                                //Lの場合
                                int dec = num / 10000;
                                // For L the last four digits are aligned. For example, 10100 has
                                // 100, which becomes 99, then 96, then 97, so the result is 10097.
                                int cnt = (num % 10000);
                                cnt--;
                                cnt &= ~(16 - 1);
                                cnt++;
                                num = dec * 10000 + cnt;
                            }
                            else
                            {
                                // Other bit-kind devices align the whole number. For example, 33
                                // stays 33, since 32 cleared of its low four bits is still 32.
                                num--;
                                num &= ~(16 - 1);
                                num++;
                            }
                        }
                        else
                        {
                            //ビット単位ではない
                            bitnum = -1;
                        }
                        return F3Dev.RemakeDevice(devidx, num, bitnum, 0);
                    }
                }
            }
            return "";
        }
        public override string GetDefaultDevice()
        {
            return "D1";
        }
        public override bool GetMemoryIndex(string Device, out long Offset, out int Mask)
        {
            // Delegates to F3Dev directly, with no _DevInfo check, unlike the name helpers above.
            return F3Dev.GetMemoryIndex(Device, out Offset, out Mask);
        }
    }
}
