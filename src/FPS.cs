/*
 * Builds a debug text of frame rate, scene counts, player state, network counters and error count,
 * and hands it to MainView. It runs only when World.isDebug is set and the config's isOpenFps is
 * non-zero. The frame rate is resampled every half second of real time from the frames counted
 * since the last sample, while the text is rebuilt every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Text;

using UnityEngine;

using Com.Net;
using Com.Core;

public class FPS : MonoBehaviour {
    private int frame;
    private static readonly float UPDATE_TICK = 0.5f;
    private float fpsnum;
    private readonly StringBuilder fps = new StringBuilder();
    private float timeNow;
    private float lastInterval;
    public bool isVisible;
    int freeCount;
    private void Start() {
        frame = 0;
        // realtimeSinceStartup ignores Time.timeScale, so the rate stays true while the game is
        // slowed or paused.
        lastInterval = Time.realtimeSinceStartup;
    }
    private void Update() {

        if (!World.isDebug) {
            return;
        }
        if (World.cfg == null 
            || World.cfg.isOpenFps == 0) {
            return;
        }
        frame++;
        timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + UPDATE_TICK) {
            // For example, 31 frames over 0.52 s gives about 59.6 fps; that value is shown until
            // the next sample.
            fpsnum = frame / (timeNow - lastInterval);
            frame = 0;
            lastInterval = timeNow;
        }
        UpdateFpsInfo();

    }
    private void UpdateFpsInfo() {
        if (World.cfg == null
    || World.cfg.isOpenFps == 0) {
            return;
        }
        StringBuilder strBuilder = new StringBuilder();
        strBuilder.AppendFormat("帧数：{0}\n", fpsnum.ToString("f2"));
        strBuilder.AppendFormat("光点：{0}/{1}\n", SceneManager.Instance.lightCount, EntityLight.lightCollector.Count);
        freeCount = 0;
        // Adds up the sizes of all queues in sporeCollector to give the second spore figure.
        foreach (Queue<EntityLight> queue in EntityLight.sporeCollector.Values) {
            freeCount += queue.Count;
        }
        strBuilder.AppendFormat("孢子：{0}/{1}\n", SceneManager.Instance.sporeCount, freeCount);
        strBuilder.AppendFormat("角色：{0}\n", SceneManager.Instance.playerCount);
        // Player and network lines are added only after MainCamera has started.
        if (MainCamera.Instance != null) {
            // The visible width is twice the orthographic size times the aspect; size 5 at aspect
            // 1.5 gives 15 m.
            strBuilder.AppendFormat("屏宽：{0}px -- {1}m\n", Screen.width, (MainCamera.Instance.mainCamera.orthographicSize * 2 * MainCamera.Instance.mainCamera.aspect).ToString("f2"));
            strBuilder.AppendFormat("屏高：{0}px -- {1}m\n", Screen.height, (MainCamera.Instance.mainCamera.orthographicSize * 2).ToString("f2"));
            strBuilder.AppendFormat("积分：{0}\n", World.myself.weight.ToString());
            strBuilder.AppendFormat("半径：{0}\n", World.myself.Radius.ToString("f2"));
            strBuilder.AppendFormat("中心坐标：{0},{1}\n", World.myself.x.ToString("f2"), World.myself.y.ToString("f2"));
            strBuilder.AppendFormat("自己球数：{0}\n", World.myself.Count);
            strBuilder.AppendFormat("移动消息缓存：{0}\n", World.myself.moveCollectCount);
            if (World.socket != null) {
                strBuilder.AppendFormat("UDP：{0}/{1}/{2}/{3}/{4}\n", World.socket.msgReceCountUDPPF, World.socket.msgReceCountUDP, World.socket.msgReceErrorCountUDP, World.socket.msgSendCountUDP, World.socket.msgAbandonCountUDP);
            }
            strBuilder.AppendFormat("ping：{0}, avg {1} ms\n", MsgEcho.Get_LastPing(), MsgEcho.Get_Ping());
        }
        strBuilder.AppendFormat("报错：{0}\n", OutLog.exceptCount);
        // If no MainView instance exists, the built text is discarded.
        if (Singleton<MainView>.Instance != null) {
            Singleton<MainView>.Instance.UpdateFps(strBuilder.ToString());
        }
    }
}
