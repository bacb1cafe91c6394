/*
 * Drives the main window's start and exit on the shared UI thread, then checks recorded messages,
 * label texts, table rows and new log text. Tests that change the meet table or the settings file
 * restore them in finally blocks or through Restore, because later tests in the collection use the
 * same data.
 */
extern alias app;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using app::DRANERIO.DRANERIO;
using app::DRANERIO.DRANERIO.Module;
using Xunit;

/// <summary>Start and exit.</summary>
[Collection("program")]
public class StartTests
{
    [Fact]
    public void Main_ShowsTheActiveMeet_CopiesTheCodeDefinitions_AndLogsTheStart()
    {
        // Records the log sizes now, so Added returns only the text this run writes.
        var log = new LogMark();
        // Empties both tables, so the counts below reflect only what startup copies into them.
        Db.Execute("DELETE FROM tbl_web_use_msg; DELETE FROM tbl_web_use_id");
        string name = null, period = null, firstTime = null, laterTime = null;
        Ui.Run(() =>
        {
            using (var dialogs = new Dialogs())
            {
                dialogs.On<TOLSMH001>(form =>
                {
                    name = Ui.Field<Label>(form, "lblTaikaiName").Text;
                    period = Ui.Field<Label>(form, "lblTaikaiNittei").Text;
                    Label clock = Ui.Field<Label>(form, "lblTime");
                    // Waits for the timer to replace the label's initial text. It then requires a
                    // second change within 5 seconds, which shows the clock keeps ticking.
                    Ui.Pump(() => clock.Text != "2018/04/17 09:00:00");
                    firstTime = clock.Text;
                    Ui.Pump(() => clock.Text != firstTime, 5);
                    laterTime = clock.Text;
                    form.Close();
                });
                // The handler above closes the main window, which lets this call return.
                typeof(TOLSMH001).Assembly.EntryPoint.Invoke(null, null);
            }
        });

        Assert.Equal("第72回県陸上競技選手権大会", name);
        Assert.Equal("2026年5月9日～10日", period);
        Assert.NotEqual(firstTime, laterTime);
        Assert.Equal(22, Db.Query("SELECT * FROM tbl_web_use_id").Rows.Count);
        var venues = Db.Query("SELECT xmlid, title, outputdisp FROM tbl_web_use_msg WHERE tagid = 17 ORDER BY xmlid").Rows.Cast<System.Data.DataRow>()
            .Select(r => r["xmlid"] + "=" + r["title"] + "/" + r["outputdisp"]).ToArray();
        Assert.Equal(new[] { "Place1=メイン競技場/メイン", "Place2=サブトラック/サブ", "Place3=投てき場/" }, venues);
        string added = log.Added();
        Assert.Contains("アプリケーションを起動しました。", added);
        Assert.Contains("アプリケーションを終了しました。", added);
    }

    [Fact]
    public void Load_WithoutAnActiveMeet_ShowsE0020AndCloses()
    {
        // With every flag cleared there is no active meet. The finally block makes meet 12 active
        // again.
        Db.Execute("UPDATE taikai SET taikaiflg = 0");
        try
        {
            Assert.Equal(new[] { ComMessage.CNST_MSG_E0020 }, StartAndClose());
        }
        finally
        {
            Db.Execute("UPDATE taikai SET taikaiflg = 1 WHERE taikaino = 12");
        }
    }

    [Fact]
    public void Load_SkipsAMeetWhoseFlagIsNull()
    {
        // A NULL flag must not count as active, so the name shown is still meet 12's.
        Db.Execute("INSERT INTO taikai VALUES (1, '第1回大会', '2026年4月1日', NULL)");
        string name = null;
        try
        {
            Ui.MainWindow((form, dialogs) => name = Ui.Field<Label>(form, "lblTaikaiName").Text);
        }
        finally
        {
            Db.Execute("DELETE FROM taikai WHERE taikaino = 1");
        }
        Assert.Equal("第72回県陸上競技選手権大会", name);
    }

    [Fact]
    public void Load_WithoutTheConfigurationXml_LogsE0021_ShowsE0014AndCloses()
    {
        var log = new LogMark();
        using (new Restore(ComDef.CNST_SYVORIA_HTML_SETTING_PATH))
        {
            // Points the setting at a file that does not exist. Restore writes the original
            // settings file back on dispose.
            ComIni.SetIniValue(ComDef.CNST_SYVORIA_HTML_SETTING_PATH, "TblWebUse", "FixedConfigurationXml", "./ResultsSystem/missing.xml");
            Assert.Equal(new[] { ComMessage.CNST_MSG_E0014 }, StartAndClose());
        }
        Assert.Contains(ComMessage.CNST_MSG_E0021, log.Added());
    }

    [Fact]
    public void Exit_AsksFirst_CancelKeepsTheWindow_OkEndsAndLogs()
    {
        var log = new LogMark();
        bool visibleAfterCancel = false, visibleAfterOk = true;
        var messages = Ui.MainWindow((form, dialogs) =>
        {
            // False makes Dialogs click the last button, and true clicks the first. Both exit
            // handlers ask, so C0002 is recorded twice.
            dialogs.Confirm = text => false;
            Ui.Click(form, "btnExit_Click");
            visibleAfterCancel = form.Visible;
            dialogs.Confirm = text => true;
            Ui.Click(form, "tsmiExit_Click");
            visibleAfterOk = form.Visible;
        });
        Assert.Equal(new[] { ComMessage.CNST_MSG_C0002, ComMessage.CNST_MSG_C0002 }, messages);
        Assert.True(visibleAfterCancel);
        Assert.False(visibleAfterOk);
        Assert.Contains("アプリケーションを終了しました。", log.Added());
    }

    /// <summary>Shows the main window, which is expected to close itself while loading.</summary>
    private static List<string> StartAndClose()
    {
        // Waits up to 30 seconds for a message to be recorded and the window to hide itself.
        return Ui.MainWindow((form, dialogs) => Ui.Pump(() => dialogs.Messages.Count > 0 && !form.Visible, 30));
    }
}
