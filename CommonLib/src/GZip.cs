using System.IO;
using System.IO.Compression;

namespace CommonLib;

/// <summary>
/// GZipの圧縮/解凍を行うクラス
/// </summary>
public static class GZip {
    private static int __rwsize = 8192;

    /// <summary>
    /// 読み書き容量
    /// </summary>

    public static int RWSize {
        get { return __rwsize; }
        set {
            if (value < 1024) {
                __rwsize = 1024;
            }
            else {
                // Clearing the low four bits rounds the size down to a multiple of 16, e.g. 5000
                // becomes 4992. Values below 1024 are raised to 1024.
                __rwsize = (int)((uint)value & (0xFFFFFFFF - 15));
            }
        }
    }

    /// <summary>
    /// ファイルをGZip圧縮して保存
    /// </summary>
    /// <param name="srcpath">元のファイルのフルパス</param>
    /// <param name="destpath">保存先のフルパス</param>
    public static bool Compress(string srcpath, string destpath) {
        try {
            // The destination is created or truncated before the source is opened, so a missing
            // source leaves an empty or truncated output file.
            // 途中で例外になっても各ストリームを閉じるよう using で宣言する
            using FileStream fs = new(destpath, FileMode.Create, FileAccess.Write);
            using GZipStream gs = new(fs, CompressionMode.Compress);

            using FileStream rfs = new(srcpath, FileMode.Open, FileAccess.Read);
            int len;
            byte[] buf = new byte[__rwsize];
            while ((len = rfs.Read(buf, 0, buf.Length)) > 0) {
                gs.Write(buf, 0, len);
            }

            // Closing the GZipStream writes the final compressed block and, by default, also
            // closes fs. It must come before the file is considered complete.
            gs.Close();
            rfs.Close();
        }
        catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// GZipのファイルを解凍する
    /// </summary>
    /// <param name="srcpath">圧縮されているファイル名</param>
    /// <param name="destpath">解凍するファイル名</param>
    public static bool Extract(string srcpath, string destpath) {
        try {
            // 途中で例外になっても各ストリームを閉じるよう using で宣言する
            using FileStream fs = new(srcpath, FileMode.Open, FileAccess.Read);
            using GZipStream gs = new(fs, CompressionMode.Decompress);

            using FileStream wfs = new(destpath, FileMode.Create, FileAccess.Write);
            int len;
            byte[] buf = new byte[__rwsize];
            // Read returns 0 only at the end of the compressed stream, so partial buffers are
            // copied with their actual length.
            while ((len = gs.Read(buf, 0, buf.Length)) > 0) {
                wfs.Write(buf, 0, len);
            }

            gs.Close();
            wfs.Flush();
            wfs.Close();
        }
        catch {
            return false;
        }
        return true;
    }
}
