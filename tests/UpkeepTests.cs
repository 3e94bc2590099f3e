/*
 * Tests keep-alive behaviour: heartbeat delay, echo ping, the debug overlay, reconnecting after
 * the server drops, and the quit and error dialogs. The full Run test controls the server by
 * command and polls the screen with WaitScreen. The in-process tests reach private LoginModel,
 * MsgEcho and LoginControl members through reflection. The reconnect test saves every global it
 * touches and restores it in finally. TickUntil ticks TimerHeap by hand to drive the reconnect
 * countdown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Com.Data;
using Com.Net;
using UnityEngine;
using Xunit;

public class UpkeepTests
{
    [Fact]
    public void PingReconnectDebugOverlayAndQuitDialogs()
    {
        using (Run run = new Run())
        {
            // The settings text is edited to turn on debug mode and to shorten the reconnect time
            // from 10 to 5 seconds.
            run.Start("Android", settings: cfg => cfg.Replace("\"isDebug\": 0", "\"isDebug\": 1")
                .Replace("\"netTryConnectTime\": 10", "\"netTryConnectTime\": 5"));
            run.Expect("UDP recv MsgSocket");
            run.Send("click btnStart");
            run.Expect("Load Map");
            run.Send("wait 2.5");
            // The overlay stays hidden until the chat command opens it.
            Assert.DoesNotContain("LblFps", run.Screen());
            run.Send("click BtnChat");
            run.Send("type InputChat #open_debug");
            run.Send("click BtnChat");
            string screen = run.Screen();
            // The delay label has to hold a positive number of milliseconds.
            Assert.True(int.Parse(Run.Between(screen, "lblDelay [label] [85E75E]", "ms")) > 0, screen);
            string fps = Run.Between(screen, "LblFps [label] ", "\n");
            foreach (string line in new[] { "帧数：", "光点：", "孢子：", "角色：1", "ping：", "报错：0" })
            {
                Assert.Contains(line, fps);
            }
            // The average frame time in the overlay has to be positive.
            Assert.True(int.Parse(Run.Between(fps, "avg ", " ms")) > 0, fps);

            run.server.Command("stop");
            // Stopping and dropping the server starts the reconnect countdown, which shows 4 of
            // the 5 seconds left.
            run.server.Command("drop");
            WaitScreen(run, "网络已断开，正在帮您重连中");
            WaitScreen(run, "正在尝试重连中...剩余 4 秒");
            // Starting the server again lets the retry succeed, and the overlay counts one role
            // again.
            run.server.Command("start");
            WaitScreen(run, "重连成功");
            WaitScreen(run, "角色：1");

            run.server.Command("stop");
            run.server.Command("drop");
            // A second drop with the server kept stopped runs the countdown out and ends in the
            // fail dialog within 10 s.
            WaitScreen(run, "重连失败，返回登录界面重新进入", 10);
            run.Send("click btnSure");
            WaitScreen(run, "btnStart");

            run.Send("key Escape");
            WaitScreen(run, "是否要退出游戏？");
            run.Send("click btnCancel");
            // 101 battery messages with the bad argument x bring up the dialog that asks to log in
            // again.
            for (int i = 0; i < 101; i++)
            {
                run.Send("message Main Batterychanged x");
            }
            WaitScreen(run, "异常有点多，重新登录游戏吧");
        }
    }

    [Fact]
    public void DelayFollowsTicksAndAveragesWithoutExtremes()
    {
        LoginModel model = new LoginModel();
        FieldInfo sent = typeof(LoginModel).GetField("lastSendTime", BindingFlags.NonPublic | BindingFlags.Instance);
        // Replies of 80, 100, 120 and 300 ms; the extra 0.5 ms keeps each measured value from
        // falling below its target.
        foreach (float ms in new[] { 80f, 100f, 120f, 300f })
        {
            model.SendHeartbeat();
            sent.SetValue(model, Time.realtimeSinceStartup - (ms + 0.5f) / 1000f);
            model.ReceHeartbeat();
        }
        // The last reply sets delay to 300. The average drops the extremes 80 and 300: (100 + 120)
        // / 2 = 110.
        Assert.InRange(model.delay, 300u, 302u);
        Assert.InRange(model.avgDelay, 110u, 112u);
        uint avg = model.avgDelay;

        // An unanswered tick makes the delay grow; a reply of 2 s or more is kept out of the average.
        model.SendHeartbeat();
        sent.SetValue(model, Time.realtimeSinceStartup - 2.5f);
        // A second send while the first is still unanswered raises delay to the time since the
        // first, about 2500 ms.
        model.SendHeartbeat();
        Assert.InRange(model.delay, 2500u, 2510u);
        model.ReceHeartbeat();
        Assert.InRange(model.delay, 2500u, 2510u);
        // The 2.5 s reply is kept out of the average, which stays at 110.
        Assert.Equal(avg, model.avgDelay);
    }

    [Fact]
    public void PingIsTheRoundedUpAverageOfTheLastSixEchoes()
    {
        Type echo = typeof(LoginModel).Assembly.GetType("Com.Net.MsgEcho");
        // pingList is static and shared, so it is copied here and restored in finally.
        List<int> pings = (List<int>)echo.GetField("pingList").GetValue(null);
        Func<int> ping = () => (int)echo.GetMethod("Get_Ping").Invoke(null, null);
        List<int> before = new List<int>(pings);
        try
        {
            pings.Clear();
            // An empty list gives 0, and 10 and 11 average to 10.5, rounded up to 11.
            Assert.Equal(0, ping());
            pings.AddRange(new[] { 10, 11 });
            Assert.Equal(11, ping());
            for (int i = 0; i < 6; i++)
            {
                // the echo of a packet sent 40 ms ago: int send time, low 28 bits of UTC ms
                int time = (int)((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds - 40 & 0xfffffff);
                // A ushort 8, the echo id followed by a zero byte, then the send time, low byte
                // first.
                byte[] packet = { 8, 0, MsgIDs.MSG_ECHO, 0, (byte)time, (byte)(time >> 8), (byte)(time >> 16), (byte)(time >> 24) };
                echo.GetMethod("Get_MsgEcho_UDP").Invoke(null, new object[] { new NetData(packet) });
            }
            // Six echoes push out the two seeded entries, leaving only the last six.
            Assert.Equal(6, pings.Count);
            // Each echo measures about 40 ms, with room allowed for timing.
            Assert.InRange(ping(), 40, 60);
        }
        finally
        {
            pings.Clear();
            pings.AddRange(before);
        }
    }

    [Fact]
    public void ReconnectCountDownEndsInFailDialogAndStopsRetrying()
    {
        TWorldConfig cfg = World.cfg;
        NetSocket socket = World.socket;
        int state = World.AccountLoginState;
        bool login = LoadingView.Instance.isLogin;
        ControlStick stick = ControlStick.Instance;
        GameObject go = new GameObject("UpkeepTests");
        // NetTryReconnect is private, so it is called through reflection.
        MethodInfo tryReconnect = typeof(LoginControl).GetMethod("NetTryReconnect", BindingFlags.NonPublic | BindingFlags.Instance);
        try
        {
            // A 2-second retry time keeps the countdown short.
            World.cfg = new TWorldConfig { netTryConnectTime = 2 };
            World.socket = new NetSocket();
            World.isLogout = false;
            LoadingView.Instance.isLogin = true;
            SceneManager.Instance.IsSceneLoaded = true;
            go.AddComponent<ControlStick>();
            tryReconnect.Invoke(LoginControl.Instance, null);
            // The countdown view opens with 1 second left, and the fail dialog follows once the
            // time runs out.
            Assert.Equal("正在尝试重连中...剩余 1 秒", TickUntil(ReConnectView.Instance, "lblText"));
            Assert.Equal("重连失败，返回登录界面重新进入", TickUntil(ConfirmView.Instance, "lblText"));
            // Failure closes the countdown view and sets isLogout.
            Assert.False(ReConnectView.Instance.isOpened);
            Assert.True(World.isLogout);

            // once ended, a later drop starts no reconnect
            World.AccountLoginState = 2;
            SceneManager.Instance.IsSceneLoaded = true;
            tryReconnect.Invoke(LoginControl.Instance, null);
            // AccountLoginState stays 2, so no new reconnect starts.
            Assert.Equal(2, World.AccountLoginState);
        }
        finally
        {
            // The globals are restored even when an assertion fails.
            World.socket.Close();
            ConfirmView.Instance.CloseView();
            NotifyView.Instance.CloseView();
            SceneManager.Instance.IsSceneLoaded = false;
            World.cfg = cfg;
            World.socket = socket;
            World.AccountLoginState = state;
            World.isLogout = false;
            LoadingView.Instance.isLogin = login;
            ControlStick.Instance = stick;
            UnityEngine.Object.Destroy(go);
        }
    }

    static string TickUntil(object view, string label)
    {
        DateTime end = DateTime.Now.AddSeconds(5);
        // Polls the public isOpened field every 20 ms, ticking TimerHeap each time, for up to 5 s.
        // The label is read from a private field even after a timeout, so a wait that times out
        // fails on the text comparison.
        while (!(bool)view.GetType().GetField("isOpened").GetValue(view) && DateTime.Now < end)
        {
            Thread.Sleep(20);
            TimerHeap.Tick();
        }
        return ((UILabel)view.GetType().GetField(label, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).text;
    }

    static void WaitScreen(Run run, string text, int seconds = 5)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        string screen = run.Screen();
        // Rereads the screen every 100 ms until the text appears or the time runs out; the
        // assertion message includes the last screen.
        while (!screen.Contains(text) && DateTime.Now < end)
        {
            Thread.Sleep(100);
            screen = run.Screen();
        }
        Assert.True(screen.Contains(text), "not on screen: " + text + "\n" + screen);
    }

}
