/*
 * Shares device memory for up to four controllers, plus vendor codes, IDs, doubles and text
 * blocks, through one named memory-mapped file opened by each process that calls
 * InitializeProcess. The creating process fills it from a gzip image, and FinalizeProcess, when
 * given a path, saves the whole mapping to such an image before releasing it, so InitializeProcess
 * comes first and FinalizeProcess last. Each accessor clamps its index and returns 0, an empty
 * string or nothing without a usable view. Device memory uses 4-byte slots: 16-bit values fill a
 * slot's first two bytes, and wider values are stored across slots or, for L methods, in one slot.
 */
using System.Net.Sockets;
using System.IO;
using System.IO.MemoryMappedFiles;
using CommonLib;

namespace DummyPLC
{
    /// <summary>
    /// 擬似PLCのデバイスメモリ用静的クラス
    /// </summary>
    public static class PLCMemory
    {
#pragma warning disable CS1591
        /// <summary>
        /// 共有メモリファイル名称
        /// </summary>
        private const string MEMORY_FILE_NAME = "__DummyPLCDeviceMemory__";
        /// <summary>
        /// 共有メモリを確保できるPLCの最大数
        /// </summary>
        public const int MAX_PLC = 4;
        /// <summary>
        /// PLC1つあたりの各デバイスメモリの個数
        /// </summary>
        private const long PLC_DEVICE = (10 * 256 * 1024);
        /// <summary>
        /// PLC1つあたりのデバイスメモリのデータの必要サイズ
        /// </summary>
        private const long PLC_DEVICE_SIZE = (4 * PLC_DEVICE);
        /// <summary>
        /// PLCデバイス最後のオフセット値
        /// </summary>
        private const long MAX_PLC_DEV_OFFSET = (PLC_DEVICE_SIZE - 4);
        /// <summary>
        /// ベンダー専用メモリの最大サイズ
        /// </summary>
        private const long MAX_VENDER_SIZE = (4 * 4);
        /// <summary>
        /// ID情報メモリの最大登録個数
        /// </summary>
        private const int MAX_ID = 1024 * 4;
        /// <summary>
        /// ID情報メモリの最大サイズ
        /// </summary>
        private const long MAX_ID_SIZE = (4 * MAX_ID);
        /// <summary>
        /// 浮動小数点情報メモリの最大登録個数
        /// </summary>
        private const int MAX_FD = 1024 * 4;
        /// <summary>
        /// 浮動小数点情報メモリの最大サイズ
        /// </summary>
        private const long MAX_FD_SIZE = (8 * MAX_FD);
        /// <summary>
        /// フリー領域メモリの最大登録個数
        /// </summary>
        private const int MAX_TX = 1024 * 4;
        /// <summary>
        /// フリー領域メモリの1ブロックのサイズ
        /// </summary>
        private const int TX_BLOCK = 128 * 2;
        /// <summary>
        /// フリー領域メモリの最大サイズ
        /// </summary>
        private const long MAX_TX_SIZE = (TX_BLOCK * MAX_TX);
        /// <summary>
        /// 共有メモリファイルの合計サイズ
        /// </summary>
        private const long MAX_MEMORY_SIZE = (PLC_DEVICE_SIZE * MAX_PLC +
                                              MAX_VENDER_SIZE + MAX_ID_SIZE + MAX_FD_SIZE + MAX_TX_SIZE);
#pragma warning restore CS1591

        /// <summary>
        /// 共有メモリファイルオブジェクト
        /// </summary>
        private static MemoryMappedFile? _MemFile = null;
        /// <summary>
        /// 共有メモリアクセスオブジェクト
        /// </summary>
        private static MemoryMappedViewAccessor? _MemAcc = null;
        /// <summary>
        /// ベンダー専用メモリの開始オフセット
        /// </summary>
        private static long _OfsVnd = 0;
        /// <summary>
        /// ID情報メモリの開始オフセット
        /// </summary>
        private static long _OfsID = 0;
        /// <summary>
        /// 浮動小数点情報メモリの開始オフセット
        /// </summary>
        private static long _OfsFD = 0;
        /// <summary>
        /// フリー領域メモリの開始オフセット
        /// </summary>
        private static long _OfsTX = 0;

        /// <summary>
        /// 共有メモリを初期化する。プロセス毎に最初に1回実行する
        /// </summary>
        /// <param name="path">実行パス名称</param>
        public static void InitializeProcess(string path)
        {
            // fNew becomes true only when this process creates the mapping, so only the process
            // that creates it restores the saved image; a process that attaches to an existing
            // mapping leaves its current contents alone.
            bool fNew = false;                                  // ←新規に生成すれば、圧縮データから初期化

            // (1) 共有メモリを生成、又は既存のものを開く
            try
            {
                // OpenExisting throws when no mapping with this name exists yet; the empty catch
                // turns that case into the null test below, which then creates the mapping.
                _MemFile = MemoryMappedFile.OpenExisting(MEMORY_FILE_NAME);
            }
            catch
            {
                // 無視する
            }
            if (_MemFile == null)
            {
                // The new mapping is sized as 4 × 10,485,760 device bytes + 16 vendor bytes +
                // 16,384 ID bytes + 32,768 double bytes + 1,048,576 text bytes, which is
                // 43,040,784 bytes.
                _MemFile = MemoryMappedFile.CreateNew(MEMORY_FILE_NAME, MAX_MEMORY_SIZE);
                fNew = true;
            }

            // (2) 共有メモリへのアクセスを生成する
            _MemAcc = _MemFile.CreateViewAccessor();

            // (3) ベンダー専用メモリ等のオフセットを計算しておく
            _OfsVnd = PLC_DEVICE_SIZE * MAX_PLC;                            // ベンダー専用メモリの開始オフセット
            // The regions lie back to back in the order of this chain: vendor codes start at
            // 41,943,040, IDs at 41,943,056, doubles at 41,959,440 and text blocks at 41,992,208.
            // These offsets are computed on every call, including when attaching to an existing
            // mapping.
            _OfsID = _OfsVnd + MAX_VENDER_SIZE;                             // ID情報メモリの開始オフセット
            _OfsFD = _OfsID + MAX_ID_SIZE;                                  // 浮動小数点情報メモリの開始オフセット
            _OfsTX = _OfsFD + MAX_FD_SIZE;                                  // フリー領域メモリの開始オフセット

            // (4) メモリが新規に生成された場合 ⇒ 指定された動作完了ファイルを読み込んで設定する
            if (fNew == true)
            {
                // A missing image file is not treated as an error; the new mapping is then used as
                // created.
                if (File.Exists(path) == true)
                {
                    try
                    {
                        // The gzip image is unpacked into a scratch file in the temp folder, named
                        // from the image's file name, so state.gz becomes ____state.gz.tmp.
                        // FinalizeProcess builds the same name.
                        string pp = Path.Combine(Path.GetTempPath(), "____" + Path.GetFileName(path) + ".tmp");
                        // When unpacking fails, any partial scratch file is removed and the method
                        // returns early. The accessor and region offsets are already set by then,
                        // so every other method still works on the unrestored mapping.
                        if (GZip.Extract(path, pp) == false)
                        {           // 展開に失敗した場合
                            if (File.Exists(pp) == true)
                            {
                                File.Delete(pp);
                            }
                            return;
                        }

                        var buf = File.ReadAllBytes(pp);
                        // The unpacked bytes are copied starting at offset 0, so the image must
                        // have the layout that FinalizeProcess writes. Any exception from
                        // unpacking, reading or copying is ignored by the catch below, and the
                        // mapping keeps whatever was written before the failure.
                        _MemAcc.WriteArray(0, buf, 0, buf.Length);
                        if (File.Exists(pp) == true)
                        {
                            File.Delete(pp);
                        }
                    }
                    catch
                    {
                        // 特にエラー処理はしない
                    }
                }
            }
        }

        /// <summary>
        /// 共有メモリを終了する。プロセス毎に最後に1回実行する
        /// </summary>
        /// <param name="path">ファイル保存する場合の実行パス名称</param>
        public static void FinalizeProcess(string path)
        {
            // (1) 動作完了ファイルが指定されている場合 ⇒ 動作完了ファイルに保存する
            try
            {
                // Nothing is saved for a null or empty path, but the accessor and mapping are
                // still released below.
                if (string.IsNullOrEmpty(path) == false)
                {
                    // 一旦ファイル出力して
                    string pp = Path.Combine(Path.GetTempPath(), "____" + Path.GetFileName(path) + ".tmp");
                    // The snapshot covers the whole mapping, all 43,040,784 bytes, so every region
                    // is saved and not just device memory. The cast to int is exact because that
                    // size is below int.MaxValue.
                    var buf = new byte[MAX_MEMORY_SIZE];
                    _MemAcc.ReadArray(0, buf, 0, (int)MAX_MEMORY_SIZE);
                    // The raw bytes are written to the scratch file first, because GZip.Compress
                    // works from one file path to another.
                    File.WriteAllBytes(pp, buf);

                    // 圧縮する
                    GZip.Compress(pp, path);
                    // Any failure while saving is ignored by the catch, and the release below runs
                    // in every case.
                    File.Delete(pp);
                }
            }
            catch
            {
                // 特にエラー処理は何もしない
            }

            // (2) 次に共有メモリを閉じる
            _MemAcc.Dispose();
            // The view accessor is disposed before the mapping it was created from.
            _MemFile.Dispose();
        }

        /// <summary>
        /// 共有メモリからベンダー情報を取得する
        /// </summary>
        /// <param name="idx">対象のインデックス</param>
        /// <returns>ベンダー情報</returns>
        public static int GetVender(int idx)
        {
            // Returns 0 before InitializeProcess or when the view cannot be read, so a stored 0
            // and an unusable view look the same to the caller.
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            // Out-of-range indexes are clamped rather than rejected: -3 reads entry 0 and 9 reads
            // entry 3.
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Each controller has one 4-byte code, so index 2 reads at 41,943,040 + 8 =
            // 41,943,048.
            return _MemAcc.ReadInt32(_OfsVnd + idx * 4);
        }

        /// <summary>
        /// 共有メモリにベンダー情報を設定する
        /// </summary>
        /// <param name="idx">対象インデックス</param>
        /// <param name="val">設定するベンダー情報</param>
        public static void SetVender(int idx, int val)
        {
            // Writes are dropped without notice while the view is missing or read-only.
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (idx < 0) idx = 0;
            // Because of this clamp, an index past the end overwrites the last controller's code.
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            _MemAcc.Write(_OfsVnd + idx * 4, val);
        }

        /// <summary>
        /// 共有メモリからID情報を取得する
        /// </summary>
        /// <param name="idx">対象のインデックス</param>
        /// <returns>ID情報</returns>
        public static int GetID(int idx)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            // There are 4,096 IDs of 4 bytes each. Index 5000 is clamped to 4095 and reads at
            // _OfsID + 16,380, the last int before the double region.
            if (idx >= MAX_ID) idx = MAX_ID - 1;

            return _MemAcc.ReadInt32(_OfsID + idx * 4);
        }

        /// <summary>
        /// 共有メモリにID情報を設定する
        /// </summary>
        /// <param name="idx">対象インデックス</param>
        /// <param name="val">設定するID情報</param>
        public static void SetID(int idx, int val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (idx < 0) idx = 0;
            // The same clamp applies when writing, so every index above 4095 writes to entry 4095.
            if (idx >= MAX_ID) idx = MAX_ID - 1;

            _MemAcc.Write(_OfsID + idx * 4, val);
        }

        /// <summary>
        /// 共有メモリから浮動小数点情報を取得する
        /// </summary>
        /// <param name="idx">対象のインデックス</param>
        /// <returns>浮動小数点情報</returns>
        public static double GetFD(int idx)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_FD) idx = MAX_FD - 1;

            // Doubles use an 8-byte stride, so index 10 reads at _OfsFD + 80.
            return _MemAcc.ReadDouble(_OfsFD + idx * 8);
        }

        /// <summary>
        /// 共有メモリに浮動小数点情報を設定する
        /// </summary>
        /// <param name="idx">対象インデックス</param>
        /// <param name="val">設定する浮動小数点情報</param>
        public static void SetFD(int idx, double val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_FD) idx = MAX_FD - 1;

            // Writes the full 8 bytes of the entry, at the same position that GetFD reads.
            _MemAcc.Write(_OfsFD + idx * 8, val);
        }

        /// <summary>
        /// 共有メモリからフリー領域情報を取得する
        /// </summary>
        /// <param name="idx">対象のインデックス</param>
        /// <returns>フリー領域情報</returns>
        public static string GetTX(int idx)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return "";
            }
            if (idx < 0) idx = 0;
            // Each block is 256 bytes, which holds 128 two-byte chars; index 4095 starts at _OfsTX
            // + 1,048,320.
            if (idx >= MAX_TX) idx = MAX_TX - 1;

            // 128文字分を読み出す
            char[] chs = new char[TX_BLOCK / 2];
            // The count read cannot exceed the 128 requested, and both branches build a string of
            // all 128 characters. Any '\0' padding that SetTX wrote therefore stays in the
            // returned string.
            if (_MemAcc.ReadArray<char>(_OfsTX + idx * TX_BLOCK, chs, 0, TX_BLOCK / 2) <= TX_BLOCK / 2)
            {
                return new string(chs);
            }
            else
            {
                return new string(chs, 0, TX_BLOCK / 2);
            }
        }

        /// <summary>
        /// 共有メモリにフリー領域情報を設定する
        /// </summary>
        /// <param name="idx">対象インデックス</param>
        /// <param name="val">設定するフリー領域情報</param>
        public static void SetTX(int idx, string val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_TX) idx = MAX_TX - 1;
            // A null value becomes an empty string, which pads out to 128 '\0' characters and so
            // clears the whole block.
            if (string.IsNullOrEmpty(val) == true) val = "";

            // 128文字分を書き込む（短い文字列は残りを'\0'で埋めて前の内容を消す）
            var chs = val.PadRight(TX_BLOCK / 2, '\0').ToCharArray();
            // PadRight only lengthens a string, so len is 128 for short input and the full length
            // for longer input. "ABC" gives 3 letters and 125 nulls; a 200-character string keeps
            // len 200 and takes the else branch.
            int len = chs.Length;
            // 128文字を超える文字列は128文字で切る
            if (len <= TX_BLOCK / 2)
            {
                _MemAcc.WriteArray<char>(_OfsTX + idx * TX_BLOCK, chs, 0, len);
            }
            else
            {
                // Only the first 128 characters, which is 256 bytes, are written, so a long string
                // never spills into the next block.
                _MemAcc.WriteArray<char>(_OfsTX + idx * TX_BLOCK, chs, 0, TX_BLOCK / 2);
            }
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリを読み出す
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <returns>読み出した値</returns>
        public static short ReadMemoryINT16(int idx, long ofs)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            // ofs is a byte offset inside one controller's 10,485,760-byte area. Offsets above
            // 10,485,756, the start of the last 4-byte slot, return 0 instead of reaching into the
            // next area.
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // The controller's area start is added to ofs: idx 1 with ofs 8 reads bytes 10,485,768
            // and 10,485,769. Only two bytes are read, so the upper half of the slot is ignored.
            return _MemAcc.ReadInt16(ofs + PLC_DEVICE_SIZE * idx);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリを読み出す
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <returns>読み出した値</returns>
        public static ushort ReadMemoryUINT16(int idx, long ofs)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Reads the same two bytes as ReadMemoryINT16 but as an unsigned value, so a stored -1
            // comes back as 65535.
            return _MemAcc.ReadUInt16(ofs + PLC_DEVICE_SIZE * idx);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリを読み出す
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <returns>読み出した値</returns>
        public static int ReadMemoryINT32(int idx, long ofs)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            // The limit is one slot lower than for 16-bit reads because the second word sits at
            // ofs + 4, so ofs can be at most 10,485,752.
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - 4)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // INT32の互換性の為に、2WORD取得で対応する
            short dL = _MemAcc.ReadInt16(ofs + PLC_DEVICE_SIZE * idx);
            // The two words come from the first two bytes of two consecutive slots and are joined
            // by DataConvert.Word2DoubleWord. This matches the layout that WriteMemory(int)
            // stores.
            short dH = _MemAcc.ReadInt16(ofs + PLC_DEVICE_SIZE * idx + 4);
            return DataConvert.Word2DoubleWord(dL, dH);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリを読み出す
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <returns>読み出した値</returns>
        public static uint ReadMemoryUINT32(int idx, long ofs)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - 4)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // UINT32の互換性の為に、2WORD取得で対応する
            short dL = _MemAcc.ReadInt16(ofs + PLC_DEVICE_SIZE * idx);
            short dH = _MemAcc.ReadInt16(ofs + PLC_DEVICE_SIZE * idx + 4);
            // Uses the same two-slot read as ReadMemoryINT32 and passes the joined value through
            // DataConvert.S2U to give the unsigned result.
            return DataConvert.S2U(DataConvert.Word2DoubleWord(dL, dH));
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリを読み出す
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <returns>読み出した値</returns>
        public static int ReadMemoryINT32L(int idx, long ofs)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Unlike ReadMemoryINT32, this reads four contiguous bytes of one slot, matching
            // WriteMemoryL. A value stored with WriteMemory(int) need not read back the same way
            // here.
            return _MemAcc.ReadInt32(ofs + PLC_DEVICE_SIZE * idx);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリを読み出す
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <returns>読み出した値</returns>
        public static uint ReadMemoryUINT32L(int idx, long ofs)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Reads the same four contiguous bytes as ReadMemoryINT32L, but as unsigned; this is
            // the layout that WriteMemoryL(uint) stores.
            return _MemAcc.ReadUInt32(ofs + PLC_DEVICE_SIZE * idx);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリを読み出す
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <returns>読み出した値</returns>
        public static float ReadMemoryFLOAT(int idx, long ofs)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - 4)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // FLOATの互換性の為に、2WORD取得で対応する
            short dL = _MemAcc.ReadInt16(ofs + PLC_DEVICE_SIZE * idx);
            short dH = _MemAcc.ReadInt16(ofs + PLC_DEVICE_SIZE * idx + 4);
            // Uses the same two-slot layout as ReadMemoryINT32, with the words joined by
            // DataConvert.Word2Single; this matches WriteMemory(float).
            return DataConvert.Word2Single(dL, dH);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリを読み出す
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <returns>読み出した値</returns>
        public static double ReadMemoryDOUBLE(int idx, long ofs)
        {
            if (_MemAcc == null || _MemAcc.CanRead == false)
            {
                return 0;
            }
            // A double spans four slots ending at ofs + 12, so the highest accepted ofs is
            // 10,485,744.
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - 12)
            {
                return 0;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // DOUBLEの互換性の為に、4WORD取得で対応する
            long O = ofs + PLC_DEVICE_SIZE * idx;
            short dLL = _MemAcc.ReadInt16(O); O += 4;
            short dLH = _MemAcc.ReadInt16(O); O += 4;
            short dHL = _MemAcc.ReadInt16(O); O += 4;
            short dHH = _MemAcc.ReadInt16(O);
            // The words are taken from slots ofs, ofs + 4, ofs + 8 and ofs + 12 and joined in that
            // order by DataConvert.Word2Double.
            return DataConvert.Word2Double(dLL, dLH, dHL, dHH);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値</param>
        public static void WriteMemory(int idx, long ofs, short val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            // An out-of-range offset turns the write into a silent no-op, while a bad idx is
            // clamped and the write still happens.
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Writes two bytes only, so the slot's other two bytes keep what they held before, for
            // example from an earlier WriteMemoryL.
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx, val);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値</param>
        public static void WriteMemory(int idx, long ofs, ushort val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Puts the same two bytes in the same place as the short overload; only the type of
            // the argument differs.
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx, val);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値</param>
        public static void WriteMemory(int idx, long ofs, int val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - 4)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // INT32の互換性の為に、2WORD出力で対応する
            DataConvert.DoubleWord2Word(val, out short dL, out short dH);
            // The two words from DataConvert.DoubleWord2Word go to slots ofs and ofs + 4, two
            // bytes each. ReadMemoryINT32 reads this layout back.
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx, dL);
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx + 4, dH);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値</param>
        public static void WriteMemory(int idx, long ofs, uint val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - 4)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // UINT32の互換性の為に、2WORD出力で対応する
            DataConvert.DoubleWord2Word(val, out short dL, out short dH);
            // Uses the same two-slot layout as the int overload, and ReadMemoryUINT32 reads it
            // back.
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx, dL);
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx + 4, dH);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値</param>
        public static void WriteMemoryL(int idx, long ofs, int val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Stores all four bytes of one slot, which is the layout ReadMemoryINT32L reads.
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx, val);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値</param>
        public static void WriteMemoryL(int idx, long ofs, uint val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Stores four bytes in one slot, as the int overload does; ReadMemoryUINT32L reads it
            // back.
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx, val);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値</param>
        public static void WriteMemory(int idx, long ofs, float val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - 4)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // FLOATの互換性の為に、2WORD出力で対応する
            DataConvert.Single2Word(val, out short dL, out short dH);
            // The float is split by DataConvert.Single2Word into words at slots ofs and ofs + 4,
            // which ReadMemoryFLOAT joins again.
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx, dL);
            _MemAcc.Write(ofs + PLC_DEVICE_SIZE * idx + 4, dH);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値</param>
        public static void WriteMemory(int idx, long ofs, double val)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - 12)
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // DOUBLEの互換性の為に、4WORD出力で対応する
            DataConvert.Double2Word(val, out short dLL, out short dLH, out short dHL, out short dHH);
            // The four words from Double2Word go to slots ofs, ofs + 4, ofs + 8 and ofs + 12 in
            // the order that ReadMemoryDOUBLE joins them.
            long O = ofs + PLC_DEVICE_SIZE * idx;
            _MemAcc.Write(O, dLL); O += 4;
            _MemAcc.Write(O, dLH); O += 4;
            _MemAcc.Write(O, dHL); O += 4;
            _MemAcc.Write(O, dHH);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値配列を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値配列</param>
        /// <param name="len">配列の要素数</param>
        public static void WriteMemory(int idx, long ofs, short[] val, int len)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            // The len values fill len consecutive slots, the last at ofs + 4 × (len − 1), so for
            // len 3 the highest ofs is 10,485,748. A len below 1 writes nothing, and val must hold
            // at least len elements.
            if (len < 1 || ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - (4 * (len - 1)))
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            var O = ofs + PLC_DEVICE_SIZE * idx;
            for (int i = 0; i < len; i++)
            {
                // Each value takes the first two bytes of its own slot, so value i lands at ofs +
                // 4i and the rest of each slot is left as it was.
                _MemAcc.Write(O, val[i]); O += 4;
            }
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値配列を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値配列</param>
        /// <param name="len">配列の要素数</param>
        public static void WriteMemory(int idx, long ofs, ushort[] val, int len)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            // This is the same one-slot-per-value bound as the short[] overload, for example ofs
            // at most 10,485,748 when len is 3.
            if (len < 1 || ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - (4 * (len - 1)))
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            var O = ofs + PLC_DEVICE_SIZE * idx;
            for (int i = 0; i < len; i++)
            {
                _MemAcc.Write(O, val[i]); O += 4;
            }
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値配列を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値配列</param>
        /// <param name="len">配列の要素数</param>
        public static void WriteMemory(int idx, long ofs, int[] val, int len)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            // 1要素で2スロットを使うので、最後の要素の2ワード目まで範囲内であること
            if (len < 1 || ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - (4 * (len * 2 - 1)))
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // INT32の互換性の為に、2WORD出力で対応する
            var O = ofs + PLC_DEVICE_SIZE * idx;
            for (int i = 0; i < len; i++)
            {
                // Element i is split into words at slots 2i and 2i + 1. With len 3 the last word
                // lands at ofs + 20, so ofs can be at most 10,485,736.
                DataConvert.DoubleWord2Word(val[i], out short dL, out short dH);
                _MemAcc.Write(O, dL); O += 4;
                _MemAcc.Write(O, dH); O += 4;
            }
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値配列を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値配列</param>
        /// <param name="len">配列の要素数</param>
        public static void WriteMemory(int idx, long ofs, uint[] val, int len)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            // Each element uses two slots, as in the int[] overload, so the bound counts len × 2
            // slots.
            if (len < 1 || ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - (4 * (len * 2 - 1)))
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // UINT32の互換性の為に、2WORD出力で対応する
            var O = ofs + PLC_DEVICE_SIZE * idx;
            for (int i = 0; i < len; i++)
            {
                DataConvert.DoubleWord2Word(val[i], out short dL, out short dH);
                _MemAcc.Write(O, dL); O += 4;
                _MemAcc.Write(O, dH); O += 4;
            }
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値配列を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値配列</param>
        /// <param name="len">配列の要素数</param>
        public static void WriteMemoryL(int idx, long ofs, int[] val, int len)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (len < 1 || ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - (4 * (len - 1)))
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Copies len 4-byte values back to back, one per slot, in a single call, so the last
            // value starts at ofs + 4 × (len − 1). This is the layout that ReadMemoryINT32L reads.
            _MemAcc.WriteArray(ofs + PLC_DEVICE_SIZE * idx, val, 0, len);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値配列を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値配列</param>
        /// <param name="len">配列の要素数</param>
        public static void WriteMemoryL(int idx, long ofs, uint[] val, int len)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (len < 1 || ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - (4 * (len - 1)))
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Stores the same contiguous one-slot-per-value layout as the int[] overload, which
            // ReadMemoryUINT32L reads one value at a time.
            _MemAcc.WriteArray(ofs + PLC_DEVICE_SIZE * idx, val, 0, len);
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値</param>
        /// <param name="len">配列の要素数</param>
        public static void WriteMemory(int idx, long ofs, float[] val, int len)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            // Each float uses two slots, so with len 2 the last word is at ofs + 12 and ofs can be
            // at most 10,485,744.
            if (len < 1 || ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - (4 * (len * 2 - 1)))
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // FLOATの互換性の為に、2WORD出力で対応する
            var O = ofs + PLC_DEVICE_SIZE * idx;
            for (int i = 0; i < len; i++)
            {
                DataConvert.Single2Word(val[i], out short dL, out short dH);
                _MemAcc.Write(O, dL); O += 4;
                _MemAcc.Write(O, dH); O += 4;
            }
        }

        /// <summary>
        /// 指定されたオフセットのデバイスメモリに値配列を設定する
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        /// <param name="ofs">指定オフセット</param>
        /// <param name="val">値配列</param>
        /// <param name="len">配列の要素数</param>
        public static void WriteMemory(int idx, long ofs, double[] val, int len)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            // 1要素で4スロットを使うので、最後の要素の4ワード目まで範囲内であること
            if (len < 1 || ofs < 0 || ofs > MAX_PLC_DEV_OFFSET - (4 * (len * 4 - 1)))
            {
                return;
            }
            if (idx < 0) idx = 0;
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // DOUBLEの互換性の為に、4WORD出力で対応する
            var O = ofs + PLC_DEVICE_SIZE * idx;
            for (int i = 0; i < len; i++)
            {
                // Element i fills slots 4i through 4i + 3. With len 2 the last word lands at ofs +
                // 28, so ofs can be at most 10,485,728.
                DataConvert.Double2Word(val[i], out short dLL, out short dLH, out short dHL, out short dHH);
                _MemAcc.Write(O, dLL); O += 4;
                _MemAcc.Write(O, dLH); O += 4;
                _MemAcc.Write(O, dHL); O += 4;
                _MemAcc.Write(O, dHH); O += 4;
            }
        }

        /// <summary>
        /// 指定したインデックスのデバイスメモリをクリアする
        /// </summary>
        /// <param name="idx">指定可能インデックス数</param>
        public static void ClearMemory(int idx)
        {
            if (_MemAcc == null || _MemAcc.CanWrite == false)
            {
                return;
            }
            if (idx < 0) idx = 0;
            // Because of the clamp, idx 7 clears controller 3's area instead of doing nothing.
            if (idx >= MAX_PLC) idx = MAX_PLC - 1;

            // Only this controller's device memory is zeroed; the shared vendor, ID, numeric and
            // text regions are left as they are.
            long O = PLC_DEVICE_SIZE * idx;
            // The 2,621,440 iterations cover exactly the 10,485,760-byte area that starts at
            // PLC_DEVICE_SIZE × idx. The literal 0 is an int, so each Write call sets a whole
            // slot.
            for (int i = 0; i < PLC_DEVICE; i++)
            {   // 4バイトずつ設定
                _MemAcc.Write(O, 0);
                O += 4;
            }
        }
    }
}
