/*
 * Tests the native SDK callbacks. One end-to-end test drives a game run through a scripted
 * sequence of native messages: device info, SDK init, login, voice, battery, notice and process
 * scan. It checks the emitted native calls and the rendered screen after each step. The remaining
 * tests call SceneManager and SDKCallback directly. Because these share singletons, static flags
 * and PlayerPrefs, each test saves the state it touches and restores it in a finally block.
 */
using Com.Data;
using Com.SDK;
using UnityEngine;
using Xunit;

public class VoiceSdkTests
{
    [Fact]
    public void NativeMessagesDriveLoginVoiceBatteryAndBlacklist()
    {
        using (Run run = new Run())
        {
            // The settings text is edited so runMode is 2 instead of 0; if the exact spacing
            // differs, Replace leaves the settings unchanged.
            Game game = run.Start("Android", settings: cfg => cfg.Replace("\"runMode\": 0", "\"runMode\": 2"));
            // Expect returns the output up to the given line; carriage returns are stripped so the
            // newline-joined sequence matches on any platform.
            Assert.Contains("[android] CheckAndUpdateVersion()\n[log] game start:====== getPhoneInfo ======\n[android] getDeviceID()\n[android] getOperator()",
                run.Expect("[android] getPhoneType()").Replace("\r", ""));
            run.Send("message Main FnSdkInitSuccess 3$fn$dev1$Brand$Model");
            run.Send("message Main NotNewVersion x");
            // Login and the SurportFunc queries for 6, 1 and 8 only start after both init success
            // and NotNewVersion arrive.
            Assert.Contains("[android] FNSDKLogin()\n[android] SurportFunc(6)\n[android] SurportFunc(1)", run.Expect("[android] SurportFunc(8)").Replace("\r", ""));
            // Of the $-separated fields, the first becomes the account label and the second is
            // passed to LogLoginFinish.
            run.Send("message Main LoginComplete a$b$c");
            run.Expect("[android] LogLoginFinish(b)");
            run.Expect("UDP recv MsgSocket");
            Assert.Contains("lblAccount [label] a\n", run.Screen().Replace("\r", ""));

            run.Enter("Ann");
            run.Send("message Main YVSDkInitSuccess x");
            run.Send("wait 0.1");
            Assert.Contains("BtnVoice", run.Screen());
            // In the payload 7_Ann, id 7 is what the forbid calls receive and Ann is the displayed
            // name.
            run.Send("message Main YVSDkRealTimeVoiceMsgNotify 7_Ann");
            string screen = run.Screen().Replace("\r", "");
            Assert.Contains("VoiceView\n    lblName [label] Ann", screen);
            Assert.Contains("lblforbit [label] 禁", screen);
            // Each click toggles the player, issuing PlayerUnSpeech or PlayerCanSpeech with id 7
            // and flipping the label.
            run.Send("click Btnforbit");
            run.Expect("[android] PlayerUnSpeech(7)");
            Assert.Contains("lblforbit [label] 解", run.Screen());
            run.Send("click Btnforbit");
            run.Expect("[android] PlayerCanSpeech(7)");
            Assert.Contains("lblforbit [label] 禁", run.Screen());

            run.Send("message Main YVSDkVoiceMicSuc 1");
            run.Send("message Main Batterychanged 40");
            run.Send("message Main Notify hello");
            screen = run.Screen();
            // Mic success starts a 5-second countdown; battery 40 shows level2 but not level3.
            Assert.Contains("lblTime [label] 你正在说话(5)", screen);
            Assert.Contains("level2", screen);
            Assert.DoesNotContain("level3", screen);
            Assert.Contains("LblMiddleText [label] hello", screen);
            // Waiting 5.5 seconds runs past the countdown, so the voice views close, the cooldown
            // appears and the mic is closed.
            run.Send("wait 5.5");
            screen = run.Screen();
            Assert.DoesNotContain("VoiceView", screen);
            Assert.DoesNotContain("VoiceTimeView", screen);
            Assert.Contains("VoiceCD", screen);
            Assert.Contains("[android] YunvaSDKCLoseMic()", run.Output);

            // A listed tool flagged 0 opens the blacklist dialog, and confirming it must exit the
            // game within 10.
            run.Send("message Main ReceiveProcessInfo 0|org.sbtools.gamehack");
            Assert.Contains("您的账号已被列入黑名单", run.Screen());
            run.Send("click btnSure");
            Assert.True(game.Exits(10));
        }
    }

    [Fact]
    public void MuteListFollowsBitZeroOfTheState()
    {
        SceneManager scene = SceneManager.Instance;
        scene.noVoicePlayers.Clear();
        try
        {
            // States 1 and 3 both have bit 0 set, yet 7 appears once, so a repeat does not add a
            // duplicate. State 2 clears bit 0, so 8 is never added and 7 is removed.
            scene.updatePlayState(7, 1);
            scene.updatePlayState(7, 3);
            Assert.Equal(new uint[] { 7 }, scene.noVoicePlayers);
            scene.updatePlayState(8, 2);
            Assert.DoesNotContain(8u, scene.noVoicePlayers);
            scene.updatePlayState(7, 2);
            Assert.Empty(scene.noVoicePlayers);
        }
        finally
        {
            scene.noVoicePlayers.Clear();
        }
    }

    [Fact]
    public void FuncSupportAndBatteryMessages()
    {
        GameObject go = new GameObject("VoiceSdkTests");
        SDKCallback before = SDKCallback.Instance;
        go.AddComponent<SDKCallback>();
        try
        {
            // Payloads are id=value. After 0 for ids 3, 8 and 9, BBS and switch-user are off while
            // user center stays on.
            go.SendMessage("ReceiveFuncSupport", "3=0");
            go.SendMessage("ReceiveFuncSupport", "8=0");
            go.SendMessage("ReceiveFuncSupport", "9=0");
            Assert.False(SDKConst.isSurportShowBBS);
            Assert.False(SDKConst.isSurportSwitchUser);
            Assert.True(SDKConst.isSurportShowUserCenter);
            go.SendMessage("ReceiveFuncSupport", "3=1");
            Assert.True(SDKConst.isSurportShowBBS);

            // The percent is clamped to 0..100, so 120 gives 100 and -5 gives 0.
            go.SendMessage("Batterychanged", "120");
            Assert.Equal(100, SDKManager.batteryPercent);
            go.SendMessage("Batterychanged", "-5");
            Assert.Equal(0, SDKManager.batteryPercent);
            go.SendMessage("Batterychanged", "40");
            Assert.Equal(40, SDKManager.batteryPercent);
        }
        finally
        {
            SDKConst.isSurportShowBBS = SDKConst.isSurportSwitchUser = true;
            SDKManager.batteryPercent = 100;
            SDKCallback.Instance = before;
            Object.Destroy(go);
        }
    }

    [Fact]
    public void ProcessInfoFindsListedToolsFlaggedZeroBeforeSplitline()
    {
        TData<TCheatTool>.Load();
        GameObject ui = new GameObject("VoiceSdkTestsUI");
        string account = LoginModel.Instance.platformAccount;
        LoginModel.Instance.platformAccount = "VoiceSdkTests";
        // The PlayerPrefs counter is keyed by platform account, so the test swaps in its own
        // account.
        string key = "OpenCheakCount=VoiceSdkTests";
        string count = PlayerPrefs.GetString(key);
        SDKCallback before = SDKCallback.Instance;
        SDKCallback callback = ui.AddComponent<SDKCallback>();
        try
        {
            // Nothing counts here: the gamehack entry is flagged 1, com.example is not a listed
            // tool, and entries after splitline are ignored. The counter and dialog stay
            // unchanged, though the raw text is stored.
            callback.ReceiveProcessInfo("1|org.sbtools.gamehack\nnoflag\n0|com.example.game\nsplitline\n0|org.sbtools.gamehack");
            Assert.Equal("1|org.sbtools.gamehack\nnoflag\n0|com.example.game\nsplitline\n0|org.sbtools.gamehack", PhoneUtil.processInfo);
            Assert.Equal(count, PlayerPrefs.GetString(key));
            Assert.False(ConfirmView.Instance.isOpened);

            callback.ReceiveProcessInfo("0|CN.MAOCAI.GAMEKILLER");
            // An empty stored count counts as 0, so the first hit writes 1.
            Assert.Equal((count == "" ? 0 : int.Parse(count)) + 1, int.Parse(PlayerPrefs.GetString(key)));
            Assert.True(ConfirmView.Instance.isOpened);
        }
        finally
        {
            ConfirmView.Instance.CloseView();
            PlayerPrefs.SetString(key, count);
            LoginModel.Instance.platformAccount = account;
            PhoneUtil.processInfo = string.Empty;
            SDKCallback.Instance = before;
            Object.Destroy(ui);
        }
    }
}
