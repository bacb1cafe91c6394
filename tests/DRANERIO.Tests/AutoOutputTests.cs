/*
 * Drives the main window's automatic output loop and checks what each cycle writes and how
 * stopping or exiting ends it. RunAfterFullOutput first runs a full output with a 3-second
 * interval in the option ini. It then hands each test the form, the captured dialogs and a list
 * that gains one entry each time the information label ends in "秒間待機中", so the list's count is the
 * number of finished cycles. Tests change database rows between cycles, compare JSON write times
 * or contents, and stop through the stop handler, pumping until start is enabled again. Every
 * database change is undone in a finally block before any assertion runs.
 */
extern alias app;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using app::DRANERIO.DRANERIO;
using app::DRANERIO.DRANERIO.Module;
using Xunit;

/// <summary>Automatic output, and exit during a run.</summary>
[Collection("program")]
public class AutoOutputTests
{
    /// <summary>
    /// Paths are relative to ComFunc.GetPathSHtml and use forward slashes, so they match the keys
    /// that Times builds.
    /// </summary>
    private const string Heat = "result/track/20260509_12-1-1-1-2-1-1-1_ResultTrackA.json";
    private const string Timerace = "timeraceshukei/details/12-53-1-6-1-1_TimeraceTeamListA.json";
    private const string Konsei = "konseishukei/details/12-60_KonseiResult.json";

    [Fact]
    public void AutomaticOutput_RewritesWhatChangedEachCycle_AndStopRestoresTheWindow()
    {
        string shtml = ComFunc.GetPathSHtml();
        // Maps of relative path to UTC write time, taken right after cycle 1 and right after cycle
        // 2.
        Dictionary<string, DateTime> before = null, after = null;
        string heat = null, timerace = null, konsei = null;
        // menuEnabledWhileRunning starts true, so the later Assert.False also fails if the lambda
        // never reached the read.
        bool stopEnabledWhileRunning = false, menuEnabledWhileRunning = true;
        try
        {
            RunAfterFullOutput((form, dialogs, cycles) =>
            {
                Ui.Click(form, "btnAutoOutputStart_Click");
                // After the first wait message, cycle 1 has finished writing, so the snapshot
                // taken next is its baseline.
                Ui.Pump(() => cycles.Count == 1);
                stopEnabledWhileRunning = Ui.Field<Button>(form, "btnAutoOutputStop").Enabled;
                menuEnabledWhileRunning = Ui.Field<ToolStripMenuItem>(form, "tsmiAllOutput").Enabled;
                before = Times(shtml);

                // One batch changes four things: a lane result in heat 2, whose status becomes 確定;
                // new time-race summary rows for kyogino 53; and one combined-events discipline
                // record. Cycle 2 should rewrite only the pages these feed.
                Db.Execute("UPDATE kekka SET kiroku = '10.99', jyuni = 3 WHERE taikaino = 12 AND kyogino = 1 AND kumino = 2 AND lane = 5;"
                         + "UPDATE kumi SET kyogiflg = '1', kinouflg = '0', khost = '', result_disp = '確定' WHERE taikaino = 12 AND kyogino = 1 AND kumino = 2;"
                         + "INSERT INTO timerace_syukei VALUES (12, 53, 1, 6, 1, 1, 1, '16:55.20'), (12, 53, 1, 6, 2, 1, 2, '17:02.75');"
                         + "UPDATE konsei_kobetu SET kiroku = 5.620, kirokuall = '5.62', tokuten = 741, tokutenflg = '1' WHERE taikaino = 12 AND kyogino = 60 AND kyogisyano = 601 AND syumokuno = 5");
                Ui.Pump(() => cycles.Count == 2);
                after = Times(shtml);
                heat = File.ReadAllText(shtml + Heat);
                timerace = File.ReadAllText(shtml + Timerace);
                konsei = File.ReadAllText(shtml + Konsei);

                Ui.Click(form, "btnAutoOutputStop_Click");
                Ui.Pump(() => Ui.Field<Button>(form, "btnAutoOutputStart").Enabled);
                Assert.False(Ui.Field<Button>(form, "btnAutoOutputStop").Enabled);
                Assert.True(Ui.Field<ToolStripMenuItem>(form, "tsmiAllOutput").Enabled);
                Assert.True(Ui.Field<ToolStripMenuItem>(form, "tsmiOption").Enabled);
                Assert.True(form.Enabled);
                Assert.Equal("自動出力を停止", Ui.Field<Label>(form, "lblInformation").Text);
                // Skip(2) drops the two messages of the full output run in RunAfterFullOutput,
                // leaving the messages shown while starting and stopping.
                Assert.Equal(new[] { ComMessage.CNST_MSG_C0001, ComMessage.CNST_MSG_C0003 }, dialogs.Messages.Skip(2));
            });
        }
        finally
        {
            // Puts the rows back to their sample values even if the lambda threw, because the
            // other tests read the same database.
            Db.Execute("UPDATE kekka SET kiroku = '', jyuni = NULL WHERE taikaino = 12 AND kyogino = 1 AND kumino = 2 AND lane = 5;"
                     + "UPDATE kumi SET kyogiflg = '0', kinouflg = '2', khost = 'KPC01', result_disp = '入力中' WHERE taikaino = 12 AND kyogino = 1 AND kumino = 2;"
                     + "DELETE FROM timerace_syukei WHERE taikaino = 12 AND kyogino = 53;"
                     + "UPDATE konsei_kobetu SET kiroku = NULL, kirokuall = '', tokuten = NULL, tokutenflg = NULL WHERE taikaino = 12 AND kyogino = 60 AND kyogisyano = 601 AND syumokuno = 5");
        }

        // The assertions come after the finally block, so a failure cannot leave the database
        // changed.
        Assert.True(stopEnabledWhileRunning);
        Assert.False(menuEnabledWhileRunning);
        Assert.Contains("10.99", heat);
        Assert.Contains("2組 確定", heat);
        Assert.Contains("16:55.20", timerace);
        Assert.Contains("5.62", konsei);
        // The time-race detail did not exist after cycle 1, so the new-file branch below counts it
        // as rewritten.
        Assert.False(before.ContainsKey(Timerace));
        // A file counts as rewritten if it is new or its write time changed. Only these exact five
        // may differ, so a cycle that rewrote every page would fail the next assertion.
        var rewritten = after.Where(f => !before.ContainsKey(f.Key) || before[f.Key] != f.Value).Select(f => f.Key).OrderBy(f => f).ToList();
        // Both sides are sorted, so Assert.Equal compares the sets and not the enumeration order.
        Assert.Equal(new[] { Konsei, Heat, "TimeTable.json", Timerace, "timeraceshukei/TimeraceShukei.json" }.OrderBy(f => f), rewritten);
    }

    [Fact]
    public void AutomaticOutput_WritesADayThatTheLastCycleDidNotHave()
    {
        // log.Added() is read at the end for the log text added after this point.
        var log = new LogMark();
        string day2Page = ComFunc.GetPathSHtml() + "result/track/20260510_12-5-1-1-3-4-4-1_ResultTrackB.json";
        // Moving day 20260510 to meet 99 hides that day from meet 12, so cycle 1 sees only the
        // first day.
        Db.Execute("UPDATE nittei SET taikaino = 99 WHERE hiduke = '20260510'");
        try
        {
            RunAfterFullOutput((form, dialogs, cycles) =>
            {
                // Deleting the day-two page means it can only exist later if a cycle writes it.
                File.Delete(day2Page);
                Ui.Click(form, "btnAutoOutputStart_Click");
                Ui.Pump(() => cycles.Count == 1);
                // Giving the day back to meet 12 between cycles means cycle 2 meets a day that the
                // last cycle did not have.
                Db.Execute("UPDATE nittei SET taikaino = 12 WHERE hiduke = '20260510'");
                Ui.Pump(() => cycles.Count == 2, 30);
                Ui.Click(form, "btnAutoOutputStop_Click");
                Ui.Pump(() => Ui.Field<Button>(form, "btnAutoOutputStart").Enabled);
            });
        }
        finally
        {
            Db.Execute("UPDATE nittei SET taikaino = 12 WHERE hiduke = '20260510'");
        }
        Assert.True(File.Exists(day2Page));
        // E0015 is the message the next test provokes by making a cycle fail, so it must not
        // appear here.
        Assert.DoesNotContain(ComMessage.CNST_MSG_E0015, log.Added());
    }

    [Fact]
    public void AutomaticOutput_AfterAFailedCycle_WaitsTheIntervalBeforeTheNext()
    {
        var log = new LogMark();
        string condition = ComFunc.GetPathSHtml() + "condition/Condition.json";
        RunAfterFullOutput((form, dialogs, cycles) =>
        {
            // The interval is raised to 10 seconds after the full output, overriding the 3 seconds
            // set in RunAfterFullOutput.
            ComIni.SetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "Interval", "10");
            // Putting a directory where Condition.json should be makes writing that file fail, so
            // every cycle logs E0015.
            File.Delete(condition);
            Directory.CreateDirectory(condition);
            try
            {
                Ui.Click(form, "btnAutoOutputStart_Click");
                // The test waits for the first failure, then five seconds more. With a 10-second
                // interval, a loop that waits logs no second E0015 within that time, while one
                // that retries at once would.
                Ui.Pump(() => log.Added().Contains(ComMessage.CNST_MSG_E0015));
                DateTime end = DateTime.Now.AddSeconds(5);
                Ui.Pump(() => DateTime.Now > end);
            }
            finally
            {
                // Stopping in finally ends the loop and frees the path before the directory is
                // removed, even if a pump timed out.
                Ui.Click(form, "btnAutoOutputStop_Click");
                Ui.Pump(() => Ui.Field<Button>(form, "btnAutoOutputStart").Enabled);
                Directory.Delete(condition);
            }
        });
        // Splitting on the message and subtracting one counts its occurrences; for example, "a
        // E0015 b" splits into 2 parts, which is 1 occurrence.
        Assert.Equal(1, log.Added().Split(new[] { ComMessage.CNST_MSG_E0015 }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void Exit_DuringAutomaticOutput_EndsOnceTheLoopHasStopped()
    {
        var log = new LogMark();
        bool visibleWhileStopping = false;
        RunAfterFullOutput((form, dialogs, cycles) =>
        {
            Ui.Click(form, "btnAutoOutputStart_Click");
            Ui.Pump(() => cycles.Count == 1);
            // Close does not end the window at once: while the loop winds down, the form stays
            // visible but disabled, which the next line records.
            form.Close();
            visibleWhileStopping = form.Visible && !form.Enabled;
            // The pump only returns once the loop has stopped and the window has actually closed.
            Ui.Pump(() => !form.Visible);
        });
        Assert.True(visibleWhileStopping);
        string added = log.Added();
        Assert.True(added.IndexOf("「自動出力」\t終了") < added.IndexOf("アプリケーションを終了しました。"));
    }

    /// <summary>
    /// Starts the main window and runs a full output with a 3-second interval set; the action gets
    /// the window, the dialogs and the number of finished automatic cycles so far.
    /// </summary>
    private static void RunAfterFullOutput(Action<TOLSMH001, Dialogs, List<string>> action)
    {
        // Restore puts the option ini back after the block, which also undoes the interval that a
        // test sets inside its action.
        using (new Restore(ComDef.CNST_OPTION_SETTING_PATH))
        {
            ComIni.SetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "Interval", "3");
            Ui.MainWindow((form, dialogs) =>
            {
                Ui.Click(form, "tsmiAllOutput_Click");
                Thread.Sleep(1100);
                var cycles = new List<string>();
                Label information = Ui.Field<Label>(form, "lblInformation");
                // The handler is attached after the full output, so only automatic cycles are
                // counted. Each label text ending in 秒間待機中 marks a finished cycle that is now
                // waiting.
                information.TextChanged += (s, e) => { if (information.Text.EndsWith("秒間待機中")) cycles.Add(information.Text); };
                action(form, dialogs, cycles);
            });
        }
    }

    /// <summary>
    /// Keys are paths relative to folder with backslashes turned into slashes, and values are UTC
    /// write times. The folder must end with a separator for Substring to cut cleanly.
    /// </summary>
    private static Dictionary<string, DateTime> Times(string folder)
    {
        return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories)
            .ToDictionary(f => f.Substring(folder.Length).Replace('\\', '/'), File.GetLastWriteTimeUtc);
    }
}
