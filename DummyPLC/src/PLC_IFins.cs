/*
 * Imitates a PLC that answers FINS requests over TCP or UDP, reading and writing the shared
 * PLCMemory through offsets and bit masks supplied by FinsDev. CheckRecvData first validates the
 * frame with CheckHeaderAndCommandData. Over TCP it answers the node-address handshake only while
 * _fNodeDone is unset. Otherwise it dispatches the command code to the block read, block write or
 * random read handler. Each handler decodes addresses with CheckDeviceInfo, checks counts and
 * ranges, sets desc, and fills the one send buffer with either an error header or a success header
 * followed by data. The device-name helpers at the end accept only types present in the filtered
 * list built by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Net;
using static DummyPLC.PLCImitation;

namespace DummyPLC
{
    public class PLC_IFins : PLCImitation
    {
        /// <summary>
        /// Device list built once in the constructor; GetAvailableDeviceInfo returns it, and
        /// SeparateDevice, RemakeDevice, RemakeDeviceWord and AdjustWordDevice accept a device type
        /// only if its index appears here.
        /// </summary>
        private readonly List<DeviceInformation> _DevInfo;

        /// <summary>
        /// Keeps FinsDev's list in its order, except that entries whose description ends with the
        /// checked suffix are kept only for the first 25 matches; later matches are counted but
        /// dropped, so their types fail SeparateDevice.
        /// </summary>
        public PLC_IFins() : base()
        {
            DeviceInformation[] di = FinsDev.GetAvailableDeviceInfo();

            _DevInfo = new List<DeviceInformation>();
            int b_cnt = 0;
            foreach (DeviceInformation d in di)
            {
                if (d.Description.EndsWith("バンク)"))
                {
                    if (b_cnt < 25)
                    {
                        _DevInfo.Add(d);
                    }
                    b_cnt++;
                }
                else
                {
                    _DevInfo.Add(d);
                }
            }
        }

        public override int Vender
        {
            get { return 1; }
        }

        /// <summary>
        /// Returns the reply buffer with slen valid bytes; slen stays 0 when nothing is built, e.g.
        /// a UDP frame shorter than 12 bytes. desc is filled by the command handlers, and fErr is
        /// passed through to them.
        /// </summary>
        public override byte[] CheckRecvData(byte[] rdat, int rlen, out int slen,
                                             out string desc, bool fErr)
        {
            // One fixed buffer is enough for the largest reply: 16 TCP bytes + 10 header + 2
            // command + 2 end code + 1998 data bytes (999 words or 1998 bits) = 2028.
            byte[] sdat = new byte[4096];
            slen = 0;
            desc = "";

            int idx, tcpcmd, tcperr, tcpnode;
            short cmd, endcode;

            if (!CheckHeaderAndCommandData(ref rdat, rlen, out idx, out tcpcmd, out tcperr, out tcpnode, out cmd, out endcode)) {
                // A nonzero tcperr gives a TCP error frame; this can be the request's own error
                // field when a later FINS check fails. Otherwise an end-code-only FINS reply is
                // built, but only when rlen is at least 12, because MakeHeaderData copies bytes
                // from the request header.
                if (tcperr != 0)
                {
                    MakeTCPHeaderErrorData(tcperr, ref sdat, out slen);
                }
                else if (rlen >= 12)
                {
                    MakeHeaderData(ref rdat, 2, endcode, ref sdat, out slen);
                }
                return sdat;
            }

            // Only TCP can reach this branch, since the UDP path forces tcpcmd to 2.
            if (tcpcmd == 0)
            {
                // After the first successful handshake, every further one is refused with TCP
                // error 3.
                if (_fNodeDone)
                {
                    MakeTCPHeaderErrorData(3, ref sdat, out slen);
                }
                else
                {
                    // The last octet of each IPv4 address is used as the node number: the remote
                    // end as client, the local end as server.
                    byte[] l = LocalIP.Address.GetAddressBytes();
                    byte[] r = RemoteIP.Address.GetAddressBytes();

                    MakeTCPNodeAddressData(r[3], l[3], ref sdat, out slen);

                    _fNodeDone = true;
                }
                return sdat;
            }

            // cmd is the big-endian command code that follows the 10-byte header; idx now points
            // at the first body byte for the handler.
            switch (cmd)
            {
                case 0x0101:
                    CheckBlockReading(ref rdat, rlen, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                case 0x0102:
                    CheckBlockWriting(ref rdat, rlen, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                case 0x0104:
                    CheckRandomReading(ref rdat, rlen, ref idx, ref sdat, ref slen, ref desc, fErr);
                    break;
                // Any other command code is answered with end code 0x0401 and no data.
                default:
                    MakeHeaderData(ref rdat, 2, 0x0401, ref sdat, out slen);
                    break;
            }

            return sdat;
        }

        /// <summary>
        /// Request body is a 4-byte address followed by a 2-byte big-endian count, with nothing
        /// after it. The order of the checks decides which end code a malformed request gets. On
        /// success the reply holds one big-endian word or one 0x00/0x01 byte per point.
        /// </summary>
        private void CheckBlockReading(ref byte[] rdat, int rlen, ref int idx, ref byte[] sdat,
                                       ref int slen, ref string desc, bool fErr)
        {
            // 4 address bytes plus 2 count bytes are needed before anything is read.
            if (rlen - idx < 6)
            {
                MakeHeaderData(ref rdat, 2, 0x1004, ref sdat, out slen);
                return;
            }

            // sz1 is 1 for bit areas and 2 for word areas, as set by CheckDeviceInfo; any other
            // value is rejected.
            if (!CheckDeviceInfo(ref rdat, ref idx, out string devname,
                                 out int devidx, out int devnum, out int sz1) ||
                 sz1 < 1 || sz1 > 2)
            {
                MakeHeaderData(ref rdat, 2, 0x1101, ref sdat, out slen);
                return;
            }

            CheckData2Info(ref rdat, ref idx, out short cnt);
            // Limits are 999 words or 1998 bits, so at most 1998 data bytes either way.
            if (cnt < 1 || (sz1 == 2 && cnt > 999) || (sz1 == 1 && cnt > 1998))
            {
                MakeHeaderData(ref rdat, 2, 0x1102, ref sdat, out slen);
                return;
            }

            // Trailing bytes after the count are rejected with the same code as a short body.
            if (idx != rlen)
            {
                MakeHeaderData(ref rdat, 2, 0x1004, ref sdat, out slen);
                return;
            }

            if (sz1 == 2)
            {
                desc = "ブロック読出: " + devname + ", " + cnt.ToString() + "点(ワード単位)";
            }
            else
            {
                desc = "ブロック読出: " + devname + ", " + cnt.ToString() + "点(ビット単位)";
            }

            // The simulated failure comes after desc is set, so the caller still sees what was
            // asked, and memory is not read.
            if (fErr)
            {
                MakeHeaderData(ref rdat, 2, 0x110c, ref sdat, out slen);
                return;
            }

            // Data length plus 2 for the end code, e.g. 10 words gives 22, so the TCP length field
            // becomes 42; 5 bits gives 7.
            short rlen2 = (short)(cnt * sz1 + 2);
            long offset;
            short dat;
            int i;
            if (sz1 == 2)
            {
                // The last word of the block must be a valid number, e.g. D100 with 10 words
                // checks D109.
                if (!FinsDev.CheckDeviceNumber(devidx, devnum + cnt - 1) ||
                    !FinsDev.GetMemoryIndex(devname, out offset, out _))
                {
                    MakeHeaderData(ref rdat, 2, 0x1102, ref sdat, out slen);
                    return;
                }

                MakeHeaderData(ref rdat, rlen2, 0, ref sdat, out slen);
                // Each word is sent big-endian, and the memory offset advances by 4 per word.
                for (i = 0; i < cnt; i++)
                {
                    dat = PLCMemory.ReadMemoryINT16(Index, offset);
                    dat = IPAddress.HostToNetworkOrder(dat);
                    CopyMemory(ref sdat, slen, dat, 2);
                    slen += 2;
                    offset += 0x0004;
                }
                return;
            }

            // For a bit address, imask is the single-bit mask of the starting bit inside its word.
            if (!FinsDev.GetMemoryIndex(devname, out offset, out int imask))
            {
                MakeHeaderData(ref rdat, 2, 0x1102, ref sdat, out slen);
                return;
            }

            // sh becomes the bit position plus one, e.g. a mask of 0x0008 gives 4.
            int mask = imask;
            int sh = 0;
            while (mask > 0)
            {
                mask >>= 1;
                sh++;
            }
            // For T and C bits each point is its own number, so the last one is devnum + cnt - 1.
            // Otherwise dlen is how many words past the first the last bit falls, e.g. start bit 3
            // with 20 bits gives (3 + 19) / 16 = 1, so devnum + 1 must exist.
            int dlen = (devidx == FinsDev.DEV_BIT_T || devidx == FinsDev.DEV_BIT_C) ? cnt - 1 : (sh - 1 + cnt - 1) / 16;
            if (!FinsDev.CheckDeviceNumber(devidx, devnum + dlen))
            {
                MakeHeaderData(ref rdat, 2, 0x1102, ref sdat, out slen);
                return;
            }

            MakeHeaderData(ref rdat, rlen2, 0, ref sdat, out slen);
            // The current word is read once and then tested bit by bit; the next word is loaded
            // only when the mask wraps.
            int regdata = PLCMemory.ReadMemoryINT16(Index, offset);
            for (i = 0; i < cnt; i++)
            {
                if ((regdata & imask) != 0)
                {
                    sdat[slen] = 0x01;
                }
                else
                {
                    sdat[slen] = 0x00;
                }
                slen++;

                imask <<= 1;
                // imask is an int, so shifting past bit 15 yields 0x10000 and marks the move to
                // bit 0 of the next word.
                if (imask >= 0x10000)
                {
                    imask = 0x0001;
                    offset += 0x0004;
                    regdata = PLCMemory.ReadMemoryINT16(Index, offset);
                }
            }
        }

        /// <summary>
        /// Request body is address, count and then data: 2 big-endian bytes per word or 1 byte per
        /// bit. All values are parsed and checked before any write, so a bad bit value or fErr
        /// leaves memory unchanged.
        /// </summary>
        private void CheckBlockWriting(ref byte[] rdat, int rlen, ref int idx, ref byte[] sdat,
                                       ref int slen, ref string desc, bool fErr)
        {
            // Too short a body here gives 0x1003, not the 0x1004 used by the read handler.
            if (rlen - idx < 6)
            {
                MakeHeaderData(ref rdat, 2, 0x1003, ref sdat, out slen);
                return;
            }

            if (!CheckDeviceInfo(ref rdat, ref idx, out string devname,
                                 out int devidx, out int devnum, out int sz1) ||
                 sz1 < 1 || sz1 > 2)
            {
                MakeHeaderData(ref rdat, 2, 0x1101, ref sdat, out slen);
                return;
            }

            CheckData2Info(ref rdat, ref idx, out short cnt);
            // Write limits are lower than the read limits: 996 words or 1992 bits.
            if (cnt < 1 || (sz1 == 2 && cnt > 996) || (sz1 == 1 && cnt > 1992))
            {
                MakeHeaderData(ref rdat, 2, 0x1102, ref sdat, out slen);
                return;
            }

            // The remaining bytes divided by the item size must equal the count, e.g. 3 words need
            // 6 bytes.
            if ((rlen - idx) / sz1 != cnt)
            {
                MakeHeaderData(ref rdat, 2, 0x1003, ref sdat, out slen);
                return;
            }

            List<short> wdat = new List<short>();
            int i;
            if (sz1 == 2)
            {
                for (i = 0; i < cnt; i++)
                {
                    CheckData2Info(ref rdat, ref idx, out short w);
                    wdat.Add(w);
                }
            }
            else
            {
                for (i = 0; i < cnt; i++)
                {
                    CheckData1Info(ref rdat, ref idx, out short w);
                    // Bit data bytes may only be 0 or 1; anything else rejects the whole request
                    // before any write.
                    if (w != 0 && w != 1)
                    {
                        MakeHeaderData(ref rdat, 2, 0x1004, ref sdat, out slen);
                        return;
                    }
                    wdat.Add(w);
                }
            }

            if (sz1 == 2)
            {
                desc = "ブロック書込: " + devname + ", " + cnt.ToString() + "点(ワード単位)";
            }
            else
            {
                desc = "ブロック書込: " + devname + ", " + cnt.ToString() + "点(ビット単位)";
            }

            // Simulated failure uses end code 0x2604 and writes nothing.
            if (fErr)
            {
                MakeHeaderData(ref rdat, 2, 0x2604, ref sdat, out slen);
                return;
            }

            long offset;
            if (sz1 == 2)
            {
                // Same end-of-block range check as the word read path.
                if (!FinsDev.CheckDeviceNumber(devidx, devnum + cnt - 1) ||
                    !FinsDev.GetMemoryIndex(devname, out offset, out _))
                {
                    MakeHeaderData(ref rdat, 2, 0x1102, ref sdat, out slen);
                    return;
                }

                // The whole word block goes to memory in one call, starting at the first word's
                // offset.
                PLCMemory.WriteMemory(Index, offset, wdat.ToArray(), cnt);
            }
            else
            {
                if (!FinsDev.GetMemoryIndex(devname, out offset, out int imask))
                {
                    MakeHeaderData(ref rdat, 2, 0x1102, ref sdat, out slen);
                    return;
                }

                int mask = imask;
                int sh = 0;
                while (mask > 0)
                {
                    mask >>= 1;
                    sh++;
                }
                int dlen = (devidx == FinsDev.DEV_BIT_T || devidx == FinsDev.DEV_BIT_C) ? cnt - 1 : (sh - 1 + cnt - 1) / 16;
                if (!FinsDev.CheckDeviceNumber(devidx, devnum + dlen))
                {
                    MakeHeaderData(ref rdat, 2, 0x1102, ref sdat, out slen);
                    return;
                }

                // Read-modify-write per bit. The word is re-read on every pass, so bits already
                // written to the same word are kept.
                for (i = 0; i < cnt; i++)
                {
                    int regdata = PLCMemory.ReadMemoryINT16(Index, offset);
                    if (wdat[i] != 0)
                    {
                        regdata |= imask;
                    }
                    else
                    {
                        regdata &= ~imask;
                    }

                    // The 16-bit word may widen to a negative int, so only the low 16 bits are
                    // written back.
                    PLCMemory.WriteMemoryL(Index, offset, regdata & 0x0000ffff);

                    imask <<= 1;
                    if (imask >= 0x10000)
                    {
                        imask = 0x0001;
                        offset += 0x0004;
                    }
                }
            }

            // Success reply has reslen 2, the end code alone, and no data.
            MakeHeaderData(ref rdat, 2, 0, ref sdat, out slen);
        }

        /// <summary>
        /// Request body is a list of 4-byte addresses with no count; it ends where the frame ends.
        /// Each reply item is the item's area code byte followed by one bit byte or two word bytes.
        /// </summary>
        private void CheckRandomReading(ref byte[] rdat, int rlen, ref int idx, ref byte[] sdat,
                                        ref int slen, ref string desc, bool fErr)
        {
            int i, cnt, reslen;
            List<int> devidx = new List<int>();
            List<int> devnum = new List<int>();
            List<string> devname = new List<string>();

            // sIdx keeps the start of the address list so the reply can echo each item's first
            // byte.
            int sIdx = idx;
            cnt = 0;
            reslen = 0;
            while (idx < rlen)
            {
                // Each item needs 4 bytes. The first malformed or unsupported item fails the whole
                // request with 0x1101.
                if (rlen - idx < 4 ||
                    !CheckDeviceInfo(ref rdat, ref idx, out string dname, out int didx, 
                                     out int dnum, out int sz1) || sz1 < 1 || sz1 > 2)
                {
                    MakeHeaderData(ref rdat, 2, 0x1101, ref sdat, out slen);
                    return;
                }

                // Each item is range-checked on its own; a failure gives 0x1103.
                if (!FinsDev.CheckDeviceNumber(didx, dnum) ||
                    !FinsDev.GetMemoryIndex(dname, out _, out _))
                {
                    MakeHeaderData(ref rdat, 2, 0x1103, ref sdat, out slen);
                    return;
                }

                devidx.Add(didx);
                devnum.Add(dnum);
                devname.Add(dname);
                cnt++;

                // Reply bytes per item: 1 area byte + data, e.g. one word item and one bit item
                // give 3 + 2 = 5, and the header receives 7.
                reslen += sz1 + 1;
            }

            // At most 167 items are accepted.
            if (cnt < 0 || cnt > 167)
            {
                MakeHeaderData(ref rdat, 2, 0x1102, ref sdat, out slen);
                return;
            }

            // A body with no bytes after the command succeeds with no data.
            if (cnt == 0)
            {
                desc = "ランダム読出: 0点";
                MakeHeaderData(ref rdat, 2, 0, ref sdat, out slen);
                return;
            }

            // Only the first device is named in the description.
            desc = "ランダム読出: " + devname[0] + ", " + cnt.ToString() + "点";

            if (fErr)
            {
                MakeHeaderData(ref rdat, 2, 0x110c, ref sdat, out slen);
                return;
            }

            MakeHeaderData(ref rdat, (short)(reslen + 2), 0, ref sdat, out slen);

            for (i = 0; i < cnt; i++)
            {
                // Items are 4 bytes apart and their first byte is the area code, which the reply
                // echoes.
                sdat[slen] = rdat[sIdx];
                slen++;
                sIdx += 4;

                // The mask, not sz1, chooses the form: a nonzero mask gives one 0x00/0x01 byte, a
                // zero mask gives a big-endian word. The result is not checked here because every
                // name passed GetMemoryIndex in the parse loop.
                FinsDev.GetMemoryIndex(devname[i], out long offset, out int imask);
                if (imask > 0)
                {
                    if ((PLCMemory.ReadMemoryINT16(Index, offset) & imask) != 0)
                    {
                        sdat[slen] = 0x01;
                    }
                    else
                    {
                        sdat[slen] = 0x00;
                    }
                    slen++;
                }
                else
                {
                    short dat = PLCMemory.ReadMemoryINT16(Index, offset);
                    dat = IPAddress.HostToNetworkOrder(dat);
                    CopyMemory(ref sdat, slen, dat, 2);
                    slen += 2;
                }
            }
            return;

        }

        /// <summary>
        /// Returns true when the frame may be dispatched, with idx just past the command code. On
        /// false, a nonzero tcperr or the endcode chooses the error reply in CheckRecvData.
        /// </summary>
        private bool CheckHeaderAndCommandData(ref byte[] rdat, int rlen, out int idx, out int tcpcmd,
                                               out int tcperr, out int tcpnode, out short cmd, out short endcode)
        {
            idx = 0;
            tcpcmd = 0;
            tcperr = 0;
            tcpnode = 0;
            cmd = 0;
            endcode = 0;

            // The TCP frame starts with a 16-byte header: the ASCII magic, then three big-endian
            // 32-bit fields for length, command and error.
            if (!IsUdp)
            {
                if (rlen < 4 ||
                    rdat[idx] != 'F' || rdat[idx + 1] != 'I' ||
                    rdat[idx + 2] != 'N' || rdat[idx + 3] != 'S')
                {
                    tcperr = 1;
                    return false;
                }
                idx += 4;

                if (rlen < 16)
                {
                    tcperr = 2;
                    return false;
                }


                CopyMemory(out int l, rdat, idx);
                int len = IPAddress.NetworkToHostOrder(l);
                // The length counts everything after the first 8 bytes, e.g. a one-word block read
                // is 4 + 4 + 10 + 2 + 6 = 26, so rlen must be 34.
                if (rlen != len + 8)
                {
                    tcperr = 2;
                    return false;
                }
                idx += 4;

                CopyMemory(out l, rdat, idx);
                tcpcmd = IPAddress.NetworkToHostOrder(l);
                // Only 0 (node address request) and 2 (FINS frame) are accepted; anything else
                // gives TCP error 3.
                if (tcpcmd != 0 && tcpcmd != 2)
                {
                    tcperr = 3;
                    return false;
                }
                idx += 4;

                CopyMemory(out l, rdat, idx);
                // tcperr now holds the request's own error field, which decides the reply if a
                // later check fails.
                tcperr = IPAddress.NetworkToHostOrder(l);
                idx += 4;

                // A node address request is 12 bytes after the length, ending in a 4-byte client
                // node. It returns before any FINS parsing, and CheckRecvData does not use
                // tcpnode.
                if (len == 12 && tcpcmd == 0)
                {
                    CopyMemory(out l, rdat, idx);
                    tcpnode = IPAddress.NetworkToHostOrder(l);
                    idx += 4;
                    return true;
                }
            }
            else
            {
                // UDP frames have no TCP header, so idx stays 0 and the frame is always treated as
                // a FINS command.
                tcpcmd = 2;
            }

            // The 10-byte FINS header plus the 2-byte command must be present.
            if (rlen < idx + 12)
            {
                if (!IsUdp)
                {
                    tcperr = 2;
                }
                return false;
            }

            // Header bytes are checked in order, and the first failing byte decides the end code.
            if (rdat[idx] != 0x80)
            {
                endcode = 0x0001;
                return false;
            }
            else if (rdat[idx + 2] > 7)
            {
                endcode = 0x0104;
                return false;
            }
            else if (rdat[idx + 3] > 127)
            {
                endcode = 0x0201;
                return false;
            }
            else if (rdat[idx + 4] == 0xff)
            {
                endcode = 0x0202;
                return false;
            }
            else if (rdat[idx + 5] != 0x00 && rdat[idx + 5] != 0xFE)
            {
                endcode = 0x0202;
                return false;
            }
            else if (rdat[idx + 6] > 127)
            {
                endcode = 0x0101;
                return false;
            }
            else if (rdat[idx + 7] == 0x00 || rdat[idx + 7] == 0xff)
            {
                endcode = 0x0105;
                return false;
            }
            else if (rdat[idx + 8] != 0x00)
            {
                endcode = 0x0105;
                return false;
            }
            // Skips the 10-byte header so the command code can be read.
            idx += 10;

            CopyMemory(out short s, rdat, idx);
            cmd = IPAddress.NetworkToHostOrder(s);
            idx += 2;
            return true;
        }

        /// <summary>
        /// Decodes a 4-byte big-endian address: the top byte is the area code, the middle 16 bits
        /// the number, the low byte the bit number. For example 82 00 64 00 gives "D100", a word
        /// with sz1 2, and 02 00 64 05 gives "D100.5", a bit with sz1 1. idx advances by 4 even
        /// when the result is false.
        /// </summary>
        private bool CheckDeviceInfo(ref byte[] rdat, ref int idx, out string dev,
                                     out int devidx, out int devnum, out int sz1)
        {
            dev = "";
            devidx = -1;
            devnum = 0;
            sz1 = 0;

            CopyMemory(out int l, rdat, idx);
            l = IPAddress.NetworkToHostOrder(l);
            idx += 4;

            int bnum = l & 0x00ff;
            int dnum = (l >> 8) & 0x0000ffff;
            int area = (l >> 24) & 0xff;
            // Bit numbers above 15 cannot address a 16-bit word.
            if (bnum < 0 || bnum > 15)
            {
                return false;
            }

            switch (area)
            {
                // Bit areas accept any bit 0 to 15 and name the device as number.bit.
                case 0x30:
                    dev = dnum.ToString() + "." + bnum.ToString();
                    devidx = FinsDev.DEV_BIT_IO;
                    sz1 = 1;
                    break;
                case 0x31: ///<<< W
                    dev = "W" + dnum.ToString() + "." + bnum.ToString();
                    devidx = FinsDev.DEV_BIT_W;
                    sz1 = 1;
                    break;
                case 0x32: ///<<< H
                    dev = "H" + dnum.ToString() + "." + bnum.ToString();
                    devidx = FinsDev.DEV_BIT_H;
                    sz1 = 1;
                    break;
                case 0x33: ///<<< A
                    dev = "A" + dnum.ToString() + "." + bnum.ToString();
                    devidx = FinsDev.DEV_BIT_A;
                    sz1 = 1;
                    break;
                // For T and C bits the bit byte must be 0. Bit 15 of the number selects C and is
                // then cleared, e.g. 0x8005 gives "C5".
                case 0x09:
                    if (bnum != 0)
                    {
                        return false;
                    }
                    if ((dnum & 0x8000) == 0)
                    {
                        dev = "T" + dnum.ToString();
                        devidx = FinsDev.DEV_BIT_T;
                        sz1 = 1;
                    }
                    else
                    {
                        dnum &= 0x7fff;
                        dev = "C" + dnum.ToString();
                        devidx = FinsDev.DEV_BIT_C;
                        sz1 = 1;
                    }
                    break;
                case 0x02: ///<<< DM
                    dev = "D" + dnum.ToString() + "." + bnum.ToString();
                    devidx = FinsDev.DEV_BIT_D;
                    sz1 = 1;
                    break;
                case 0x0A: ///<<< EM
                    dev = "E" + dnum.ToString() + "." + bnum.ToString();
                    devidx = FinsDev.DEV_BIT_E;
                    sz1 = 1;
                    break;
                case 0x20:
                case 0x21:
                case 0x22:
                case 0x23:
                case 0x24:
                case 0x25:
                case 0x26:
                case 0x27:
                case 0x28:
                case 0x29:
                case 0x2A:
                case 0x2B:
                case 0x2C:
                case 0x2D:
                case 0x2E:
                case 0x2F:
                    // Areas 0x20 to 0x2F map to banks 0 to F by hex digit, e.g. 0x2A with number
                    // 100 and bit 3 gives "EA_100.3".
                    int num = (area - 0x20);
                    dev = "E" + num.ToString("X") + "_" + dnum.ToString() + "." + bnum.ToString();
                    devidx = FinsDev.DEV_BIT_E0 + num;
                    sz1 = 1;
                    break;
                case 0xe0:
                case 0xe1:
                case 0xe2:
                case 0xe3:
                case 0xe4:
                case 0xe5:
                case 0xe6:
                case 0xe7:
                case 0xe8:
                    // Areas 0xE0 to 0xE8 map to banks 0x10 to 0x18, e.g. 0xE2 gives "E12_...".
                    num = (area - 0xe0);
                    dev = "E" + (num + 0x10).ToString("X") + "_" + dnum.ToString() + "." + bnum.ToString();
                    devidx = FinsDev.DEV_BIT_E10 + num;
                    sz1 = 1;
                    break;
                // Word areas need a bit byte of 0; any other value returns false.
                case 0xb0: ///<<< CIO
                    if (bnum != 0)
                    {
                        return false;
                    }
                    dev = dnum.ToString();
                    devidx = FinsDev.DEV_WORD_IO;
                    sz1 = 2;
                    break;
                case 0xb1: ///<<< W
                    if (bnum != 0)
                    {
                        return false;
                    }
                    dev = "W" + dnum.ToString();
                    devidx = FinsDev.DEV_WORD_W;
                    sz1 = 2;
                    break;
                case 0xb2: ///<<< H
                    if (bnum != 0)
                    {
                        return false;
                    }
                    dev = "H" + dnum.ToString();
                    devidx = FinsDev.DEV_WORD_H;
                    sz1 = 2;
                    break;
                case 0xb3: ///<<< A
                    if (bnum != 0)
                    {
                        return false;
                    }
                    dev = "A" + dnum.ToString();
                    devidx = FinsDev.DEV_WORD_A;
                    sz1 = 2;
                    break;
                case 0x89:
                    if (bnum != 0)
                    {
                        return false;
                    }
                    if ((dnum & 0x8000) == 0)
                    {
                        dev = "TN" + dnum.ToString();
                        devidx = FinsDev.DEV_WORD_T;
                        sz1 = 2;
                    }
                    else
                    {
                        dnum &= 0x7fff;
                        dev = "CN" + dnum.ToString();
                        devidx = FinsDev.DEV_WORD_C;
                        sz1 = 2;
                    }
                    break;
                case 0x82: ///<<< DM
                    if (bnum != 0)
                    {
                        return false;
                    }
                    dev = "D" + dnum.ToString();
                    devidx = FinsDev.DEV_WORD_D;
                    sz1 = 2;
                    break;
                case 0x98: ///<<< EM
                    if (bnum != 0)
                    {
                        return false;
                    }
                    dev = "E" + dnum.ToString();
                    devidx = FinsDev.DEV_WORD_E;
                    sz1 = 2;
                    break;
                case 0xa0:
                case 0xa1:
                case 0xa2:
                case 0xa3:
                case 0xa4:
                case 0xa5:
                case 0xa6:
                case 0xa7:
                case 0xa8:
                case 0xa9:
                case 0xaa:
                case 0xab:
                case 0xac:
                case 0xad:
                case 0xae:
                case 0xaf:
                    if (bnum != 0)
                    {
                        return false;
                    }
                    // Areas 0xA0 to 0xAF map to word banks 0 to F.
                    num = (area - 0xA0);
                    dev = "E" + num.ToString("X") + "_" + dnum.ToString();
                    devidx = FinsDev.DEV_WORD_E0 + num;
                    sz1 = 2;
                    break;
                case 0x50:
                case 0x51:
                case 0x52:
                case 0x53:
                case 0x54:
                case 0x55:
                case 0x56:
                case 0x57:
                case 0x58:
                case 0x59:
                case 0x5A:
                case 0x5B:
                case 0x5C:
                case 0x5D:
                case 0x5E:
                case 0x5F:
                case 0x60:
                case 0x61:
                case 0x62:
                case 0x63:
                case 0x64:
                case 0x65:
                case 0x66:
                case 0x67:
                case 0x68:
                    if (bnum != 0)
                    {
                        return false;
                    }
                    // Areas 0x50 to 0x68 map to word banks 0 to 0x18, so 0x50 to 0x5F name the
                    // same banks as 0xA0 to 0xAF, and e.g. 0x62 gives "E12_...".
                    num = (area - 0x50);
                    dev = "E" + num.ToString("X") + "_" + dnum.ToString();
                    devidx = FinsDev.DEV_WORD_E0 + num;
                    sz1 = 2;
                    break;
                default:
                    return false;
            }

            devnum = dnum;
            return true;
        }

        /// <summary>
        /// Reads one byte with no bounds check and always returns true; callers rely on their own
        /// length checks.
        /// </summary>
        private static bool CheckData1Info(ref byte[] rdat, ref int idx, out short dat)
        {
            dat = rdat[idx];
            idx++;
            return true;
        }

        /// <summary>
        /// Reads a big-endian 16-bit value with no bounds check and always returns true.
        /// </summary>
        private bool CheckData2Info(ref byte[] rdat, ref int idx, out short dat)
        {
            CopyMemory(out short s, rdat, idx);
            dat = IPAddress.NetworkToHostOrder(s);
            idx += 2;
            return true;
        }


        /// <summary>
        /// Builds a 16-byte TCP error frame: magic, length 8, command 3 and the error code.
        /// </summary>
        private void MakeTCPHeaderErrorData(int errcode, ref byte[] sdat, out int slen)
        {
            slen = 0;

            sdat[slen] = (byte)'F';
            sdat[slen + 1] = (byte)'I';
            sdat[slen + 2] = (byte)'N';
            sdat[slen + 3] = (byte)'S';
            slen += 4;

            int l = 8;
            l = IPAddress.HostToNetworkOrder(l);
            CopyMemory(ref sdat, slen, l, 4);
            slen += 4;

            l = 3;
            l = IPAddress.HostToNetworkOrder(l);
            CopyMemory(ref sdat, slen, l, 4);
            slen += 4;

            l = IPAddress.HostToNetworkOrder(errcode);
            CopyMemory(ref sdat, slen, l, 4);
            slen += 4;
        }

        /// <summary>
        /// Builds the 24-byte handshake reply: magic, length 16, command 1, error 0, then the
        /// client and server node numbers.
        /// </summary>
        private void MakeTCPNodeAddressData(int client, int server, ref byte[] sdat, out int slen)
        {
            slen = 0;

            sdat[slen] = (byte)'F';
            sdat[slen + 1] = (byte)'I';
            sdat[slen + 2] = (byte)'N';
            sdat[slen + 3] = (byte)'S';
            slen += 4;

            int l = 16;
            l = IPAddress.HostToNetworkOrder(l);
            CopyMemory(ref sdat, slen, l, 4);
            slen += 4;

            l = 1;
            l = IPAddress.HostToNetworkOrder(l);
            CopyMemory(ref sdat, slen, l, 4);
            slen += 4;

            l = 0;
            l = IPAddress.HostToNetworkOrder(l);
            CopyMemory(ref sdat, slen, l, 4);
            slen += 4;

            l = IPAddress.HostToNetworkOrder(client);
            CopyMemory(ref sdat, slen, l, 4);
            slen += 4;

            l = IPAddress.HostToNetworkOrder(server);
            CopyMemory(ref sdat, slen, l, 4);
            slen += 4;
        }

        /// <summary>
        /// Writes the reply header from sdat[0] and leaves slen where data is to be appended.
        /// reslen (data bytes + 2 for the end code) is used only in the TCP length field. The
        /// request header is read at offset 16 for TCP or 0 for UDP, independent of the caller's
        /// idx.
        /// </summary>
        private void MakeHeaderData(ref byte[] rdat, short reslen, short endcode, ref byte[] sdat, out int slen)
        {
            slen = 0;

            int rh = 0;
            int rt = 0;
            if (!IsUdp)
            {
                sdat[slen] = (byte)'F';
                sdat[slen + 1] = (byte)'I';
                sdat[slen + 2] = (byte)'N';
                sdat[slen + 3] = (byte)'S';
                slen += 4;

                // 20 = 4 command + 4 error + 10 header + 2 command code, to which reslen is added.
                rh = 20 + reslen;
                rh = IPAddress.HostToNetworkOrder(rh);
                CopyMemory(ref sdat, slen, rh, 4);
                slen += 4;

                rt = 2;
                rt = IPAddress.HostToNetworkOrder(rt);
                CopyMemory(ref sdat, slen, rt, 4);
                slen += 4;

                rh = 0;
                rh = IPAddress.HostToNetworkOrder(rh);
                CopyMemory(ref sdat, slen, rh, 4);
                slen += 4;

                // rt now holds the request header's offset in rdat.
                rt = 16;
            }
            else
            {
                rt = 0;
            }

            // The reply's first byte is 0xC0, where the request had to carry 0x80; the next byte
            // is 0.
            sdat[slen] = 0xc0;
            sdat[slen + 1] = 0x00;

            // Byte 2 is decremented in the reply but never taken below 0.
            if (rdat[rt + 2] == 0)
            {
                sdat[slen + 2] = 0x00;
            }
            else
            {
                sdat[slen + 2] = (byte)(rdat[rt + 2] - 1);
            }

            // The request's bytes 6 to 8 are placed at 3 to 5 and its bytes 3 to 5 at 6 to 8,
            // swapping the two address groups; byte 9 is copied unchanged.
            sdat[slen + 3] = rdat[rt + 6];
            sdat[slen + 4] = rdat[rt + 7];
            sdat[slen + 5] = rdat[rt + 8];
            sdat[slen + 6] = rdat[rt + 3];
            sdat[slen + 7] = rdat[rt + 4];
            sdat[slen + 8] = rdat[rt + 5];
            sdat[slen + 9] = rdat[rt + 9];
            slen += 10;

            rt += 10;

            // The command code is echoed back before the end code.
            sdat[slen] = rdat[rt];
            sdat[slen + 1] = rdat[rt + 1];
            slen += 2;


            short s = IPAddress.HostToNetworkOrder(endcode);
            CopyMemory(ref sdat, slen, s, 2);
            slen += 2;
        }

        /// <summary>
        /// A new array is returned on each call, so callers cannot change the stored list.
        /// </summary>
        public override DeviceInformation[] GetAvailableDeviceInfo()
        {
            return _DevInfo.ToArray();
        }

        /// <summary>
        /// FinsDev parses the name. Types of 100 or more are compared after subtracting 100, and
        /// the name is accepted only when that index is in _DevInfo; the out values are set even
        /// when false is returned.
        /// </summary>
        public override bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum)
        {
            if (FinsDev.SeparateDevice(Device, out DevTyp, out DevNum, out BitNum))
            {
                int t = DevTyp;
                if (t >= 100)
                {
                    t -= 100;
                }

                foreach (DeviceInformation d in _DevInfo)
                {
                    if (d.Index == t)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the name with Offset applied, after the same type check against _DevInfo; an
        /// unaccepted name yields an empty string.
        /// </summary>
        public override string RemakeDevice(string Device, int Offset = 0)
        {
            if (SeparateDevice(Device, out int t, out int n, out int m))
            {
                int t2 = t;
                if (t2 >= 100)
                {
                    t2 -= 100;
                }

                foreach (DeviceInformation d in _DevInfo)
                {
                    if (d.Index == t2)
                    {
                        return FinsDev.RemakeDevice(t, n, m, Offset);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Like RemakeDevice, but word T and C types are compared without subtracting 100. For
        /// types below 100 the offset is multiplied by 16, e.g. an offset of 2 on a bit device
        /// moves 32 bits.
        /// </summary>
        public override string RemakeDeviceWord(string Device, int Offset)
        {
            if (SeparateDevice(Device, out int t, out int n, out int m))
            {
                int t2 = t;
                if (t2 >= 100 && t2 != FinsDev.DEV_WORD_T && t2 != FinsDev.DEV_WORD_C)
                {
                    t2 -= 100;
                }

                foreach (DeviceInformation d in _DevInfo)
                {
                    if (d.Index == t2)
                    {
                        if (t < 100)
                        {
                            Offset *= 16;
                        }
                        return FinsDev.RemakeDevice(t, n, m, Offset);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the name with bit number 0. For T and C bits the number is first rounded down to
        /// a multiple of 16, e.g. 37 becomes 32; unaccepted names give an empty string.
        /// </summary>
        public override string AdjustWordDevice(string Device)
        {
            if (SeparateDevice(Device, out int t, out int n, out int m))
            {
                int t2 = t;
                if (t2 == FinsDev.DEV_BIT_T || t2 == FinsDev.DEV_BIT_C)
                {
                    n &= ~0x000f;
                }
                else if (t2 >= 100 && t2 != FinsDev.DEV_WORD_T && t2 != FinsDev.DEV_WORD_C)
                {
                    t2 -= 100;
                }

                foreach (DeviceInformation d in _DevInfo)
                {
                    if (d.Index == t2)
                    {
                        m = 0;
                        return FinsDev.RemakeDevice(t, n, m, 0);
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
        /// Passes straight to FinsDev, without the _DevInfo filter the other device helpers apply.
        /// </summary>
        public override bool GetMemoryIndex(string Device, out long Offset, out int Mask)
        {
            return FinsDev.GetMemoryIndex(Device, out Offset, out Mask);
        }

    }
}
