/*
 * Tests the profile screen and nearby menus. One full client Run edits name, sign, age, gender and
 * avatar, visits the rank, group and settings views, then restarts on the same data directory to
 * see that the edits are kept. The other tests drive the UserInfoView singleton directly. Open
 * clears the cached own account and loads a sample profile, and Get finds view children by
 * GameObject name, including inactive ones. Each update method is checked on its failure path,
 * which restores the shown values, and on its success path.
 */
using Com.Net;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void ProfileEditsBestQQAndSettingsShow()
    {
        using (Run run = new Run())
        {
            string reason;
            // A server account gets a recorded weight of 12345 before the client starts, so the
            // best view later shows that account with 123.
            run.server.accounts.Login("Bob", "pw", out reason).record.NoteWeight(12345);
            run.Start();
            run.Expect("UDP recv MsgSocket");
            run.Send("click headContainer");
            run.Send("click GameInfoBtn");
            run.Send("wait 0.5");
            Assert.Contains("lblExp [label] 0/100", run.Screen());
            run.Send("click PlayerInfoBtn");
            run.Send("click Head");
            // The first name is one the server already holds, so that rename fails and the shown
            // name stays guest10002; the second rename succeeds.
            foreach (string name in new[] { "Bob", "Zed" })
            {
                run.Send("type nbackground " + name);
                run.Send("click ChgNameBtn");
                run.Send("click btnSure");
                run.Send("wait 0.5");
                if (name == "Bob")
                    Assert.Contains("lblcname [label] guest10002", run.Screen());
            }
            // The age is typed between select and unselect, because the view sends it only when
            // the field loses selection.
            foreach (string line in new[] { "type sbackground hello", "click ChgSignBtn", "select abackground", "wait 0.1",
                "type abackground 20", "unselect abackground", "click femaleCheckBox", "click head_3", "wait 0.5" })
                run.Send(line);
            string screen = run.Screen();
            Assert.Contains("lblAccount [label] Zed", screen);
            Assert.Contains("headContainer\n      headIcon [sprite] 3", screen.Replace("\r", ""));

            run.Send("click CloseBtn");
            run.Send("click btnRank");
            run.Send("wait 0.5");
            screen = run.Screen();
            Assert.Contains("lbltodaybest [label] Bob", screen);
            Assert.Contains("lblstorymass [label] 123", screen);
            run.Send("click BestView/CloseBtn");
            run.Send("click btnQQ");
            run.Send("click JionBtn");
            // Waits until the join button opens the group page served by the test server.
            run.Expect("[url] http://127.0.0.1:" + run.server.options.httpPort + "/qqgroup");
            run.Send("click QQView/CloseBtn");
            run.Send("click btnSet");
            run.Send("click AlphaBtn");
            run.Send("click SplitBtn");
            run.Send("click SettingView/CloseBtn");
            run.Send("click btnStart");
            run.Send("wait 2");
            // AlphaBtn and SplitBtn set the in-match shoot button to alpha 0.20 and scale 1.25.
            Assert.Contains("BtnShoot [sprite]  [alpha] 0.20 [scale] (1.25, 1.25, 1.25)", run.Screen());
            // The client has to exit with code 0 before the restart.
            Assert.Equal(0, run.Quit());

            // Restarting on the same data directory reloads the saved profile.
            run.Start(data: run.DataDir);
            run.Expect("UDP recv MsgSocket");
            run.Send("click headContainer");
            run.Send("wait 0.5");
            screen = run.Screen();
            Assert.Contains("lblUserName [label] Zed", screen);
            Assert.Contains("lblMessage [label] hello", screen);
            Assert.Contains("lblAge [label] 20岁", screen);
            Assert.Contains("Gender [sprite] head_13", screen);
            Assert.Contains("Head\n        headIcon [sprite] 3", screen.Replace("\r", ""));
        }
    }

    // UserInfoView in-process, showing Ann's profile; the cached own account is left unset.
    static UserInfoView Open(string sign = "hi")
    {
        // Set to null so the success paths write into no cached account unless a test sets one.
        LoginModel.Instance.userAccountInfo = null;
        UserInfoView.Instance.OpenView();
        UserInfoView.Instance.UpdateInfo(new AccountInfo { strUserName = "Ann", strSign = sign, usAge = 18 });
        return UserInfoView.Instance;
    }

    static T Get<T>(string name) where T : Component
    {
        // Searches inactive children too and returns the first with that name, or null if there is
        // none.
        foreach (T c in UserInfoView.Instance.gameObject.GetComponentsInChildren<T>(true))
            if (c.gameObject.name == name)
                return c;
        return null;
    }

    static string Text(string label)
    {
        return Get<UILabel>(label).text;
    }

    [Fact]
    public void NameUpdateKeepsOldOnFailureAndTakesNewOnSuccess()
    {
        UserInfoView view = Open();
        Get<UIInput>("nbackground").value = "Zed";
        // On failure, all three name fields show the old name again and the typed one is
        // discarded.
        view.UpdateUserName(false);
        Assert.Equal(new[] { "Ann", "Ann", "Ann" }, new[] { Text("lblUserName"), Text("lblcname"), Get<UIInput>("nbackground").value });

        // A cached account lets the success path write the new name into it.
        LoginModel.Instance.userAccountInfo = new AccountInfo { strUserName = "Ann" };
        Get<UIInput>("nbackground").value = "Zed";
        view.UpdateUserName(true);
        Assert.Equal(new[] { "Zed", "Zed", "Zed" }, new[] { Text("lblUserName"), Text("lblcname"), Get<UIInput>("nbackground").value });
        Assert.Equal("Zed", LoginModel.Instance.userAccountInfo.strUserName);
        // Reset so later tests do not see the edited account.
        LoginModel.Instance.userAccountInfo = null;
    }

    [Fact]
    public void SignUpdateKeepsOldOnFailureTakesNewOnSuccessAndFillsEmpty()
    {
        UserInfoView view = Open();
        Get<UIInput>("sbackground").value = "new";
        // On failure, both labels keep the old sign.
        view.UpdateUserSign(false);
        Assert.Equal(new[] { "hi", "hi" }, new[] { Text("lblMessage"), Text("lblcsign") });

        Get<UIInput>("sbackground").value = "new";
        view.UpdateUserSign(true);
        Assert.Equal(new[] { "new", "new" }, new[] { Text("lblMessage"), Text("lblcsign") });

        // An empty sign on success shows the default text instead of nothing, and opening with an
        // empty sign does the same.
        Get<UIInput>("sbackground").value = "";
        view.UpdateUserSign(true);
        Assert.Equal("我在想，我要说点啥比较好~", Text("lblMessage"));
        Open("");
        Assert.Equal("我在想，我要说点啥比较好~", Text("lblcsign"));
    }

    [Fact]
    public void AgeIsSentOnUnselectAndClampedTo250()
    {
        UserInfoView view = Open();
        UIInput age = Get<UIInput>("abackground");
        // The view tracks selection across Update calls: a select, then an Update, then an
        // unselect and another Update sends the value.
        age.isSelected = true;
        view.Update();
        // 300 is over the limit, so it is clamped to 250 both in the label and back in the field.
        age.value = "300";
        age.isSelected = false;
        view.Update();
        Assert.Equal("250岁", Text("lblAge"));
        Assert.Equal("250", age.value);

        // A value changed without a select and unselect pair is not sent.
        age.value = "20";
        view.Update();
        Assert.Equal("250岁", Text("lblAge"));

        age.isSelected = true;
        view.Update();
        // An empty value on unselect leaves the age at 250.
        age.value = "";
        age.isSelected = false;
        view.Update();
        Assert.Equal("250岁", Text("lblAge"));
    }

    [Fact]
    public void GenderAndAvatarDisplay()
    {
        UserInfoView view = Open();
        // 1 is female and 0 is male. Each sets the gender and background sprites and checks only
        // its own toggle.
        view.UpdateUserGender(1);
        Assert.Equal("head_13", Get<UISprite>("Gender").spriteName);
        Assert.Equal("info_9", Get<UISprite>("BasicInfo").spriteName);
        Assert.True(Get<UIToggle>("femaleCheckBox").value);
        Assert.False(Get<UIToggle>("maleCheckBox").value);
        view.UpdateUserGender(0);
        Assert.Equal("head_12", Get<UISprite>("Gender").spriteName);
        Assert.Equal("uinfo_7", Get<UISprite>("BasicInfo").spriteName);
        Assert.True(Get<UIToggle>("maleCheckBox").value);

        // Avatar 0 shows sprite "1".
        view.UpdateUserAvater(0);
        Assert.Equal("1", Get<UISprite>("headIcon").spriteName);
        // Any other avatar sets all three head icons and marks only the chosen head_ entry among 1
        // to 5.
        view.UpdateUserAvater(3);
        Assert.Equal(new[] { "3", "3", "3" }, new[] { Get<UISprite>("headIcon").spriteName, Get<UISprite>("headIcon2").spriteName, Get<UISprite>("headIcon3").spriteName });
        for (int i = 1; i <= 5; i++)
            Assert.Equal(i == 3, Get<Transform>("head_" + i).Find("selectedFlag").gameObject.activeSelf);
    }
}
