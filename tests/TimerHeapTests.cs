/*
 * Checks one-shot, repeating and deleted timers in TimerHeap by sleeping and calling Tick by hand.
 */
using System.Threading;
using Xunit;

public class TimerHeapTests
{
    [Fact]
    public void OnceRepeatingAndDeletedTimers()
    {
        int once = 0, repeat = 0, deleted = 0;
        uint onceId = TimerHeap.AddTimer(0, 0, () => once++);
        uint repeatId = TimerHeap.AddTimer(0, 20, () => repeat++);
        uint deletedId = TimerHeap.AddTimer(30, 0, () => deleted++);
        Assert.True(onceId > 0 && repeatId > 0 && deletedId > 0);
        TimerHeap.DelTimer(deletedId);
        // Deleting id 0 or an unknown id must not throw.
        TimerHeap.DelTimer(0);
        TimerHeap.DelTimer(999999);
        // Four 30 ms ticks are enough for the 20 ms timer to run at least three times.
        for (int i = 0; i < 4; i++)
        {
            Thread.Sleep(30);
            TimerHeap.Tick();
        }
        TimerHeap.DelTimer(repeatId);
        Assert.Equal(1, once);
        Assert.True(repeat >= 3, "repeat ran " + repeat);
        Assert.Equal(0, deleted);
    }
}
