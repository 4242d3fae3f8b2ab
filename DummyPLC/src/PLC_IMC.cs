/*
 * Emulates a PLC answering framed read and write requests, in both an ASCII-hex and a binary
 * encoding. CheckRecvData takes one received frame and validates its header. It then dispatches on
 * the command code to a block or random read or write handler, and returns a reply built in a
 * fresh 4096-byte buffer, with its length in slen and a readable summary in desc. The handlers
 * parse device specifiers and counts, then read or modify PLCMemory through the offset and bit
 * mask that MCDev.GetMemoryIndex gives, with each 16-bit device word in its own 4-byte slot. _rlen
 * bounds every parse and _f4E picks the reply header form, so the header must be parsed before any
 * reply is built; the public device-name members wrap MCDev with this class's filtered device
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DummyPLC
{
    /// <summary>
    /// Overrides the PLCImitation frame handler and device-name members. One instance keeps
    /// per-request state in _f4E and _rlen, so each frame must be handled to the end before the
    /// next one starts.
    /// </summary>
    public class PLC_IMC : PLCImitation
    {
        /// <summary>
        /// The MCDev device table, filtered by the constructor. SeparateDevice and the three
        /// name-rebuilding methods accept a device only if its type index appears here, and
        /// GetAvailableDeviceInfo hands it out as an array.
        /// </summary>
        private readonly List<DeviceInformation> _DevInfo;

        /// <summary>
        /// True when the current request's subheader was 5400 (ASCII) or 0x54 (binary). It is reset
        /// at the start of each header parse and read by all three reply builders. They use it to
        /// choose between a D000/D0 header and a D400/D4 header that also carries a serial and a
        /// fixed 0000 field.
        /// </summary>
        private bool _f4E;

        /// <summary>
        /// Usable request length: the smaller of the caller's rlen and the array length. HasData
        /// checks against it, so no parser reads past either bound.
        /// </summary>
        private int _rlen;

        /// <summary>
        /// Copies MCDev's available devices, keeping only entries whose fDWord flag is false, whose
        /// name does not start with LT, LS or LC, and whose name is not exactly RD. For example, D
        /// stays, while any name beginning with LT is dropped by the prefix test.
        /// </summary>
        public PLC_IMC()
        {
            var defInfo = MCDev.GetAvailableDeviceInfo();
            _DevInfo = new List<DeviceInformation>();
            foreach (var item in defInfo)
            {
                if (!item.fDWord && !item.Name.StartsWith("LT") && !item.Name.StartsWith("LS") && !item.Name.StartsWith("LC") && item.Name != "RD")
                {
                    _DevInfo.Add(item);
                }
            }
        }

        public override int Vender { get { return 0; } }

        /// <summary>
        /// Handles one request frame: rdat holds the bytes and rlen their count. The reply is
        /// written from index 0 of a new 4096-byte array, and slen gives its length, so only the
        /// first slen bytes are meant to be sent. desc stays empty on header, subcommand and
        /// command errors and is filled only once a handler has parsed its request. fErr is passed
        /// through so a handler answers with an error after parsing instead of touching memory.
        /// </summary>
        public override byte[] CheckRecvData(byte[] rdat, int rlen, out int slen, out string desc, bool fErr)
        {
            var sdat = new byte[4096];
            slen = 0;
            desc = "";
            // This must come before the header parse, because HasData inside every parser compares
            // against _rlen. If rlen is larger than the array, the array length wins.
            _rlen = Math.Min(rlen, rdat.Length);

            int idx;
            // On a header failure the reply uses the serial-based builder rather than the one that
            // copies routing fields from rdat, since those fields may be missing or malformed. On
            // success idx points just past the subcommand, where each handler continues parsing.
            if (!CheckHeaderAndCommandData(ref rdat, rlen, out idx, out var cmd, out var subcmd, out var endcode, out var serial)) { MakeHeaderErrorData(endcode, serial, ref sdat, out slen); return sdat; }
            // Only subcommands 0x0000 and 0x0001 get through. Any other value is answered with end
            // code -0x3FA7, which the builders emit as the 16-bit pattern C059.
            if (subcmd != 0x0000 && subcmd != 0x0001) { MakeHeaderErrorData(-0x3FA7, ref rdat, ref sdat, out slen); return sdat; }

            // Command codes: 0x0401 block read, 0x1401 block write, 0x0403 random read, 0x1402
            // random write. Any other code gets the same -0x3FA7 reply as a bad subcommand. Each
            // handler overwrites sdat from index 0 and sets slen.
            switch (cmd)
            {
            case 0x0401: CheckBlockReading(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr); break;
            case 0x1401: CheckBlockWriting(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr); break;
            case 0x0403: CheckRandomReading(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr); break;
            case 0x1402: CheckRandomWriting(subcmd, ref rdat, ref idx, ref sdat, ref slen, ref desc, fErr); break;
            default: MakeHeaderErrorData(-0x3FA7, ref rdat, ref sdat, out slen); break;
            }
            return sdat;
        }

        /// <summary>
        /// Reads cn consecutive points starting at one device. In word units a word device returns
        /// each word, and a bit device returns words that each pack 16 consecutive points with the
        /// first point in bit 0. In bit units each point is a '0' or '1' character in ASCII, or a
        /// nibble in binary. Checks run in this order: specifier, count, count range, summary, bit
        /// units on a word device, fErr, and finally the device-number range before any memory is
        /// read.
        /// </summary>
        private void CheckBlockReading(short subcmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            bool fBit;
            // Subcommand 0x0001 or 0x0003 selects bit units; any other value means word units.
            if (subcmd == 0x0001 || subcmd == 0x0003) { fBit = true; } else { fBit = false; }

            // A specifier that is too short, has an unknown code or has a bad number gives
            // -0x3FA5. A count field that is too short or is not hex gives -0x3F4B.
            if (!CheckDeviceInfo(ref rdat, ref idx, out var dev, out var typ, out var num)) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }
            if (!CheckData2Info(ref rdat, ref idx, out var cn)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
            // Count limits are 1..960 in word units, 1..3584 points for ASCII bit units and
            // 1..7168 for binary bit units. ASCII counts are parsed as short hex, so a count of
            // FFFF arrives as -1 and fails the cn < 1 test.
            if (cn < 1 || (!fBit && cn > 960) || (fBit && IsAscii && cn > 3584) || (fBit && !IsAscii && cn > 7168)) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }
            // desc is built before the bit-unit device check and the fErr check, so those error
            // replies still come with a summary naming the normalized start device and the count.
            desc = "ブロック読出: " + dev + ", " + cn.ToString() + "点";
            if (!fBit) { desc += "(ワード単位)"; }
            else
            {
                desc += "(ビット単位)";
                // Bit units are refused on a word device with -0x3FA4.
                if (IsWordDev(typ)) { MakeHeaderErrorData(-0x3FA4, ref rdat, ref sdat, out slen); return; }
            }
            // With fErr set, the request is fully parsed and summarised but answered with -0x3FA5,
            // and memory is never read.
            if (fErr) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }

            if (!fBit)
            {
                // A bit device read in word units covers cn*16 points, so point num + cn*16 - 1
                // must exist. For M0 with cn 2, that is M31.
                if (IsBitDev(typ))
                {   // ビットデバイスをワード単位で参照
                    // GetMemoryIndex gives the slot offset ofs and the mask of the start point
                    // within that slot; both move forward as points are consumed.
                    if (!MCDev.CheckDeviceNumber(typ, num + cn * 16 - 1) || !MCDev.GetMemoryIndex(dev, out var ofs, out var msk)) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }
                    if (IsAscii)
                    {
                        // The response data length counts the 4-character end code plus 4 hex
                        // characters per word. MakeHeaderData leaves slen just after the end code,
                        // which is where the data starts. Example: cn 3 gives 3*4 + 4 = 16, sent
                        // as 0010.
                        var rllen = cn * 4 + 4;
                        MakeHeaderData(ref rdat, (short)rllen, 0, ref sdat, out slen);

                        for (var i = 0; i < cn; i++)
                        {
                            // w gathers 16 points. m walks bits 0 to 15 of the result while msk
                            // walks the source slot, so a start point that is not on a 16-point
                            // boundary takes its bits from two slots.
                            var w = 0;
                            var x = PLCMemory.ReadMemoryINT16(Index, ofs);
                            int m = 1;
                            for (var j = 0; j < 16; j++)
                            {
                                if ((x & msk) != 0) w |= m;
                                msk <<= 1;
                                // When the mask passes bit 15 it wraps to bit 0 of the next slot,
                                // 4 bytes on, and that slot is reloaded. Example: starting at mask
                                // 0x4000, result bits 0 and 1 come from source bits 14 and 15, and
                                // result bits 2..15 come from bits 0..13 of the next slot.
                                if (msk >= 0x10000)
                                {   // 32768*2 ～ 65535*2
                                    msk = 1;
                                    ofs += 4;
                                    x = PLCMemory.ReadMemoryINT16(Index, ofs);
                                }
                                m <<= 1;
                            }
                            // X8 pads to eight hex digits and the last four are kept, so 0x1A2B is
                            // sent as the four bytes of 1A2B.
                            var strw = w.ToString("X8");
                            var datw = strw.Substring(4, strw.Length - 4);
                            for (var j = 0; j < datw.Length; j++)
                            {
                                sdat[slen + j] = (byte)datw[j];
                            }
                            slen += 4;
                        }
                    }
                    else
                    {
                        // Binary data length is 2 bytes per word plus the 2-byte end code, so cn 3
                        // gives 8.
                        var rllen = cn * 2 + 2;
                        MakeHeaderData(ref rdat, (short)rllen, 0, ref sdat, out slen);
                        for (var i = 0; i < cn; i++)
                        {
                            var w = 0;
                            var x = PLCMemory.ReadMemoryINT16(Index, ofs);
                            int m = 1;
                            for (var j = 0; j < 16; j++)
                            {
                                if ((x & msk) != 0) w |= m;
                                msk <<= 1;
                                if (msk >= 0x10000)
                                {   // 32768*2 ～ 65535*2
                                    msk = 1;
                                    ofs += 4;
                                    x = PLCMemory.ReadMemoryINT16(Index, ofs);
                                }
                                m <<= 1;
                            }
                            // The gathered word goes out as 2 bytes through CopyMemory, the same
                            // helper that writes the binary header fields.
                            CopyMemory(ref sdat, slen, w, 2);
                            slen += 2;
                        }
                    }
                }
                else if (MCDev.CheckDeviceNumber(typ, num + cn - 1) && MCDev.GetMemoryIndex(dev, out var ofs, out var msk))
                {   // ワードデバイスのワード単位
                    if (IsAscii)
                    {
                        var rllen = cn * 4 + 4;
                        MakeHeaderData(ref rdat, (short)rllen, 0, ref sdat, out slen);
                        for (var i = 0; i < cn; i++)
                        {
                            var x = PLCMemory.ReadMemoryINT16(Index, ofs);
                            // The last four of the eight X8 digits hold the 16-bit pattern, so a
                            // stored -1 is sent as FFFF.
                            var strw = x.ToString("X8");
                            var datw = strw.Substring(4, strw.Length - 4);
                            for (var j = 0; j < datw.Length; j++)
                            {
                                sdat[slen + j] = (byte)datw[j];
                            }
                            slen += 4;
                            ofs += 4;
                        }
                    }
                    else
                    {
                        var rllen = cn * 2 + 2;
                        MakeHeaderData(ref rdat, (short)rllen, 0, ref sdat, out slen);
                        for (var i = 0; i < cn; i++)
                        {
                            var x = PLCMemory.ReadMemoryINT16(Index, ofs);
                            CopyMemory(ref sdat, slen, x, 2);
                            slen += 2;
                            ofs += 4;
                        }
                    }
                }
                else { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }
            }
            else
            {   // ビットデバイスを1ビット単位で参照
                // In bit units each point is one bit, so only num + cn - 1 must exist.
                if (!MCDev.CheckDeviceNumber(typ, num + cn - 1) || !MCDev.GetMemoryIndex(dev, out var ofs, out var msk)) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }
                if (IsAscii)
                {
                    // One character per point plus the 4-character end code; cn 5 gives 9.
                    var rllen = cn + 4;
                    MakeHeaderData(ref rdat, (short)rllen, 0, ref sdat, out slen);

                    // The slot is read once up front and read again only when the mask wraps to
                    // the next slot.
                    var x = PLCMemory.ReadMemoryINT16(Index, ofs);
                    for (var i = 0; i < cn; i++)
                    {
                        if ((x & msk) != 0)
                        {
                            sdat[slen] = (byte)'1';
                        }
                        else
                        {
                            sdat[slen] = (byte)'0';
                        }
                        slen++;
                        msk <<= 1;
                        if (msk >= 0x10000)
                        {   // 32768*2 ～ 65535*2
                            msk = 1;
                            ofs += 4;
                            x = PLCMemory.ReadMemoryINT16(Index, ofs);
                        }
                    }
                }
                else
                {
                    // Two points per byte, rounded up, plus the 2-byte end code. cn 5 gives (5 +
                    // 1) / 2 + 2 = 5.
                    var rllen = (cn + 1) / 2 + 2;
                    MakeHeaderData(ref rdat, (short)rllen, 0, ref sdat, out slen);
                    var x = PLCMemory.ReadMemoryINT16(Index, ofs);
                    for (var i = 0; i < cn; i++)
                    {
                        // An even-numbered point sets the whole byte to 0x10 or 0x00, which also
                        // clears whatever was there. The following odd point ORs 0x01 into the
                        // same byte and only then advances slen.
                        if (i % 2 == 0)
                        {
                            if ((x & msk) != 0)
                            {
                                sdat[slen] = 0x10;
                            }
                            else
                            {
                                sdat[slen] = 0x00;
                            }
                        }
                        else
                        {
                            if ((x & msk) != 0)
                            {
                                sdat[slen] |= 0x01;
                            }
                            slen++;
                        }
                        msk <<= 1;
                        if (msk >= 0x10000)
                        {   // 32768*2 ～ 65535*2
                            msk = 1;
                            ofs += 4;
                            x = PLCMemory.ReadMemoryINT16(Index, ofs);
                        }
                    }
                    // With an odd count the last byte holds only a high-nibble point and slen was
                    // never moved past it, so it is counted here. Example: with cn 3, points 0 and
                    // 1 fill byte 0, point 2 sits in byte 1, and this step makes the data 2 bytes
                    // long.
                    if ((cn % 2) != 0) slen++;
                }
            }
        }

        /// <summary>
        /// Writes cn consecutive points from one start device, with the same units, limits and
        /// device rules as block read. All write data is parsed into lst first, so a short or
        /// malformed data field gives -0x3F4B before any check against the device table and before
        /// any memory changes. On success the reply header's data length covers only the end code.
        /// </summary>
        private void CheckBlockWriting(short subcmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            bool fBit;
            if (subcmd == 0x0001 || subcmd == 0x0003) { fBit = true; } else { fBit = false; }

            if (!CheckDeviceInfo(ref rdat, ref idx, out var dev, out var typ, out var num)) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }
            if (!CheckData2Info(ref rdat, ref idx, out var cn)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
            if (cn < 1 || (!fBit && cn > 960) || (fBit && IsAscii && cn > 3584) || (fBit && !IsAscii && cn > 7168)) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }
            // One entry per point: a full 16-bit value in word units, or 0/1 in bit units.
            var lst = new List<short>();
            if (!fBit)
            {   // ワードデバイス
                for (var i = 0; i < cn; i++)
                {
                    // Word values are 2 bytes or 4 hex characters each. ASCII values above 7FFF
                    // parse as negative shorts but keep their 16-bit pattern.
                    if (!CheckData2Info(ref rdat, ref idx, out var val)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
                    lst.Add(val);
                }
            }
            else if (IsAscii)
            {   // ビットデバイス(0/1文字指定)
                // ASCII bit data is one '0' or '1' character per point. Any other character, or
                // running out of data, gives -0x3F4B.
                for (var i = 0; i < cn; i++)
                {
                    if (!HasData(rdat, idx, 1) || (rdat[idx] != '0' && rdat[idx] != '1')) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
                    if (rdat[idx] == '0') { lst.Add(0); }
                    else { lst.Add(1); }
                    idx++;
                }
            }
            else
            {   // ビットデバイス(16進数指定)
                // Binary bit data packs two points per byte: the first as 0x10 in the high nibble,
                // the second as 0x01 in the low nibble. Masking with 0xEE rejects any byte with
                // other bits set, so only 0x00, 0x01, 0x10 and 0x11 are valid. idx advances after
                // each odd-numbered point, which is once per byte.
                for (var i = 0; i < cn; i++)
                {
                    if (!HasData(rdat, idx, 1) || (rdat[idx] & 0xEE) != 0) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
                    if (i % 2 == 0)
                    {
                        if ((rdat[idx] & 0x10) != 0) { lst.Add(1); }
                        else { lst.Add(0); }
                    }
                    else
                    {
                        if ((rdat[idx] & 0x01) != 0) { lst.Add(1); }
                        else { lst.Add(0); }
                        idx++;
                    }
                }
            }

            desc = "ブロック書込: " + dev + ", " + cn.ToString() + "点";
            if (!fBit) { desc += "(ワード単位)"; }
            else
            {
                desc += "(ビット単位)";
                // As in block read, bit units on a word device give -0x3FA4. Here the check comes
                // only after the data has been parsed.
                if (IsWordDev(typ)) { MakeHeaderErrorData(-0x3FA4, ref rdat, ref sdat, out slen); return; }
            }
            if (fErr) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }

            if (!fBit)
            {
                // A bit device written in word units takes the 16 bits of each lst value, bit 0
                // first, into consecutive points from num on. The range check covers all cn*16
                // points.
                if (IsBitDev(typ))
                {   // ビットデバイスをワード単位で書込み
                    if (!MCDev.CheckDeviceNumber(typ, num + cn * 16 - 1) || !MCDev.GetMemoryIndex(dev, out var ofs, out var msk)) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }
                    int w, i;
                    // x holds the slot being changed. It is reloaded only after a wrap, so it
                    // carries over from one lst value to the next.
                    int x = PLCMemory.ReadMemoryINT16(Index, ofs);
                    for (i = 0; i < cn; i++)
                    {
                        w = lst[i];
                        var m = 1;
                        for (var j = 0; j < 16; j++)
                        {
                            if ((w & m) != 0) x |= msk;
                            else x &= ~msk;
                            msk <<= 1;
                            // A finished slot is written back before moving on. The value is
                            // masked to 16 bits because x is an int and clearing with ~msk leaves
                            // the upper bits as they were.
                            if (msk >= 0x10000)
                            {
                                PLCMemory.WriteMemoryL(Index, ofs, x & 0xFFFF);
                                msk = 1;
                                ofs += 4;
                                x = PLCMemory.ReadMemoryINT16(Index, ofs);
                            }
                            m <<= 1;
                        }
                        // After each word a partly changed slot is written back. If the mask has
                        // just wrapped to 1, the previous slot was already written at the wrap and
                        // the new one is still untouched.
                        if (msk != 1) PLCMemory.WriteMemoryL(Index, ofs, x & 0xFFFF);
                    }
                }
                else
                {   // ワードデバイスの通常書込み
                    // Word devices take all cn values as one consecutive write starting at the
                    // slot for num.
                    if (!MCDev.CheckDeviceNumber(typ, num + cn - 1) || !MCDev.GetMemoryIndex(dev, out var ofs, out var msk)) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }

                    PLCMemory.WriteMemory(Index, ofs, lst.ToArray(), cn);
                }
            }
            else
            {   // ビットデバイスを1ビット単位で書込み
                if (!MCDev.CheckDeviceNumber(typ, num + cn - 1) || !MCDev.GetMemoryIndex(dev, out var ofs, out var msk)) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }
                // Bit units do a read, a set or clear and a write back for every point. Each
                // point's slot is therefore read afresh, even when the mask has not left it.
                for (var i = 0; i < cn; i++)
                {
                    int x = PLCMemory.ReadMemoryINT16(Index, ofs);
                    if (lst[i] != 0) x |= msk;
                    else x &= ~msk;
                    PLCMemory.WriteMemoryL(Index, ofs, x & 0xFFFF);
                    msk <<= 1;
                    if (msk >= 0x10000)
                    {   // 32768*2 ～ 65535*2
                        msk = 1;
                        ofs += 4;
                    }
                }
            }
            // Write replies carry no data, so the length covers only the end code: 4 characters in
            // ASCII, 2 bytes in binary.
            if (IsAscii)
            {   // バリアブルデータ部なし
                MakeHeaderData(ref rdat, 0x0004, 0, ref sdat, out slen);
            }
            else
            {   // バリアブルデータ部なし
                MakeHeaderData(ref rdat, 0x0002, 0, ref sdat, out slen);
            }
        }

        /// <summary>
        /// Reads a list of separately addressed devices: cnw word entries followed by cns
        /// double-word entries, each with its own specifier. A word entry yields 16 points of a bit
        /// device or one word of a word device. A double-word entry yields 32 points or a 32-bit
        /// value. All specifiers are parsed and range-checked before memory is read, and the reply
        /// lists word entries first, then double words, in request order.
        /// </summary>
        private void CheckRandomReading(short subcmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            // Each count is one byte in binary or two hex characters in ASCII.
            if (!CheckData1Info(ref rdat, ref idx, out var cnw)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
            if (!CheckData1Info(ref rdat, ref idx, out var cns)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
            // The total entry count must be 1..192; for example, 100 words plus 92 double words is
            // the 192 maximum. Because the total is at least 1, at least one of the two lists is
            // non-empty, which the summary below relies on.
            var cn = (short)(cnw + cns);
            if (cn < 1 || cnw < 0 || cns < 0 || cn > 192) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }

            var lstwtyp = new List<int>();
            var lstwnum = new List<int>();
            var lstwdev = new List<string>();
            var lststyp = new List<int>();
            var lstsnum = new List<int>();
            var lstsdev = new List<string>();

            for (var i = 0; i < cnw; i++)
            {
                if (!CheckDeviceInfo(ref rdat, ref idx, out var dev, out var typ, out var num)) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }
                // A bit-device word entry covers 16 points, so num + 15 must exist; a word device
                // entry needs only num itself.
                if ((IsBitDev(typ) && !MCDev.CheckDeviceNumber(typ, num + 16 - 1)) || (IsWordDev(typ) && !MCDev.CheckDeviceNumber(typ, num)))
                {
                    MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen);
                    return;
                }
                lstwtyp.Add(typ);
                lstwnum.Add(num);
                lstwdev.Add(dev);
            }           
            for (var i = 0; i < cns; i++)
            {
                if (!CheckDeviceInfo(ref rdat, ref idx, out var dev, out var typ, out var num)) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }
                // Double-word entries need 32 points (num + 31) on a bit device or two words (num
                // + 1) on a word device.
                if ((IsBitDev(typ) && !MCDev.CheckDeviceNumber(typ, num + 32 - 1)) || (IsWordDev(typ) && !MCDev.CheckDeviceNumber(typ, num + 2 - 1)))
                {
                    MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen);
                    return;
                }
                lststyp.Add(typ);
                lstsnum.Add(num);
                lstsdev.Add(dev);
            }

            // When cns is 0, cnw is at least 1 and lstwdev[0] exists; likewise lstsdev[0] exists
            // when cnw is 0. Only the first device of each list is named in the summary.
            if (cns == 0)
            {
                desc = "ランダム読出: " + lstwdev[0] + ", " + cnw.ToString() + "点(ワード)";
            }
            else if (cnw == 0)
            {
                desc = "ランダム読出: " + lstsdev[0] + ", " + cns.ToString() + "点(ダブルワード)";
            }
            else
            {
                desc = "ランダム読出: " + lstwdev[0] + "/" + lstsdev[0] + ", " + cnw.ToString() + "/" + cns.ToString() + "点(ワード/ダブル)";
            }
            // Forced errors still come after the complete parse, so desc names the devices even in
            // that reply.
            if (fErr) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }

            if (IsAscii)
            {
                // ASCII length is 4 characters per word, 8 per double word, plus the 4-character
                // end code. Two words and one double word give 2*4 + 8 + 4 = 20.
                var rllen = cnw * 4 + cns * 4 * 2 + 4;
                MakeHeaderData(ref rdat, (short)rllen, 0, ref sdat, out slen);
                for (var i = 0; i < cnw; i++)
                {
                    // Every specifier has passed CheckDeviceNumber above, so the lookup is used
                    // without testing its result.
                    MCDev.GetMemoryIndex(lstwdev[i], out var ofs, out var msk);
                    string strw;
                    // A bit device in a word entry gathers 16 points, crossing into the next slot
                    // when the mask wraps, exactly as in block read.
                    if (IsBitDev(lstwtyp[i]))
                    {
                        var w = 0;
                        var m = 1;
                        var x = PLCMemory.ReadMemoryINT16(Index, ofs);
                        for (var j = 0; j < 16; j++)
                        {
                            if ((x & msk) != 0) w |= m;
                            msk <<= 1;
                            if (msk >= 0x10000)
                            {   // 32768*2 ～ 65535*2
                                msk = 1;
                                ofs += 4;
                                x = PLCMemory.ReadMemoryINT16(Index, ofs);
                            }
                            m <<= 1;
                        }
                        var str = w.ToString("X8");
                        strw = str.Substring(4, str.Length - 4);
                    }
                    else
                    {
                        // A word device sends its stored 16-bit value as the last four X8 digits.
                        var w = PLCMemory.ReadMemoryINT16(Index, ofs);
                        var str = w.ToString("X8");
                        strw = str.Substring(4, str.Length - 4);
                    }
                    for (var j = 0; j < strw.Length; j++)
                    {
                        sdat[slen + j] = (byte)strw[j];
                    }
                    slen += 4;
                }
                for (var i = 0; i < cns; i++)
                {
                    MCDev.GetMemoryIndex(lstsdev[i], out var ofs, out var msk);
                    string strw;
                    if (IsBitDev(lststyp[i]))
                    {
                        var w = 0;
                        var m = 1;
                        var x = PLCMemory.ReadMemoryINT16(Index, ofs);
                        // A bit device in a double-word entry gathers 32 points, first point in
                        // bit 0. When the start is not on a slot boundary, the points span three
                        // slots, for example 11, then 16, then 5 bits.
                        for (var j = 0; j < 32; j++)
                        {
                            if ((x & msk) != 0) w |= m;
                            msk <<= 1;
                            if (msk >= 0x10000)
                            {   // 32768*2 ～ 65535*2
                                msk = 1;
                                ofs += 4;
                                x = PLCMemory.ReadMemoryINT16(Index, ofs);
                            }
                            m <<= 1;
                        }
                        // All eight hex digits of the 32-bit value are sent, so slen advances by 8
                        // here against 4 for word entries.
                        strw = w.ToString("X8");
                    }
                    else
                    {
                        // A word device in a double-word entry is read as one 32-bit value at the
                        // slot for num; num + 1 was range-checked above.
                        var d = PLCMemory.ReadMemoryINT32(Index, ofs);
                        strw = d.ToString("X8");
                    }
                    for (var j = 0; j < strw.Length; j++)
                    {
                        sdat[slen + j] = (byte)strw[j];
                    }
                    slen += 4 * 2;
                }
            }
            else
            {
                // Binary length is 2 bytes per word, 4 per double word, plus the 2-byte end code.
                // Two words and one double word give 2*2 + 4 + 2 = 10.
                var rllen = cnw * 2 + cns * 2 * 2 + 2;
                MakeHeaderData(ref rdat, (short)rllen, 0, ref sdat, out slen);
                for (var i = 0; i < cnw; i++)
                {
                    MCDev.GetMemoryIndex(lstwdev[i], out var ofs, out var msk);
                    var w = 0;
                    if (IsBitDev(lstwtyp[i]))
                    {
                        var m = 1;
                        var x = PLCMemory.ReadMemoryINT16(Index, ofs);
                        for (var j = 0; j < 16; j++)
                        {
                            if ((x & msk) != 0) w |= m;
                            msk <<= 1;
                            if (msk >= 0x10000)
                            {   // 32768*2 ～ 65535*2
                                msk = 1;
                                ofs += 4;
                                x = PLCMemory.ReadMemoryINT16(Index, ofs);
                            }
                            m <<= 1;
                        }
                    }
                    else
                    {
                        w = PLCMemory.ReadMemoryINT16(Index, ofs);
                    }
                    // The word value goes out as 2 bytes through CopyMemory, right after the
                    // previous entry.
                    CopyMemory(ref sdat, slen, w, 2);
                    slen += 2;
                }
                for (var i = 0; i < cns; i++)
                {
                    MCDev.GetMemoryIndex(lstsdev[i], out var ofs, out var msk);
                    int w;
                    if (IsBitDev(lststyp[i]))
                    {
                        // d holds the current 16-bit slot and w collects the 32 points; d is
                        // reloaded each time the mask wraps.
                        var d = PLCMemory.ReadMemoryINT16(Index, ofs);
                        w = 0;
                        var m = 1;
                        for (var j = 0; j < 32; j++)
                        {
                            if ((d & msk) != 0) w |= m;
                            msk <<= 1;
                            if (msk >= 0x10000)
                            {   // 32768*2 ～ 65535*2
                                msk = 1;
                                ofs += 4;
                                d = PLCMemory.ReadMemoryINT16(Index, ofs);
                            }
                            m <<= 1;
                        }
                    }
                    else
                    {
                        w = PLCMemory.ReadMemoryINT32(Index, ofs);
                    }
                    // Double-word values go out as 4 bytes, so binary entries take twice the space
                    // of word entries.
                    CopyMemory(ref sdat, slen, w, 4);
                    slen += 4;
                }
            }
        }

        /// <summary>
        /// Writes separately addressed devices. Word-unit mode takes cnw word entries (device then
        /// 16-bit value) followed by cns double-word entries (device then 32-bit value). Bit-unit
        /// mode takes cnw entries of a bit device followed by a one-unit value, where any nonzero
        /// value sets the point. Every entry is parsed and range-checked before the first write,
        /// and the reply carries only the end code.
        /// </summary>
        private void CheckRandomWriting(short subcmd, ref byte[] rdat, ref int idx, ref byte[] sdat, ref int slen, ref string desc, bool fErr)
        {
            bool fBit;
            if (subcmd == 0x0001 || subcmd == 0x0003) { fBit = true; } else { fBit = false; }

            // Shared by every GetMemoryIndex call in both branches.
            long ofs;
            int msk;
            if (!fBit)
            {
                if (!CheckData1Info(ref rdat, ref idx, out var cnw)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
                if (!CheckData1Info(ref rdat, ref idx, out var cns)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
                // Word mode is limited by a weighted total: each word entry counts 12 and each
                // double-word entry 14, and the sum must lie in 1..1920. Example: 100 words and 51
                // double words give 1200 + 714 = 1914 and are accepted; one more double word makes
                // 1928 and is refused with -0x3FAF.
                var cn = (short)(cnw * 12 + cns * 14);
                if (cn < 1 || cnw < 0 || cns < 0 || cn > 1920) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }

                var lstwtyp = new List<int>();
                var lstwnum = new List<int>();
                var lstwdev = new List<string>();
                var lstwdat = new List<short>();
                var lststyp = new List<int>();
                var lstsnum = new List<int>();
                var lstsdev = new List<string>();
                var lstsdat = new List<int>();

                for (var i = 0; i < cnw; i++)
                {
                    if (!CheckDeviceInfo(ref rdat, ref idx, out var dev, out var typ, out var num)) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }
                    // Same range rule as random read: 16 points for a bit device, the single word
                    // for a word device.
                    if ((IsBitDev(typ) && !MCDev.CheckDeviceNumber(typ, num + 16 - 1)) || (IsWordDev(typ) && !MCDev.CheckDeviceNumber(typ, num)))
                    {
                        MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen);
                        return;
                    }
                    // The value follows its own specifier directly, so entries alternate device,
                    // value, device, value.
                    if (!CheckData2Info(ref rdat, ref idx, out var val)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
                    lstwtyp.Add(typ);
                    lstwnum.Add(num);
                    lstwdev.Add(dev);
                    lstwdat.Add(val);
                }
                for (var i = 0; i < cns; i++)
                {
                    if (!CheckDeviceInfo(ref rdat, ref idx, out var dev, out var typ, out var num)) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }
                    // Double-word entries need 32 points or two words from num.
                    if ((IsBitDev(typ) && !MCDev.CheckDeviceNumber(typ, num + 32 - 1)) || (IsWordDev(typ) && !MCDev.CheckDeviceNumber(typ, num + 2 - 1)))
                    {
                        MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen);
                        return;
                    }
                    // Double-word values are 4 bytes in binary or 8 hex characters in ASCII.
                    if (!CheckData4Info(ref rdat, ref idx, out var dval)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }

                    lststyp.Add(typ);
                    lstsnum.Add(num);
                    lstsdev.Add(dev);
                    lstsdat.Add(dval);
                }
                // The weighted total is at least 1, so the list named in each summary form has a
                // first entry.
                if (cns == 0)
                {
                    desc = "ランダム書込: " + lstwdev[0] + ", " + cnw.ToString() + "点(ワード)";
                }
                else if (cnw == 0)
                {
                    desc = "ランダム書込: " + lstsdev[0] + ", " + cns.ToString() + "点(ダブルワード)";
                }
                else
                {
                    desc = "ランダム書込: " + lstwdev[0] + "/" + lstsdev[0] + ", " + cnw.ToString() + "/" + cns.ToString() + "点(ワード/ダブル)";
                }
                if (fErr) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }
                for (var i = 0; i < cnw; i++)
                {
                    MCDev.GetMemoryIndex(lstwdev[i], out ofs, out msk);
                    // A bit-device word entry spreads the 16 value bits, bit 0 first, over
                    // consecutive points. Each slot is read, changed and written back as the mask
                    // wraps, as in block write.
                    if (IsBitDev(lstwtyp[i]))
                    {
                        int x = PLCMemory.ReadMemoryINT16(Index, ofs);
                        int w = lstwdat[i];
                        var m = 1;
                        for (var j = 0; j < 16; j++)
                        {
                            if ((w & m) != 0) x |= msk;
                            else x &= ~msk;
                            msk <<= 1;
                            if (msk >= 0x10000)
                            {   // 32768*2 ～ 65535*2
                                PLCMemory.WriteMemoryL(Index, ofs, x & 0xFFFF);
                                msk = 1;
                                ofs += 4;
                                x = PLCMemory.ReadMemoryINT16(Index, ofs);
                            }
                            m <<= 1;
                        }
                        // Writes back the last slot unless the mask has just wrapped, in which
                        // case that slot was written at the wrap.
                        if (msk != 1) PLCMemory.WriteMemoryL(Index, ofs, x & 0xFFFF);
                    }
                    else
                    {
                        // A word device stores the 16-bit value at its slot directly.
                        PLCMemory.WriteMemory(Index, ofs, lstwdat[i]);
                    }
                }
                for (var i = 0; i < cns; i++)
                {
                    MCDev.GetMemoryIndex(lstsdev[i], out ofs, out msk);
                    if (IsBitDev(lststyp[i]))
                    {
                        int d = PLCMemory.ReadMemoryINT16(Index, ofs);
                        int w = lstsdat[i];
                        var m = 1;
                        // A bit-device double-word entry spreads 32 value bits over consecutive
                        // points and writes each slot back when the mask wraps.
                        for (var j = 0; j < 32; j++)
                        {
                            if ((w & m) != 0) d |= msk;
                            else d &= ~msk;
                            msk <<= 1;
                            if (msk >= 0x10000)
                            {   // 32768*2 ～ 65535*2
                                PLCMemory.WriteMemoryL(Index, ofs, d & 0xFFFF);
                                msk = 1;
                                ofs += 4;
                                d = PLCMemory.ReadMemoryINT16(Index, ofs);
                            }
                            m <<= 1;
                        }
                        if (msk != 1) PLCMemory.WriteMemoryL(Index, ofs, d & 0xFFFF);
                    }
                    else
                    {
                        // For a word device the 32-bit value goes through the int overload of
                        // WriteMemory at the slot for num.
                        PLCMemory.WriteMemory(Index, ofs, lstsdat[i]);
                    }
                }
            }
            else
            {
                // Bit mode has a single count, limited to 1..188 entries.
                if (!CheckData1Info(ref rdat, ref idx, out var cnw)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
                if (cnw < 1 || cnw > 188) { MakeHeaderErrorData(-0x3FAF, ref rdat, ref sdat, out slen); return; }
                var lstwtyp = new List<int>();
                var lstwnum = new List<int>();
                var lstwdev = new List<string>();
                var lstwdat = new List<short>();
                for (var i = 0; i < cnw; i++)
                {
                    // An unparsable specifier, a word device and a point number that does not
                    // exist all give the same -0x3FA5 code. Only num is checked, since each entry
                    // is a single point.
                    if (!CheckDeviceInfo(ref rdat, ref idx, out var dev, out var typ, out var num) || !IsBitDev(typ) || !MCDev.CheckDeviceNumber(typ, num)) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }
                    // The set/reset value is one byte or two hex characters. Any nonzero value
                    // sets the point, so 01 or 10 sets it and 00 clears it.
                    if (!CheckData1Info(ref rdat, ref idx, out var val)) { MakeHeaderErrorData(-0x3F4B, ref rdat, ref sdat, out slen); return; }
                    lstwtyp.Add(typ);
                    lstwnum.Add(num);
                    lstwdev.Add(dev);
                    lstwdat.Add(val);
                }
                // cnw is at least 1 here, so lstwdev[0] exists.
                desc = "ランダム書込: " + lstwdev[0] + ", " + cnw.ToString() + "点(ビット)";
                if (fErr) { MakeHeaderErrorData(-0x3FA5, ref rdat, ref sdat, out slen); return; }
                for (var i = 0; i < cnw; i++)
                {
                    MCDev.GetMemoryIndex(lstwdev[i], out ofs, out msk);
                    // Each entry reads, changes and writes its own slot. Two entries naming points
                    // in the same slot therefore both take effect, in request order.
                    int x = PLCMemory.ReadMemoryINT16(Index, ofs);
                    if (lstwdat[i] != 0) x |= msk;
                    else x &= ~msk;
                    PLCMemory.WriteMemoryL(Index, ofs, x & 0xFFFF);
                }
            }
            // バリアブルデータ部なし
            MakeHeaderData(ref rdat, (short)(IsAscii ? 0x0004 : 0x0002), 0, ref sdat, out slen);
        }

        #region Check common Memebr
        /// <summary>
        /// Parses the fixed part of the frame up to the subcommand and leaves idx just after it.
        /// The ASCII header is 30 characters (38 with the 5400 subheader) and the binary header 15
        /// bytes (19 with 0x54), which are exactly the minimum lengths checked. Each routing field
        /// is range-checked, and the stated request length must match rlen. On failure endcode
        /// holds the reply code and serial holds whatever was read so far.
        /// </summary>
        private bool CheckHeaderAndCommandData(ref byte[] rdat, int rlen, out int idx, out short cmd, out short subcmd, out short endcode, out short serial)
        {
            // All outputs start at zero and _f4E is cleared, so a reply never inherits the
            // serial-header form from an earlier frame.
            idx = 0;
            endcode = 0;
            cmd = 0;
            subcmd = 0;
            serial = 0;
            _f4E = false;
            short sval;
            int ival;

            // A frame too short for even the basic header gives -0x3F9F.
            if (!HasData(rdat, 0, IsAscii ? 30 : 15)) { endcode = -0x3F9F; return false; }

            if (IsAscii)
            {   // 文字列フォーマット
                var hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString();
                // Any subheader other than 5000 or 5400 gives the positive end code 0x50.
                if (hd != "5000" && hd != "5400") { endcode = 0x50; return false; }
                idx += 4;
                if (hd == "5400")
                {
                    // The 5400 form needs 38 characters. Its 4-digit serial is parsed as hex for
                    // the serial-based error builder, then 8 characters are skipped past the
                    // serial and the fixed field.
                    if (!HasData(rdat, 0, 38)) { endcode = -0x3F9F; return false; }
                    hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString();
                    if (!short.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out sval)) { endcode = -0x3F4B; return false; }
                    _f4E = true;
                    serial = sval;
                    idx += 8;   //  シリアル番号・固定値(0000)
                }
                hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString();
                if (!int.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out ival)) { endcode = -0x3F4B; return false; }
                // The network number must be 00..F0 hex.
                if (ival < 0x00 || ival > 0xF0) { endcode = -0x3F41; return false; }
                idx += 2;
                hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString();
                if (!int.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out ival)) { endcode = -0x3F4B; return false; }
                // This field must be 01..78 hex, or exactly FF.
                if (ival < 0x01 || ival > 0x78) { if (ival != 0xFF) { endcode = -0x3F41; return false; } }
                idx += 2;
                hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString();
                if (!int.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out ival)) { endcode = -0x3F4B; return false; }
                // This 4-digit field must be 0000..02FF, or one of 03FF and 03E0..03E3.
                if (ival < 0x0000 || ival > 0x02FF) { if (ival != 0x3FF && ival != 0x3E0 && ival != 0x3E1 && ival != 0x3E2 && ival != 0x3E3) { endcode = -0x3F41; return false; } }
                idx += 4;
                hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString();
                if (!int.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out ival)) { endcode = -0x3F4B; return false; }
                // This field must be 00..1F hex.
                if (ival < 0x00 || ival > 0x1F) { endcode = -0x3F41; return false; }
                idx += 2;
                //  要求データ長
                hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString();
                if (!int.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out ival)) { endcode = -0x3F4B; return false; }
                // The length field counts every character after itself. Example: in a 5000 frame
                // of 42 characters the field starts at offset 14, so it must hold 42 - 18 = 24,
                // written as 0018.
                if (ival + idx + 4 != rlen) { endcode = -0x3F9F; return false; }
                idx += 4;
                //  監視タイマー
                hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString();
                // The timer must be 4 hex digits to pass.
                if (!int.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out var timer)) { endcode = -0x3F4B; return false; }
                idx += 4;
                //  要求コマンド
                hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString();
                // Command and subcommand are 4-digit hex parsed into shorts; CheckRecvData
                // dispatches on them.
                if (!short.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out cmd)) { endcode = -0x3F4B; return false; }
                idx += 4;
                //  サブコマンド
                hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString();
                if (!short.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out subcmd)) { endcode = -0x3F4B; return false; }
                idx += 4;
            }
            else
            {   // バイナリフォーマット
                // The binary subheader is a first byte of 0x50 or 0x54 and a second byte of 0x00.
                // && binds tighter than ||, so the test fails on a wrong first byte or a nonzero
                // second byte.
                if (rdat[idx + 0] != 0x50 && rdat[idx + 0] != 0x54 || rdat[idx + 1] != 0x00) { endcode = 0x50; return false; }
                idx += 2;
                // The 0x54 form needs 19 bytes. Its 2-byte serial is read and then 4 bytes are
                // skipped past the serial and the fixed field.
                if (rdat[0] == 0x54)
                {
                    if (!HasData(rdat, 0, 19)) { endcode = -0x3F9F; return false; }
                    _f4E = true;
                    CopyMemory(out serial, rdat, idx);
                    idx += 4;   //  シリアル番号・固定値(0000)
                }
                ival = rdat[idx++];
                // Each single-byte routing field gets the same range test as its ASCII
                // counterpart.
                if (ival < 0x00 || ival > 0xF0) { endcode = -0x3F41; return false; }
                ival = rdat[idx++];
                if (ival < 0x01 || ival > 0x78) { if (ival != 0xFF) { endcode = -0x3F41; return false; } }
                CopyMemory(out sval, rdat, idx);
                if (sval < 0x0000 || sval > 0x02FF) { if (sval != 0x3FF && sval != 0x3E0 && sval != 0x3E1 && sval != 0x3E2 && sval != 0x3E3) { endcode = -0x3F41; return false; } }
                idx += 2;
                ival = rdat[idx++];
                if (ival < 0x00 || ival > 0x1F) { endcode = -0x3F41; return false; }
                CopyMemory(out sval, rdat, idx);   //  要求データ長
                // The binary length counts the bytes after the 2-byte field. Example: a 0x50 frame
                // of 21 bytes has the field at offset 7, so it must hold 21 - 9 = 12.
                if (sval + idx + 2 != rlen) { endcode = -0x3F9F; return false; }
                idx += 2;
                // The 2-byte timer is stepped over without a check.
                idx += 2;    //  監視タイマー
                CopyMemory(out cmd, rdat, idx);   //  要求コマンド
                idx += 2;
                CopyMemory(out subcmd, rdat, idx);   //  サブコマンド
                idx += 2;
            }
            return true;
        }

        /// <summary>
        /// Parses one device specifier at idx. ASCII uses a 2-character code followed by a
        /// 6-character number; binary uses a 3-byte number followed by a 1-byte code. It returns a
        /// normalized name in dev, the MCDev type index in devidx and the number in devnum. Once
        /// the length check passes, idx moves past the whole specifier even if the code is unknown
        /// or the number fails to parse.
        /// </summary>
        private bool CheckDeviceInfo(ref byte[] rdat, ref int idx, out string dev, out int devidx, out int devnum)
        {
            dev = "";
            devidx = -1;
            devnum = 0;

            if (!HasData(rdat, idx, IsAscii ? 8 : 4)) return false;

            if (IsAscii)
            {   // 文字列フォーマット
                // Single-letter codes are matched with either '*' or a space as the second
                // character.
                var devc = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString();
                idx += 2;
                var devnoc = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString() + ((char)rdat[idx + 4]).ToString() + ((char)rdat[idx + 5]).ToString();
                idx += 6;

                // int.Parse throws on characters that are not valid digits; the catch turns that
                // into a false return, which the callers answer with -0x3FA5.
                try
                {
                    int devno;
                    // X, Y, B, W, SB, SW, DX, DY and ZR parse their number as hex; the other codes
                    // parse decimal. Example: X*0001A0 gives devno 0x1A0 and dev X1A0, while
                    // D*000100 gives 100 and D100.
                    switch (devc)
                    {
                    case "SM": devno = int.Parse(devnoc); dev = "SM" + devno.ToString(); devidx = MCDev.DEV_IDX_SM; break;
                    case "SD": devno = int.Parse(devnoc); dev = "SD" + devno.ToString(); devidx = MCDev.DEV_IDX_SD; break;
                    case "X*":
                    case "X ": devno = int.Parse(devnoc, System.Globalization.NumberStyles.HexNumber); dev = "X" + devno.ToString("X"); devidx = MCDev.DEV_IDX_X; break;
                    case "Y*":
                    case "Y ": devno = int.Parse(devnoc, System.Globalization.NumberStyles.HexNumber); dev = "Y" + devno.ToString("X"); devidx = MCDev.DEV_IDX_Y; break;
                    case "M*":
                    case "M ": devno = int.Parse(devnoc); dev = "M" + devno.ToString(); devidx = MCDev.DEV_IDX_M; break;
                    case "L*":
                    case "L ": devno = int.Parse(devnoc); dev = "L" + devno.ToString(); devidx = MCDev.DEV_IDX_L; break;
                    case "F*":
                    case "F ": devno = int.Parse(devnoc); dev = "F" + devno.ToString(); devidx = MCDev.DEV_IDX_F; break;
                    case "V*":
                    case "V ": devno = int.Parse(devnoc); dev = "V" + devno.ToString(); devidx = MCDev.DEV_IDX_V; break;
                    case "B*":
                    case "B ": devno = int.Parse(devnoc, System.Globalization.NumberStyles.HexNumber); dev = "B" + devno.ToString("X"); devidx = MCDev.DEV_IDX_B; break;
                    case "D*":
                    case "D ": devno = int.Parse(devnoc); dev = "D" + devno.ToString(); devidx = MCDev.DEV_IDX_D; break;
                    case "W*":
                    case "W ": devno = int.Parse(devnoc, System.Globalization.NumberStyles.HexNumber); dev = "W" + devno.ToString("X"); devidx = MCDev.DEV_IDX_W; break;
                    case "TS": devno = int.Parse(devnoc); dev = "TS" + devno.ToString(); devidx = MCDev.DEV_IDX_TS; break;
                    case "TC": devno = int.Parse(devnoc); dev = "TC" + devno.ToString(); devidx = MCDev.DEV_IDX_TC; break;
                    case "TN": devno = int.Parse(devnoc); dev = "TN" + devno.ToString(); devidx = MCDev.DEV_IDX_TN; break;
                    case "SS": devno = int.Parse(devnoc); dev = "SS" + devno.ToString(); devidx = MCDev.DEV_IDX_SS; break;
                    case "SC": devno = int.Parse(devnoc); dev = "SC" + devno.ToString(); devidx = MCDev.DEV_IDX_SC; break;
                    case "SN": devno = int.Parse(devnoc); dev = "SN" + devno.ToString(); devidx = MCDev.DEV_IDX_SN; break;
                    case "CS": devno = int.Parse(devnoc); dev = "CS" + devno.ToString(); devidx = MCDev.DEV_IDX_CS; break;
                    case "CC": devno = int.Parse(devnoc); dev = "CC" + devno.ToString(); devidx = MCDev.DEV_IDX_CC; break;
                    case "CN": devno = int.Parse(devnoc); dev = "CN" + devno.ToString(); devidx = MCDev.DEV_IDX_CN; break;
                    case "SB": devno = int.Parse(devnoc, System.Globalization.NumberStyles.HexNumber); dev = "SB" + devno.ToString("X"); devidx = MCDev.DEV_IDX_SB; break;
                    case "SW": devno = int.Parse(devnoc, System.Globalization.NumberStyles.HexNumber); dev = "SW" + devno.ToString("X"); devidx = MCDev.DEV_IDX_SW; break;
                    case "S*":
                    case "S ": devno = int.Parse(devnoc); dev = "S" + devno.ToString(); devidx = MCDev.DEV_IDX_S; break;
                    case "DX": devno = int.Parse(devnoc, System.Globalization.NumberStyles.HexNumber); dev = "DX" + devno.ToString("X"); devidx = MCDev.DEV_IDX_DX; break;
                    case "DY": devno = int.Parse(devnoc, System.Globalization.NumberStyles.HexNumber); dev = "DY" + devno.ToString("X"); devidx = MCDev.DEV_IDX_DY; break;
                    case "Z*":
                    case "Z ": devno = int.Parse(devnoc); dev = "Z" + devno.ToString(); devidx = MCDev.DEV_IDX_Z; break;
                    case "R*":
                    case "R ": devno = int.Parse(devnoc); dev = "R" + devno.ToString(); devidx = MCDev.DEV_IDX_R; break;
                    case "ZR": devno = int.Parse(devnoc, System.Globalization.NumberStyles.HexNumber); dev = "ZR" + devno.ToString(); devidx = MCDev.DEV_IDX_ZR; break;
                    default: return false;
                    }
                    devnum = devno;
                    return true;
                }
                catch { return false; }
            }
            else
            {   // バイナリフォーマット
                // Four bytes are read, although the number field has three. The value is masked to
                // 24 bits, and the code is then taken on its own from the fourth byte, which
                // HasData has already confirmed is present.
                CopyMemory(out int rdevno, rdat, idx); 
                int devno = rdevno & 0xFFFFFF;
                idx += 3;
                int rdevc = rdat[idx];
                idx++;
                // Each binary code byte maps to the same device and name style as its ASCII
                // counterpart; an unknown code returns false.
                switch (rdevc)
                {
                case 0x91: dev = "SM" + devno.ToString(); devidx = MCDev.DEV_IDX_SM; break;
                case 0xA9: dev = "SD" + devno.ToString(); devidx = MCDev.DEV_IDX_SD; break;
                case 0x9C: dev = "X" + devno.ToString("X"); devidx = MCDev.DEV_IDX_X; break;
                case 0x9D: dev = "Y" + devno.ToString("X"); devidx = MCDev.DEV_IDX_Y; break;
                case 0x90: dev = "M" + devno.ToString(); devidx = MCDev.DEV_IDX_M; break;
                case 0x92: dev = "L" + devno.ToString(); devidx = MCDev.DEV_IDX_L; break;
                case 0x93: dev = "F" + devno.ToString(); devidx = MCDev.DEV_IDX_F; break;
                case 0x94: dev = "V" + devno.ToString(); devidx = MCDev.DEV_IDX_V; break;
                case 0xA0: dev = "B" + devno.ToString("X"); devidx = MCDev.DEV_IDX_B; break;
                case 0xA8: dev = "D" + devno.ToString(); devidx = MCDev.DEV_IDX_D; break;
                case 0xB4: dev = "W" + devno.ToString("X"); devidx = MCDev.DEV_IDX_W; break;
                case 0xC1: dev = "TS" + devno.ToString(); devidx = MCDev.DEV_IDX_TS; break;
                case 0xC0: dev = "TC" + devno.ToString(); devidx = MCDev.DEV_IDX_TC; break;
                case 0xC2: dev = "TN" + devno.ToString(); devidx = MCDev.DEV_IDX_TN; break;
                case 0xC7: dev = "SS" + devno.ToString(); devidx = MCDev.DEV_IDX_SS; break;
                case 0xC6: dev = "SC" + devno.ToString(); devidx = MCDev.DEV_IDX_SC; break;
                case 0xC8: dev = "SN" + devno.ToString(); devidx = MCDev.DEV_IDX_SN; break;
                case 0xC4: dev = "CS" + devno.ToString(); devidx = MCDev.DEV_IDX_CS; break;
                case 0xC3: dev = "CC" + devno.ToString(); devidx = MCDev.DEV_IDX_CC; break;
                case 0xC5: dev = "CN" + devno.ToString(); devidx = MCDev.DEV_IDX_CN; break;
                case 0xA1: dev = "SB" + devno.ToString("X"); devidx = MCDev.DEV_IDX_SB; break;
                case 0xB5: dev = "SW" + devno.ToString("X"); devidx = MCDev.DEV_IDX_SW; break;
                case 0x98: dev = "S" + devno.ToString(); devidx = MCDev.DEV_IDX_S; break;
                case 0xA2: dev = "DX" + devno.ToString("X"); devidx = MCDev.DEV_IDX_DX; break;
                case 0xA3: dev = "DY" + devno.ToString("X"); devidx = MCDev.DEV_IDX_DY; break;
                case 0xCC: dev = "Z" + devno.ToString(); devidx = MCDev.DEV_IDX_Z; break;
                case 0xAF: dev = "R" + devno.ToString(); devidx = MCDev.DEV_IDX_R; break;
                case 0xB0: dev = "ZR" + devno.ToString(); devidx = MCDev.DEV_IDX_ZR; break;
                default: return false;
                }
                devnum = devno;
                return true;
            }
        }

        /// <summary>
        /// True for the 18 type indexes handled point by point. Together with IsWordDev it places
        /// each of the 28 types CheckDeviceInfo can return in exactly one group. That is why the
        /// handlers can use the else branch of one test as the other group.
        /// </summary>
        private static bool IsBitDev(int typ)
        {
            switch (typ)
            {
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
                return true;
            default:
                return false;
            }
        }

        /// <summary>
        /// True for the 10 type indexes addressed as whole words. The handlers use it to refuse bit
        /// units and to choose the single-word range checks.
        /// </summary>
        private static bool IsWordDev(int typ)
        {
            switch (typ)
            {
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
                return true;
            default:
                return false;
            }
        }

        /// <summary>
        /// True when n bytes starting at idx lie within both _rlen and the array; a negative idx or
        /// n fails. With _rlen 20, HasData(rdat, 18, 2) is true and HasData(rdat, 19, 2) is false.
        /// </summary>
        private bool HasData(byte[] rdat, int idx, int n)
        {
            return idx >= 0 && n >= 0 && idx + n <= _rlen && idx + n <= rdat.Length;
        }

        /// <summary>
        /// Reads a one-unit field: a raw byte (0..255) in binary or two hex characters in ASCII. In
        /// ASCII, idx moves past the characters even when they fail to parse as hex.
        /// </summary>
        private bool CheckData1Info(ref byte[] rdat, ref int idx, out short dat)
        {
            dat = 0;
            if (!HasData(rdat, idx, IsAscii ? 2 : 1)) return false;
            if (IsAscii)
            {
                // 文字列フォーマット
                var hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString();
                idx += 2;
                return short.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }

            dat = rdat[idx];
            idx++;
            return true;
        }

        /// <summary>
        /// Reads a two-unit field: 2 bytes through CopyMemory, or 4 hex characters. ASCII values
        /// above 7FFF come out negative, for example FFFF gives -1, which the count checks reject.
        /// </summary>
        private bool CheckData2Info(ref byte[] rdat, ref int idx, out short dat)
        {
            dat = 0;
            if (!HasData(rdat, idx, IsAscii ? 4 : 2)) return false;
            if (IsAscii)
            {
                // 文字列フォーマット
                var hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString();
                idx += 4;
                return short.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }

            CopyMemory(out dat, rdat, idx);
            idx += 2;
            return true;
        }

        /// <summary>
        /// Reads a four-unit field, 4 bytes or 8 hex characters, into an int; random write uses it
        /// for double-word values.
        /// </summary>
        private bool CheckData4Info(ref byte[] rdat, ref int idx, out int dat)
        {
            dat = 0;
            if (!HasData(rdat, idx, IsAscii ? 8 : 4)) return false;
            if (IsAscii)
            {
                // 文字列フォーマット
                var hd = ((char)rdat[idx]).ToString() + ((char)rdat[idx + 1]).ToString() + ((char)rdat[idx + 2]).ToString() + ((char)rdat[idx + 3]).ToString()
                    + ((char)rdat[idx + 4]).ToString() + ((char)rdat[idx + 5]).ToString() + ((char)rdat[idx + 6]).ToString() + ((char)rdat[idx + 7]).ToString();
                idx += 8;
                return int.TryParse(hd, System.Globalization.NumberStyles.HexNumber, null, out dat);
            }

            CopyMemory(out dat, rdat, idx);
            idx += 4;
            return true;
        }

        /// <summary>
        /// Builds the error reply for a frame whose header did not parse, so nothing is copied from
        /// the request. The routing fields are fixed values, and the error information repeats them
        /// without a command or subcommand. The ASCII length 000E is 4 end-code characters plus 10
        /// routing characters; the binary length 7 is 2 end-code bytes plus 5 routing bytes. With
        /// _f4E set, the header also carries serial as four hex digits and a fixed 0000.
        /// </summary>
        private void MakeHeaderErrorData(short endcode, short serial, ref byte[] sdat, out int slen)
        {
            slen = 0;
            if (IsAscii)
            {   // 文字列フォーマット
                if (!_f4E)
                {   //  応答ヘッダ
                    sdat[slen++] = (byte)'D';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                }
                else
                {   //  応答ヘッダ
                    sdat[slen++] = (byte)'D';
                    sdat[slen++] = (byte)'4';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    // X8 of a short gives eight digits whose last four are the 16-bit pattern, so
                    // serial -1 is sent as FFFF.
                    string st = serial.ToString("X8");
                    string sr = st.Substring(4, st.Length - 4);
                    sdat[slen++] = (byte)sr[0];
                    sdat[slen++] = (byte)sr[1];
                    sdat[slen++] = (byte)sr[2];
                    sdat[slen++] = (byte)sr[3];
                    //  固定値(0000)
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                }
                //  応答ネットワーク番号
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'0';
                //  応答I/O番号
                sdat[slen++] = (byte)'F';
                sdat[slen++] = (byte)'F';
                //  応答局番
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'3';
                sdat[slen++] = (byte)'F';
                sdat[slen++] = (byte)'F';
                //  応答局番
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'0';
                //  応答データ長
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'E';
                //  終了コード
                string s = endcode.ToString("X8");
                string r = s.Substring(4, s.Length - 4);
                sdat[slen++] = (byte)r[0];
                sdat[slen++] = (byte)r[1];
                sdat[slen++] = (byte)r[2];
                sdat[slen++] = (byte)r[3];
                //  エラーコード
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'0';
                //  自局I/O番号
                sdat[slen++] = (byte)'F';
                sdat[slen++] = (byte)'F';
                //  自局局番
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'3';
                sdat[slen++] = (byte)'F';
                sdat[slen++] = (byte)'F';
                //  自局マルチドロップ局番
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'0';
            }
            else
            {   // バイナリフォーマット
                if (!_f4E)
                {   //  応答ヘッダ
                    sdat[slen++] = 0xD0;
                    sdat[slen++] = 0x00;
                }
                else
                {   //  応答ヘッダ
                    sdat[slen++] = 0xD4;
                    sdat[slen++] = 0x00;
                    // The parsed serial is written back as 2 bytes through CopyMemory.
                    CopyMemory(ref sdat, slen, serial, 2);
                    slen += 2;
                    //  固定値(0000)
                    sdat[slen++] = 0x00;
                    sdat[slen++] = 0x00;
                }
                //  応答ネットワーク番号
                sdat[slen++] = 0x00;
                //  応答局番
                sdat[slen++] = 0xFF;
                //  応答I/O番号
                short s = 0x03FF;
                CopyMemory(ref sdat, slen, s, 2);
                slen += 2;
                //  応答ネットワーク番号
                sdat[slen++] = 0x00;
                //  応答データ長
                s = 7;  //  エラーコード含め
                // 7 covers the 2-byte end code and the 5 routing bytes that follow it.
                CopyMemory(ref sdat, slen, s, 2);
                slen += 2;
                //  終了コード
                CopyMemory(ref sdat, slen, endcode, 2);
                slen += 2;
                //  要求先ネットワーク番号
                sdat[slen++] = 0x00;
                //  要求先局番
                sdat[slen++] = 0xFF;
                //  要求先I/O番号
                s = 0x03FF;
                CopyMemory(ref sdat, slen, s, 2);
                slen += 2;
                //  要求先マルチドロップ局番
                sdat[slen++] = 0x00;
            }
        }

        /// <summary>
        /// Builds the error reply for a frame whose header did parse, so the header region of rdat
        /// is known to exist. The routing fields are copied from the request twice: once as the
        /// reply's routing and once inside the error information, followed by the request's command
        /// and subcommand. ASCII length 0016 is 22 characters (end code 4, routing 10, command and
        /// subcommand 8); binary length 11 is 2 + 5 + 4.
        /// </summary>
        private void MakeHeaderErrorData(short endcode, ref byte[] rdat, ref byte[] sdat, out int slen)
        {
            var idx = 0;
            slen = 0;
            if (IsAscii)
            {   // 文字列フォーマット
                if (!_f4E)
                {   //  応答ヘッダ
                    sdat[slen++] = (byte)'D';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    idx += 4;
                }
                else
                {   //  応答ヘッダ
                    sdat[slen++] = (byte)'D';
                    sdat[slen++] = (byte)'4';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    idx += 4;
                    //  シリアル番号
                    sdat[slen++] = rdat[idx + 0];
                    sdat[slen++] = rdat[idx + 1];
                    sdat[slen++] = rdat[idx + 2];
                    sdat[slen++] = rdat[idx + 3];
                    idx += 4;
                    //  固定値(0000)
                    sdat[slen++] = rdat[idx + 0];
                    sdat[slen++] = rdat[idx + 1];
                    sdat[slen++] = rdat[idx + 2];
                    sdat[slen++] = rdat[idx + 3];
                    idx += 4;
                }
                //  要求ネットワーク番号
                var tdx = idx;
                sdat[slen++] = rdat[idx + 0];
                sdat[slen++] = rdat[idx + 1];
                idx += 2;
                //  要求I/O番号
                sdat[slen++] = rdat[idx + 0];
                sdat[slen++] = rdat[idx + 1];
                idx += 2;
                //  要求局番
                sdat[slen++] = rdat[idx + 0];
                sdat[slen++] = rdat[idx + 1];
                sdat[slen++] = rdat[idx + 2];
                sdat[slen++] = rdat[idx + 3];
                idx += 4;
                //  要求マルチドロップ局番
                sdat[slen++] = rdat[idx + 0];
                sdat[slen++] = rdat[idx + 1];
                idx += 2;
                //  要求データ長・監視タイマー
                idx += 8;
                //  応答データ長
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'0';
                sdat[slen++] = (byte)'1';
                sdat[slen++] = (byte)'6';
                //  終了コード
                string toc = endcode.ToString("X8");
                string boc = toc.Substring(4, toc.Length - 4);
                sdat[slen++] = (byte)boc[0];
                sdat[slen++] = (byte)boc[1];
                sdat[slen++] = (byte)boc[2];
                sdat[slen++] = (byte)boc[3];
                //  応答ネットワーク番号
                sdat[slen++] = rdat[tdx + 0];
                sdat[slen++] = rdat[tdx + 1];
                tdx += 2;
                //  応答I/O番号
                sdat[slen++] = rdat[tdx + 0];
                sdat[slen++] = rdat[tdx + 1];
                tdx += 2;
                //  応答局番
                sdat[slen++] = rdat[tdx + 0];
                sdat[slen++] = rdat[tdx + 1];
                sdat[slen++] = rdat[tdx + 2];
                sdat[slen++] = rdat[tdx + 3];
                tdx += 4;
                //  応答マルチドロップ局番
                sdat[slen++] = rdat[tdx + 0];
                sdat[slen++] = rdat[tdx + 1];
                //  コマンド
                sdat[slen++] = rdat[idx + 0];
                sdat[slen++] = rdat[idx + 1];
                sdat[slen++] = rdat[idx + 2];
                sdat[slen++] = rdat[idx + 3];
                idx += 4;
                //  サブコマンド
                sdat[slen++] = rdat[idx + 0];
                sdat[slen++] = rdat[idx + 1];
                sdat[slen++] = rdat[idx + 2];
                sdat[slen++] = rdat[idx + 3];
            }
            else
            {   // バイナリフォーマット
                if (!_f4E)
                {   //  応答ヘッダ
                    sdat[slen++] = 0xD0;
                    sdat[slen++] = 0x00;
                    idx += 2;
                }
                else
                {   //  応答ヘッダ
                    sdat[slen++] = 0xD4;
                    sdat[slen++] = 0x00;
                    idx += 2;
                    //  シリアル番号
                    sdat[slen++] = rdat[idx + 0];
                    sdat[slen++] = rdat[idx + 1];
                    idx += 2;
                    //  固定値(0000)
                    sdat[slen++] = rdat[idx + 0];
                    sdat[slen++] = rdat[idx + 1];
                    idx += 2;
                }
                //  要求ネットワーク番号
                var tdx = idx;
                sdat[slen++] = rdat[idx];
                idx++;
                //  要求I/O番号
                sdat[slen++] = rdat[idx];
                idx++;
                //  要求局番
                sdat[slen++] = rdat[idx + 0];
                sdat[slen++] = rdat[idx + 1];
                idx += 2;
                //  要求マルチドロップ局番
                sdat[slen++] = rdat[idx];
                idx++;
                //  要求データ長・監視タイマー
                idx += 4;
                //  応答データ長
                short s = 11;
                // 11 bytes follow this field: end code 2, routing 5, and command plus subcommand
                // 4.
                CopyMemory(ref sdat, slen, s, 2);
                slen += 2;
                //  終了コード
                CopyMemory(ref sdat, slen, endcode, 2);
                slen += 2;
                //  応答ネットワーク番号
                sdat[slen++] = rdat[tdx];
                tdx++;
                //  応答I/O番号
                sdat[slen++] = rdat[tdx];
                tdx++;
                //  応答局番
                sdat[slen++] = rdat[tdx + 0];
                sdat[slen++] = rdat[tdx + 1];
                tdx += 2;
                //  応答マルチドロップ局番
                sdat[slen++] = rdat[tdx];
                //  コマンド・サブコマンド
                sdat[slen++] = rdat[idx + 0];
                sdat[slen++] = rdat[idx + 1];
                sdat[slen++] = rdat[idx + 2];
                sdat[slen++] = rdat[idx + 3];
            }
        }

        /// <summary>
        /// Builds a reply header: subheader, then the serial and fixed field copied from the
        /// request when _f4E is set, then the routing fields copied from the request, then reslen
        /// and endcode. reslen must already include the end code's own size. slen ends just after
        /// the end code, where callers start writing data. The header is 22 ASCII characters (30
        /// with serial) or 11 binary bytes (15 with serial).
        /// </summary>
        private void MakeHeaderData(ref byte[] rdat, short reslen, short endcode, ref byte[] sdat, out int slen)
        {
            var idx = 0;
            slen = 0;
            if (IsAscii)
            {   // 文字列フォーマット
                if (!_f4E)
                {   //  応答ヘッダ
                    sdat[slen++] = (byte)'D';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    idx += 4;
                }
                else
                {   //  応答ヘッダ
                    sdat[slen++] = (byte)'D';
                    sdat[slen++] = (byte)'4';
                    sdat[slen++] = (byte)'0';
                    sdat[slen++] = (byte)'0';
                    idx += 4;
                    //  シリアル番号
                    sdat[slen++] = rdat[idx + 0];
                    sdat[slen++] = rdat[idx + 1];
                    sdat[slen++] = rdat[idx + 2];
                    sdat[slen++] = rdat[idx + 3];
                    idx += 4;
                    //  固定値(0000)
                    sdat[slen++] = rdat[idx + 0];
                    sdat[slen++] = rdat[idx + 1];
                    sdat[slen++] = rdat[idx + 2];
                    sdat[slen++] = rdat[idx + 3];
                    idx += 4;
                }
                //  要求ネットワーク番号
                sdat[slen++] = rdat[idx];
                sdat[slen++] = rdat[idx + 1];
                idx += 2;
                //  要求I/O番号
                sdat[slen++] = rdat[idx];
                sdat[slen++] = rdat[idx + 1];
                idx += 2;
                //  要求局番
                sdat[slen++] = rdat[idx];
                sdat[slen++] = rdat[idx + 1];
                sdat[slen++] = rdat[idx + 2];
                sdat[slen++] = rdat[idx + 3];
                idx += 4;
                //  要求マルチドロップ局番
                sdat[slen++] = rdat[idx];
                sdat[slen++] = rdat[idx + 1];
                idx += 2;
                //  応答データ長
                var str = reslen.ToString("X8");
                var str2 = str.Substring(4, str.Length - 4);
                sdat[slen++] = (byte)str2[0];
                sdat[slen++] = (byte)str2[1];
                sdat[slen++] = (byte)str2[2];
                sdat[slen++] = (byte)str2[3];
                //  終了コード
                str = endcode.ToString("X8");
                str2 = str.Substring(4, str.Length - 4);
                sdat[slen++] = (byte)str2[0];
                sdat[slen++] = (byte)str2[1];
                sdat[slen++] = (byte)str2[2];
                sdat[slen++] = (byte)str2[3];
            }
            else
            {   // バイナリフォーマット
                if (!_f4E)
                {   //  応答ヘッダ
                    sdat[slen++] = 0xD0;
                    sdat[slen++] = 0x00;
                    idx += 2;
                }
                else
                {   //  応答ヘッダ
                    sdat[slen++] = 0xD4;
                    sdat[slen++] = 0x00;
                    idx += 2;
                    //  シリアル番号
                    sdat[slen++] = rdat[idx];
                    sdat[slen++] = rdat[idx + 1];
                    idx += 2;
                    //  固定値(0000)
                    sdat[slen++] = rdat[idx];
                    sdat[slen++] = rdat[idx + 1];
                    idx += 2;
                }
                //  要求ネットワーク番号
                sdat[slen++] = rdat[idx];
                idx++;
                //  要求I/O番号
                sdat[slen++] = rdat[idx];
                idx++;
                //  要求局番
                sdat[slen++] = rdat[idx + 0];
                sdat[slen++] = rdat[idx + 1];
                idx += 2;
                //  要求マルチドロップ局番
                sdat[slen++] = rdat[idx];
                idx++;
                //  応答データ長
                CopyMemory(ref sdat, slen, reslen, 2);
                slen += 2;
                //  終了コード
                CopyMemory(ref sdat, slen, endcode, 2);
                slen += 2;
            }
        }
        #endregion

        /// <summary>
        /// Returns the filtered list as a new array, so resizing or replacing entries in that array
        /// leaves _DevInfo unchanged.
        /// </summary>
        public override DeviceInformation[] GetAvailableDeviceInfo()
        {
            return (_DevInfo.ToArray());
        }

        /// <summary>
        /// Splits a device name with MCDev and accepts it only if its type appears in the filtered
        /// list. A name MCDev can parse but whose type was filtered out returns false, with the out
        /// values left as MCDev set them.
        /// </summary>
        public override bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum)
        {
            if (MCDev.SeparateDevice(Device, out DevTyp, out DevNum, out BitNum))
            {
                foreach (var item in _DevInfo)
                {
                    if (item.Index == DevTyp) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the name through MCDev with Offset passed on, once the type is known to be
        /// allowed. A name that fails the split or the type check gives an empty string.
        /// </summary>
        public override string RemakeDevice(string Device, int Offset = 0)
        {
            if (SeparateDevice(Device, out var typ, out var num, out var bit))
            {
                foreach (var item in _DevInfo)
                {
                    if (item.Index == typ)
                    {
                        return MCDev.RemakeDevice(typ, num, bit, Offset);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Offset counts words. For a bit device it is multiplied by the 16 points per word before
        /// the rebuild, so Offset 2 reaches MCDev as 32; a word device passes it unchanged.
        /// </summary>
        public override string RemakeDeviceWord(string Device, int Offset)
        {
            if (SeparateDevice(Device, out var typ, out var num, out var bit))
            {
                foreach (var item in _DevInfo)
                {
                    if (item.Index == typ)
                    {
                        if (IsBitDev(typ))
                        {
                            Offset *= 16;
                        }
                        return MCDev.RemakeDevice(typ, num, bit, Offset);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Moves a device to its word boundary. A bit device has its number rounded down to a
        /// multiple of 16 by clearing the low four bits, so 37 becomes 32. A word device keeps its
        /// number and has its bit number replaced by -1. The name is then rebuilt with no offset.
        /// </summary>
        public override string AdjustWordDevice(string Device)
        {
            if (SeparateDevice(Device, out var typ, out var num, out var bit))
            {
                foreach (var item in _DevInfo)
                {
                    if (item.Index == typ)
                    {
                        if (IsBitDev(typ))
                        {
                            num &= ~(16 - 1);
                        }
                        else
                        {
                            bit = -1;
                        }
                        return MCDev.RemakeDevice(typ, num, bit, 0);
                    }
                }
            }
            return "";
        }

        public override string GetDefaultDevice()
        {
            return "D0";
        }

        /// <summary>
        /// Offset and mask come straight from MCDev, without the filtered-list check that
        /// SeparateDevice applies.
        /// </summary>
        public override bool GetMemoryIndex(string Device, out long Offset, out int Mask)
        {
            return MCDev.GetMemoryIndex(Device, out Offset, out Mask);
        }
    }
}
