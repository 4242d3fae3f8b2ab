/*
 * Emulates a PLC that answers framed read and write requests, in ASCII or binary form as IsAscii
 * selects, against a shared PLCMemory image. CheckRecvData first runs CheckHeaderAndCommandData.
 * That call checks the fixed routing fields and the declared length, sets _f4E and leaves idx on
 * the request body. It then hands the body to one of four handlers chosen by the command code.
 * Each handler decodes device specs with CheckDeviceInfo and counts or values with the
 * CheckData*Info readers, checks ranges through KVDev, and only then touches memory. Every reply
 * is built by MakeHeaderData or one of the two MakeHeaderErrorData overloads, and all of them read
 * _f4E. The device-name overrides at the end accept only types kept in _DevInfo by the
 * constructor.
 */
using System;
using System.Collections.Generic;
using CommonLib;

namespace DummyPLC
{
    /// <summary>
    /// Each handler writes its reply into the caller's sdat buffer from offset zero and reports the
    /// used length through slen. The reply builders reset slen to 0, so whichever builder runs last
    /// decides the reply.
    /// </summary>
    public class PLC_IMCKV : PLCImitation
    {
        /// <summary>
        /// End codes written into error replies as a 16-bit value: four hex digits in ASCII mode,
        /// two bytes in binary mode. The unchecked casts let codes with the top bit set fit in a
        /// short.
        /// </summary>
        private enum EndCode : short
        {
            WrongDeviceCode = unchecked((short)0xC050),
            WrongData = unchecked((short)0xC051),
            WrongDevice = unchecked((short)0xC051),
            CannotProcess = unchecked((short)0xC056),
            WrongLength2 = unchecked((short)0xC058),
            WrongSubcommand = unchecked((short)0xC059),
            WrongRequest = unchecked((short)0xC05B),
            WrongSubcommandOrData = unchecked((short)0xC05C),
            WrongLength = unchecked((short)0xC061),
            NotFoundModule = 0x4A00,
            NotFoundMultiDropNumber = 0x4B00,
        }

        /// <summary>
        /// Device types this imitation exposes. SeparateDevice, RemakeDevice, RemakeDeviceWord and
        /// AdjustWordDevice accept a device only when its type index appears here.
        /// </summary>
        private readonly List<DeviceInformation> _DevInfo;
        /// <summary>
        /// Set per request by CheckHeaderAndCommandData when the serial-carrying form is seen
        /// ("5400" in ASCII, first byte 0x54 in binary). All three reply builders read it to choose
        /// the D400/D4 subheader and to echo the serial block, so the header check must run before
        /// any reply is built.
        /// </summary>
        private bool _f4E;

        public PLC_IMCKV()
        {
            // The full device list comes from KVDev and is trimmed below.
            DeviceInformation[] devs = KVDev.GetAvailableDeviceInfo();

            _DevInfo = new List<DeviceInformation>();
            foreach (DeviceInformation inf in devs)
            {
                // Keeps only names shorter than three characters that do not start with V and are
                // not TM, Z, TS, CS or AT. For example DM is kept, while TM and any three-letter
                // name are dropped.
                if ((inf.Name.Length < 3) && (!inf.Name.StartsWith("V")) && (inf.Name != "TM") && (inf.Name != "Z") && (inf.Name != "TS") && (inf.Name != "CS") && (inf.Name != "AT"))
                    _DevInfo.Add(inf);
            }
        }

        public override int Vender { get { return (2); } }

        /// <summary>
        /// rdat holds the request and rlen its valid length. The returned buffer's first slen bytes
        /// are the reply. desc receives a readable summary once the request body parses, and stays
        /// empty on header and parse errors. When fErr is set, a request that passes every check is
        /// answered with CannotProcess and memory is left untouched.
        /// </summary>
        public override byte[] CheckRecvData(byte[] rdat, int rlen, out int slen, out string desc, bool fErr)
        {
            byte[] sdat;
            int idx;
            short cmd, subcmd, endcode;
            short serial = 0;
            bool fHeader = false;

            // 4096 bytes covers the largest reply the limits allow. For example, an ASCII word
            // read of 960 points needs 3840 data characters plus at most a 30-character
            // serial-form header.
            sdat = new byte[4096];
            slen = 0;
            desc = "";
            try
            {
                // When the header itself is bad, its routing fields cannot be echoed, so the
                // overload that writes fixed routing values and the parsed serial is used.
                if (!CheckHeaderAndCommandData(ref rdat, rlen, out idx, out cmd, out subcmd, out endcode, out serial))
                {
                    MakeHeaderErrorData(endcode, serial, ref sdat, out slen);
                    return (sdat);
                }
                // From here on the header is known to be well formed, which lets error replies
                // echo the request's own routing fields.
                fHeader = true;
                // Only subcommand 0 (word units) and 1 (bit units) get past this point. Any other
                // subcommand is answered with WrongSubcommand.
                if ((subcmd != 0) && (subcmd != 1))
                {
                    MakeHeaderErrorData((short)EndCode.WrongSubcommand, ref rdat, ref sdat, out slen);
                    return (sdat);
                }

                // Command codes select block read, block write, random read and random write. Each
                // handler continues parsing from idx, which now points just past the subcommand.
                switch (cmd)
                {
                    case 0x0401: CheckBlockReading(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr); break;
                    case 0x1401: CheckBlockWriting(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr); break;
                    case 0x0403: CheckRandomReading(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr); break;
                    case 0x1402: CheckRandomWriting(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr); break;
                    // An unknown command gets the same end code as an unknown subcommand.
                    default:
                        MakeHeaderErrorData((short)EndCode.WrongSubcommand, ref rdat, ref sdat, out slen);
                        break;
                }
            }
            catch (Exception ex) when (ex is IndexOutOfRangeException || ex is ArgumentException)
            {
                // Reading past the end of rdat throws IndexOutOfRangeException, and both caught
                // exception types are answered with WrongLength. desc is cleared so a half-built
                // summary is not reported. fHeader chooses between the echoing error reply and the
                // fixed-header one.
                desc = "";
                if (fHeader)
                    MakeHeaderErrorData((short)EndCode.WrongLength, ref rdat, ref sdat, out slen);
                else
                    MakeHeaderErrorData((short)EndCode.WrongLength, serial, ref sdat, out slen);
            }

            return (sdat);
        }

        /// <summary>
        /// Parses the device, then the point count, validates both, and then builds one of three
        /// reply shapes. These are words packed from a bit device, words read from a word device,
        /// or single bits from a bit device. Memory is only read, and nothing is read until every
        /// check has passed.
        /// </summary>
        private void CheckBlockReading(short subcmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            bool fB;
            int i, j;
            string dev;
            int devidx, devnum;
            short n;
            long offs;
            int mask;
            short resl;
            string tmp;
            string hex;
            int val;

            fB = false;
            // fB selects bit units. The dispatcher only lets subcommands 0 and 1 through, so in
            // practice fB equals subcmd == 1.
            if ((subcmd == 0x0001) || (subcmd == 0x0003)) fB = true;
            // A device spec that fails to decode gets WrongDeviceCode in ASCII mode and
            // WrongRequest in binary mode. The same pairing is used by every handler.
            if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
            {
                if (IsAscii)
                    MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                else
                    MakeHeaderErrorData((short)EndCode.WrongRequest, ref rdat, ref sdat, out slen);
                desc = "";
                return;
            }
            // The point count is four hex digits in ASCII or two bytes in binary. In ASCII a
            // non-hex digit fails here.
            if (!CheckData2Info(ref rdat, ref idx, out n))
            {
                MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                desc = "";
                return;
            }
            // Int16 hex parsing turns "FFFF" into -1, which the n < 1 test rejects along with 0.
            // Word units allow 1 to 960 points. Bit units allow up to 3584 in ASCII and 7168 in
            // binary, so 961 words or 3585 ASCII bits give WrongData.
            if ((n < 1) || (!fB && (n > 960)) || (fB && IsAscii && (n > 3584)) || (fB && !IsAscii && (n > 7168)))
            {
                MakeHeaderErrorData((short)EndCode.WrongData, ref rdat, ref sdat, out slen);
                desc = "";
                return;
            }
            // The summary is set before the remaining checks, so it survives the
            // bit-units-on-word-device error and the fErr reply below.
            desc = "ブロック読出: " + dev + ", " + n.ToString() + "点";
            if (!fB)
            {
                desc += "(ワード単位)";
            }
            else
            {
                desc += "(ビット単位)";
                // Bit-unit access is refused for word devices, since their memory holds whole
                // values rather than addressable bits.
                if (IsWordDev(devidx))
                {
                    MakeHeaderErrorData((short)EndCode.WrongSubcommandOrData, ref rdat, ref sdat, out slen);
                    return;
                }
            }
            // Forced failure: every check has passed, but the reply is CannotProcess and no memory
            // is read.
            if (fErr)
            {
                MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                return;
            }

            if (!fB)
            {
                // Word units on a bit device: each returned word is 16 consecutive bits starting
                // at the requested bit.
                if (IsBitDev(devidx))
                {
                    // Reading n words from a bit device covers n*16 bits. RemakeDevice carries R,
                    // MR, LR and CR every 16 bits, so n=2 from R105 needs R304 to exist.
                    if (KVDev.RemakeDevice(devidx, devnum, -1, (n * 16) - 1) == "" ||
                        !KVDev.GetMemoryIndex(dev, out offs, out mask))
                    {
                        MakeHeaderErrorData((short)EndCode.WrongDevice, ref rdat, ref sdat, out slen);
                        return;
                    }
                    // The ASCII data length is four hex characters per word plus the 4-character
                    // end code; for example n = 3 gives 16. MakeHeaderData writes the header and
                    // leaves slen where the data starts.
                    if (IsAscii)
                    {
                        resl = (short)((n * 2 * 2) + 4);
                        MakeHeaderData(ref rdat, resl, 0, ref sdat, out slen);
                        // For each word, 16 bits are gathered into b, low bit first. mask starts
                        // at the device's own bit in the memory word at offs. When it shifts past
                        // bit 15 it wraps to bit 0 of the next word, 4 bytes further on. For
                        // example, a start at mask 0x0008 takes 13 bits from the first word and 3
                        // from the next.
                        for (i = 0; i < n; i++)
                        {
                            int b = 0;
                            int r = PLCMemory.ReadMemoryINT16(Index, offs);
                            int m = 1;
                            for (j = 0; j < 16; j++)
                            {
                                if ((r & mask) != 0) b |= m;
                                mask <<= 1;
                                if (mask >= 0x10000)
                                {
                                    mask = 0x0001;
                                    offs += 4;
                                    r = PLCMemory.ReadMemoryINT16(Index, offs);
                                }
                                m <<= 1;
                            }
                            // Formatting with X8 and keeping the last four characters always
                            // yields exactly four uppercase hex digits, whatever the upper bits
                            // hold.
                            tmp = b.ToString("X8");
                            hex = tmp[4..];
                            for (j = 0; j < hex.Length; j++)
                                sdat[slen + j] = (byte)hex[j];
                            slen += 4;
                        }
                    }
                    else
                    {
                        // The binary data length is two bytes per word plus the 2-byte end code; n
                        // = 3 gives 8.
                        resl = (short)((n * 2) + 2);
                        MakeHeaderData(ref rdat, resl, 0, ref sdat, out slen);
                        for (i = 0; i < n; i++)
                        {
                            int b = 0;
                            int r = PLCMemory.ReadMemoryINT16(Index, offs);
                            int m = 1;
                            for (j = 0; j < 16; j++)
                            {
                                if ((r & mask) != 0) b |= m;
                                mask <<= 1;
                                if (mask >= 0x10000)
                                {
                                    mask = 0x0001;
                                    offs += 4;
                                    r = PLCMemory.ReadMemoryINT16(Index, offs);
                                }
                                m <<= 1;
                            }
                            // CopyMemory places two bytes of b at the current reply position, then
                            // slen moves past them.
                            CopyMemory(ref sdat, slen, b, 2);
                            slen += 2;
                        }
                    }
                }
                else
                {
                    // The last word of the range must exist. For example DM10 with n = 5 requires
                    // DM14.
                    if (!KVDev.CheckDeviceNumber(devidx, devnum + n - 1) ||
                        !KVDev.GetMemoryIndex(dev, out offs, out mask))
                    {
                        MakeHeaderErrorData((short)EndCode.WrongDevice, ref rdat, ref sdat, out slen);
                        return;
                    }
                    if (IsAscii)
                    {
                        resl = (short)((n * 2 * 2) + 4);
                        MakeHeaderData(ref rdat, resl, 0, ref sdat, out slen);
                        for (i = 0; i < n; i++)
                        {
                            // Each word device occupies one 16-bit value per 4-byte slot in
                            // PLCMemory, so offs steps by 4 per point.
                            val = PLCMemory.ReadMemoryINT16(Index, offs);
                            tmp = val.ToString("X8");
                            hex = tmp[4..];
                            for (j = 0; j < hex.Length; j++)
                                sdat[slen + j] = (byte)hex[j];
                            slen += 4;
                            offs += 4;
                        }
                    }
                    else
                    {
                        resl = (short)((n * 2) + 2);
                        MakeHeaderData(ref rdat, resl, 0, ref sdat, out slen);
                        for (i = 0; i < n; i++)
                        {
                            val = PLCMemory.ReadMemoryINT16(Index, offs);
                            CopyMemory(ref sdat, slen, val, 2);
                            slen += 2;
                            offs += 4;
                        }
                    }
                }
            }
            else
            {
                // Bit units: the bit n-1 places after the start must exist, with R, MR, LR and CR
                // carrying every 16 bits as RemakeDevice applies it.
                if (KVDev.RemakeDevice(devidx, devnum, -1, n - 1) == "" ||
                    !KVDev.GetMemoryIndex(dev, out offs, out mask))
                {
                    MakeHeaderErrorData((short)EndCode.WrongDevice, ref rdat, ref sdat, out slen);
                    return;
                }
                if (IsAscii)
                {
                    // ASCII bit replies use one '0' or '1' character per bit plus the 4-character
                    // end code; n = 5 gives 9.
                    resl = (short)(n + 4);
                    MakeHeaderData(ref rdat, resl, 0, ref sdat, out slen);
                    // The memory word is read once here and reread only when mask wraps into the
                    // next word.
                    val = PLCMemory.ReadMemoryINT16(Index, offs);
                    for (i = 0; i < n; i++)
                    {
                        if ((val & mask) != 0)
                        {
                            sdat[slen] = (byte)'1';
                        }
                        else
                        {
                            sdat[slen] = (byte)'0';
                        }
                        slen++;
                        mask <<= 1;
                        if (mask >= 0x10000)
                        {
                            mask = 0x0001;
                            offs += 4;
                            val = PLCMemory.ReadMemoryINT16(Index, offs);
                        }
                    }
                }
                else
                {
                    // Binary bit replies pack two bits per byte, the first in the high nibble
                    // (0x10) and the second in the low nibble (0x01). For n = 3, (3+1)>>1 = 2 data
                    // bytes plus the 2-byte end code gives 4, and the second byte holds only the
                    // third bit.
                    resl = (short)(((n + 1) >> 1) + 2);
                    MakeHeaderData(ref rdat, resl, 0, ref sdat, out slen);
                    val = PLCMemory.ReadMemoryINT16(Index, offs);
                    for (i = 0; i < n; i++)
                    {
                        // An even index starts a fresh byte by assignment, which also clears any
                        // old low nibble. An odd index ORs in the low nibble and closes the byte.
                        if (i % 2 == 0)
                        {
                            if ((val & mask) != 0)
                                sdat[slen] = (byte)0x10;
                            else
                                sdat[slen] = (byte)0x00;
                        }
                        else
                        {
                            if ((val & mask) != 0)
                                sdat[slen] |= (byte)0x01;
                            slen++;
                        }
                        mask <<= 1;
                        if (mask >= 0x10000)
                        {
                            mask = 0x0001;
                            offs += 4;
                            val = PLCMemory.ReadMemoryINT16(Index, offs);
                        }
                    }
                    // With an odd n the last byte was opened but never closed, so slen is advanced
                    // here to include it.
                    if ((n % 2) != 0) slen++;
                }
            }
        }

        /// <summary>
        /// Every value is parsed out of the request before any device range is checked or memory is
        /// written. A malformed or short data section therefore leaves memory unchanged. A
        /// successful reply carries only the header and end code.
        /// </summary>
        private void CheckBlockWriting(short subcmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            bool fB;
            string dev;
            int devidx, devnum;
            short n;
            List<short> val;
            int i, j;

            fB = false;
            if ((subcmd == 0x0001) || (subcmd == 0x0003)) fB = true;
            if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
            {
                if (IsAscii)
                    MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                else
                    MakeHeaderErrorData((short)EndCode.WrongRequest, ref rdat, ref sdat, out slen);
                desc = "";
                return;
            }
            if (!CheckData2Info(ref rdat, ref idx, out n))
            {
                MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                desc = "";
                return;
            }
            if ((n < 1) || (!fB && (n > 960)) || (fB && IsAscii && (n > 3584)) || (fB && !IsAscii && (n > 7168)))
            {
                MakeHeaderErrorData((short)EndCode.WrongData, ref rdat, ref sdat, out slen);
                desc = "";
                return;
            }
            // Holds one 16-bit value per point in word units, or 0/1 per bit in bit units. This
            // keeps the parsing side separate from the memory-writing side below.
            val = new List<short>();
            if (!fB)
            {
                // Word units: n values follow the count, each four hex digits or two bytes.
                for (i = 0; i < n; i++)
                {
                    if (!CheckData2Info(ref rdat, ref idx, out short v))
                    {
                        MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                        desc = "";
                        return;
                    }
                    val.Add(v);
                }
            }
            else
            {
                if (IsAscii)
                {
                    // ASCII bit data uses one character per bit, and anything other than '0' or
                    // '1' is rejected.
                    for (i = 0; i < n; i++)
                    {
                        if ((rdat[idx] != (byte)'0') && (rdat[idx] != (byte)'1'))
                        {
                            MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                            desc = "";
                            return;
                        }
                        if (rdat[idx] == (byte)'0')
                            val.Add((short)0x0000);
                        else
                            val.Add((short)0x0001);
                        idx++;
                    }
                }
                else
                {
                    // Binary bit data packs two bits per byte with the high nibble first. The 0xEE
                    // test rejects any bit other than 0x10 and 0x01, so 0x11 gives bits 1,1 and
                    // 0x12 is refused. idx moves on only after the odd-index bit, so both bits
                    // come from the same byte.
                    for (i = 0; i < n; i++)
                    {
                        if ((rdat[idx] & 0xEE) != 0)
                        {
                            MakeHeaderErrorData((short)EndCode.WrongRequest, ref rdat, ref sdat, out slen);
                            desc = "";
                            return;
                        }
                        if (i % 2 == 0)
                        {
                            if ((rdat[idx] & 0x10) != 0)
                                val.Add((short)0x0001);
                            else
                                val.Add((short)0x0000);
                        }
                        else
                        {
                            if ((rdat[idx] & 0x01) != 0)
                                val.Add((short)0x0001);
                            else
                                val.Add((short)0x0000);
                            idx++;
                        }
                    }
                }
            }
            // Built after the data parses, so errors in the data section leave desc empty, while
            // later device errors keep it.
            desc = "ブロック書込: " + dev + ", " + n.ToString() + "点";
            if (!fB)
            {
                desc += "(ワード単位)";
            }
            else
            {
                desc += "(ビット単位)";
                if (IsWordDev(devidx))
                {
                    MakeHeaderErrorData((short)EndCode.WrongSubcommandOrData, ref rdat, ref sdat, out slen);
                    return;
                }
            }
            if (fErr)
            {
                MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                return;
            }

            if (!fB)
            {
                // Word units into a bit device: each 16-bit value is spread over 16 consecutive
                // bits, low bit first, from the device's start bit. t holds the current memory
                // word and is written back when mask wraps and after each value whose bits end
                // mid-word. For example, a start at bit 4 flushes after 12 bits, then the next
                // word takes 4 bits and is flushed at the end.
                if (IsBitDev(devidx))
                {
                    if (KVDev.RemakeDevice(devidx, devnum, -1, (n * 16) - 1) == "" ||
                        !KVDev.GetMemoryIndex(dev, out long offs, out int mask))
                    {
                        MakeHeaderErrorData((short)EndCode.WrongDevice, ref rdat, ref sdat, out slen);
                        return;
                    }
                    // t is read once before the loop and carried across values, so consecutive
                    // values share a partly filled word without rereading it.
                    int t = PLCMemory.ReadMemoryINT16(Index, offs);
                    for (i = 0; i < n; i++)
                    {
                        int b = val[i];
                        int m = 1;
                        for (j = 0; j < 16; j++)
                        {
                            if ((b & m) != 0)
                                t |= mask;
                            else
                                t &= ~mask;
                            mask <<= 1;
                            if (mask >= 0x10000)
                            {
                                // The finished word is stored (low 16 bits) before the next one is
                                // loaded.
                                PLCMemory.WriteMemoryL(Index, offs, t & 0xFFFF);
                                mask = 0x0001;
                                offs += 4;
                                t = PLCMemory.ReadMemoryINT16(Index, offs);
                            }
                            m <<= 1;
                        }
                        // mask != 1 means the current word holds changed bits not yet stored. When
                        // the start bit is 0, each value fills whole words and every store happens
                        // at the wrap.
                        if (mask != 1)
                            PLCMemory.WriteMemoryL(Index, offs, t & 0xFFFF);
                    }
                }
                else
                {
                    // The mask is not needed for a word device, and WriteMemory stores all n
                    // values from offs onward.
                    if (!KVDev.CheckDeviceNumber(devidx, devnum + n - 1) ||
                        !KVDev.GetMemoryIndex(dev, out long offs, out int _))
                    {
                        MakeHeaderErrorData((short)EndCode.WrongDevice, ref rdat, ref sdat, out slen);
                        return;
                    }
                    PLCMemory.WriteMemory(Index, offs, val.ToArray(), n);
                }
            }
            else
            {
                // Bit units: each bit is read, set or cleared, and written back at once, so no
                // trailing store is needed. After bit 15 the next memory word at offs+4 is used.
                if (KVDev.RemakeDevice(devidx, devnum, -1, n - 1) == "" ||
                    !KVDev.GetMemoryIndex(dev, out long offs, out int mask))
                {
                    MakeHeaderErrorData((short)EndCode.WrongDevice, ref rdat, ref sdat, out slen);
                    return;
                }
                for (i = 0; i < n; i++)
                {
                    int t = PLCMemory.ReadMemoryINT16(Index, offs);
                    if (val[i] != 0) t |= mask;
                    else t &= ~mask;
                    PLCMemory.WriteMemoryL(Index, offs, t & 0xFFFF);
                    mask <<= 1;
                    if (mask >= 0x10000)
                    {
                        mask = 0x0001;
                        offs += 4;
                    }
                }
            }
            // The success reply's length field covers only the end code, which is 4 characters in
            // ASCII or 2 bytes in binary, and the end code written is 0.
            if (IsAscii)
            {
                MakeHeaderData(ref rdat, 4, 0, ref sdat, out slen);
            }
            else
            {
                MakeHeaderData(ref rdat, 2, 0, ref sdat, out slen);
            }
        }

        /// <summary>
        /// Reads n1 single-word points and then n2 double-word points, each device listed
        /// separately. The first pass decodes and validates every device into parallel lists. The
        /// second pass reads memory and appends values in request order. subcmd is not consulted
        /// here.
        /// </summary>
        private void CheckRandomReading(short subcmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            short n1, n2;
            int i;
            int j;
            int v;
            string dev;
            int devidx, devnum;
            List<int> devidx1 = new();
            List<int> devnum1 = new();
            List<string> dev1 = new();
            List<int> devidx2 = new();
            List<int> devnum2 = new();
            List<string> dev2 = new();
            long offs;
            int mask;
            short resl;
            string tmp;

            // Both counts are two hex characters or one byte, so each is 0 to 255.
            if (!CheckData1Info(ref rdat, ref idx, out n1))
            {
                MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                return;
            }
            if (!CheckData1Info(ref rdat, ref idx, out n2))
            {
                MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                return;
            }
            // The combined count must be 1 to 192. For example n1 = 100 with n2 = 100 gives 200
            // and is rejected, and both counts zero is rejected too.
            short total = (short)(n1 + n2);
            if ((total < 1) || (n1 < 0) || (n2 < 0) || (total > 192))
            {
                MakeHeaderErrorData((short)EndCode.WrongData, ref rdat, ref sdat, out slen);
                return;
            }
            for (i = 0; i < n1; i++)
            {
                if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
                {
                    if (IsAscii)
                        MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                    else
                        MakeHeaderErrorData((short)EndCode.WrongRequest, ref rdat, ref sdat, out slen);
                    return;
                }
                // A word read of a bit device covers 16 bits, so the bit 15 bits on must exist. A
                // word device needs only devnum itself.
                bool valid_check = (IsBitDev(devidx) && KVDev.RemakeDevice(devidx, devnum, -1, 15) != "") ||
                                   (IsWordDev(devidx) && KVDev.CheckDeviceNumber(devidx, devnum));
                // A device whose range does not exist is answered with CannotProcess here, unlike
                // block reads, which use WrongDevice.
                if (!valid_check)
                {
                    MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                    return;
                }
                devidx1.Add(devidx);
                devnum1.Add(devnum);
                dev1.Add(dev);
            }
            for (i = 0; i < n2; i++)
            {
                if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
                {
                    if (IsAscii)
                        MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                    else
                        MakeHeaderErrorData((short)EndCode.WrongRequest, ref rdat, ref sdat, out slen);
                    return;
                }
                // A double word covers 32 bits of a bit device, or two consecutive word devices,
                // so the bit 31 bits on or devnum+1 must exist.
                bool valid_check = (IsBitDev(devidx) && KVDev.RemakeDevice(devidx, devnum, -1, 31) != "") ||
                                   (IsWordDev(devidx) && KVDev.CheckDeviceNumber(devidx, devnum + 1));
                if (!valid_check)
                {
                    MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                    return;
                }
                devidx2.Add(devidx);
                devnum2.Add(devnum);
                dev2.Add(dev);
            }
            // Because the total is at least 1, n2 == 0 implies n1 ≥ 1 and n1 == 0 implies n2 ≥ 1.
            // The first element indexed in each branch therefore exists.
            if (n2 == 0)
            {
                desc = "ランダム読出: " + dev1[0] + ", " + n1.ToString() + "点(ワード)";
            }
            else if (n1 == 0)
            {
                desc = "ランダム読出: " + dev2[0] + ", " + n2.ToString() + "点(ダブルワード)";
            }
            else
            {
                desc = "ランダム読出: " + dev1[0] + "/" + dev2[0] + ", " + n1.ToString() + "/" + n2.ToString() + "点(ワード/ダブル)";
            }
            if (fErr)
            {
                MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                return;
            }
            // ASCII data length is 4 characters per word point, 8 per double word, plus 4 for the
            // end code; n1 = 2 with n2 = 1 gives 20.
            if (IsAscii)
            {
                resl = (short)((n1 * 4) + (n2 * 8) + 4);
                MakeHeaderData(ref rdat, resl, 0, ref sdat, out slen);
                for (i = 0; i < n1; i++)
                {
                    // The lookup's result is not checked here. offs1 and mask1 locate the device's
                    // first memory word and bit.
                    KVDev.GetMemoryIndex(dev1[i], out long offs1, out int mask1);
                    string tmp2;
                    // Bit devices return 16 bits starting at their own bit, with the same wrap to
                    // the next word at offs+4 as block reads. Word devices return their single
                    // 16-bit value.
                    if (IsBitDev(devidx1[i]))
                    {
                        int b = 0;
                        int m = 1;
                        int r = PLCMemory.ReadMemoryINT16(Index, offs1);
                        for (j = 0; j < 16; j++)
                        {
                            if ((r & mask1) != 0) b |= m;
                            mask1 <<= 1;
                            if (mask1 >= 0x10000)
                            {
                                mask1 = 0x0001;
                                offs1 += 4;
                                r = PLCMemory.ReadMemoryINT16(Index, offs1);
                            }
                            m <<= 1;
                        }
                        tmp = b.ToString("X8");
                        tmp2 = tmp[4..];
                    }
                    else
                    {
                        int r = PLCMemory.ReadMemoryINT16(Index, offs1);
                        tmp = r.ToString("X8");
                        tmp2 = tmp[4..];
                    }
                    for (j = 0; j < tmp2.Length; j++)
                        sdat[slen + j] = (byte)tmp2[j];
                    slen += 4;
                }
                // Double words: a bit device yields 32 bits, so at least one wrap into a following
                // word always occurs. A word device is read as 32 bits at offs. All eight X8
                // digits are sent, so no slicing is needed.
                for (i = 0; i < n2; i++)
                {
                    KVDev.GetMemoryIndex(dev2[i], out long offs2, out int mask2);
                    if (IsBitDev(devidx2[i]))
                    {
                        int b = 0;
                        int m = 1;
                        int r = PLCMemory.ReadMemoryINT16(Index, offs2);
                        for (j = 0; j < 32; j++)
                        {
                            if ((r & mask2) != 0) b |= m;
                            mask2 <<= 1;
                            if (mask2 >= 0x10000)
                            {
                                mask2 = 0x0001;
                                offs2 += 4;
                                r = PLCMemory.ReadMemoryINT16(Index, offs2);
                            }
                            m <<= 1;
                        }
                        tmp = b.ToString("X8");
                    }
                    else
                    {
                        int r = PLCMemory.ReadMemoryINT32(Index, offs2);
                        tmp = r.ToString("X8");
                    }
                    for (j = 0; j < tmp.Length; j++)
                        sdat[slen + j] = (byte)tmp[j];
                    slen += 8;
                }
            }
            else
            {
                // Binary data length is 2 bytes per word point, 4 per double word, plus 2 for the
                // end code; n1 = 2 with n2 = 1 gives 10.
                resl = (short)((n1 * 2) + (n2 * 4) + 2);
                MakeHeaderData(ref rdat, resl, 0, ref sdat, out slen);
                for (i = 0; i < n1; i++)
                {
                    KVDev.GetMemoryIndex(dev1[i], out offs, out mask);
                    if (IsBitDev(devidx1[i]))
                    {
                        int r = PLCMemory.ReadMemoryINT16(Index, offs);
                        v = 0;
                        int m = 1;
                        for (j = 0; j < 16; j++)
                        {
                            if ((r & mask) != 0) v |= m;
                            mask <<= 1;
                            if (mask >= 0x10000)
                            {
                                mask = 0x0001;
                                offs += 4;
                                r = PLCMemory.ReadMemoryINT16(Index, offs);
                            }
                            m <<= 1;
                        }
                    }
                    else
                    {
                        v = PLCMemory.ReadMemoryINT16(Index, offs);
                    }
                    // Word points take two bytes of v and double-word points take four.
                    CopyMemory(ref sdat, slen, v, 2);
                    slen += 2;
                }
                for (i = 0; i < n2; i++)
                {
                    KVDev.GetMemoryIndex(dev2[i], out offs, out mask);
                    if (IsBitDev(devidx2[i]))
                    {
                        int r = PLCMemory.ReadMemoryINT16(Index, offs);
                        v = 0;
                        int m = 1;
                        for (j = 0; j < 32; j++)
                        {
                            if ((r & mask) != 0) v |= m;
                            mask <<= 1;
                            if (mask >= 0x10000)
                            {
                                mask = 0x0001;
                                offs += 4;
                                r = PLCMemory.ReadMemoryINT16(Index, offs);
                            }
                            m <<= 1;
                        }
                    }
                    else
                    {
                        v = PLCMemory.ReadMemoryINT32(Index, offs);
                    }
                    CopyMemory(ref sdat, slen, v, 4);
                    slen += 4;
                }
            }
        }

        /// <summary>
        /// Subcommand 0 carries n1 word points and n2 double-word points, each device followed by
        /// its value. Subcommand 1 carries one count of bit points, each device followed by a
        /// one-field value. In both layouts every entry is decoded and validated before fErr is
        /// checked and before anything is written. Entries are then applied in request order, so a
        /// device listed twice keeps its last value.
        /// </summary>
        private void CheckRandomWriting(short subcmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            bool fB;
            short n1, n2;
            int i;
            List<int> devidx1;
            List<int> devnum1;
            List<short> val1;
            List<string> dev1;
            List<int> devidx2;
            List<int> devnum2;
            List<int> val2;
            List<string> dev2;
            string dev;
            int devidx, devnum;
            long offs;
            int mask, n;

            fB = false;
            if ((subcmd == 0x0001) || (subcmd == 0x0003)) fB = true;
            if (!fB)
            {
                if (!CheckData1Info(ref rdat, ref idx, out n1))
                {
                    MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                    return;
                }
                if (!CheckData1Info(ref rdat, ref idx, out n2))
                {
                    MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                    return;
                }
                // Counts are weighted at 12 per word point and 14 per double-word point against a
                // limit of 1920. For example n1 = 100 with n2 = 50 gives 1900 and passes, n1 = 160
                // alone gives 1920 and passes, and n1 = 161 gives 1932 and fails. With each count
                // at most 255 the weighted sum fits in a short.
                short total = (short)((n1 * 12) + (n2 * 14));
                if ((total < 1) || (n1 < 0) || (n2 < 0) || (total > (120 * 16)))
                {
                    MakeHeaderErrorData((short)EndCode.WrongData, ref rdat, ref sdat, out slen);
                    return;
                }
                devidx1 = new List<int>();
                devnum1 = new List<int>();
                val1 = new List<short>();
                dev1 = new List<string>();
                devidx2 = new List<int>();
                devnum2 = new List<int>();
                val2 = new List<int>();
                dev2 = new List<string>();
                for (i = 0; i < n1; i++)
                {
                    if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
                    {
                        if (IsAscii)
                            MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                        else
                            MakeHeaderErrorData((short)EndCode.WrongRequest, ref rdat, ref sdat, out slen);
                        return;
                    }
                    // Same existence rule as random reads: 16 bits on for a bit device, or the
                    // device itself for a word device.
                    bool valid_check = (IsBitDev(devidx) && KVDev.RemakeDevice(devidx, devnum, -1, 15) != "") ||
                                       (IsWordDev(devidx) && KVDev.CheckDeviceNumber(devidx, devnum));
                    if (!valid_check)
                    {
                        MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                        return;
                    }
                    // A word value follows each word-point device: four hex digits or two bytes.
                    if (!CheckData2Info(ref rdat, ref idx, out short valx))
                    {
                        MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                        return;
                    }
                    devidx1.Add(devidx);
                    devnum1.Add(devnum);
                    dev1.Add(dev);
                    val1.Add(valx);
                }
                for (i = 0; i < n2; i++)
                {
                    if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
                    {
                        if (IsAscii)
                            MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                        else
                            MakeHeaderErrorData((short)EndCode.WrongRequest, ref rdat, ref sdat, out slen);
                        return;
                    }
                    bool valid_check = (IsBitDev(devidx) && KVDev.RemakeDevice(devidx, devnum, -1, 31) != "") ||
                                       (IsWordDev(devidx) && KVDev.CheckDeviceNumber(devidx, devnum + 1));
                    if (!valid_check)
                    {
                        MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                        return;
                    }
                    // A double-word value follows each double-word device: eight hex digits or
                    // four bytes.
                    if (!CheckData4Info(ref rdat, ref idx, out int valy))
                    {
                        MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                        return;
                    }
                    devidx2.Add(devidx);
                    devnum2.Add(devnum);
                    dev2.Add(dev);
                    val2.Add(valy);
                }
                if (n2 == 0)
                {
                    desc = "ランダム書込: " + dev1[0] + ", " + n1.ToString() + "点(ワード)";
                }
                else if (n1 == 0)
                {
                    desc = "ランダム書込: " + dev2[0] + ", " + n2.ToString() + "点(ダブルワード)";
                }
                else
                {
                    desc = "ランダム書込: " + dev1[0] + "/" + dev2[0] + ", " + n1.ToString() + "/" + n2.ToString() + "点(ワード/ダブル)";
                }
                if (fErr)
                {
                    MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                    return;
                }
                // A word value into a bit device spreads 16 bits from the device's bit, storing on
                // each wrap and once more when the last word is only partly done, as in block
                // writes. A word device takes the value directly.
                for (i = 0; i < n1; i++)
                {
                    KVDev.GetMemoryIndex(dev1[i], out offs, out mask);
                    if (IsBitDev(devidx1[i]))
                    {
                        int r = PLCMemory.ReadMemoryINT16(Index, offs);
                        // Only the low 16 bits of n are examined by the 16-step loop below.
                        n = val1[i];
                        int m = 1;
                        for (int j = 0; j < 16; j++)
                        {
                            if ((n & m) != 0)
                                r |= mask;
                            else
                                r &= ~mask;
                            mask <<= 1;
                            if (mask >= 0x10000)
                            {
                                PLCMemory.WriteMemoryL(Index, offs, r & 0xFFFF);
                                mask = 0x0001;
                                offs += 4;
                                r = PLCMemory.ReadMemoryINT16(Index, offs);
                            }
                            m <<= 1;
                        }
                        if (mask != 1)
                            PLCMemory.WriteMemoryL(Index, offs, r & 0xFFFF);
                    }
                    else
                    {
                        PLCMemory.WriteMemory(Index, offs, val1[i]);
                    }
                }
                // A double-word value into a bit device spreads 32 bits the same way. For a word
                // device the int value is handed to WriteMemory at offs.
                for (i = 0; i < n2; i++)
                {
                    KVDev.GetMemoryIndex(dev2[i], out offs, out mask);
                    if (IsBitDev(devidx2[i]))
                    {
                        int r = PLCMemory.ReadMemoryINT16(Index, offs);
                        n = val2[i];
                        int m = 1;
                        for (int j = 0; j < 32; j++)
                        {
                            if ((n & m) != 0)
                                r |= mask;
                            else
                                r &= ~mask;
                            mask <<= 1;
                            if (mask >= 0x10000)
                            {
                                PLCMemory.WriteMemoryL(Index, offs, r & 0xFFFF);
                                mask = 0x0001;
                                offs += 4;
                                r = PLCMemory.ReadMemoryINT16(Index, offs);
                            }
                            m <<= 1;
                        }
                        if (mask != 1)
                            PLCMemory.WriteMemoryL(Index, offs, r & 0xFFFF);
                    }
                    else
                    {
                        PLCMemory.WriteMemory(Index, offs, val2[i]);
                    }
                }
            }
            else
            {
                // Bit layout: a single count from 1 to 188 follows the subcommand.
                if (!CheckData1Info(ref rdat, ref idx, out short n1b))
                {
                    MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                    return;
                }
                if ((n1b < 1) || (n1b > 188))
                {
                    MakeHeaderErrorData((short)EndCode.WrongData, ref rdat, ref sdat, out slen);
                    return;
                }
                List<int> devidxs = new();
                List<int> devnums = new();
                List<short> vals = new();
                List<string> devs = new();
                for (i = 0; i < n1b; i++)
                {
                    if (!CheckDeviceInfo(ref rdat, ref idx, out dev, out devidx, out devnum))
                    {
                        if (IsAscii)
                            MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                        else
                            MakeHeaderErrorData((short)EndCode.WrongRequest, ref rdat, ref sdat, out slen);
                        return;
                    }
                    // Only bit devices are allowed here, and the exact device number must exist.
                    if (!IsBitDev(devidx) || !KVDev.CheckDeviceNumber(devidx, devnum))
                    {
                        MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                        return;
                    }
                    // Each bit value is two hex characters or one byte, and any nonzero value sets
                    // the bit.
                    if (!CheckData1Info(ref rdat, ref idx, out short valx))
                    {
                        MakeHeaderErrorData((short)EndCode.WrongDeviceCode, ref rdat, ref sdat, out slen);
                        return;
                    }
                    devidxs.Add(devidx);
                    devnums.Add(devnum);
                    devs.Add(dev);
                    vals.Add(valx);
                }
                desc = "ランダム書込: " + devs[0] + ", " + n1b.ToString() + "点(ビット)";
                if (fErr)
                {
                    MakeHeaderErrorData((short)EndCode.CannotProcess, ref rdat, ref sdat, out slen);
                    return;
                }
                // Each bit is read, changed and stored on its own, so entries that share a memory
                // word do not overwrite each other's changes.
                for (i = 0; i < n1b; i++)
                {
                    KVDev.GetMemoryIndex(devs[i], out offs, out mask);
                    int r = PLCMemory.ReadMemoryINT16(Index, offs);
                    if (vals[i] != 0)
                        r |= mask;
                    else
                        r &= ~mask;
                    PLCMemory.WriteMemoryL(Index, offs, r & 0xFFFF);
                }
            }
            // As with block writes, the success reply holds only the header and a zero end code.
            MakeHeaderData(ref rdat, (short)(IsAscii ? 4 : 2), 0, ref sdat, out slen);
        }

        /// <summary>
        /// Walks the header field by field and leaves idx on the first byte after the subcommand.
        /// On failure it returns false with endcode set, and serial and _f4E reflect how far
        /// parsing got. _f4E is cleared first so the previous request's form cannot leak into this
        /// reply.
        /// </summary>
        private bool CheckHeaderAndCommandData(ref byte[] rdat, int rlen, out int idx, out short cmd, out short subcmd, out short endcode, out short serial)
        {
            string dat;
            int iVal;
            short sVal;

            idx = 0;
            endcode = 0;
            cmd = 0;
            subcmd = 0;
            serial = 0;
            _f4E = false;
            if (IsAscii)
            {
                // The ASCII subheader must be "5000" or "5400".
                dat = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3];
                if ((dat != "5000") && (dat != "5400"))
                {
                    // An unknown subheader's end code is derived from its first byte. For example
                    // a leading '6' (0x36) gives 0xB650.
                    endcode = (short)((rdat[0] << 8) | 0x8000 | 0x50);
                    return false;
                }
                idx += 4;
                // Only the "5400" form carries a 4-character serial and a fixed "0000" after it.
                // The reply echoes both, and _f4E records that they are present.
                if (dat == "5400")
                {
                    // The serial is parsed before _f4E is set, so a bad serial is reported in the
                    // plain reply form.
                    dat = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3];
                    if (!Int16.TryParse(dat, System.Globalization.NumberStyles.HexNumber, null, out short sa))
                    {
                        endcode = (short)EndCode.WrongDeviceCode;
                        return false;
                    }
                    _f4E = true;
                    serial = sa;
                    // Skips the four serial characters and the four characters after them without
                    // checking the latter.
                    idx += 8;
                }
                // Routing fields follow: the network must be 0, the PC must be FF, the next
                // 4-digit field must be 03FF and the station must be 0. A wrong network gives
                // NotFoundModule, and the other three give NotFoundMultiDropNumber.
                dat = "" + (char)rdat[idx] + (char)rdat[idx + 1];
                if (!Int32.TryParse(dat, System.Globalization.NumberStyles.HexNumber, null, out iVal))
                {
                    endcode = (short)EndCode.WrongDeviceCode;
                    return false;
                }
                if (iVal != 0)
                {
                    endcode = (short)EndCode.NotFoundModule;
                    return false;
                }
                idx += 2;
                dat = "" + (char)rdat[idx] + (char)rdat[idx + 1];
                if (!Int32.TryParse(dat, System.Globalization.NumberStyles.HexNumber, null, out iVal))
                {
                    endcode = (short)EndCode.WrongDeviceCode;
                    return false;
                }
                if (iVal != 0xFF)
                {
                    endcode = (short)EndCode.NotFoundMultiDropNumber;
                    return false;
                }
                idx += 2;
                dat = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3];
                if (!Int32.TryParse(dat, System.Globalization.NumberStyles.HexNumber, null, out iVal))
                {
                    endcode = (short)EndCode.WrongDeviceCode;
                    return false;
                }
                if (iVal != 0x3FF)
                {
                    endcode = (short)EndCode.NotFoundMultiDropNumber;
                    return false;
                }
                idx += 4;
                dat = "" + (char)rdat[idx] + (char)rdat[idx + 1];
                if (!Int32.TryParse(dat, System.Globalization.NumberStyles.HexNumber, null, out iVal))
                {
                    endcode = (short)EndCode.WrongDeviceCode;
                    return false;
                }
                if (iVal != 0)
                {
                    endcode = (short)EndCode.NotFoundMultiDropNumber;
                    return false;
                }
                idx += 2;
                // The declared length counts the characters after the length field. The field sits
                // at idx 14 in the plain form and 22 in the serial form, so a plain request
                // declaring 0x18 (24) must have rlen 14 + 4 + 24 = 42.
                dat = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3];
                if (!Int32.TryParse(dat, System.Globalization.NumberStyles.HexNumber, null, out iVal))
                {
                    endcode = (short)EndCode.WrongDeviceCode;
                    return false;
                }
                if ((iVal + idx + 4) != rlen)
                {
                    endcode = (short)EndCode.WrongLength2;
                    return false;
                }
                idx += 4;
                dat = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3];
                // The timer field only has to be valid hex, and its value is discarded.
                if (!Int32.TryParse(dat, System.Globalization.NumberStyles.HexNumber, null, out _))
                {
                    endcode = (short)EndCode.WrongDeviceCode;
                    return false;
                }
                idx += 4;
                dat = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3];
                // Command and subcommand are parsed as 16-bit hex, so "1401" becomes 0x1401 for
                // the dispatcher.
                if (!Int16.TryParse(dat, System.Globalization.NumberStyles.HexNumber, null, out cmd))
                {
                    endcode = (short)EndCode.WrongDeviceCode;
                    return false;
                }
                idx += 4;
                dat = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3];
                if (!Int16.TryParse(dat, System.Globalization.NumberStyles.HexNumber, null, out subcmd))
                {
                    endcode = (short)EndCode.WrongDeviceCode;
                    return false;
                }
                idx += 4;
            }
            else
            {
                // The binary subheader's first byte must be 0x50 or 0x54, and the second byte must
                // be 0x00.
                if (!((rdat[idx] == 0x50) || (rdat[idx] == 0x54)) || (rdat[idx + 1] != 0x00))
                {
                    endcode = (short)((rdat[0] << 8) | 0x8000 | 0x50);
                    return false;
                }
                idx += 2;
                // In binary mode, the request type was checked at the start; a first byte of 0x54
                // marks the serial form, followed by the serial and a fixed 2-byte 0000.
                if (rdat[idx - 2] == 0x54)
                {
                    _f4E = true;
                    // The serial is read from the two bytes at idx, and the +4 also skips the two
                    // bytes after it.
                    CopyMemory(out serial, rdat, idx);
                    idx += 4;
                }
                // The routing checks match the ASCII path, using raw bytes: network 0, PC 0xFF, a
                // 16-bit 0x3FF, then station 0.
                iVal = rdat[idx];
                if (iVal != 0)
                {
                    endcode = (short)EndCode.NotFoundModule;
                    return false;
                }
                idx += 1;
                iVal = rdat[idx];
                if (iVal != 0xFF)
                {
                    endcode = (short)EndCode.NotFoundMultiDropNumber;
                    return false;
                }
                idx += 1;
                CopyMemory(out sVal, rdat, idx);
                if (sVal != 0x3FF)
                {
                    endcode = (short)EndCode.NotFoundMultiDropNumber;
                    return false;
                }
                idx += 2;
                iVal = rdat[idx];
                if (iVal != 0x00)
                {
                    endcode = (short)EndCode.NotFoundMultiDropNumber;
                    return false;
                }
                idx += 1;
                CopyMemory(out sVal, rdat, idx);
                // The length field sits at idx 7 in the plain form (2+1+1+2+1) and 11 in the
                // serial form. A plain request declaring 12 must therefore have rlen 7 + 2 + 12 =
                // 21.
                if ((sVal + idx + 2) != rlen)
                {
                    endcode = (short)EndCode.WrongLength;
                    return false;
                }
                // The first step passes the length field and the second passes the timer, which is
                // not examined.
                idx += 2;
                idx += 2;
                CopyMemory(out cmd, rdat, idx);
                idx += 2;
                CopyMemory(out subcmd, rdat, idx);
                idx += 2;
            }
            return true;
        }

        /// <summary>
        /// Decodes one device spec: a 2-character code plus 6 digits in ASCII, or a 3-byte number
        /// plus a 1-byte code in binary. It returns the local device name (dev), its type index and
        /// its number. For R, MR, LR and CR the wire number is split as word*16 + bit and rebuilt
        /// as word*100 + bit. Unknown codes, and in ASCII unparsable digits, return false with
        /// devidx -1.
        /// </summary>
        private bool CheckDeviceInfo(ref byte[] rdat, ref int idx, out string dev, out int devidx, out int devnum)
        {
            int i;
            string tmp, dvc;

            dev = "";
            devidx = -1;
            devnum = 0;
            if (IsAscii)
            {
                tmp = "" + (char)rdat[idx] + (char)rdat[idx + 1];
                idx += 2;
                dvc = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3] + (char)rdat[idx + 4] + (char)rdat[idx + 5];
                idx += 6;
                try
                {
                    switch (tmp)
                    {
                        // X and Y both map to R, with hex digits. For example "000123" is 0x123 =
                        // 291, which splits as 18 and 3 to give 1803 and "R1803".
                        case "X*": case "X ": case "Y*": case "Y ":
                            i = int.Parse(dvc, System.Globalization.NumberStyles.HexNumber);
                            i = ((i >> 4) * 100) + (i & 0xF);
                            dev = "R" + i.ToString();
                            devidx = KVDev.DEV_IDX_R;
                            break;
                        case "B*": case "B ":
                            i = int.Parse(dvc, System.Globalization.NumberStyles.HexNumber);
                            // B and W keep hex notation in the name: "00001A" gives devnum 26 and
                            // the name "B1A".
                            dev = "B" + i.ToString("X");
                            devidx = KVDev.DEV_IDX_B;
                            break;
                        case "M*": case "M ":
                            // M, L and SM parse their six digits as decimal, then apply the same
                            // word/bit split before forming MR, LR or CR.
                            i = int.Parse(dvc);
                            i = ((i >> 4) * 100) + (i & 0xF);
                            dev = "MR" + i.ToString();
                            devidx = KVDev.DEV_IDX_MR;
                            break;
                        case "L*": case "L ":
                            i = int.Parse(dvc);
                            i = ((i >> 4) * 100) + (i & 0xF);
                            dev = "LR" + i.ToString();
                            devidx = KVDev.DEV_IDX_LR;
                            break;
                        case "SM":
                            i = int.Parse(dvc);
                            i = ((i >> 4) * 100) + (i & 0xF);
                            dev = "CR" + i.ToString();
                            devidx = KVDev.DEV_IDX_CR;
                            break;
                        case "D*": case "D ":
                            i = int.Parse(dvc);
                            // D numbers below 100000 become DM. Larger ones become EM with 100000
                            // subtracted, so "100250" gives EM250.
                            if (i < 100000)
                            {
                                dev = "DM" + i.ToString();
                                devidx = KVDev.DEV_IDX_DM;
                            }
                            else
                            {
                                i -= 100000;
                                dev = "EM" + i.ToString();
                                devidx = KVDev.DEV_IDX_EM;
                            }
                            break;
                        case "R*": case "R ":
                            i = int.Parse(dvc);
                            dev = "FM" + i.ToString();
                            devidx = KVDev.DEV_IDX_FM;
                            break;
                        case "ZR":
                            // ZR digits are hex, but the ZF name is written in decimal, so
                            // "00001A" gives ZF26.
                            i = int.Parse(dvc, System.Globalization.NumberStyles.HexNumber);
                            dev = "ZF" + i.ToString();
                            devidx = KVDev.DEV_IDX_ZF;
                            break;
                        case "W*": case "W ":
                            i = int.Parse(dvc, System.Globalization.NumberStyles.HexNumber);
                            dev = "W" + i.ToString("X");
                            devidx = KVDev.DEV_IDX_W;
                            break;
                        case "TS":
                            i = int.Parse(dvc);
                            dev = "T" + i.ToString();
                            devidx = KVDev.DEV_IDX_T;
                            break;
                        case "TN":
                            i = int.Parse(dvc);
                            dev = "TC" + i.ToString();
                            devidx = KVDev.DEV_IDX_TC;
                            break;
                        case "CS":
                            i = int.Parse(dvc);
                            dev = "C" + i.ToString();
                            devidx = KVDev.DEV_IDX_C;
                            break;
                        case "CN":
                            i = int.Parse(dvc);
                            dev = "CC" + i.ToString();
                            devidx = KVDev.DEV_IDX_CC;
                            break;
                        case "SD":
                            i = int.Parse(dvc);
                            dev = "CM" + i.ToString();
                            devidx = KVDev.DEV_IDX_CM;
                            break;
                        // Any code not listed, including ones the base protocol may define, is
                        // refused here.
                        default:
                            return false;
                    }
                    // devnum is the converted number, so for R-type devices it is the word*100 +
                    // bit form, not the wire value.
                    devnum = i;
                    return true;
                }
                catch
                {
                    // int.Parse throws on characters that are not digits. Returning false lets the
                    // caller choose the error code.
                    return false;
                }
            }
            else
            {
                // The low 24 bits of the value read at idx are the device number, and the byte
                // after them is the device code.
                CopyMemory(out i, rdat, idx);
                int d4 = i & 0x00FFFFFF;
                idx += 3;
                int code = rdat[idx];
                idx += 1;
                switch (code)
                {
                    // 0x9C and 0x9D both map to R with the same split as ASCII: a number of
                    // 0x000123 gives R1803.
                    case 0x9C: case 0x9D:
                        d4 = ((d4 >> 4) * 100) + (d4 & 0xF);
                        dev = "R" + d4.ToString();
                        devidx = KVDev.DEV_IDX_R;
                        break;
                    case 0xA0:
                        dev = "B" + d4.ToString("X");
                        devidx = KVDev.DEV_IDX_B;
                        break;
                    case 0x90:
                        d4 = ((d4 >> 4) * 100) + (d4 & 0xF);
                        dev = "MR" + d4.ToString();
                        devidx = KVDev.DEV_IDX_MR;
                        break;
                    case 0x92:
                        d4 = ((d4 >> 4) * 100) + (d4 & 0xF);
                        dev = "LR" + d4.ToString();
                        devidx = KVDev.DEV_IDX_LR;
                        break;
                    case 0x91:
                        d4 = ((d4 >> 4) * 100) + (d4 & 0xF);
                        dev = "CR" + d4.ToString();
                        devidx = KVDev.DEV_IDX_CR;
                        break;
                    // Same DM/EM split at 100000 as the ASCII path.
                    case 0xA8:
                        if (d4 < 100000)
                        {
                            dev = "DM" + d4.ToString();
                            devidx = KVDev.DEV_IDX_DM;
                        }
                        else
                        {
                            d4 -= 100000;
                            dev = "EM" + d4.ToString();
                            devidx = KVDev.DEV_IDX_EM;
                        }
                        break;
                    case 0xAF:
                        dev = "FM" + d4.ToString();
                        devidx = KVDev.DEV_IDX_FM;
                        break;
                    case 0xB0:
                        dev = "ZF" + d4.ToString();
                        devidx = KVDev.DEV_IDX_ZF;
                        break;
                    case 0xB4:
                        dev = "W" + d4.ToString("X");
                        devidx = KVDev.DEV_IDX_W;
                        break;
                    case 0xC1:
                        dev = "T" + d4.ToString();
                        devidx = KVDev.DEV_IDX_T;
                        break;
                    case 0xC2:
                        dev = "TC" + d4.ToString();
                        devidx = KVDev.DEV_IDX_TC;
                        break;
                    case 0xC4:
                        dev = "C" + d4.ToString();
                        devidx = KVDev.DEV_IDX_C;
                        break;
                    case 0xC5:
                        dev = "CC" + d4.ToString();
                        devidx = KVDev.DEV_IDX_CC;
                        break;
                    case 0xA9:
                        dev = "CM" + d4.ToString();
                        devidx = KVDev.DEV_IDX_CM;
                        break;
                    default:
                        return false;
                }
                devnum = d4;
                return true;
            }
        }

        /// <summary>
        /// The seven types listed here, together with the eight in IsWordDev, cover every type
        /// CheckDeviceInfo can return, and each falls in exactly one group. T and C count as bit
        /// devices, while TC and CC are word devices.
        /// </summary>
        private static bool IsBitDev(int typ)
        {
            if ((typ == KVDev.DEV_IDX_R) || (typ == KVDev.DEV_IDX_B) || (typ == KVDev.DEV_IDX_MR) || (typ == KVDev.DEV_IDX_LR) || (typ == KVDev.DEV_IDX_CR) ||
                (typ == KVDev.DEV_IDX_T) || (typ == KVDev.DEV_IDX_C)) return true;
            return false;
        }

        /// <summary>
        /// The handlers use this to refuse bit-unit access and to choose the single-word or
        /// double-word existence check.
        /// </summary>
        private static bool IsWordDev(int typ)
        {
            if ((typ == KVDev.DEV_IDX_DM) || (typ == KVDev.DEV_IDX_EM) || (typ == KVDev.DEV_IDX_FM) || (typ == KVDev.DEV_IDX_ZF) ||
                (typ == KVDev.DEV_IDX_W) || (typ == KVDev.DEV_IDX_TC) || (typ == KVDev.DEV_IDX_CC) || (typ == KVDev.DEV_IDX_CM))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads a one-field number: two hex characters or one byte, so the result is 0 to 255. The
        /// binary path never fails, while an exception from reading past rdat propagates to
        /// CheckRecvData.
        /// </summary>
        private bool CheckData1Info(ref byte[] rdat, ref int idx, out short dat)
        {
            string s;

            if (IsAscii)
            {
                s = "" + (char)rdat[idx] + (char)rdat[idx + 1];
                idx += 2;
                return Int16.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }
            else
            {
                dat = rdat[idx];
                idx += 1;
                return true;
            }
        }

        /// <summary>
        /// Reads a two-byte number: four hex characters or two bytes. Hex parsing into Int16
        /// accepts "8000" to "FFFF" as negative values.
        /// </summary>
        private bool CheckData2Info(ref byte[] rdat, ref int idx, out short dat)
        {
            string s;

            if (IsAscii)
            {
                s = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3];
                idx += 4;
                return Int16.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }
            else
            {
                CopyMemory(out dat, rdat, idx);
                idx += 2;
                return true;
            }
        }

        /// <summary>
        /// Reads a four-byte number: eight hex characters or four bytes.
        /// </summary>
        private bool CheckData4Info(ref byte[] rdat, ref int idx, out int dat)
        {
            string s;

            if (IsAscii)
            {
                s = "" + (char)rdat[idx] + (char)rdat[idx + 1] + (char)rdat[idx + 2] + (char)rdat[idx + 3] +
                    (char)rdat[idx + 4] + (char)rdat[idx + 5] + (char)rdat[idx + 6] + (char)rdat[idx + 7];
                idx += 8;
                return Int32.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }
            else
            {
                CopyMemory(out dat, rdat, idx);
                idx += 4;
                return true;
            }
        }

        /// <summary>
        /// Error reply used when the request header could not be parsed. The routing fields are
        /// written as fixed values instead of echoed, along with the serial parsed so far when _f4E
        /// is set. Its length field covers the end code and a second copy of the routing fields: 14
        /// in ASCII and 7 in binary.
        /// </summary>
        private void MakeHeaderErrorData(short endcode, short serial, ref byte[] sdat, out int slen)
        {
            string t, s;

            slen = 0;
            if (IsAscii)
            {
                if (!_f4E)
                {
                    sdat[slen] = (byte)'D';
                    sdat[slen + 1] = (byte)'0';
                    sdat[slen + 2] = (byte)'0';
                    sdat[slen + 3] = (byte)'0';
                    slen += 4;
                }
                else
                {
                    sdat[slen] = (byte)'D';
                    sdat[slen + 1] = (byte)'4';
                    sdat[slen + 2] = (byte)'0';
                    sdat[slen + 3] = (byte)'0';
                    slen += 4;
                    // The serial becomes four hex digits, followed by the fixed "0000" block.
                    t = serial.ToString("X8");
                    s = t[4..];
                    sdat[slen] = (byte)s[0];
                    sdat[slen + 1] = (byte)s[1];
                    sdat[slen + 2] = (byte)s[2];
                    sdat[slen + 3] = (byte)s[3];
                    sdat[slen + 4] = (byte)'0';
                    sdat[slen + 5] = (byte)'0';
                    sdat[slen + 6] = (byte)'0';
                    sdat[slen + 7] = (byte)'0';
                    slen += 8;
                }
                sdat[slen] = (byte)'0';
                sdat[slen + 1] = (byte)'0';
                slen += 2;
                sdat[slen] = (byte)'F';
                sdat[slen + 1] = (byte)'F';
                slen += 2;
                sdat[slen] = (byte)'0';
                sdat[slen + 1] = (byte)'3';
                sdat[slen + 2] = (byte)'F';
                sdat[slen + 3] = (byte)'F';
                slen += 4;
                sdat[slen] = (byte)'0';
                sdat[slen + 1] = (byte)'0';
                slen += 2;
                sdat[slen] = (byte)'0';
                sdat[slen + 1] = (byte)'0';
                sdat[slen + 2] = (byte)'0';
                // "000E" is 14 characters: a 4-digit end code plus the 10 routing characters that
                // follow it.
                sdat[slen + 3] = (byte)'E';
                slen += 4;
                t = endcode.ToString("X8");
                s = t[4..];
                sdat[slen] = (byte)s[0];
                sdat[slen + 1] = (byte)s[1];
                sdat[slen + 2] = (byte)s[2];
                sdat[slen + 3] = (byte)s[3];
                slen += 4;
                sdat[slen] = (byte)'0';
                sdat[slen + 1] = (byte)'0';
                slen += 2;
                sdat[slen] = (byte)'F';
                sdat[slen + 1] = (byte)'F';
                slen += 2;
                sdat[slen] = (byte)'0';
                sdat[slen + 1] = (byte)'3';
                sdat[slen + 2] = (byte)'F';
                sdat[slen + 3] = (byte)'F';
                slen += 4;
                sdat[slen] = (byte)'0';
                sdat[slen + 1] = (byte)'0';
                slen += 2;
            }
            else
            {
                if (!_f4E)
                {
                    sdat[slen] = (byte)0xD0;
                    sdat[slen + 1] = (byte)0x00;
                    slen += 2;
                }
                else
                {
                    sdat[slen] = (byte)0xD4;
                    sdat[slen + 1] = (byte)0x00;
                    slen += 2;
                    CopyMemory(ref sdat, slen, serial, 2);
                    sdat[slen + 2] = (byte)0x00;
                    sdat[slen + 3] = (byte)0x00;
                    slen += 4;
                }
                sdat[slen] = (byte)0x00;
                slen += 1;
                sdat[slen] = (byte)0xFF;
                slen += 1;
                short ss = (short)0x3FF;
                CopyMemory(ref sdat, slen, ss, 2);
                slen += 2;
                sdat[slen] = (byte)0x00;
                slen += 1;
                // Seven bytes: a 2-byte end code plus the 5 routing bytes that follow it.
                ss = (short)7;
                CopyMemory(ref sdat, slen, ss, 2);
                slen += 2;
                CopyMemory(ref sdat, slen, endcode, 2);
                slen += 2;
                sdat[slen] = (byte)0x00;
                slen += 1;
                sdat[slen] = (byte)0xFF;
                slen += 1;
                ss = (short)0x3FF;
                CopyMemory(ref sdat, slen, ss, 2);
                slen += 2;
                sdat[slen] = (byte)0x00;
                slen += 1;
            }
        }

        /// <summary>
        /// Error reply used once the header parsed. It echoes the request's routing fields and
        /// serial block, writes the end code, then echoes the routing fields again along with the
        /// command and subcommand. i walks the request, while idx remembers where the routing
        /// fields start for the second copy.
        /// </summary>
        private void MakeHeaderErrorData(short endcode, ref byte[] rdat, ref byte[] sdat, out int slen)
        {
            int i;
            int idx;
            string t, s;

            i = 0;
            slen = 0;
            if (IsAscii)
            {
                if (!_f4E)
                {
                    sdat[slen] = (byte)'D';
                    sdat[slen + 1] = (byte)'0';
                    sdat[slen + 2] = (byte)'0';
                    sdat[slen + 3] = (byte)'0';
                    slen += 4;
                    i += 4;
                }
                else
                {
                    sdat[slen] = (byte)'D';
                    sdat[slen + 1] = (byte)'4';
                    sdat[slen + 2] = (byte)'0';
                    sdat[slen + 3] = (byte)'0';
                    slen += 4;
                    i += 4;
                    sdat[slen] = rdat[i];
                    sdat[slen + 1] = rdat[i + 1];
                    sdat[slen + 2] = rdat[i + 2];
                    sdat[slen + 3] = rdat[i + 3];
                    sdat[slen + 4] = rdat[i + 4];
                    sdat[slen + 5] = rdat[i + 5];
                    sdat[slen + 6] = rdat[i + 6];
                    sdat[slen + 7] = rdat[i + 7];
                    slen += 8;
                    i += 8;
                }
                // Start of the routing fields, kept for the second copy after the end code.
                idx = i;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2;
                i += 2;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2;
                i += 2;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                sdat[slen + 2] = rdat[i + 2];
                sdat[slen + 3] = rdat[i + 3];
                slen += 4;
                i += 4;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2;
                i += 2;
                // Skips the request's 4-character length and 4-character timer so i lands on the
                // command.
                i += 8;
                // "0016" is 22 characters: end code 4, routing 10, command 4 and subcommand 4.
                sdat[slen] = (byte)'0';
                sdat[slen + 1] = (byte)'0';
                sdat[slen + 2] = (byte)'1';
                sdat[slen + 3] = (byte)'6';
                slen += 4;
                t = endcode.ToString("X8");
                s = t[4..];
                sdat[slen] = (byte)s[0];
                sdat[slen + 1] = (byte)s[1];
                sdat[slen + 2] = (byte)s[2];
                sdat[slen + 3] = (byte)s[3];
                slen += 4;
                sdat[slen] = rdat[idx];
                sdat[slen + 1] = rdat[idx + 1];
                slen += 2;
                idx += 2;
                sdat[slen] = rdat[idx];
                sdat[slen + 1] = rdat[idx + 1];
                slen += 2;
                idx += 2;
                sdat[slen] = rdat[idx];
                sdat[slen + 1] = rdat[idx + 1];
                sdat[slen + 2] = rdat[idx + 2];
                sdat[slen + 3] = rdat[idx + 3];
                slen += 4;
                idx += 4;
                sdat[slen] = rdat[idx];
                sdat[slen + 1] = rdat[idx + 1];
                slen += 2;
                // Echoes the request's command and then its subcommand.
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                sdat[slen + 2] = rdat[i + 2];
                sdat[slen + 3] = rdat[i + 3];
                slen += 4;
                i += 4;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                sdat[slen + 2] = rdat[i + 2];
                sdat[slen + 3] = rdat[i + 3];
                slen += 4;
            }
            else
            {
                if (!_f4E)
                {
                    sdat[slen] = (byte)0xD0;
                    sdat[slen + 1] = (byte)0x00;
                    slen += 2;
                    i += 2;
                }
                else
                {
                    sdat[slen] = (byte)0xD4;
                    sdat[slen + 1] = (byte)0x00;
                    slen += 2;
                    i += 2;
                    sdat[slen] = rdat[i];
                    sdat[slen + 1] = rdat[i + 1];
                    sdat[slen + 2] = rdat[i + 2];
                    sdat[slen + 3] = rdat[i + 3];
                    slen += 4;
                    i += 4;
                }
                // Binary layout mirrors the ASCII one: subheader, optional serial block, routing
                // (1+1+2+1 bytes), length, end code, routing again, then command and subcommand.
                idx = i;
                sdat[slen] = rdat[i];
                slen += 1; i++;
                sdat[slen] = rdat[i];
                slen += 1; i++;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2; i += 2;
                sdat[slen] = rdat[i];
                slen += 1; i++;
                // Skips the 2-byte length and 2-byte timer so i points at the command.
                i += 4;
                // 11 bytes: end code 2, routing 5, command 2 and subcommand 2.
                short ss = 11;
                CopyMemory(ref sdat, slen, ss, 2);
                slen += 2;
                CopyMemory(ref sdat, slen, endcode, 2);
                slen += 2;
                sdat[slen] = rdat[idx];
                slen += 1; idx++;
                sdat[slen] = rdat[idx];
                slen += 1; idx++;
                sdat[slen] = rdat[idx];
                sdat[slen + 1] = rdat[idx + 1];
                slen += 2; idx += 2;
                sdat[slen] = rdat[idx];
                slen += 1; idx += 1;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2; i += 2;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2; i += 2;
            }
        }

        /// <summary>
        /// Builds a success-reply header: subheader, optional echoed serial block, the request's
        /// routing fields, reslen and endcode. slen is left where the data begins. reslen must
        /// already include the end code's own size, which is why callers add 4 or 2. The header is
        /// 22 characters (30 in serial form) in ASCII, or 11 bytes (15) in binary.
        /// </summary>
        private void MakeHeaderData(ref byte[] rdat, short reslen, short endcode, ref byte[] sdat, out int slen)
        {
            int i;

            i = 0;
            slen = 0;
            if (IsAscii)
            {
                if (!_f4E)
                {
                    sdat[slen] = (byte)'D';
                    sdat[slen + 1] = (byte)'0';
                    sdat[slen + 2] = (byte)'0';
                    sdat[slen + 3] = (byte)'0';
                    slen += 4;
                    i += 4;
                }
                else
                {
                    sdat[slen] = (byte)'D';
                    sdat[slen + 1] = (byte)'4';
                    sdat[slen + 2] = (byte)'0';
                    sdat[slen + 3] = (byte)'0';
                    slen += 4;
                    i += 4;
                    sdat[slen] = rdat[i];
                    sdat[slen + 1] = rdat[i + 1];
                    sdat[slen + 2] = rdat[i + 2];
                    sdat[slen + 3] = rdat[i + 3];
                    sdat[slen + 4] = rdat[i + 4];
                    sdat[slen + 5] = rdat[i + 5];
                    sdat[slen + 6] = rdat[i + 6];
                    sdat[slen + 7] = rdat[i + 7];
                    slen += 8;
                    i += 8;
                }
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2;
                i += 2;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2; 
                i += 2;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                sdat[slen + 2] = rdat[i + 2];
                sdat[slen + 3] = rdat[i + 3];
                slen += 4;
                i += 4;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2;
                // reslen goes out as four hex digits; for example 20 becomes "0014".
                string t = reslen.ToString("X8");
                string s = t[4..];
                sdat[slen] = (byte)s[0];
                sdat[slen + 1] = (byte)s[1];
                sdat[slen + 2] = (byte)s[2];
                sdat[slen + 3] = (byte)s[3];
                slen += 4;
                t = endcode.ToString("X8");
                s = t[4..];
                sdat[slen] = (byte)s[0];
                sdat[slen + 1] = (byte)s[1];
                sdat[slen + 2] = (byte)s[2];
                sdat[slen + 3] = (byte)s[3];
                slen += 4;
            }
            else
            {
                if (!_f4E)
                {
                    sdat[slen] = (byte)0xD0;
                    sdat[slen + 1] = (byte)0x00;
                    slen += 2;
                    i += 2;
                }
                else
                {
                    sdat[slen] = (byte)0xD4;
                    sdat[slen + 1] = (byte)0x00;
                    slen += 2;
                    i += 2;
                    sdat[slen] = rdat[i];
                    sdat[slen + 1] = rdat[i + 1];
                    sdat[slen + 2] = rdat[i + 2];
                    sdat[slen + 3] = rdat[i + 3];
                    slen += 4;
                    i += 4;
                }
                sdat[slen] = rdat[i];
                slen += 1; i++;
                sdat[slen] = rdat[i];
                slen += 1; i++;
                sdat[slen] = rdat[i];
                sdat[slen + 1] = rdat[i + 1];
                slen += 2; i += 2;
                sdat[slen] = rdat[i];
                slen += 1; i++;
                // In binary, reslen and then endcode each take two bytes.
                CopyMemory(ref sdat, slen, reslen, 2);
                slen += 2;
                CopyMemory(ref sdat, slen, endcode, 2);
                slen += 2;
            }
        }

        public override DeviceInformation[] GetAvailableDeviceInfo()
        {
            // Returns a new array each call, so callers cannot change the stored list.
            return _DevInfo.ToArray();
        }

        public override bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum)
        {
            // KVDev does the parsing. The result is true only when the parsed type is also in
            // _DevInfo, and the out values are whatever KVDev produced even when false is
            // returned.
            if (KVDev.SeparateDevice(Device, out DevTyp, out DevNum, out BitNum))
            {
                foreach (DeviceInformation inf in _DevInfo)
                {
                    if (inf.Index == DevTyp) return true;
                }
            }
            return false;
        }

        public override string RemakeDevice(string Device, int Offset = 0)
        {
            // An empty string comes back when the name does not parse or its type was filtered
            // out. Otherwise KVDev applies Offset to the device.
            if (SeparateDevice(Device, out int dt, out int dn, out int bn))
            {
                foreach (DeviceInformation inf in _DevInfo)
                {
                    if (inf.Index == dt)
                        return KVDev.RemakeDevice(dt, dn, bn, Offset);
                }
            }
            return "";
        }

        public override string RemakeDeviceWord(string Device, int Offset)
        {
            // Offset counts words here. A bit device scales it by 16, so an offset of 2 moves 32
            // bits on, while a word device uses it unchanged.
            if (SeparateDevice(Device, out int dt, out int dn, out int bn))
            {
                foreach (DeviceInformation inf in _DevInfo)
                {
                    if (inf.Index == dt)
                    {
                        if (IsBitDev(dt))
                            Offset *= 16;
                        return KVDev.RemakeDevice(dt, dn, bn, Offset);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Rounds a device down to the start of its word. R, MR, LR and CR are numbered word*100
        /// + bit, so they round down to a multiple of 100; for example, 1803 becomes 1800. Other
        /// bit devices clear the low hex digit. Word devices drop any bit suffix.
        /// </summary>
        public override string AdjustWordDevice(string Device)
        {
            if (SeparateDevice(Device, out int dt, out int dn, out int bn))
            {
                foreach (DeviceInformation inf in _DevInfo)
                {
                    if (inf.Index == dt)
                    {
                        if (IsBitDev(dt))
                        {
                            if (dt == KVDev.DEV_IDX_R || dt == KVDev.DEV_IDX_MR || dt == KVDev.DEV_IDX_LR || dt == KVDev.DEV_IDX_CR)
                                dn = dn / 100 * 100;
                            else
                                dn &= ~0xF;
                        }
                        else
                            bn = -1;
                        // Offset 0 rebuilds the name from the adjusted number and bit.
                        return KVDev.RemakeDevice(dt, dn, bn, 0);
                    }
                }
            }
            return "";
        }

        public override string GetDefaultDevice()
        {
            return ("DM0");
        }

        public override bool GetMemoryIndex(string Device, out long Offset, out int Mask)
        {
            // Delegates without consulting _DevInfo, so device types filtered out in the
            // constructor still resolve here.
            return KVDev.GetMemoryIndex(Device, out Offset, out Mask);
        }
    }
}
