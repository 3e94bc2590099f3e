/*
 * Tests death, revive, leaving a match, notices and the end-of-match rank screen in two ways. Some
 * tests run a game process whose server is driven through Server. Others call the rank tiers and
 * the notify handler in process against the shared singleton views. xUnit makes a new instance for
 * each test and calls Dispose after it, so the firstTimer initializer and Dispose bracket every
 * test: views are closed, the rank is reset and the timers added meanwhile are deleted.
 */
using System;
using System.IO;
using System.Text;
using Com.Net;
using UnityEngine;
using Xunit;

public class DeathEndTests : IDisposable
{
    [Fact]
    public void KillReviveLeaveNoticeAndEnd()
    {
        using (Run run = new Run())
        {
            run.Start();
            run.Expect("UDP recv MsgSocket");
            // Enter types the name, clicks btnStart and waits 2 seconds in game.
            run.Enter("Ann");
            // The kill opens ReliveView, showing the killer's name and a five-second count on
            // BtnOk.
            Server(run, "kill Ann Bob");
            string screen = run.Screen().Replace("\r", "");
            Assert.Contains("LblText [label] 你被Bob吃掉了", screen);
            Assert.Contains("BtnOk\n      label [label] 复活(5)", screen);
            run.Send("click BtnOk");
            run.Send("wait 0.5");
            Assert.DoesNotContain("ReliveView", run.Screen());
            // After reviving, the player is expected back at x 10, y 24.
            run.Send("world");
            Assert.Contains("Myself_1000002 pos (10.00, 24.00", run.Expect("[world] end"));

            Server(run, "kill Ann Bob");
            // Without a click the count runs on: it reads 4 after 1.2 seconds, and after about 5.2
            // seconds in all the view has closed by itself.
            run.Send("wait 1.2");
            Assert.Contains("复活(4)", run.Screen());
            run.Send("wait 4");
            Assert.DoesNotContain("ReliveView", run.Screen());

            Server(run, "kill Ann Bob");
            // BtnHall leaves the match for LoginView.
            run.Send("click BtnHall");
            screen = run.Screen();
            Assert.Contains("LoginView", screen);
            Assert.DoesNotContain("MainView", screen);

            run.Enter("Ann");
            Server(run, "notice hello");
            Assert.Contains("LblMiddleText [label] hello", run.Screen());
            // end opens RankView, whose count starts at 10 and reads 8 after 2.2 seconds; by then
            // the notice text is gone.
            Server(run, "end");
            screen = run.Screen();
            Assert.Contains("LblTitle [label] 恭喜你获得了冠军！", screen);
            Assert.Contains("LblRank [label] 第1名", screen);
            Assert.Contains("LblTime [label] 10", screen);
            run.Send("wait 2.2");
            screen = run.Screen();
            Assert.Contains("LblTime [label] 8", screen);
            Assert.DoesNotContain("hello", screen);
            // Clicking the background closes the rank screen and returns to login.
            run.Send("click BG");
            screen = run.Screen();
            Assert.Contains("LoginView", screen);
            Assert.DoesNotContain("RankView", screen);
        }
    }


    // Runs a server console command once the game has read every command sent so far.
    static void Server(Run run, string command)
    {
        // Screen blocks until the game answers, which shows it has read every earlier command. The
        // server command therefore can't overtake them, and the wait then gives the game time to
        // act on it.
        run.Screen();
        run.server.Command(command);
        run.Send("wait 0.3");
    }

    // In-process: the timers the views start here are deleted afterwards.
    readonly uint firstTimer = TimerHeap.AddTimer(0, 0, () => { });

    /// <summary>
    /// Deletes every timer id from firstTimer up to a fresh id. This catches each timer the test
    /// started only if AddTimer hands out ids in rising order; the two placeholder timers fall
    /// inside the range too.
    /// </summary>
    public void Dispose()
    {
        RankView.Instance.CloseView();
        ReliveView.Instance.CloseView();
        UserInfoView.Instance.CloseView();
        RankModel.Instance.myRankVo = new RankData();
        uint last = TimerHeap.AddTimer(0, 0, () => { });
        for (uint id = firstTimer; id <= last; id++)
        {
            TimerHeap.DelTimer(id);
        }
    }

    static string Text(BaseView<RankView> view, string name)
    {
        return view.transform.Find(name).GetComponent<UILabel>().text;
    }

    [Fact]
    public void RankTiers()
    {
        // Language entry 220001 serves as a check that the data tables are loaded; LoadAll runs
        // only when it is missing.
        if (Com.Data.TData<Com.Data.TLanguage>.GetData(220001) == null)
        {
            Com.Data.TData.LoadAll();
        }
        GameObject mainui = ViewTree.mainui;
        // RankView is built under a throwaway mainui, and the finally block destroys it and
        // restores the real one even when an assertion fails.
        ViewTree.mainui = new GameObject("DeathEndTestsMain");
        try
        {
            string[] seen = new string[7];
            // Traced from the expected strings: rank 1 gives the champion title, 2–3 rankbg1, 4–10
            // rankbg2, 11–20 rankbg3, and 21 or more, or 0, gives rankbg4. Ranks 11 and above
            // share one title, and so does 0.
            uint[] ranks = { 1, 3, 4, 10, 11, 21, 0 };
            for (int i = 0; i < ranks.Length; i++)
            {
                RankModel.Instance.myRankVo = new RankData { rank = ranks[i] };
                RankView.Instance.UpdateMyRank();
                seen[i] = Text(RankView.Instance, "LblTitle") + " " + Text(RankView.Instance, "LblRank") + " "
                    + RankView.Instance.transform.Find("ImgBg").GetComponent<UISprite>().spriteName;
            }
            Assert.Equal(new[] {
                "恭喜你获得了冠军！ 第1名 rankbg1", "表现出色，名列前茅！ 第3名 rankbg1",
                "成绩不错，再接再厉！ 第4名 rankbg2", "成绩不错，再接再厉！ 第10名 rankbg2",
                "胜败乃兵家常事，下次加油！ 第11名 rankbg3", "胜败乃兵家常事，下次加油！ 第21名 rankbg4",
                "胜败乃兵家常事，下次加油！ 第0名 rankbg4" }, seen);
            // UpdateMyRank leaves the main UI root inactive.
            Assert.False(ViewTree.mainui.activeSelf);
        }
        finally
        {
            UnityEngine.Object.Destroy(ViewTree.mainui);
            ViewTree.mainui = mainui;
        }
    }

    // 1313: byte action (top bit = failed), byte, ushort, uint, string(64) text.
    static void Notify(int action, string text)
    {
        // Four zero bytes come first, in the place where Packet puts length and command. Then come
        // the action, a zero byte, a zero ushort and a zero uint, and finally the text padded with
        // NUL to 64 characters before UTF-8 encoding.
        MemoryStream body = new MemoryStream();
        BinaryWriter w = new BinaryWriter(body);
        w.Write(0u);
        w.Write((byte)action);
        w.Write((byte)0);
        w.Write((ushort)0);
        w.Write(0u);
        w.Write(Encoding.UTF8.GetBytes(text.PadRight(64, '\0')));
        // MsgNotify is looked up by name in the assembly that holds SceneManager, and its static
        // Get_MsgNotify is invoked on the built packet.
        typeof(SceneManager).Assembly.GetType("Com.Net.MsgNotify").GetMethod("Get_MsgNotify")
            .Invoke(null, new object[] { new NetData(body.ToArray()) });
    }

    static UILabel Label(Transform view, string name)
    {
        // Searches inactive children too and returns the first label with that name, or null.
        foreach (UILabel l in view.GetComponentsInChildren<UILabel>(true))
        {
            if (l.name == name)
            {
                return l;
            }
        }
        return null;
    }

    [Fact]
    public void NotifyDispatchesByActionAndFailedFlag()
    {
        if (Com.Data.TData<Com.Data.TLanguage>.GetData(230602) == null)
        {
            Com.Data.TData.LoadAll();
        }
        // Action 100 puts the text in the notice view's middle label.
        Notify(100, "hello");
        Assert.Equal("hello", Label(NotifyView.Instance.transform, "LblMiddleText").text);

        // Action 1 opens ReliveView only while RankView is not open, and builds its text from the
        // name.
        RankView.Instance.isOpened = true;
        Notify(1, "Bob");
        Assert.False(ReliveView.Instance.isOpened);
        RankView.Instance.isOpened = false;
        Notify(1, "Bob");
        Assert.True(ReliveView.Instance.isOpened);
        Assert.Equal("你被Bob吃掉了", Label(ReliveView.Instance.transform, "LblText").text);

        LoginModel.Instance.userAccountInfo = null;
        UserInfoView.Instance.OpenView();
        UserInfoView.Instance.UpdateInfo(new AccountInfo { strUserName = "Ann", usAge = 18 });
        Label(UserInfoView.Instance.transform, "lblcname").text = "Zed";
        // With the top bit set (101 | 128 = 229), the rename counts as failed: the shown user name
        // stays "Ann" and the text goes to the notice. Without the bit, the name typed in lblcname
        // becomes the user name.
        Notify(101 | 128, "名字已被使用");
        Assert.Equal("Ann", Label(UserInfoView.Instance.transform, "lblUserName").text);
        Assert.Equal("名字已被使用", Label(NotifyView.Instance.transform, "LblMiddleText").text);
        Label(UserInfoView.Instance.transform, "lblcname").text = "Zed";
        Notify(101, "修改成功");
        Assert.Equal("Zed", Label(UserInfoView.Instance.transform, "lblUserName").text);
    }
}
