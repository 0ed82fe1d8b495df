/*
 * Exercises the shared helpers: DelayedTimer debouncing and cancellation, WithDelay, C format
 * conversion, hex parsing, the JSON and list extensions, and the byte layout of ELEMENTS_ITEM.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRISAREN;
using Xunit;

public class HelperTests
{
    [Fact]
    public async Task DelayedTimerRunsOnceAfterTheLastSchedule()
    {
        var runs = 0;
        var timer = new DelayedTimer(() => Interlocked.Increment(ref runs), TimeSpan.FromMilliseconds(500));
        timer.Schedule();
        await Task.Delay(100);
        timer.Schedule();
        await Task.Delay(100);
        timer.Schedule();
        // Schedules fall at about 0, 100 and 200 ms with a 500 ms delay, and each call restarts
        // the wait. So nothing has run yet, and exactly one run follows by 1700 ms.
        Assert.Equal(0, runs);
        await Task.Delay(1500);
        Assert.Equal(1, runs);
    }

    [Fact]
    public async Task DelayedTimerCancelAndDisposeStopAPendingRun()
    {
        var runs = 0;
        var timer = new DelayedTimer(() => Interlocked.Increment(ref runs), TimeSpan.FromMilliseconds(200));
        timer.Schedule();
        timer.CancelWorkingSchedules();
        await Task.Delay(500);
        timer.Schedule();
        // Dispose must drop a schedule that is still pending, as CancelWorkingSchedules did above.
        timer.Dispose();
        await Task.Delay(500);
        Assert.Equal(0, runs);
    }

    [Fact]
    public void WithDelayRunsTheActionAfterTheDelay()
    {
        using (var done = new ManualResetEventSlim())
        {
            Helpers.WithDelay(done.Set, TimeSpan.FromMilliseconds(200));
            // WithDelay returns before the action runs, and the wait is bounded so a lost callback
            // fails rather than hangs.
            Assert.False(done.IsSet);
            Assert.True(done.Wait(5000));
        }
    }

    [Fact]
    public void ConvertsCFormatStrings()
    {
        // %d becomes {0}, %.2f becomes {1:F2} and %% becomes a literal percent sign; count is the
        // number of placeholders, two here.
        Assert.Equal("Attack +{0}, rate {1:F2}%", Helpers.ConvertCStringToCompositeFormatting("Attack +%d, rate %.2f%%", out var count));
        Assert.Equal(2, count);
        Assert.Equal("{0:F1} of {1}", Helpers.ConvertCStringToCompositeFormatting("%.1f of %d", out count));
    }

    [Fact]
    public void Hex2Bytes()
    {
        Assert.Equal(new byte[] { 0x0A, 0xFF }, "0aFf".Hex2Bytes());
        // Hex digits are read in either case, and an odd digit count throws.
        Assert.Throws<Exception>(() => "0aF".Hex2Bytes());
    }

    [Fact]
    public void JsonAndLists()
    {
        var list = new List<int> { 1, 2 };
        Assert.Equal("[1,2]", list.ToJson());
        Assert.Equal(list, list.ToJsonIndented().FromJson<List<int>>());
        Assert.Contains("\n", list.ToJsonIndented());

        var path = Path.GetTempFileName();
        list.ToJsonFile(path);
        Assert.Equal("[1,2]", File.ReadAllText(path));
        File.Delete(path);

        Assert.Null(((List<int>)null).NullIfEmpty());
        Assert.Null(new List<int>().NullIfEmpty());
        Assert.Same(list, list.NullIfEmpty());
    }

    [Fact]
    public void ElementsItemToBytes()
    {
        var item = new ELEMENTS_ITEM { ID = 7, Name = "Ab", ItemColor = Color.FromArgb(1, 2, 3, 4) };
        // The head holds ID 7 as a little-endian int, then the colour's ARGB value 0x01020304
        // reversed to 4,3,2,1, then the name length 2, then each character as two UTF-16 bytes.
        var head = new byte[] { 7, 0, 0, 0, 4, 3, 2, 1, 2, 0, 0, 0, (byte)'A', 0, (byte)'b', 0 };
        Assert.Equal(head, item.ToBytes());

        item.ItemIcon = new Bitmap(2, 2);
        var bytes = item.ToBytes();
        Assert.Equal(head, bytes.Take(16));
        // With an icon set, encoded image bytes follow the 16-byte head and decode on their own.
        using (var icon = new Bitmap(new MemoryStream(bytes, 16, bytes.Length - 16)))
        {
            Assert.Equal(2, icon.Width);
        }
    }
}
