/*
 * Turns drag input on the joystick into move messages. OnPress resets the accumulated offset, and
 * each OnDrag adds its delta, clamps the offset to the stick radius and sends a direction and
 * speed step only when either one changed. Releasing sends a single stop, and isMoving, lastDir
 * and lastSpeedStep carry state between these callbacks so repeated identical messages are not
 * sent.
 */
using System;
using UnityEngine;
using Com.Net;

/// <summary>
/// 方向控制杆(MainView的Joystick): 拖动时按拖动方向发送移动指令, 松开时发送停止。
/// 方向为角度, 0为向右(+x), 逆时针增加, 90为向上(+y), 取值0~359。
/// </summary>
public class ControlStick : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the most recently woken instance is the one kept.
    /// </summary>
    public static ControlStick Instance;

    // 控制杆半径(像素): 拖出这么远为满速, 偏移不超过它
    private const float STICK_RADIUS = 50f;
    // 满速的速度档
    private const byte MAX_SPEED_STEP = 100;

    // 拖动点相对按下点的偏移
    private Vector2 offset = Vector2.zero;
    private bool isMoving = false;
    private byte lastSpeedStep = 0;
    private ushort lastDir = 0;

    void Awake()
    {
        Instance = this;
    }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            offset = Vector2.zero;
        }
        else
        {
            Stop();
        }
    }

    void OnDrag(Vector2 delta)
    {
        offset += delta;
        float length = (float)Math.Sqrt(offset.x * offset.x + offset.y * offset.y);
        if (length <= 0f)
        {
            return;
        }
        // 偏移限制在控制杆半径内, 反向拖动能立即转向
        if (length > STICK_RADIUS)
        {
            offset = offset * (STICK_RADIUS / length);
            length = STICK_RADIUS;
        }
        // Atan2 gives degrees in -180..180, shifted into 0..359: offset (0, 50) gives 90, and
        // (-10, -10) gives -135 + 360 = 225.
        ushort dir = (ushort)((Math.Round(Math.Atan2(offset.y, offset.x) * 180.0 / Math.PI) + 360) % 360);
        // Speed is proportional to offset length with a floor of 1, so a length of 25 gives step
        // 50, 50 gives 100, and a tiny drag still moves.
        byte speedStep = (byte)Math.Max(1, Math.Round(length / STICK_RADIUS * MAX_SPEED_STEP));
        // 方向和速度档都没变时不重复发送
        if (isMoving && dir == lastDir && speedStep == lastSpeedStep)
        {
            return;
        }
        isMoving = true;
        lastDir = dir;
        lastSpeedStep = speedStep;
        MsgMove.Send_MsgMove((byte)MOVE_MODE.MOVE, speedStep, dir);
    }

    private void Stop()
    {
        offset = Vector2.zero;
        if (!isMoving)
        {
            return;
        }
        isMoving = false;
        lastSpeedStep = 0;
        // The stop message carries the last direction with speed 0.
        MsgMove.Send_MsgMove((byte)MOVE_MODE.STOP, 0, lastDir);
    }

    /// <summary>
    /// 离开场景时清掉控制状态, 不发送消息
    /// </summary>
    public void Reset()
    {
        // No stop message is sent, and lastDir is kept.
        offset = Vector2.zero;
        isMoving = false;
        lastSpeedStep = 0;
    }
}
