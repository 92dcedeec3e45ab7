/*
 * Checks how DBDataSetResult and DBModelObjectResult build their messages, and that LoggingUtil
 * entries reach Trace listeners in the format Logger writes. It also checks that CustomDbParamter
 * keeps every setting. LogCapture collects the trace output for this file and for DatabaseTests.
 * Test parallelization is disabled because the tests share the process-wide Trace listener
 * collection and the same database rows.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text;
using GarriFen.Comm;
using GarriFen.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ResultLoggingTests
{
    // Messages accumulate as the code says.
    [Fact]
    public void DBResultMessagesAccumulate()
    {
        var result = new DBDataSetResult();
        // Each setMessage appends its text and a ';'. OK() then appends another ';' even with no
        // text, giving "x;y;;".
        result.setMessage(false, "x");
        result.setMessage(false, "y");
        Assert.Equal("x;y;", result.Message);
        result.OK();
        Assert.True(result.Success);
        Assert.Equal("x;y;;", result.Message);

        var info = new DBModelObjectResult();
        info.SetErrorInfo("a");
        // Messages are joined with ','. The repeated "a" is not appended again, and Data keeps 1
        // instead of taking 2. A later success call replaces the whole message with "done".
        info.SetErrorInfo("b", false, 1);
        info.SetErrorInfo("a", false, 2);
        Assert.Equal("a,b", info.Message);
        Assert.Equal(1, info.Data);
        info.SetErrorInfo("done", true);
        Assert.True(info.Success);
        Assert.Equal("done", info.Message);
    }

    // Each entry reaches the program's log with its category, priority and severity.
    [Fact]
    public void LoggingUtilWritesToTheTraceListeners()
    {
        using (var log = new LogCapture())
        {
            // High prints as priority=3 and Low as priority=1. The event id is 100, and the second
            // call, which gives no severity, logs as Information.
            LoggingUtil.Write("saved", LoggingCategory.General, LoggingPriority.High, TraceEventType.Warning);
            LoggingUtil.Write("traced", LoggingCategory.Trace, LoggingPriority.Low);
            Assert.Contains("[General] Warning priority=3 event=100: saved", log.Text);
            Assert.Contains("[Trace] Information priority=1 event=100: traced", log.Text);
        }
    }

    // A DbParameter whose settings a caller can set and read.
    [Fact]
    public void CustomDbParamterKeepsItsSettings()
    {
        System.Data.Common.DbParameter p = new CustomDbParamter
        {
            ParameterName = "ps_BillNo", DbType = DbType.String, Direction = ParameterDirection.Output,
            Size = 20, Value = "SO1", IsNullable = true, SourceColumn = "BillNo"
        };
        // ResetDbType is expected to leave DbType as String.
        p.ResetDbType();
        Assert.Equal(new object[] { "ps_BillNo", DbType.String, ParameterDirection.Output, 20, "SO1", true, "BillNo" },
            new object[] { p.ParameterName, p.DbType, p.Direction, p.Size, p.Value, p.IsNullable, p.SourceColumn });
    }
}

// Collects what the library logs while it is alive.
class LogCapture : TraceListener
{
    /// <summary>
    /// Collects everything written while the listener is attached, so a test must read Text before
    /// disposing it.
    /// </summary>
    readonly StringBuilder text = new StringBuilder();

    /// <summary>
    /// Attaching in the constructor means output is captured only from creation until Dispose.
    /// </summary>
    public LogCapture() { Trace.Listeners.Add(this); }

    public string Text { get { return text.ToString(); } }

    public override void Write(string message) { text.Append(message); }

    public override void WriteLine(string message) { text.AppendLine(message); }

    /// <summary>
    /// Detaching on dispose keeps later tests' logging out of this capture.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        Trace.Listeners.Remove(this);
        base.Dispose(disposing);
    }
}
