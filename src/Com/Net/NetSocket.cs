/*
 * Keeps one TCP connection and one UDP channel to a server, connecting and reading on background
 * threads and handing statuses and packets to the listeners set by the owner. Every Close,
 * StartConnect and Reconnect increments linkId under the sync lock, and each connection thread
 * carries the id it was started with. Report and the packet hand-off compare that id with linkId
 * inside the lock, so a thread from an earlier link drops out without reporting. Link connects,
 * retrying until a deadline when reconnecting, and then becomes the reader through Read, which
 * frames the TCP byte stream by the 4-byte header; ReadUDP takes each datagram as one packet and
 * is tied to its UdpClient instead of linkId. Sends run on the caller's thread and are dropped
 * when there is no link.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Com.Net
{
    public delegate void NetStatusListener(NetStatus status, bool isReconnect);
    public delegate void NetDataListener(NetData data);

    /// <summary>
    /// 与服务器的 TCP 连接和 UDP 通道. 包: ushort 长度(整个包, 含包头), ushort 消息号, 消息体, 小端.
    /// 连接和读取在后台线程, 状态和包交给监听者 (NetManager 排队, 主线程每帧处理).
    /// 每次连接或关闭 linkId 加一, 旧线程之后不再报告任何东西.
    /// </summary>
    public class NetSocket
    {
        /// <summary>
        /// Two bytes of total length plus two bytes of message id; it is also the smallest valid
        /// packet length, so Read and ReadUDP reject anything shorter.
        /// </summary>
        public const int HEAD_SIZE = 4;

        /// <summary>
        /// 最后连接的地址 (转到游戏服后是游戏服的)
        /// </summary>
        public string ip;

        // UDP 统计 (FPS 显示): 上一帧处理的包数, 收到的包, 收到的坏包, 发出的包, 没能发出的包
        public int msgReceCountUDPPF;
        /// <summary>
        /// These counters are incremented with Interlocked from the UDP reader thread and from
        /// SendUDP callers; msgReceCountUDPPF is not touched in this class.
        /// </summary>
        public int msgReceCountUDP;
        public int msgReceErrorCountUDP;
        public int msgSendCountUDP;
        public int msgAbandonCountUDP;

        private NetStatusListener statusListener;
        private NetDataListener dataListener;
        private NetDataListener dataListenerUDP;

        /// <summary>
        /// Guards linkId, the tcp and udp replacements and every listener call, so listeners are
        /// invoked while it is held and never run concurrently with one another.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Link generation: a thread whose captured id differs from this value has been superseded
        /// and must stop without reporting.
        /// </summary>
        private int linkId;
        /// <summary>
        /// Volatile because Send and SendUDP read these fields without taking the lock.
        /// </summary>
        private volatile Socket tcp;
        private volatile bool connected;
        private volatile UdpClient udp;

        // Reconnect 回到的服务器: 最后一次非转接连接的地址 (账号服)
        private string firstIp;
        private int firstPort;
        // 这一轮登录是否由 Reconnect 开始 (转到游戏服的连接沿用)
        private bool isReconnect;

        /// <summary>
        /// A monotonic clock for the reconnect window, so wall-clock changes do not move the
        /// deadline.
        /// </summary>
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public void SetStatusListener(NetStatusListener listener)
        {
            statusListener = listener;
        }

        public void SetDataListenner(NetDataListener listener)
        {
            dataListener = listener;
        }

        public void SetDataListennerUDP(NetDataListener listener)
        {
            dataListenerUDP = listener;
        }

        /// <summary>
        /// 在后台线程连接, 立即返回; 结果以 LinkOk / LinkFail / LinkTimeout 报告.
        /// isTransfer: 登录中从账号服转到游戏服, Reconnect 仍回到之前的服务器.
        /// </summary>
        public void StartConnect(string ip, int port, bool isTransfer = false, float timeout = 5f)
        {
            int id;
            bool reconnect;
            lock (sync)
            {
                // Closing first increments linkId, so threads of the previous link fail their id
                // checks from here on.
                CloseLinks();
                this.ip = ip;
                // Only a fresh connection becomes the Reconnect target; a transfer keeps the old
                // target and the isReconnect flag, so a login that began with Reconnect still
                // reports true after moving to the game server.
                if (!isTransfer)
                {
                    firstIp = ip;
                    firstPort = port;
                    isReconnect = false;
                }
                id = linkId;
                reconnect = isReconnect;
                Report(id, NetStatus.Linking, reconnect);
            }
            // Passing windowEnd 0 means a single attempt; for example timeout 5f waits 5000 ms and
            // then reports LinkTimeout.
            StartThread(() => Link(id, ip, port, (int)(timeout * 1000), reconnect, 0));
        }

        /// <summary>
        /// 断线重连: 关掉当前连接, 从账号服重新登录. seconds 秒内连不上就隔 1 秒再试, 失败不报告;
        /// 到时放弃, 状态报 None (失败由 LoginControl 的倒计时提示). 连上报 LinkOk(isReconnect = true).
        /// </summary>
        public void Reconnect(int seconds)
        {
            int id;
            // 重新从账号服登录: LoginControl.NetLinkOk 按状态 0 发帐号
            World.AccountLoginState = 0;
            lock (sync)
            {
                CloseLinks();
                ip = firstIp;
                isReconnect = true;
                id = linkId;
                Report(id, NetStatus.Linking, true);
            }
            // For example seconds = 10 at clock 3000 gives windowEnd 13000; every attempt then
            // waits up to that deadline, so the seconds * 1000 timeout handed to Link is not used.
            long windowEnd = clock.ElapsedMilliseconds + seconds * 1000L;
            // Captured as locals, so the thread uses the values read here even if a later
            // StartConnect changes the fields.
            string host = firstIp;
            int port = firstPort;
            StartThread(() => Link(id, host, port, seconds * 1000, true, windowEnd));
        }

        /// <summary>
        /// 关闭 TCP 和 UDP, 正在进行的连接或重连一并取消, 之后报告状态 None (不会再报告断开).
        /// endLogin: 同时结束这一轮登录 (忘掉 Reconnect 要回到的服务器和重连标记);
        /// false 用于登录中途 (收到 1003 后转到游戏服) 和退出.
        /// </summary>
        public void Close(bool endLogin = true)
        {
            lock (sync)
            {
                // CloseLinks has already moved linkId on, so the None below passes Report's check,
                // while the old reader's LinkFail is dropped.
                CloseLinks();
                if (endLogin)
                {
                    firstIp = null;
                    isReconnect = false;
                }
                Report(linkId, NetStatus.None, false);
            }
        }

        public bool IsConnected()
        {
            return connected;
        }

        public void Send(MemoryStream stream, short cmd)
        {
            // Copied to a local, so a Close on another thread cannot null the field between the
            // check and the send; a socket closed meanwhile surfaces as ObjectDisposedException.
            Socket s = tcp;
            if (s == null || !connected)
            {
                return;
            }
            try
            {
                s.Send(Pack(stream, cmd));
            }
            catch (SocketException)
            {
                // 断开由读线程报告
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// 打开到 ip:port 的 UDP 通道 (替换之前的), 在后台线程收包
        /// </summary>
        public void ConnectUDP(string ip, int port)
        {
            UdpClient u = new UdpClient();
            // Connect fixes the default destination, which SendUDP depends on by calling Send
            // without an endpoint.
            u.Connect(ip, port);
            lock (sync)
            {
                // The old channel is closed here and its reader thread exits when it sees that udp
                // no longer points at its client.
                CloseUDP();
                udp = u;
            }
            StartThread(() => ReadUDP(u));
        }

        /// <summary>
        /// 没有 UDP 通道或发送出错时丢弃, 记入 msgAbandonCountUDP
        /// </summary>
        public void SendUDP(MemoryStream stream, short cmd)
        {
            // Same local copy as in Send, so a concurrent ConnectUDP or Close cannot swap the
            // client mid-call.
            UdpClient u = udp;
            if (u == null)
            {
                Interlocked.Increment(ref msgAbandonCountUDP);
                return;
            }
            try
            {
                byte[] packet = Pack(stream, cmd);
                u.Send(packet, packet.Length);
                Interlocked.Increment(ref msgSendCountUDP);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                Interlocked.Increment(ref msgAbandonCountUDP);
            }
        }

        /// <summary>
        /// 包头 + 消息体 (流的全部内容)
        /// </summary>
        private static byte[] Pack(MemoryStream stream, short cmd)
        {
            byte[] body = stream.ToArray();
            int len = HEAD_SIZE + body.Length;
            byte[] packet = new byte[len];
            // Little-endian header: a 6-byte body with cmd 1001 gives len 10 and the bytes 0A 00
            // E9 03 followed by the body.
            packet[0] = (byte)len;
            packet[1] = (byte)(len >> 8);
            packet[2] = (byte)cmd;
            packet[3] = (byte)(cmd >> 8);
            Buffer.BlockCopy(body, 0, packet, HEAD_SIZE, body.Length);
            return packet;
        }

        private static void StartThread(ThreadStart start)
        {
            Thread thread = new Thread(start);
            // Background threads do not keep the process alive when the application exits.
            thread.IsBackground = true;
            thread.Start();
        }

        // 须在 lock(sync) 内调用
        private void CloseLinks()
        {
            // The id is incremented in the same locked section that closes the socket, so a thread
            // woken by the close always sees the new id.
            linkId++;
            connected = false;
            if (tcp != null)
            {
                // Closing the socket makes a pending connect or Receive on the old thread fail,
                // which is how those threads are interrupted.
                tcp.Close();
                tcp = null;
            }
            CloseUDP();
        }

        private void CloseUDP()
        {
            if (udp != null)
            {
                udp.Close();
                udp = null;
            }
        }

        private void Report(int id, NetStatus status, bool reconnect)
        {
            // Callers usually already hold sync; Monitor locks are reentrant, so taking it again
            // here is allowed.
            lock (sync)
            {
                if (id == linkId && statusListener != null)
                {
                    statusListener(status, reconnect);
                }
            }
        }

        /// <summary>
        /// 连接线程: 连接 (重连时在 windowEnd 前反复尝试), 然后读到断开为止
        /// </summary>
        private void Link(int id, string host, int port, int timeoutMs, bool reconnect, long windowEnd)
        {
            Socket s;
            while (true)
            {
                // A new socket for each attempt, since a failed attempt's socket is closed below.
                s = new Socket(SocketType.Stream, ProtocolType.Tcp);
                lock (sync)
                {
                    if (id != linkId)
                    {
                        s.Close();
                        return;
                    }
                    // Close 关掉它即可中断连接
                    tcp = s;
                }
                int waitMs = timeoutMs;
                if (windowEnd > 0)
                {
                    // Each reconnect attempt waits for the rest of the window, at least 1 ms; with
                    // windowEnd 13000 at clock 12500 it waits 500 ms.
                    waitMs = (int)Math.Max(1, windowEnd - clock.ElapsedMilliseconds);
                }
                NetStatus result;
                try
                {
                    // Wait returns false on timeout and throws when the connect fails, which gives
                    // LinkFail; a Close during the wait also throws here, and the id check below
                    // then exits silently.
                    result = s.ConnectAsync(host, port).Wait(waitMs) ? NetStatus.LinkOk : NetStatus.LinkTimeout;
                }
                catch (Exception)
                {
                    result = NetStatus.LinkFail;
                }
                lock (sync)
                {
                    // A Close or new connect during the attempt wins: the socket is discarded and
                    // nothing is reported.
                    if (id != linkId)
                    {
                        s.Close();
                        return;
                    }
                    if (result == NetStatus.LinkOk)
                    {
                        connected = true;
                        Report(id, NetStatus.LinkOk, reconnect);
                        break;
                    }
                    s.Close();
                    tcp = null;
                    // With no window, the single attempt's result is the final report.
                    if (windowEnd == 0)
                    {
                        Report(id, result, reconnect);
                        return;
                    }
                    // Retry only if the next attempt, which starts after the 1-second sleep, would
                    // still begin inside the window; with windowEnd 13000 at clock 12200, 13200 >=
                    // 13000, so the attempt is abandoned with None.
                    if (clock.ElapsedMilliseconds + 1000 >= windowEnd)
                    {
                        Report(id, NetStatus.None, reconnect);
                        return;
                    }
                }
                // Sleeping outside the lock keeps Close and StartConnect from waiting on this
                // thread.
                Thread.Sleep(1000);
            }
            // The same thread goes on as the reader for the connection it made.
            Read(id, s, reconnect);
        }

        /// <summary>
        /// 读线程: 按包头长度拼包 (一个包可能分几次到, 一次也可能到几个包)
        /// </summary>
        private void Read(int id, Socket s, bool reconnect)
        {
            // 包长不超过 65535, 缓冲满时其中必有完整的包
            byte[] buf = new byte[65536];
            // Number of received bytes currently held at the start of buf.
            int count = 0;
            try
            {
                while (true)
                {
                    // Receives into the free tail after the held bytes; 0 means the server closed
                    // the connection.
                    int n = s.Receive(buf, count, buf.Length - count, SocketFlags.None);
                    if (n <= 0)
                    {
                        break;
                    }
                    count += n;
                    int used = 0;
                    while (count - used >= HEAD_SIZE)
                    {
                        // Length from the first two header bytes, little-endian: 0A 00 gives 10.
                        int len = buf[used] | (buf[used + 1] << 8);
                        // A length below the header size would never move used forward, so the
                        // stream is treated as broken and the connection ends with LinkFail.
                        if (len < HEAD_SIZE)
                        {
                            throw new InvalidDataException("bad packet length " + len);
                        }
                        if (count - used < len)
                        {
                            break;
                        }
                        byte[] packet = new byte[len];
                        Buffer.BlockCopy(buf, used, packet, 0, len);
                        used += len;
                        lock (sync)
                        {
                            // A superseded link returns without closing the socket, since
                            // CloseLinks has already closed it.
                            if (id != linkId)
                            {
                                return;
                            }
                            if (dataListener != null)
                            {
                                dataListener(new NetData(packet));
                            }
                        }
                    }
                    if (used > 0)
                    {
                        // Moves the leftover partial packet to the front; with count 15 and used
                        // 10, 5 bytes move and count becomes 5.
                        Buffer.BlockCopy(buf, used, buf, 0, count - used);
                        count -= used;
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidDataException)
            {
            }
            lock (sync)
            {
                // Only the current link clears the connection state and reports the drop; a
                // superseded reader leaves everything to the newer link.
                if (id != linkId)
                {
                    return;
                }
                connected = false;
                s.Close();
                tcp = null;
                Report(id, NetStatus.LinkFail, reconnect);
            }
        }

        /// <summary>
        /// UDP 读线程: 一个数据报一个包, 长度不符的记入 msgReceErrorCountUDP
        /// </summary>
        private void ReadUDP(UdpClient u)
        {
            IPEndPoint from = null;
            while (true)
            {
                byte[] d;
                try
                {
                    // Blocks until a datagram arrives; from is filled with the sender's endpoint.
                    d = u.Receive(ref from);
                }
                catch (SocketException)
                {
                    lock (sync)
                    {
                        // A SocketException after the client was replaced or closed means this
                        // reader is finished; on the current client it is counted and reading goes
                        // on.
                        if (udp != u)
                        {
                            return;
                        }
                    }
                    // 例如对端端口未开 (ICMP 不可达)
                    Interlocked.Increment(ref msgReceErrorCountUDP);
                    continue;
                }
                catch (Exception)
                {
                    // 通道已关闭: ObjectDisposedException, 或 Close 与 Receive 同时发生时 UdpClient 里的 NullReferenceException
                    return;
                }
                // A datagram is valid only when its header length equals the datagram size, so a
                // 12-byte datagram must begin with 0C 00.
                if (d.Length < HEAD_SIZE || (d[0] | (d[1] << 8)) != d.Length)
                {
                    Interlocked.Increment(ref msgReceErrorCountUDP);
                    continue;
                }
                lock (sync)
                {
                    // Checked under the lock so no packet is delivered after ConnectUDP or Close
                    // has replaced this client.
                    if (udp != u)
                    {
                        return;
                    }
                    Interlocked.Increment(ref msgReceCountUDP);
                    if (dataListenerUDP != null)
                    {
                        dataListenerUDP(new NetData(d));
                    }
                }
            }
        }
    }
}
