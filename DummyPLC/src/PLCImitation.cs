using System;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Net;
using System.Net.Sockets;
using CommonLib;

namespace DummyPLC
{
    /// <summary>
    /// PLCをシミュレーションする擬似PLC基底クラス
    /// </summary>
    public abstract class PLCImitation
    {
#pragma warning disable CS1591
        /// <summary>
        /// 擬似PLCのデバイス情報
        /// </summary>
        public struct DeviceInformation
        {
            public int Index;               // PLCインデックス
            public long MemSize;            // 各擬似PLCのデバイスメモリのサイズ
            public string? Name;            // 擬似PLC名
            public string? ComName;         // 通信方法名
            public string? Description;     // 擬似PLC説明文
            public bool fHex;               // true=16進数表記
            public bool fBit;               // true=ビット値対応
            public bool fWord;              // true=ワード値対応
            public bool fWordBit;           // true=ワード値での指定でビット取得をする場合
            /// <summary>
            /// This applies only where word and double-word devices share one contiguous numbering.
            /// </summary>
            public bool fDWord;             // true=ダブルワード値対応（ワード値とダブルワード値が連続している専用）
            public bool fTC;                // true=拡張TT/STデバイス対応
            public bool fReserve1;          // 予約1（三菱Ｑ/Ｌは、ビット値のバイナリ対応）
            public bool fReserve2;          // 予約2（三菱ＦＸ５は、バイナリ対応時にTT/STのみしか使えない）
        }

        /// <summary>
        /// PLCの製品コード取得
        /// </summary>
        public abstract int Vender { get; }
#pragma warning restore CS1591

        /// <summary>
        /// UDP通信を行うか否か
        /// </summary>
        protected bool _fUdp;

        /// <summary>
        /// Ascii通信を行うか否か
        /// </summary>
        protected bool _fAsc;

        /// <summary>
        /// 自端情報
        /// </summary>
        protected IPEndPoint? _lIP;

        /// <summary>
        /// 対向機器情報
        /// </summary>
        protected IPEndPoint? _rIP;

        /// <summary>
        /// 割り当てたDummyPLCのインデックス
        /// </summary>
        protected int _Idx;

        /// <summary>
        /// 通信による操作を行ったか否か
        /// </summary>
        protected bool _fNodeDone;

        /// <summary>
        /// PLCとの通信処理を行うコンストラクタ
        /// </summary>
        public PLCImitation()
        {
            // Defaults are binary TCP against controller 0.
            _fUdp = false;
            _fAsc = false;
            _Idx = 0;
        }

        /// <summary>
        /// UDP通信を行うか否か
        /// </summary>
        public virtual bool IsUdp
        {
            get { return _fUdp; }
            set { _fUdp = value; }
        }

        /// <summary>
        /// Ascii通信を行うか否か
        /// </summary>
        public virtual bool IsAscii
        {
            get { return _fAsc; }
            set { _fAsc = value; }
        }

        /// <summary>
        /// 自端情報
        /// </summary>
        public virtual IPEndPoint? LocalIP
        {
            get { return _lIP; }
            set { _lIP = value; }
        }

        /// <summary>
        /// 対向機器情報
        /// </summary>
        public virtual IPEndPoint? RemoteIP
        {
            get { return _rIP; }
            set { _rIP = value; }
        }

        /// <summary>
        /// インデックス番号
        /// </summary>
        /// <remarks>通信によるデバイスメモリの書き込みや読み出しを行う擬似PLCのインデックス</remarks>
        public virtual int Index
        {
            get { return _Idx; }
            set { _Idx = value; }
        }

        /// <summary>
        /// ノードのデバイスアクセスフラグを無効にする
        /// </summary>
        public virtual void ClearNodeFlag()
        {
            // This resets the flag for the next access; code elsewhere is expected to set it when
            // a request touches device memory.
            _fNodeDone = false;
        }

#pragma warning disable CS1591
        /// <summary>
        /// たいがいのデータ型のデータを入れられるメモリコピー関数
        /// </summary>
        /// <param name="Destination">コピー先</param>
        /// <param name="Source">コピー元</param>
        /// <param name="Length">サイズ</param>
        protected virtual void CopyMemory(ref byte[] Destination, int DestIdx, short Source, int Length = 2)
        {
            // BitConverter gives bytes in host order, little-endian on Windows. Length 1 copies
            // only the low byte.
            byte[] binary = BitConverter.GetBytes(Source);

            Destination[DestIdx] = binary[0];
            if (Length < 2)
            {
                return;
            }
            Destination[DestIdx + 1] = binary[1];
        }

        /// <summary>
        /// たいがいのデータ型のデータを入れられるメモリコピー関数
        /// </summary>
        /// <param name="Destination">コピー先</param>
        /// <param name="Source">コピー元</param>
        /// <param name="SrcIndex">コピー元のインデックス</param>
        protected virtual void CopyMemory(out short Destination, byte[] Source, int SrcIndex)
        {
            Destination = BitConverter.ToInt16(Source, SrcIndex);
        }

        protected virtual void CopyMemory(ref byte[] Destination, int DestIdx, int Source, int Length = 4)
        {
            byte[] binary = BitConverter.GetBytes(Source);

            // Length picks how many low-order bytes are copied, 1 to 4. Anything from 4 up copies
            // all four, and the destination must have room for them.
            Destination[DestIdx] = binary[0];
            if (Length < 2)
            {
                return;
            }
            Destination[DestIdx + 1] = binary[1];
            if (Length < 3)
            {
                return;
            }
            Destination[DestIdx + 2] = binary[2];
            if (Length < 4)
            {
                return;
            }
            Destination[DestIdx + 3] = binary[3];
        }

        protected virtual void CopyMemory(out int Destination, byte[] Source, int SrcIndex)
        {
            Destination = BitConverter.ToInt32(Source, SrcIndex);
        }

        protected virtual void CopyMemory(out short Destination, int Source)
        {
            // This keeps the two low-order bytes of the int, so 0x12345678 becomes 0x5678.
            var binary = BitConverter.GetBytes(Source);
            Destination = BitConverter.ToInt16(binary, 0);
        }

        /// <summary>
        /// 文字列が、デバイス表記か否か
        /// </summary>
        /// <param name="Device">判断する文字列</param>
        /// <returns>true=デバイス表記, false=不明な表記または無効なデバイス</returns>
        public virtual bool IsDevice(string Device)
        {
            // The parsed parts are discarded; only whether parsing succeeded matters.
            return SeparateDevice(Device, out _, out _, out _);
        }
#pragma warning restore CS1591

        /// <summary>
        /// 受信データを確認して応答返信データを作成する
        /// </summary>
        /// <param name="rdat">受信データ</param>
        /// <param name="rlen">受信データ長</param>
        /// <param name="slen">送信データ長</param>
        /// <param name="desc">アクセスした詳細情報</param>
        /// <param name="fErr">true=異常発生なので返信しない, false=返信</param>
        /// <returns>応答返信データ</returns>
        public abstract byte[]? CheckRecvData(byte[] rdat, int rlen, out int slen, out string? desc, bool fErr);

        /// <summary>
        /// 対応しているデバイス情報を取得する
        /// </summary>
        /// <returns>デバイス情報</returns>
        public abstract DeviceInformation[] GetAvailableDeviceInfo();

        /// <summary>
        /// デバイスを分解する
        /// </summary>
        /// <param name="Device">デバイス</param>
        /// <param name="DevTyp">デバイス種別</param>
        /// <param name="DevNum">デバイス番号</param>
        /// <param name="BitNum">ビット番号</param>
        /// <returns>true=正常, false=エラー</returns>
        public abstract bool SeparateDevice(string Device, out int DevTyp, out int DevNum, out int BitNum);

        /// <summary>
        /// 書き替えたデバイスを返却する
        /// </summary>
        /// <param name="Device">デバイス</param>
        /// <param name="Offset">オフセット値</param>
        /// <returns>書き換えたデバイス</returns>
        public abstract string? RemakeDevice(string Device, int Offset = 0);

        /// <summary>
        /// 書き替えたデバイスを返却する
        /// </summary>
        /// <param name="Device">デバイス</param>
        /// <param name="Offset">オフセット値</param>
        /// <returns>書き換えたデバイス</returns>
        public abstract string? RemakeDeviceWord(string Device, int Offset);

        /// <summary>
        /// Wordアクセス可能なデバイスを返却する
        /// </summary>
        /// <param name="Device">デバイス</param>
        /// <returns>書き換えたデバイス</returns>
        public abstract string? AdjustWordDevice(string Device);

        /// <summary>
        /// デフォルトのデバイス
        /// </summary>
        /// <returns>デバイス</returns>
        public abstract string GetDefaultDevice();

        /// <summary>
        /// デバイス番号からデバイスメモリにおけるオフセットとビットマスクを取得する
        /// </summary>
        /// <param name="Device">デバイス</param>
        /// <param name="Offset">デバイスメモリオフセット</param>
        /// <param name="Mask">ビットマスク</param>
        /// <returns>true=正常, false=エラー</returns>
        public abstract bool GetMemoryIndex(string Device, out long Offset, out int Mask);
    }
}
