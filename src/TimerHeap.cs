/*
 * Runs delayed and repeating callbacks against a Stopwatch millisecond clock. The dictionary holds
 * the live timers, and the priority queue orders entries by due time, then id. Deleting only
 * removes the dictionary entry, and rescheduling pushes a new heap entry. Tick therefore drops
 * heap entries whose timer is gone or whose due time changed. It collects everything due before
 * running any callback, so callbacks may add or delete timers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// 定时器: 按真实时间(毫秒)排序的小顶堆, 由 Main.Update 每帧调用 Tick.
/// 间隔为 0 的只执行一次; 回调里删除的定时器不会再执行.
/// </summary>
public static class TimerHeap
{
    private class Timer
    {
        public uint id;
        public long due;
        public int interval;
        public Action action;
    }

    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static readonly Dictionary<uint, Timer> timers = new Dictionary<uint, Timer>();
    // 堆里的旧条目(已删除或已改期)在出堆时跳过
    private static readonly PriorityQueue<Timer, (long, uint)> heap = new PriorityQueue<Timer, (long, uint)>();
    private static uint lastId;

    /// <summary>
    /// startMs 毫秒后第一次执行, 之后每 intervalMs 毫秒执行一次; 返回大于 0 的 id.
    /// </summary>
    public static uint AddTimer(uint startMs, int intervalMs, Action action)
    {
        lastId++;
        // After the counter wraps around, 0 is skipped, so no timer ever gets id 0.
        if (lastId == 0)
        {
            lastId = 1;
        }
        Timer timer = new Timer();
        timer.id = lastId;
        timer.due = clock.ElapsedMilliseconds + startMs;
        timer.interval = intervalMs;
        timer.action = action;
        timers[timer.id] = timer;
        heap.Enqueue(timer, (timer.due, timer.id));
        return timer.id;
    }

    /// <summary>
    /// 0 和不存在的 id 忽略.
    /// </summary>
    public static void DelTimer(uint id)
    {
        timers.Remove(id);
    }

    /// <summary>
    /// 执行所有到期的定时器, 每个每次 Tick 最多执行一次.
    /// </summary>
    public static void Tick()
    {
        long now = clock.ElapsedMilliseconds;
        List<Timer> dueList = new List<Timer>();
        Timer timer;
        (long, uint) key;
        while (heap.TryPeek(out timer, out key) && key.Item1 <= now)
        {
            heap.Dequeue();
            // A due time that differs from the key means the timer was rescheduled and already has
            // a newer heap entry.
            if (timer.due == key.Item1 && timers.ContainsKey(timer.id))
            {
                dueList.Add(timer);
            }
        }
        foreach (Timer t in dueList)
        {
            // 前面的回调可能已删除它
            Timer cur;
            if (!timers.TryGetValue(t.id, out cur) || cur != t)
            {
                continue;
            }
            if (t.interval > 0)
            {
                // 先改期再执行, 回调里 DelTimer 自己即可停止; 落后太多时不补执行
                t.due += t.interval;
                // For example, with interval 100 and due 1000, a Tick at 1350 sets due to 1100.
                // That is still past, so due becomes 1450 instead of the timer firing three more
                // times.
                if (t.due <= now)
                {
                    t.due = now + t.interval;
                }
                heap.Enqueue(t, (t.due, t.id));
            }
            else
            {
                timers.Remove(t.id);
            }
            t.action();
        }
    }
}
