extern alias app;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using app::DRANERIO.DRANERIO;
using app::DRANERIO.DRANERIO.Module;
using Xunit;

/// <summary>Every test runs from the test output folder, the program's working folder.</summary>
[CollectionDefinition("program")]
public class ProgramCollection : ICollectionFixture<ProgramFolder>, ICollectionFixture<FullOutputRun>
{
}

public class ProgramFolder
{
    public ProgramFolder()
    {
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        Directory.CreateDirectory("Log");
    }
}

/// <summary>Runs the program's forms on one UI thread and reaches their private members.</summary>
internal static class Ui
{
    private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();

    static Ui()
    {
        var thread = new Thread(() => { foreach (Action action in Queue.GetConsumingEnumerable()) action(); }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    /// <summary>Runs the action on the UI thread and waits for it.</summary>
    public static void Run(Action action, int seconds = 180)
    {
        Exception error = null;
        using (var done = new ManualResetEventSlim())
        {
            Queue.Add(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            });
            if (!done.Wait(TimeSpan.FromSeconds(seconds))) throw new TimeoutException("UI action did not end");
        }
        if (error != null) ExceptionDispatchInfo.Capture(error is TargetInvocationException ? error.InnerException : error).Throw();
    }

    /// <summary>Handles window messages until the condition holds.</summary>
    public static void Pump(Func<bool> until, int seconds = 120)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!until())
        {
            if (DateTime.Now > end) throw new TimeoutException("condition not reached");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Shows the main window and runs the action on it while the dialogs are answered, then closes
    /// it; returns the messages shown until the action ended.
    /// </summary>
    public static List<string> MainWindow(Action<TOLSMH001, Dialogs> action)
    {
        List<string> messages = null;
        Run(() =>
        {
            using (var dialogs = new Dialogs())
            using (var form = new TOLSMH001())
            {
                form.Show();
                action(form, dialogs);
                messages = dialogs.Messages.ToList();
                dialogs.Confirm = text => true;
                if (form.Visible) form.Close();
            }
        });
        return messages;
    }

    /// <summary>Calls a private event handler as a click would.</summary>
    public static void Click(object form, string handler)
    {
        form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
    }

    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }
}

/// <summary>
/// While it lives: records the text of each message box and answers it (OK unless Confirm says
/// otherwise), and runs the action registered for each program form that opens.
/// </summary>
internal sealed class Dialogs : IDisposable
{
    public readonly List<string> Messages = new List<string>();
    public Func<string, bool> Confirm = text => true;
    private readonly Dictionary<Type, Action<Form>> actions = new Dictionary<Type, Action<Form>>();
    private readonly HashSet<Form> seen = new HashSet<Form>();
    private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

    public Dialogs()
    {
        timer.Tick += Tick;
        timer.Start();
    }

    public void On<T>(Action<T> action) where T : Form
    {
        actions[typeof(T)] = form => action((T)form);
    }

    private void Tick(object sender, EventArgs e)
    {
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
        {
            if (!form.Visible || !form.IsHandleCreated || seen.Contains(form)) continue;
            Action<Form> action;
            if (form.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm")
            {
                seen.Add(form);
                string text = Ui.Field<string>(form, "msgbox_text");
                Messages.Add(text);
                List<Button> buttons = form.Controls.OfType<Button>().ToList();
                (Confirm(text) ? buttons.First() : buttons.Last()).PerformClick();
            }
            else if (actions.TryGetValue(form.GetType(), out action))
            {
                seen.Add(form);
                form.BeginInvoke(action, form);
            }
        }
    }

    public void Dispose()
    {
        timer.Dispose();
    }
}

/// <summary>The database stand-in, through the program's own connection.</summary>
internal static class Db
{
    public static DataTable Query(string sql)
    {
        using (var connection = new app::System.Data.SqlClient.SqlConnection(ComFunc.GetConnectionString()))
        {
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            var table = new DataTable();
            new app::System.Data.SqlClient.SqlDataAdapter(command).Fill(table);
            return table;
        }
    }

    public static int Execute(string sql)
    {
        using (var connection = new app::System.Data.SqlClient.SqlConnection(ComFunc.GetConnectionString()))
        {
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteNonQuery();
        }
    }
}

/// <summary>Keeps a file as it was, to put it back after a test changes it.</summary>
internal sealed class Restore : IDisposable
{
    private readonly string path;
    private readonly byte[] content;

    public Restore(string path)
    {
        this.path = path;
        content = File.ReadAllBytes(path);
    }

    public void Dispose()
    {
        File.WriteAllBytes(path, content);
    }
}

/// <summary>What the program's log files gained since this mark.</summary>
internal sealed class LogMark
{
    private readonly Dictionary<string, long> sizes = Directory.GetFiles("Log").ToDictionary(f => f, f => new FileInfo(f).Length);

    public string Added()
    {
        return string.Concat(Directory.GetFiles("Log").Select(f =>
        {
            long from;
            sizes.TryGetValue(f, out from);
            using (var stream = File.OpenRead(f))
            {
                stream.Seek(from, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }));
    }
}
