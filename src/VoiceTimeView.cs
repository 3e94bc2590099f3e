/*
 * Five-second countdown shown while the local player talks. ShowVoiceTime opens the view, lowers
 * the music volume, records a room microphone cooldown and starts a one-second TimerHeap timer
 * that runs UpdateTime. Each tick redraws the label and five indicator slots and decrements
 * leftTime. After the 0 step the timer is removed, the microphone is closed through SDKManager,
 * and the view closes, which sets the music volume back to 1.
 */
using UnityEngine;
using Com.SDK;

/// <summary>
/// 麦克风计时界面
/// </summary>
public class VoiceTimeView : BaseView<VoiceTimeView>
{
    private UILabel lblTime;

    private GameObject backGo;
    private GameObject backGo1;
    private GameObject backGo2;
    private GameObject backGo3;
    private GameObject backGo4;

    private GameObject lightGo;
    private GameObject lightGo1;
    private GameObject lightGo2;
    private GameObject lightGo3;
    private GameObject lightGo4;

    /// <summary>
    /// Seconds shown on the label, counting from 5 down to 0.
    /// </summary>
    private int leftTime = 0;
    private uint ckeckTimeId = 0;

    public override string prefabName
    {
        get
        {
            return "VoiceTimeView";
        }
    }

    public override bool isFullUI
    {
        get
        {
            return false;
        }
    }

    public override ViewType viewType
    {
        get
        {
            return ViewType.NormalView;
        }
    }

    public override ViewLayer layerType
    {
        get
        {
            return ViewLayer.MessageUI;
        }
    }

    protected override void Init()
    {
        base.Init();

        lblTime = FindComponent<UILabel>("lblTime");

        backGo = FindTransform("back").gameObject;
        backGo1 = FindTransform("back1").gameObject;
        backGo2 = FindTransform("back2").gameObject;
        backGo3 = FindTransform("back3").gameObject;
        backGo4 = FindTransform("back4").gameObject;

        lightGo = FindTransform("light").gameObject;
        lightGo1 = FindTransform("light1").gameObject;
        lightGo2 = FindTransform("light2").gameObject;
        lightGo3 = FindTransform("light3").gameObject;
        lightGo4 = FindTransform("light4").gameObject;
    }

    // 显示计时
    public void ShowVoiceTime()
    {
        if (!SceneManager.Instance.IsSceneLoaded)
        {
            return;
        }

        if (!isOpened) 
        {
            OpenView();
        }

        SoundManager.MusicVolume = 0.2f;
        // UpdateTime is called once here so 5 appears at once; the ticks then show 4, 3, 2, 1 and
        // 0, about five seconds in all.
        leftTime = 5;
        UpdateTime();
        // Any running countdown is removed before the new one starts, so repeated calls restart
        // the count instead of adding timers.
        TimerHeap.DelTimer(ckeckTimeId);
        // Passes 35 for the room, keyed by server id and map id joined with an underscore.
        SceneManager.Instance.UpdateRoomMicCD(LoginModel.Instance.serverId + "_" + SceneManager.Instance.mapId, 35);
        ckeckTimeId = TimerHeap.AddTimer(1000, 1000, UpdateTime);
    }
    


    protected override void HanderBeforeCloseView ()
    {
        base.HanderBeforeCloseView ();
        TimerHeap.DelTimer(ckeckTimeId);
        SoundManager.MusicVolume = 1;
    }

    private void UpdateTime()
    {
        if (!isInited)
        {
            return;
        }

        lblTime.text = string.Format("你正在说话({0})", leftTime);
        // Slot k shows its back when leftTime <= k and its light when leftTime >= k + 1, so
        // exactly one of each pair is on; at leftTime 3, lights 0 to 2 are lit.
        backGo.SetActive(leftTime <= 0);
        backGo1.SetActive(leftTime <= 1);
        backGo2.SetActive(leftTime <= 2);
        backGo3.SetActive(leftTime <= 3);
        backGo4.SetActive(leftTime <= 4);
        lightGo.SetActive(leftTime >= 1);
        lightGo1.SetActive(leftTime >= 2);
        lightGo2.SetActive(leftTime >= 3);
        lightGo3.SetActive(leftTime >= 4);
        lightGo4.SetActive(leftTime >= 5);

        leftTime--;
        if (leftTime < 0)
        {
            TimerHeap.DelTimer(ckeckTimeId);
            SDKManager.YunvaSDKCloseMic();
            CloseView();
        }
    }
}
