/*
 * Opens the version and settings dialogs from the main window's menu and checks their fields,
 * validation and saving. dialogs.On registers an action to run when a dialog of the given type is
 * shown, and Ui.MainWindow returns the messages shown meanwhile, so each test checks both field
 * values and message order. The settings tests wrap each run in Restore so their ini changes are
 * undone.
 */
extern alias app;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using app::DRANERIO.DRANERIO;
using app::DRANERIO.DRANERIO.Module;
using Xunit;

/// <summary>The settings and version dialogs.</summary>
[Collection("program")]
public class DialogTests
{
    [Fact]
    public void Version_ShowsNameVersionAndCopyright()
    {
        string[] texts = null;
        bool closed = false;
        Ui.MainWindow((form, dialogs) =>
        {
            dialogs.On<TOLSMH002>(version =>
            {
                // The labels are read before OK is clicked, while the modal dialog is still open.
                texts = new[] { "lblApplicationName", "lblVersion", "lblCopyright" }.Select(l => Ui.Field<Label>(version, l).Text).ToArray();
                Ui.Field<Button>(version, "btnOK").PerformClick();
            });
            Ui.Click(form, "tsmiVersionInfo_Click");
            // This is set only after Click returns, that is, once the dialog has closed.
            closed = true;
        });
        Assert.True(closed);
        Assert.Equal(new[] { ComVersion.CNST_APPLICATION_NAME, "Version " + ComVersion.CNST_VERSION, ComVersion.CNST_COPYRIGHT }, texts);
    }

    [Fact]
    public void Settings_ShowsTheIniValues_RefusesSameFolders_SavesAndReadsBack()
    {
        using (new Restore(ComDef.CNST_OPTION_SETTING_PATH))
        {
            // Presets the copy path so the dialog has a known non-default value to show.
            ComIni.SetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Html", "HtmlCopyPath", "/tmp/copy");
            string original = File.ReadAllText(ComDef.CNST_OPTION_SETTING_PATH);
            string[] shown = null, refused = null, reopened = null;
            var messages = InSettings(settings =>
            {
                shown = Values(settings);
                // The output and copy folders differ only by a trailing slash and count as the
                // same folder, so E0019 appears and the ini text stays identical.
                Save(settings, "10", "/tmp/site", "/tmp/site/");
                refused = new[] { File.ReadAllText(ComDef.CNST_OPTION_SETTING_PATH) };
                // With distinct folders, the save succeeds with I0002; the second InSettings then
                // reopens the dialog to read the values back.
                Save(settings, "10", "/tmp/site", "/tmp/copy2");
            });
            messages.AddRange(InSettings(settings =>
            {
                reopened = Values(settings);
                Ui.Click(settings, "btnCancel_Click");
            }));

            // These values come from the first opening, before any save.
            Assert.Equal(new[] { "5", "", "/tmp/copy" }, shown);
            Assert.Equal(new[] { original }, refused);
            Assert.Equal(new[] { ComMessage.CNST_MSG_E0019, ComMessage.CNST_MSG_I0002 }, messages);
            Assert.Equal(new[] { "10", "/tmp/site", "/tmp/copy2" }, reopened);
            // The saved folders are returned with "\OutputHtml\" and "\" appended.
            Assert.Equal("/tmp/site\\OutputHtml\\", ComFunc.GetPathOutputHtml());
            Assert.Equal("/tmp/copy2\\", ComFunc.GetPathCopyHtml());
            Assert.Equal("10", ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "Interval"));
        }
    }

    /// <summary>
    /// An empty interval gives E0011, while 2, 601 and non-numeric text give E0012. Only 600 saves,
    /// with I0002.
    /// </summary>
    [Theory]
    [InlineData("", "E0011")]
    [InlineData("2", "E0012")]
    [InlineData("601", "E0012")]
    [InlineData("x", "E0012")]
    [InlineData("600", "I0002")]
    public void Settings_IntervalMustBeGivenWithin3To600Seconds(string interval, string message)
    {
        using (new Restore(ComDef.CNST_OPTION_SETTING_PATH))
        {
            string original = File.ReadAllText(ComDef.CNST_OPTION_SETTING_PATH);
            var messages = InSettings(settings =>
            {
                Save(settings, interval, "", "");
                // A refused save leaves the dialog open, so it is cancelled here; after a
                // successful save it is no longer visible.
                if (settings.Visible) Ui.Click(settings, "btnCancel_Click");
            });
            // Reflection turns the code into its constant; for example, "E0012" reads
            // ComMessage.CNST_MSG_E0012.
            Assert.Equal(new[] { (string)typeof(ComMessage).GetField("CNST_MSG_" + message).GetValue(null) }, messages);
            // The ini text must be unchanged exactly when the message is not I0002.
            Assert.Equal(message != "I0002", original == File.ReadAllText(ComDef.CNST_OPTION_SETTING_PATH));
        }
    }

    private static string[] Values(TOLSMH003 settings)
    {
        return new[] { "txtInterval", "txtHtmlOutputPath", "txtHtmlCopyPath" }.Select(t => Ui.Field<TextBox>(settings, t).Text).ToArray();
    }

    private static void Save(TOLSMH003 settings, string interval, string output, string copy)
    {
        Ui.Field<TextBox>(settings, "txtInterval").Text = interval;
        Ui.Field<TextBox>(settings, "txtHtmlOutputPath").Text = output;
        Ui.Field<TextBox>(settings, "txtHtmlCopyPath").Text = copy;
        Ui.Click(settings, "btnSave_Click");
    }

    /// <summary>Opens 設定 from the main window's menu; returns the messages shown while it was open.</summary>
    private static List<string> InSettings(Action<TOLSMH003> action)
    {
        return Ui.MainWindow((form, dialogs) =>
        {
            dialogs.On(action);
            Ui.Click(form, "tsmiSetting_Click");
        });
    }
}
