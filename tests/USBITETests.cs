/*
 * Drives the USBITE main form and its production test on the simulated bus with 12-byte frames. It
 * covers HSP outputs sent together with the target position, the motion window running a group's
 * profile in CSP and CSV and keeping its settings across a restart, and a production test run that
 * fails when homing is aborted and passes when rerun. Each test checks the form's view or log and
 * the per-slave response words from Kit.Resp.
 */
extern alias basic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>The jobs that only USBITE (12-byte frames) and its production test have.</summary>
public class USBITETests
{
    [Fact]
    public void HSPOutputIsSentWithTheTargetPosition() => Kit.Sta(() =>
    {
        using (var kit = new Kit(12))
        {
            kit.OP();
            kit.Click("btnServoOn");
            // The jog waits until slave 3 reports this statusword.
            kit.WaitView("[3] Statusword=0x407");
            kit.Get<TrackBar>("trackBarCSP").Value = 10;
            kit.Get<NumericUpDown>("numJog").Value = 5;
            kit.Click("btnJog");
            kit.WaitView("[3] Position1=50\r");
            kit.Set("txtOutput1", "7");
            kit.Click("btnUpdateOutput");
            // Both lines in one wait show the output 7 coming back as Input1 while Position1 stays
            // 50, so the output goes out with the target position and does not replace it; the
            // response's first word must be 0x15.
            kit.WaitView("[3] Position1=50\r\n[3] Input1=0x7\r");
            Assert.Equal(0x15u, kit.Resp(3)[0]);
        }
    });

    [Fact]
    public void MotionWindowRunsAGroupsProfileAndKeepsIt() => Kit.Sta(() =>
    {
        using (var kit = new Kit(12))
        {
            kit.OP();
            kit.Click("btnSetMotion");
            // The form is found by name among the open visible forms; Single fails if none or more
            // than one matches.
            var motion = Application.OpenForms.Cast<Form>().Single(f => f.Name == "frmMotionControl" && f.Visible);
            var disabled = Kit.Field<CheckedListBox>(motion, "clbDisable");
            // The disable list names each slave by number and type.
            Assert.Equal(new[] { "01 (Drive)", "03 (HSP)", "04 (STEP)" }, disabled.Items.Cast<object>().Take(3).Select(i => i.ToString()));
            disabled.SetItemChecked(0, true);
            Kit.Field<Button>(motion, "btnAddGroup1").PerformClick();
            Assert.Equal("01 (Drive)", Kit.Field<CheckedListBox>(motion, "clbEnable1").Items[0].ToString());
            Kit.Field<Button>(motion, "btnCount").PerformClick();
            Assert.Equal("10000", Kit.Field<TextBox>(motion, "txtPulse1").Text);

            var repeat = Kit.Field<CheckBox>(motion, "cbRepeat");
            repeat.Checked = true;
            // The timer is started before the click so it can untick Repeat once slave 1's third
            // response word passes 10000, ending the repeats after the first run.
            var untick = new Timer { Interval = 20 };
            untick.Tick += delegate { if (kit.Resp(1)[2] > 10000) repeat.Checked = false; };
            untick.Start();
            Kit.Field<Button>(motion, "btnStart").PerformClick();
            untick.Dispose();
            // A multiple of 10000 at or above 20000 means the 10000-pulse profile went out whole
            // at least twice.
            Kit.Wait(() => kit.Resp(1)[2] >= 20000 && kit.Resp(1)[2] % 10000 == 0, "the profile sent twice or more");
            // Slave 4 is in no group, so its third response word must stay 0.
            Assert.Equal(0u, kit.Resp(4)[2]);
            // in CSV the profile goes out as velocities
            kit.DriveMode(1);
            // After switching to CSV, slave 1 must receive command 0x16.
            Kit.Field<Button>(motion, "btnStart").PerformClick();
            Kit.Wait(() => kit.Resp(1)[0] == 0x16, "the CSV command at slave 1");

            // The changed target must survive: Quit hides the form, and after Restart the reopened
            // form shows 20.
            Kit.Field<TextBox>(motion, "txtTarget11").Text = "20";
            Kit.Field<Button>(motion, "btnQuit").PerformClick();
            Assert.False(motion.Visible);
            motion.Dispose();
            kit.Restart();
            kit.OP();
            kit.Click("btnSetMotion");
            motion = Application.OpenForms.Cast<Form>().Single(f => f.Name == "frmMotionControl" && f.Visible);
            Assert.Equal("20", Kit.Field<TextBox>(motion, "txtTarget11").Text);
            motion.Dispose();
        }
    });

    [Fact]
    public void ProductionTestAllRunsFrmITEToTestOK() => Kit.Sta(() =>
    {
        // Deleting userdata.ini makes the test start without settings saved by an earlier run.
        File.Delete("userdata.ini");
        var test = Kit.Start(new basic::BrabeVia.frmTest());
        var main = Kit.Field<Form>(test, "frmMain");
        Kit.Wait(() => Kit.Field<RichTextBox>(main, "richtxtLog").Text.Contains("Closed"), "frmITE shown");
        // the operator sets the simulated bus on frmITE: one drive, then the end of the chain
        Kit.Topology(main, 0, Kit.None);
        var items = Kit.Field<DataTable>(test, "testItems");
        // Only row 1 of the test items is selected to run.
        items.Rows[1]["Selected"] = true;
        var start = Kit.Field<Button>(test, "btnStart");

        // the operator aborts the second homing: it ends away from the offset, and the item fails
        var abort = new Timer { Interval = 100 };
        // Every 100 ms the timer looks for the logged home mode 33 while bit 0x400 of slave 1's
        // response Parm is clear, then stops itself and clicks Abort, so only one homing is
        // aborted.
        abort.Tick += delegate
        {
            if (Kit.Field<RichTextBox>(main, "richtxtLog").Text.Contains("Set home mode = 33") && (basic::BrabeVia.ECMUSB.respData[1].Parm & 0x400) == 0)
            {
                abort.Stop();
                Kit.Field<Button>(main, "btnAbortHome").PerformClick();
            }
        };
        abort.Start();
        start.PerformClick();
        abort.Dispose();
        // The aborted homing leaves the axis away from the offset, which logs the error,
        // disconnects and marks row 1 Fail.
        Assert.Contains("Home Offset error.", Kit.Field<RichTextBox>(test, "richtxtLog").Text);
        Assert.Contains("Disconnection...Test Fail", Kit.Field<RichTextBox>(test, "richtxtLog").Text);
        Assert.Equal("Fail", items.Rows[1]["Result"]);

        // The log is cleared so the asserts below see only the second run.
        Kit.Field<RichTextBox>(test, "richtxtLog").Clear();
        Kit.Pump(1000);
        start.PerformClick();
        var log = Kit.Field<RichTextBox>(test, "richtxtLog").Text;
        // Without the abort, homing reaches offset -3000, the 20000-pulse move runs and row 1 ends
        // OK.
        Assert.Contains("Go Home Mode 33, offset -3000 success", log);
        Assert.Contains("Send 20000 pulse. Move 20000 pulse...", log);
        Assert.Contains("Disconnection...Test OK", log);
        Assert.Equal("OK", items.Rows[1]["Result"]);
        test.Close();
        Kit.Pump(300);
    });
}
