extern alias usbite;
extern alias cmd;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Drives one of the two frmITE programs as a user does, against the device stand-in:
/// USBITE (12-byte frames) or CMD (16-byte frames). Tests run their bodies through Sta.
/// </summary>
public class Kit : IDisposable
{
    /// <summary>
    /// The None type of a slave icon.
    /// </summary>
    public const int None = 0xF;
    public Form form;
    public readonly int bytes, sdoSlot;

    public Kit(int bytes)
    {
        // Each kit starts from no saved settings; Restart keeps them.
        File.Delete("userdata.ini");
        File.Delete("motiondata.ini");
        this.bytes = bytes;
        sdoSlot = bytes == 12 ? 41 : 31;
        Open();
    }

    /// <summary>Starts the program and waits until it is shown: frmITE_Shown loads the settings and logs "Closed".</summary>
    void Open()
    {
        form = Start(bytes == 12 ? (Form)new usbite::BrabeVia.frmITE() : new cmd::BrabeVia.frmITE());
        WaitLog("Closed");
    }

    /// <summary>Closes the program and starts it again in the same folder.</summary>
    public void Restart()
    {
        Dispose();
        Open();
    }

    public static Form Start(Form f)
    {
        f.Show();
        // Lets Shown run and the form lay out before the test reads it.
        Pump(500);
        return f;
    }

    public void Dispose()
    {
        form.Close();
        // Lets the close finish before another form opens.
        Pump(300);
    }

    /// <summary>CMD, Parm, Data1, Data2 of an answer slot, as ECMUSB read it.</summary>
    public uint[] Resp(int slot)
    {
        // Each program's assembly has its own static ECMUSB.
        if (bytes == 12)
        {
            var r = usbite::BrabeVia.ECMUSB.respData[slot];
            return new uint[] { r.CMD, r.Parm, r.Data1, r.Data2 };
        }
        var c = cmd::BrabeVia.ECMUSB.respData[slot];
        return new uint[] { c.CMD, c.Parm, c.Data1, c.Data2 };
    }

    public T Get<T>(string name) { return Field<T>(form, name); }
    public void Click(string button) { Get<Button>(button).PerformClick(); }
    public void Set(string control, string text) { Get<Control>(control).Text = text; }
    public string Text(string control) { return Get<Control>(control).Text; }
    public string Log { get { return Text("richtxtLog"); } }
    /// <summary>The response view: the four slave ranges.</summary>
    public string View { get { return Text("txtSlave1") + Text("txtSlave5") + Text("txtSlave9") + Text("txtSlave13"); } }

    public void WaitLog(string text) { Wait(() => Log.Contains(text), "log: " + text); }
    public void WaitView(string text) { Wait(() => View.Contains(text), "view: " + text); }

    public void Connect()
    {
        Click("btnConnect");
        Wait(() => form.Text.Contains("Kit Ver"), "kit version in the title");
    }

    /// <summary>Connect, PreOP, and the topology clicked on the slave icons.</summary>
    public void PreOP(params int[] types)
    {
        Connect();
        Click("btnPreOP");
        Wait(() => Get<GroupBox>("gbNetSetup").Enabled, "PreOP");
        Topology(types);
    }

    /// <summary>To OP through PreOP with drive, IO, HSP, step and the end of the chain.</summary>
    public void OP()
    {
        PreOP(0, 1, 2, 3, None);
        Click("btnOP");
        Wait(() => Get<GroupBox>("gbServo").Enabled, "OP");
        WaitView("Statusword");
    }

    /// <summary>From OP back to PreOP, where the drive mode is chosen, and on to OP, which sends it.</summary>
    public void DriveMode(int index)
    {
        Click("btnPreOP");
        Wait(() => Get<GroupBox>("gbNetSetup").Enabled, "PreOP");
        Get<ComboBox>("cmbDriveMode").SelectedIndex = index;
        Click("btnOP");
        Wait(() => Get<GroupBox>("gbServo").Enabled, "OP");
    }

    /// <summary>Clicks each icon until it shows its slave's type, from slave 1 on.</summary>
    public void Topology(params int[] types) { Topology(form, types); }

    public static void Topology(Form form, params int[] types)
    {
        var icons = Field<Control[]>(form, "selectIcon");
        for (int i = 0; i < types.Length; i++)
            for (int n = 0; n < 5 && Field<int>(icons[i], "selected") != types[i]; n++) ClickIcon(icons[i]);
    }

    public static void ClickIcon(Control icon)
    {
        // OnClick is protected. Calling it raises Click as a user click would.
        typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(icon, new object[] { EventArgs.Empty });
    }

    public static T Field<T>(object o, string name)
    {
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // Private members of a base class are only found on that class itself, hence the walk up.
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, any);
            if (f != null) return (T)f.GetValue(o);
            var p = t.GetProperty(name, any);
            if (p != null) return (T)p.GetValue(o);
        }
        throw new MissingMemberException(o.GetType().Name, name);
    }

    public static void Pump(int ms)
    {
        // DoEvents keeps timers, background progress and repaints going while waiting.
        for (var end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(10)) Application.DoEvents();
    }

    public static void Wait(Func<bool> done, string what, int seconds = 60)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out waiting for " + what);
            Thread.Sleep(20);
            Application.DoEvents();
        }
    }

    /// <summary>Does what opens a modal window (a message box, a file dialog), and answers it once it is open.</summary>
    public static void Modal(Action open, Action<Form> answer)
    {
        bool answered = false;
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        // The timer starts before open, because a modal window keeps open from returning until it
        // closes; the window's own message loop still fires the tick.
        timer.Tick += delegate
        {
            var modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            // Answers only the first modal window.
            if (modal == null || answered) return;
            answered = true;
            answer(modal);
        };
        timer.Start();
        open();
        Wait(() => answered, "a modal window");
        timer.Dispose();
    }

    /// <summary>Does what opens a message box, closes the box and returns its text.</summary>
    public static string Box(Action open)
    {
        string text = null;
        // Reads the text from the message box form's private field.
        Modal(open, box => { text = Field<string>(box, "msgbox_text"); box.Close(); });
        return text;
    }

    static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

    static Kit()
    {
        // The ini files and log.rtf resolve against the test binaries' folder.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        var ui = new Thread(() => { foreach (var body in work.GetConsumingEnumerable()) body(); });
        // A background thread does not keep the test process alive.
        ui.IsBackground = true;
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
    }

    /// <summary>
    /// Runs a test's body on the one STA thread that all forms live on: Mono's Windows Forms
    /// posts the background workers' progress to the thread that first showed a form.
    /// </summary>
    public static void Sta(Action body)
    {
        Exception error = null;
        var done = new ManualResetEvent(false);
        // done is set even when the body throws, so the caller never hangs on a failed test.
        work.Add(() => { try { body(); } catch (Exception e) { error = e; } done.Set(); });
        done.WaitOne();
        // Rethrows on the test thread with the body's stack trace.
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }
}
