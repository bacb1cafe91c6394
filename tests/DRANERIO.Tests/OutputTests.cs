/*
 * FullOutputRun is passed to the constructors of OutputTests and PageRuleTests. It deletes the
 * output folder and runs one full output from the menu, recording the messages, the progress bar
 * at completion, the labels of the output dialog and the start button before and after. It then
 * copies the written site to FullOutput/ so that tests which rewrite the live folder leave these
 * pages alone. OutputTests checks that run and also runs the other output menus against the live
 * folder and database.
 */
extern alias app;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using app::DRANERIO.DRANERIO;
using app::DRANERIO.DRANERIO.Module;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// One full output through the main window, as the menu runs it; what it wrote is kept in
/// FullOutput/ for the tests that read the pages.
/// </summary>
public sealed class FullOutputRun
{
    public const string Folder = "FullOutput/";
    public List<string> Messages;
    public int ProgressAtEnd, ProgressMaximum;
    public readonly List<string> Labels = new List<string>();
    public bool StartEnabledBefore, StartEnabledAfter;

    public FullOutputRun()
    {
        new ProgramFolder();
        // Deleting the old output means every page checked afterwards was written by this run.
        if (Directory.Exists(ComFunc.GetPathOutputHtml())) Directory.Delete(ComFunc.GetPathOutputHtml(), true);
        Messages = Ui.MainWindow((form, dialogs) =>
        {
            Button start = Ui.Field<Button>(form, "btnAutoOutputStart");
            StartEnabledBefore = start.Enabled;
            TOLSMH004 output = null;
            dialogs.On<TOLSMH004>(f =>
            {
                output = f;
                Label label = Ui.Field<Label>(f, "lblOutputFile");
                // Every text the file label shows while the output dialog is open is recorded in
                // order.
                label.TextChanged += (s, e) => Labels.Add(label.Text);
            });
            // The handler answers every message with true. On the completion message I0003, it
            // reads the progress bar while the output dialog still exists.
            dialogs.Confirm = text =>
            {
                if (output != null && text == ComMessage.CNST_MSG_I0003)
                {
                    ProgressAtEnd = Ui.Field<ProgressBar>(output, "pgbOutput").Value;
                    ProgressMaximum = Ui.Field<ProgressBar>(output, "pgbOutput").Maximum;
                }
                return true;
            };
            Ui.Click(form, "tsmiAllOutput_Click");
            // This is read after Click returns, once the output has finished.
            StartEnabledAfter = start.Enabled;
        });
        if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        // The whole tree is copied, because later tests delete or rewrite parts of the live
        // folder.
        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(ComFunc.GetPathSHtml(), Folder);
    }

    public static JObject Json(string path)
    {
        // path is relative to Folder.
        return JObject.Parse(File.ReadAllText(Folder + path));
    }
}

[Collection("program")]
public class OutputTests
{
    private readonly FullOutputRun run;

    public OutputTests(FullOutputRun run)
    {
        this.run = run;
    }

    [Fact]
    public void FullOutput_WritesEveryPageOfTheMeet_ThenEnablesStart()
    {
        Assert.Equal(new[] { ComMessage.CNST_MSG_C0005, ComMessage.CNST_MSG_I0003 }, run.Messages);
        Assert.Equal(100, run.ProgressMaximum);
        Assert.Equal(100, run.ProgressAtEnd);
        Assert.Contains("『コンディション』出力中", run.Labels);
        Assert.Contains("『歴代記録（対抗戦）』出力中", run.Labels);
        Assert.False(run.StartEnabledBefore);
        Assert.True(run.StartEnabledAfter);

        Assert.Equal("第72回県陸上競技選手権大会", (string)FullOutputRun.Json("Taikai.json")["TaikaiMei"]);
        Assert.True(File.Exists(FullOutputRun.Folder + "Taikai.html"));
        JObject timeTable = FullOutputRun.Json("TimeTable.json");
        Assert.Equal(new[] { "20260509", "20260510" }, ((JObject)timeTable["TimeTableList"]).Properties().Select(p => p.Name).OrderBy(n => n));
        Assert.All(timeTable["TimeTableList"].Children<JProperty>().SelectMany(day => day.Value.Children<JProperty>().SelectMany(shumoku => shumoku.Value.Children<JProperty>())),
            filter => Assert.NotEmpty(filter.Value["TimeTable"]));
        // Collects the round pages linked from each day's Shumoku_a/Seibetsu_a filter.
        // Substring(2) drops the link's first two characters to leave a path relative to Folder,
        // and 12 distinct pages are expected.
        var pages = timeTable["TimeTableList"].Children<JProperty>()
            .SelectMany(day => day.Value["Shumoku_a"]["Seibetsu_a"]["TimeTable"])
            .Select(row => ((string)row["LinkRound"]).Substring(2)).Distinct().ToList();
        Assert.Equal(12, pages.Count);
        var summaries = new[] { "timeraceshukei/TimeraceShukei", "konseishukei/KonseiShukei", "taikoushukei/TaikouShukei" };
        foreach (string summary in summaries)
        {
            string folder = Path.GetDirectoryName(summary) + "/";
            // Single requires each summary JSON to have exactly one top-level property, whose
            // value is the list of entries.
            var list = (JArray)FullOutputRun.Json(summary + ".json").Properties().Single().Value;
            Assert.NotEmpty(list);
            pages.Add(summary + ".html");
            // Empty links are skipped, and the others are taken relative to the summary's own
            // folder.
            pages.AddRange(list.Select(item => (string)item["Link"]).Where(link => link != "").Select(link => folder + link.Substring(2)));
        }
        pages.AddRange(new[] { "TimeTable.html", "condition/Condition.html" });
        // Every page needs both its HTML file and its JSON file.
        foreach (string page in pages)
        {
            Assert.True(File.Exists(FullOutputRun.Folder + page), page);
            Assert.True(File.Exists(FullOutputRun.Folder + Path.ChangeExtension(page, ".json")), page);
        }
        Assert.Equal(2, ((JArray)FullOutputRun.Json("condition/Condition.json")["ConditionInfo"]).Count);
        foreach (string rekidai in new[] { "RekidaiKiroku", "RekidaiKirokuKonsei", "RekidaiKirokuTaikou" })
        {
            Assert.NotEmpty(FullOutputRun.Json("rekidai/" + rekidai + ".json")["RekidaiKirokuList"]);
        }
    }

    [Fact]
    public void RekidaiOutput_WritesTheThreeAllTimeRecordFiles()
    {
        string folder = ComFunc.GetPathSHtml() + "rekidai/";
        // Removing the folder means the three files checked must come from this run.
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        var messages = RunFromMenu("tsmiRekidaiOutput_Click", null);
        Assert.Equal(new[] { ComMessage.CNST_MSG_C0006, ComMessage.CNST_MSG_I0003 }, messages);
        JObject records = JObject.Parse(File.ReadAllText(folder + "RekidaiKiroku.json"));
        Assert.Equal(new[] { "50-0", "51-0" }, ((JObject)records["RekidaiKirokuList"]).Properties().Select(p => p.Name).OrderBy(n => n));
        Assert.Equal("大会新記録", (string)records["RekidaiKirokuList"]["50-0"][0]["ShubetsuMei"]);
        JObject konsei = JObject.Parse(File.ReadAllText(folder + "RekidaiKirokuKonsei.json"));
        Assert.NotEmpty(konsei["RekidaiKirokuList"]["60-0"][0]["Details"]);
        Assert.True(File.Exists(folder + "RekidaiKirokuTaikou.json"));
    }

    [Fact]
    public void FullOutput_TakesCommentCodesMissingFromTheMaster_AndThreeCharacterBirthYears()
    {
        List<string> messages;
        // Every empty comment becomes code XX, which is not in the master. Every four-character
        // seinen loses its first character, and the added column saved keeps the original for the
        // restore.
        Db.Execute("UPDATE kekka SET rcomment = 'XX' WHERE rcomment = ''; UPDATE timerace_kekka SET rcomment = 'XX' WHERE rcomment = '';"
                 + "ALTER TABLE kekka ADD saved text; UPDATE kekka SET saved = seinen, seinen = substr(seinen, 2) WHERE length(seinen) = 4");
        try
        {
            messages = RunFromMenu("tsmiAllOutput_Click", null);
        }
        finally
        {
            // Restores both the comments and the birth years, then drops the helper column.
            Db.Execute("UPDATE kekka SET rcomment = '' WHERE rcomment = 'XX'; UPDATE timerace_kekka SET rcomment = '' WHERE rcomment = 'XX';"
                     + "UPDATE kekka SET seinen = saved WHERE saved IS NOT NULL; ALTER TABLE kekka DROP saved");
        }
        Assert.Equal(new[] { ComMessage.CNST_MSG_C0005, ComMessage.CNST_MSG_I0003 }, messages);
        JObject heat = JObject.Parse(File.ReadAllText(ComFunc.GetPathSHtml() + "result/track/20260509_12-1-1-1-2-1-1-1_ResultTrackA.json"));
        // With a three-character year, the name shows all three characters, where the fixture's
        // page shows two.
        Assert.Equal("山田 太郎（998）", (string)heat["ResultInfo"]["1"][0]["ResultList"][0]["KyogishaMei"]);
        // An unknown comment code gets no explanation line.
        Assert.DoesNotContain("XX", (string)heat["CommentSetsumei"]);
    }

    [Fact]
    public void FullOutput_Cancel_StopsWithI0004()
    {
        // Cancelling as soon as the output dialog appears ends with I0004 instead of I0003.
        var messages = RunFromMenu("tsmiAllOutput_Click", output => Ui.Field<Button>(output, "btnCancel").PerformClick());
        Assert.Equal(new[] { ComMessage.CNST_MSG_C0005, ComMessage.CNST_MSG_I0004 }, messages);
    }

    [Fact]
    public void Outputs_WithTheDatabaseDown_ShowE0016AndE0017()
    {
        List<string> all = RunFromMenu("tsmiAllOutput_Click", null, databaseDown: true);
        List<string> rekidai = RunFromMenu("tsmiRekidaiOutput_Click", null, databaseDown: true);
        Assert.Equal(new[] { ComMessage.CNST_MSG_C0005, ComMessage.CNST_MSG_E0016 }, all);
        Assert.Equal(new[] { ComMessage.CNST_MSG_C0006, ComMessage.CNST_MSG_E0017 }, rekidai);
    }

    /// <summary>Starts the main window, runs one output menu and closes it; returns the messages of the menu.</summary>
    private static List<string> RunFromMenu(string menu, System.Action<TOLSMH004> onOutput, bool databaseDown = false)
    {
        return Ui.MainWindow((form, dialogs) =>
        {
            if (onOutput != null) dialogs.On(onOutput);
            // Restore undoes the address change after the menu runs.
            using (new Restore(ComDef.CNST_SYVORIA_HTML_SETTING_PATH))
            {
                if (databaseDown)
                {
                    // Points the program at an address where no database answers, so both outputs
                    // fail after their confirmation.
                    ComIni.SetIniValue(ComDef.CNST_SYVORIA_HTML_SETTING_PATH, "Database", "SyvoriaDatabaseIpAddress", "localhost,1");
                }
                Ui.Click(form, menu);
            }
        });
    }
}
