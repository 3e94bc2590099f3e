/*
 * Tests account login and the network layer in two ways. Some tests drive the game as a child
 * process through Run against the in-process server. Others call NetSocket, NetUtils, NetManager
 * and MsgConnectEx directly, reaching a NetSocket through a loopback TcpListener bound to port 0
 * so the system picks a free port. The direct tests share static state such as World.socket and
 * PlayerPrefs. That is safe only because the harness turns off parallel test runs for this
 * assembly; some tests also reset the statics they set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Com.Net;
using UnityEngine;
using Xunit;

public class AccountTests
{
    [Fact]
    public void LogsInThenShowsProfileAndSecondStartKeepsAccount()
    {
        using (Run run = new Run())
        {
            run.Start();
            // Screen is read only after the login request went out and the UDP reply came back in.
            run.Expect("Send Game Login idAccount");
            run.Expect("UDP recv MsgSocket");
            string screen = run.Screen();
            Assert.DoesNotContain("WaitingView", screen);
            Assert.Contains("lblAccount [label] guest10001", screen);
            Assert.Contains("lblLevel [label] 等级：1", screen);
            // Quit sends quit, closes stdin and returns the exit code; it fails the test if the
            // process is still running after 20 seconds.
            Assert.Equal(0, run.Quit());

            // Start with no data argument reuses the same DataDir, so this second game reads what
            // the first one saved. Only the UDP line is awaited here, and the account label must
            // still show the same guest name.
            run.Start();
            run.Expect("UDP recv MsgSocket");
            Assert.Contains("lblAccount [label] guest10001", run.Screen());
        }
    }

    [Fact]
    public void ClosedPortShowsNotice()
    {
        // Binding to port 0 and stopping at once leaves a port that was free a moment ago and now
        // has no listener.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // The list's only zone points at that closed port, so the game's connect has nothing to
        // reach.
        using (Run run = new Run(Run.ServerList(port, "一区", 1)))
        {
            run.Start();
            run.Expect("NetLinkFail");
            run.Send("wait 0.5");
            Assert.Contains("无法连接到服务器", run.Screen());
        }
    }

    /// <summary>
    /// Builds a packet as these tests expect it on the wire: a ushort of the whole length including
    /// the 4 header bytes, a ushort command, then the body, all in BitConverter's host byte order.
    /// For example, a 4-byte body gives a length of 8, then the command, then those 4 bytes.
    /// </summary>
    static NetData Packet(int cmd, byte[] body)
    {
        byte[] packet = new byte[body.Length + 4];
        BitConverter.GetBytes((ushort)packet.Length).CopyTo(packet, 0);
        BitConverter.GetBytes((ushort)cmd).CopyTo(packet, 2);
        body.CopyTo(packet, 4);
        return new NetData(packet);
    }

    [Fact]
    public void FramingSplitAndJoinedPackets()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        List<string> got = new List<string>();
        NetSocket socket = new NetSocket();
        socket.SetStatusListener((s, r) => { });
        // Each packet is recorded as "cmd:first int of the body". The lock guards the list, which
        // the test thread polls while the listener adds to it.
        socket.SetDataListenner(d => { lock (got) got.Add(d.cmd + ":" + NetUtils.ReadInt(d.GetMemoryStream())); });
        socket.StartConnect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            NetworkStream stream = peer.GetStream();
            byte[] one = Bytes(Packet(500, BitConverter.GetBytes(7)));
            byte[] two = Bytes(Packet(501, BitConverter.GetBytes(8)));
            // The first write stops after 3 bytes, in the middle of the header, and the sleep lets
            // that fragment arrive alone. The second write carries the rest of packet one joined
            // to all of packet two, so the reader must both reassemble and split.
            stream.Write(one, 0, 3);
            stream.Flush();
            Thread.Sleep(100);
            byte[] rest = new byte[one.Length - 3 + two.Length];
            Array.Copy(one, 3, rest, 0, one.Length - 3);
            two.CopyTo(rest, one.Length - 3);
            stream.Write(rest, 0, rest.Length);
            // Polls for up to 50 × 20 ms = 1 second for both packets.
            for (int i = 0; i < 50 && got.Count < 2; i++) Thread.Sleep(20);
        }
        socket.Close();
        listener.Stop();
        Assert.Equal(new[] { "500:7", "501:8" }, got);
    }

    [Fact]
    public void WritesKeepTheWireLayout()
    {
        // -2 is FFFFFFFE in two's complement. Keeping its low three bytes, lowest first, gives FE
        // FF FF.
        Assert.Equal(new byte[] { 0xFE, 0xFF, 0xFF }, NetUtils.Number2Bytes(-2, 3));
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        World.socket = new NetSocket();
        World.socket.StartConnect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            // Waits up to 1 second for the connection before sending.
            for (int i = 0; i < 50 && !World.socket.IsConnected(); i++) Thread.Sleep(20);
            MsgAccountInfo.Send_AccountInfo(1, 2, 30, "hi");
            byte[] head = new byte[2];
            peer.GetStream().Read(head, 0, 2);
            // 4 + 20 + 4 × 64 + 255 = 535. The expected length does not depend on the
            // two-character string "hi" that was passed.
            Assert.Equal(4 + 20 + 4 * 64 + 255, BitConverter.ToUInt16(head, 0));
        }
        World.socket.Close();
        listener.Stop();
    }

    static byte[] Bytes(NetData data)
    {
        return data.GetMemoryStream().ToArray();
    }

    [Fact]
    public void NetManagerDispatchesByTableAndSkipsUnknown()
    {
        List<string> got = new List<string>();
        NetManager.Instance.AddCmd(60001, d => got.Add("tcp"));
        NetManager.Instance.AddCmdUDP(60001, d => got.Add("udp"));
        NetManager.Instance.ReceiveNetData(Packet(60001, new byte[0]));
        NetManager.Instance.ReceiveNetData(Packet(60002, new byte[0]));
        NetManager.Instance.ReceiveNetDataUDP(Packet(60001, new byte[0]));
        NetManager.Instance.ReceiveNetData(Packet(60001, new byte[0]));
        // got is read only after HandleSocket. The expected list keeps arrival order across the
        // TCP and UDP tables and has nothing for 60002, which has no handler.
        NetManager.Instance.HandleSocket();
        Assert.Equal(new[] { "tcp", "udp", "tcp" }, got);
    }

    static NetData ConnectEx(uint idAccount, uint authen, string info, string account)
    {
        // The body holds idAccount, authen, a uint fixed at 1, then the info and account strings,
        // sent as command 1003.
        MemoryStream body = new MemoryStream();
        NetUtils.WriteUInt(body, idAccount);
        NetUtils.WriteUInt(body, authen);
        NetUtils.WriteUInt(body, 1);
        NetUtils.WriteString(body, info);
        NetUtils.WriteString(body, account);
        return Packet(1003, body.ToArray());
    }

    [Fact]
    public void ConnectExBranches()
    {
        World.socket = new NetSocket();
        string key = LoginView.Instance.GetUserAccountKey();
        // With idAccount 0 and an empty saved account, the handler stores "guest" as the account
        // and some non-empty password.
        PlayerPrefs.SetString(key, "");
        MsgConnectEx.Get_MsgConnectEx(ConnectEx(0, 0, "密码错误", ""));
        Assert.Equal("guest", PlayerPrefs.GetString(key));
        Assert.NotEmpty(PlayerPrefs.GetString(LoginView.Instance.GetUserAccountPWKey()));

        // On the same failed reply, an account that is already saved stays as it is.
        PlayerPrefs.SetString(key, "ann");
        MsgConnectEx.Get_MsgConnectEx(ConnectEx(0, 0, "密码错误", ""));
        Assert.Equal("ann", PlayerPrefs.GetString(key));

        // A non-zero idAccount is handled as success: login state becomes 1, the reply's account
        // is saved, and info becomes the socket's ip.
        MsgConnectEx.Get_MsgConnectEx(ConnectEx(5, 77, "127.0.0.1", "bob"));
        Assert.Equal(1, World.AccountLoginState);
        Assert.Equal("bob", PlayerPrefs.GetString(key));
        Assert.Equal("127.0.0.1", World.socket.ip);
        // Resets the static socket and login state so later tests start from the same point.
        World.socket.Close();
        World.AccountLoginState = 0;
    }
}
