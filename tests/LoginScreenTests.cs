/*
 * Tests the login screen of a game process started through Run: the served zone list and picking a
 * zone, the notice when the list can't be fetched or reports an error, and the order of checks
 * behind btnStart. Each case builds its own Run, so the server, data folder and list are fresh
 * each time. Screens are compared after removing carriage returns because the expected strings use
 * bare line feeds.
 */
using System.Threading;
using Xunit;

public class LoginScreenTests
{
    [Fact]
    public void StartUpOpensLoginScreenWithServedServers()
    {
        using (Run run = new Run())
        {
            run.Start();
            run.Expect("UDP recv MsgSocket");
            string screen = run.Screen();
            // At start the zone list is closed and the default button shows the first zone.
            Assert.DoesNotContain(" ServerList\n", screen.Replace("\r", ""));
            Assert.Contains("btnServerList", screen);
            Assert.Contains("btnDefaultServer\n        label [label] 一区", screen.Replace("\r", ""));
            string name = Run.Between(screen, "inputName [input] ", "\n");
            Assert.NotEmpty(name.Trim());

            // btnRefresh replaces the name in inputName with a different one.
            run.Send("click btnRefresh");
            Assert.DoesNotContain("inputName [input] " + name + "\n", run.Screen());
            run.Send("click btnDefaultServer");
            // The default button opens the list with one button per served zone, numbered from 1.
            Assert.Contains(" ServerList\n      btnServer1\n        label [label] 一区\n      btnServer2\n        label [label] 二区", run.Screen().Replace("\r", ""));
            run.Send("click btnServer2");
            screen = run.Screen().Replace("\r", "");
            Assert.Contains("btnDefaultServer\n        label [label] 二区", screen);
            Assert.DoesNotContain(" ServerList\n", screen);
            Assert.Equal(0, run.Quit());
        }
    }

    [Fact]
    public void ServerListFailuresShowNotice()
    {
        // With no server running, the list fetch fails and the game logs an err line before
        // showing the notice.
        using (Run run = new Run(startServer: false))
        {
            run.Start();
            run.Expect("HttpGetUrl  err: ");
            Assert.Contains("获取服务器列表失败", run.Screen());
        }
        // A reply with code 0 counts as failure, and its error text is added to the notice.
        using (Run run = new Run("{\"code\":0,\"error\":\"closed\"}"))
        {
            run.Start();
            run.Expect("HttpGetUrl  error: closed");
            Assert.Contains("获取服务器列表失败, err:closed", run.Screen());
        }
    }

    [Fact]
    public void LoginChecksNameThenServerThenItsState()
    {
        using (Run run = new Run())
        {
            run.Start();
            run.Expect("UDP recv MsgSocket");
            // "type inputName" with no text leaves the name empty, which btnStart rejects before
            // any server check.
            run.Send("type inputName");
            run.Send("click btnStart");
            Assert.Contains("请输入角色名", run.Screen());
        }
        // An empty list, a state-2 zone and a state-3 zone give, in turn, the update notice, the
        // open_tips text and the update_tips text.
        string[] lists = { "[]", "[{\"server_id\":\"1\",\"server_name\":\"新区\",\"ip\":\"127.0.0.1\",\"port\":1,\"bgp_ip\":\"\",\"bgp_port\":1,\"state\":2}]",
            "[{\"server_id\":\"1\",\"server_name\":\"旧区\",\"ip\":\"127.0.0.1\",\"port\":1,\"bgp_ip\":\"\",\"bgp_port\":1,\"state\":3}]" };
        string[] notices = { "更新服务器信息", "新服公告内容", "维护公告内容" };
        for (int i = 0; i < lists.Length; i++)
        {
            using (Run run = new Run("{\"code\":1,\"open_tips\":\"新服公告内容\",\"update_tips\":\"维护公告内容\",\"server_list\":" + lists[i] + "}"))
            {
                run.Start();
                // Waits until the list is loaded before clicking btnStart.
                run.Expect("LoadServerList:");
                run.Send("wait 1");
                run.Send("click btnStart");
                Assert.Contains(notices[i], run.Screen());
            }
        }
    }

}
