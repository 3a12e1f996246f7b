/*
 * Checks IODisp from IODisp.Get. Invoke runs a function on a background thread and returns its
 * result or rethrows its exception. Post queues jobs that run in posting order and finish before
 * Flush returns, with an optional callback that sees the job's exception.
 */
using VALMELOR.Model.IO;

namespace BackendTests;

public class IODispTests
{
    [Fact]
    public void InvokeReturnsValuesAndExceptionsFromABackgroundThread()
    {
        var disp = IODisp.Get();
        Assert.Equal(42, disp.Invoke(() => 42));
        Assert.True(disp.Invoke(() => Thread.CurrentThread.IsBackground));
        Assert.Throws<InvalidOperationException>(() => disp.Invoke(() => throw new InvalidOperationException()));
    }

    [Fact]
    public void PostedJobsRunInOrderBeforeFlushReturnsAndCallbacksSeeTheirException()
    {
        var disp = IODisp.Get();
        var seen = new List<int>();
        Exception exc = null;
        for (int i = 0; i < 100; i++)
        {
            int n = i;
            disp.Post(() => seen.Add(n));
        }
        disp.Post(() => throw new InvalidOperationException("boom"), job => exc = job.Exc);
        disp.Flush();
        Assert.Equal(Enumerable.Range(0, 100), seen);
        Assert.Equal("boom", Assert.IsType<InvalidOperationException>(exc).Message);
    }
}
