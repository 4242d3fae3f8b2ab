/*
 * Runs a simulated PLC server that answers requests in the protocol picked on the settings
 * control. The start button builds a PLCImitation from comSetting, binds a TCP listener or a UDP
 * socket on the configured port, and hands it to a background thread. AcceptLoop starts one
 * ClientLoop thread for each TCP connection. ClientLoop and UdpLoop pass every received block to
 * Exchange, which locks the shared PLCImitation, builds the reply, posts a line to lstLog and can
 * append a hex dump to a per-port log file. StopServer closes the sockets, and the blocking Accept
 * and Receive calls then throw, which ends the worker threads.
 */
namespace DummyPLC
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// 擬似PLCのメイン画面（設定した通信プロトコルで待ち受けて応答する）
    /// </summary>
    public partial class MainForm:Form
    {
        /// <summary>受信バッファのサイズ</summary>
        private const int RECV_SIZE=8192;

        /// <summary>
        /// Non-null only while the server is running; btnStart_Click uses it to decide whether a
        /// click starts or stops the server.
        /// </summary>
        private PLCImitation? _Plc;         //動作中の擬似PLC
        private TcpListener? _Listener;     //TCP待ち受け
        private UdpClient? _Udp;            //UDP受信
        /// <summary>
        /// Also serves as the lock object: AcceptLoop adds to it, each ClientLoop removes itself on
        /// exit, and StopServer closes and clears every entry.
        /// </summary>
        private readonly List<TcpClient> _Clients=new();    //接続中のTCPクライアント
        private readonly object _LogLock=new();             //ログファイル書き込み用
        private string _LogPath="";         //ログファイルのパス
        /// <summary>
        /// Volatile because the UI thread writes these flags and the worker threads read them in
        /// Exchange without a lock.
        /// </summary>
        private volatile bool _fLogging;    //通信ログを保存する
        private volatile bool _fError;      //エラー応答する

        public MainForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The same button toggles: when a PLC is already running, the click only stops it.
        /// </summary>
        private void btnStart_Click(object sender,EventArgs e)
        {
            if(this._Plc!=null)
            {
                this.StopServer();
                return;
            }
            if(!this.comSetting.IsSettingOK())
            {
                MessageBox.Show(this,"通信設定が不正です。","DummyPLC",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                return;
            }

            // Any protocol value not listed falls through to PLC_IMC.
            PLCImitation plc=this.comSetting.Protocol switch
            {
                ComSetting.PRTCL_SLMP=>new PLC_ISlmp(),
                ComSetting.PRTCL_FINS=>new PLC_IFins(),
                ComSetting.PRTCL_HI_LINK=>new PLC_IHiLink(),
                ComSetting.PRTCL_KV_MC=>new PLC_IMCKV(),
                ComSetting.PRTCL_PC_LINK=>new PLC_IPcLink(),
                _=>new PLC_IMC(),
            };
            plc.IsUdp=this.comSetting.IsUdp;
            plc.IsAscii=this.comSetting.IsAscii;
            plc.Index=this.comSetting.MemoryIndex;
            // Registers this PLC's vendor for its memory slot before any request can reach the
            // PLC.
            PLCMemory.SetVender(plc.Index,plc.Vender);

            int port=this.comSetting.PortNumber;
            // For port 5000, for example, the log goes to DummyPLC_5000.log next to the
            // executable.
            this._LogPath=Path.Combine(Application.StartupPath,$"DummyPLC_{port}.log");
            // Copies the logging and error-reply flags now, so the first request already sees the
            // current settings.
            this.comSetting_LoggingChanged(this,EventArgs.Empty);
            try
            {
                if(plc.IsUdp)
                {
                    var udp=new UdpClient(new IPEndPoint(IPAddress.Any,port));
                    this._Udp=udp;
                    // The thread captures the local udp and plc rather than the fields, so it
                    // keeps its own socket after StopServer sets the fields to null.
                    new Thread(()=>this.UdpLoop(udp,plc)){IsBackground=true}.Start();
                }
                else
                {
                    var listener=new TcpListener(IPAddress.Any,port);
                    listener.Start();
                    this._Listener=listener;
                    new Thread(()=>this.AcceptLoop(listener,plc)){IsBackground=true}.Start();
                }
            }
            catch(SocketException ex)
            {
                // Nothing has been assigned to _Plc yet, so this only returns the fields and
                // controls to the stopped state before the message is shown.
                this.StopServer();
                MessageBox.Show(this,ex.Message,"DummyPLC",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                return;
            }

            // Set only after the socket opened, so a bind failure leaves the form in the stopped
            // state.
            this._Plc=plc;
            this.comSetting.LockControl();
            this.btnStart.Text="停止";
        }

        /// <summary>待ち受けを終了して設定を変更できるようにする</summary>
        private void StopServer()
        {
            // Stop and Close make the blocking AcceptTcpClient and Receive calls throw
            // SocketException or ObjectDisposedException, and the loops treat that as shutdown.
            this._Listener?.Stop();
            this._Listener=null;
            this._Udp?.Close();
            this._Udp=null;
            // Locked because ClientLoop threads remove themselves from the list at the same time;
            // after Clear, their Remove call finds nothing and does no harm.
            lock(this._Clients)
            {
                foreach(var client in this._Clients)
                {
                    client.Close();
                }
                this._Clients.Clear();
            }
            this._Plc=null;
            this.comSetting.UnlockControl();
            this.btnStart.Text="開始";
        }

        /// <summary>TCP接続を受け付け、接続毎にスレッドで応答する</summary>
        private void AcceptLoop(TcpListener listener,PLCImitation plc)
        {
            try
            {
                while(true)
                {
                    var client=listener.AcceptTcpClient();
                    lock(this._Clients)
                    {
                        this._Clients.Add(client);
                    }
                    lock(plc)
                    {
                        plc.ClearNodeFlag();    //FINS/TCPのノードアドレス交換をやり直す
                    }
                    // Every connection gets its own thread, but all of them share one plc, and the
                    // lock in Exchange serialises them.
                    new Thread(()=>this.ClientLoop(client,plc)){IsBackground=true}.Start();
                }
            }
            catch(SocketException)
            {
                //停止した
            }
            catch(ObjectDisposedException)
            {
                //停止した
            }
        }

        /// <summary>TCPクライアントからの要求に応答する（1回の受信を1要求とする）</summary>
        private void ClientLoop(TcpClient client,PLCImitation plc)
        {
            var sock=client.Client;
            var rdat=new byte[RECV_SIZE];
            try
            {
                var local=(IPEndPoint)sock.LocalEndPoint;
                var remote=(IPEndPoint)sock.RemoteEndPoint;
                int rlen;
                // Receive returns 0 when the peer closes the connection, which ends the loop. Each
                // read is handled as one whole request, so a request that arrives split over two
                // reads is parsed as two.
                while((rlen=sock.Receive(rdat))>0)
                {
                    // slen can be smaller than sdat.Length, so only the first slen bytes are sent.
                    var sdat=this.Exchange(plc,rdat,rlen,local,remote,out int slen);
                    if(sdat!=null&&slen>0)
                    {
                        sock.Send(sdat,slen,SocketFlags.None);
                    }
                }
            }
            catch(SocketException)
            {
                //切断された
            }
            catch(ObjectDisposedException)
            {
                //停止した
            }
            finally
            {
                // The finally block runs on every exit path, so a disconnected client always
                // leaves the list and gets closed.
                lock(this._Clients)
                {
                    this._Clients.Remove(client);
                }
                client.Close();
            }
        }

        /// <summary>UDPの要求に送信元へ応答する</summary>
        private void UdpLoop(UdpClient udp,PLCImitation plc)
        {
            var local=(IPEndPoint)udp.Client.LocalEndPoint;
            while(true)
            {
                try
                {
                    // Receive fills remote with the sender's endpoint, and the reply goes back to
                    // that endpoint.
                    IPEndPoint? remote=null;
                    var rdat=udp.Receive(ref remote);
                    var sdat=this.Exchange(plc,rdat,rdat.Length,local,remote,out int slen);
                    if(sdat!=null&&slen>0)
                    {
                        udp.Send(sdat,slen,remote);
                    }
                }
                catch(SocketException ex) when(ex.SocketErrorCode==SocketError.ConnectionReset)
                {
                    //送信先が閉じていた（ICMP到達不能）だけなので受信を続ける
                }
                catch(SocketException)
                {
                    return;     //停止した
                }
                catch(ObjectDisposedException)
                {
                    return;     //停止した
                }
            }
        }

        /// <summary>受信データを擬似PLCに渡して応答データを作り、画面とログに記録する</summary>
        private byte[]? Exchange(PLCImitation plc,byte[] rdat,int rlen,IPEndPoint local,IPEndPoint remote,out int slen)
        {
            byte[]? sdat;
            string? desc;
            // LocalIP and RemoteIP are set on the shared object and then read by CheckRecvData.
            // Without the lock, another client thread could overwrite them between those two
            // steps.
            lock(plc)
            {
                plc.LocalIP=local;
                plc.RemoteIP=remote;
                try
                {
                    // _fError is passed through so the PLC builds error replies while that setting
                    // is on.
                    sdat=plc.CheckRecvData(rdat,rlen,out slen,out desc,this._fError);
                }
                catch(Exception ex)
                {
                    //解析できない電文には応答しない
                    sdat=null;
                    slen=0;
                    desc=ex.Message;
                }
            }

            // The time looks like 12:34:56.789 and is used for both the screen line and the file
            // line.
            string time=DateTime.Now.ToString("HH:mm:ss.fff");
            string line=$"{time} {remote} {desc}";
            try
            {
                // BeginInvoke marshals the list update to the UI thread without blocking the
                // worker. It throws InvalidOperationException once the form's handle is gone.
                this.BeginInvoke(new Action(()=>this.lstLog.Items.Add(line)));
            }
            catch(InvalidOperationException)
            {
                //画面が閉じられた
            }
            if(this._fLogging)
            {
                // BitConverter.ToString gives "12-34-AB", and the Replace call turns that into "12
                // 34 AB".
                string rhex=BitConverter.ToString(rdat,0,rlen).Replace("-"," ");
                string shex=sdat!=null&&slen>0?BitConverter.ToString(sdat,0,slen).Replace("-"," "):"";
                // Several client threads can append to the same file, so the writes are
                // serialised.
                lock(this._LogLock)
                {
                    File.AppendAllText(this._LogPath,$"{time} {remote} R:{rhex} S:{shex} {desc}{Environment.NewLine}");
                }
            }
            return sdat;
        }

        /// <summary>
        /// Also called directly by btnStart_Click to take a first copy of the flags.
        /// </summary>
        private void comSetting_LoggingChanged(object? sender,EventArgs e)
        {
            //通信スレッドからはコントロールを参照しない
            this._fLogging=this.comSetting.IsLogging;
            this._fError=this.comSetting.HasError;
        }

        private void MainForm_FormClosing(object sender,FormClosingEventArgs e)
        {
            // Closing the sockets here makes the worker threads fall out of their loops through
            // the shutdown exceptions.
            if(this._Plc!=null)
            {
                this.StopServer();
            }
        }
    }
}
