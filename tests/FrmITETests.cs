/*
 * Runs each user task against the 12-byte and 16-byte builds of frmITE through Kit, once per frame
 * size unless a Theory lists just one. Each test checks the log, the status text boxes, message
 * box texts and the respData slots, which Kit.Resp returns as CMD, Parm, Data1, Data2. Most tests
 * first reach a state: Connect, PreOP with a clicked topology, or OP with a drive, IO, HSP and
 * step slave in slots 1-4 and icon 5 set to 0xF. Kit.Wait pumps the message loop while it polls,
 * so the program's background updates reach the controls during a wait.
 */
extern alias cmd;
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The jobs of frmITE in USBITE (12-byte frames) and in CMD (16-byte frames): each test drives the
/// program's frmITE against the device stand-in and reads what the user sees.
/// </summary>
public class FrmITETests
{
    /// <summary>Drives counted for the topology drive, IO, HSP, step, none: the slaves past the clicked icons stay drives.</summary>
    static int Drives(int bytes) { return bytes == 12 ? 40 - 4 : 30 - 4; }

    [Theory, InlineData(12), InlineData(16)]
    public void ConnectShowsTheKitVersionAndDisconnectCloses(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.Connect();
            // Connect returns only once the title holds "Kit Ver", so the version is already
            // there.
            Assert.Contains("Kit Ver 22529", kit.form.Text);
            kit.WaitLog("Connect");
            // State 0x1 in txtMaster is what StatesEnableTheirGroups waits for after Init.
            Kit.Wait(() => kit.Text("txtMaster").Contains("State=0x1"), "state Init");
            kit.Click("btnDisConn");
            kit.WaitLog("Closed");
            Assert.True(kit.Get<Button>("btnConnect").Enabled);
        }
    });

    // USBITE's topology and Set Axis: RulesTests.IconsStepTheTypesAndSetAxisSendsTheTopologyOfEveryGroup
    [Theory, InlineData(16)]
    public void SetAxisLogsTheClickedTopologyAndTheSlavesFound(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            // Types by slave: 1 drive, 2 IO, 3 HSP, 4 step, 5 none (0xF).
            kit.PreOP(0, 1, 2, 3, Kit.None);
            kit.Get<int[]>("slaveTypeSelected")[24] = 1; // slave 25 an IO slave, as userdata.ini can set it
            kit.Click("btnSetAxis");
            // Drives(16) is 26; turning slave 25 into an IO slave leaves 25 drives and makes 2 IO.
            kit.WaitLog(Drives(bytes) - 1 + " drive, 2 IO, 1 HSP and 1 Step.");
            // The count found is logged apart from the topology, which here counts 25+2+1+1 = 29
            // slaves.
            kit.WaitLog("4 slaves found.");
            // the last topology word sent is the fourth, slaves 25-32
            Assert.Equal(3, cmd::BrabeVia.ECMUSB.cmdData[0].Parm & 0xFF);
            // Parm's low byte 3 is the fourth word when counted from 0.
            Assert.Equal(1u, cmd::BrabeVia.ECMUSB.cmdData[0].Data1);
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void SetDCAndDriveModeAreSentAndLogged(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.PreOP(0, Kit.None);
            // Index 2 of cmbCycleTime is the 1000 entry, as the log line below and the restart
            // test show.
            kit.Get<ComboBox>("cmbCycleTime").SelectedIndex = 2;
            kit.Click("btnSetDC");
            kit.WaitLog("Set Cycle Time = 1000");
            // The master's answer in slot 0 carries CMD 3 once the DC setting is taken.
            Kit.Wait(() => kit.Resp(0)[0] == 3, "Set DC at the master");
            // Index 1 of cmbDriveMode is CSV, as logged below.
            kit.Get<ComboBox>("cmbDriveMode").SelectedIndex = 1;
            kit.Get<RadioButton>("rbFreeRun").Checked = true;
            kit.Click("btnDriveMode");
            kit.WaitLog("Set Drive Mode = CSV, FREERUN");
            // Slot 1 answers CMD 6 once it has the drive mode.
            Kit.Wait(() => kit.Resp(1)[0] == 6, "drive mode at slave 1");
            // With CSV and free run chosen, the Jog button is hidden.
            Assert.False(kit.Get<Button>("btnJog").Visible);
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void StatesEnableTheirGroups(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.PreOP(0, Kit.None);
            // PreOP shows State 0x2, and the servo group stays disabled until OP.
            Assert.Contains("State=0x2", kit.Text("txtMaster"));
            Assert.False(kit.Get<GroupBox>("gbServo").Enabled);
            kit.Click("btnSafeOP");
            // SafeOP is detected by the network setup group turning disabled.
            Kit.Wait(() => !kit.Get<GroupBox>("gbNetSetup").Enabled, "SafeOP");
            Assert.Contains("State=0x4", kit.Text("txtMaster"));
            Assert.True(kit.Get<GroupBox>("gbObject").Enabled);
            Assert.False(kit.Get<GroupBox>("gbServo").Enabled);
            // Entering SafeOP logs the axis, cycle time and drive mode settings, though none of
            // them was clicked here.
            Assert.Contains("Set Axis-", kit.Log);
            Assert.Contains("Set Cycle Time", kit.Log);
            Assert.Contains("Set Drive Mode", kit.Log);
            kit.Click("btnOP");
            Kit.Wait(() => kit.Get<GroupBox>("gbServo").Enabled, "OP");
            // OP shows State 0x8 and enables the servo group and Go Home.
            Assert.Contains("State=0x8", kit.Text("txtMaster"));
            Assert.True(kit.Get<Button>("btnGoHome").Enabled);
            kit.Click("btnInit");
            // Init from OP disables the object group as well as the servo group.
            Kit.Wait(() => !kit.Get<GroupBox>("gbObject").Enabled, "Init");
            Assert.Contains("State=0x1", kit.Text("txtMaster"));
            Assert.False(kit.Get<GroupBox>("gbServo").Enabled);
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void ServoOnGoesToAllSlavesOneSlaveOrAllOfAKind(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.OP();
            var slaves = kit.Get<ComboBox>("cbSlave2");
            // One character per slot 1-4: '1' where the low three bits of Parm are all set, so
            // "1011" means slots 1, 3 and 4.
            Func<string> servo = () => string.Concat(Enumerable.Range(1, 4).Select(i => (kit.Resp(i)[1] & 7) == 7 ? "1" : "0"));
            // A single-slave entry reaches only slot 4.
            slaves.SelectedItem = "4 (Step)";
            kit.Click("btnServoOn");
            Kit.Wait(() => servo() == "0001", "servo on of slave 4");
            slaves.SelectedItem = "All Drive";
            kit.Click("btnServoOn");
            Kit.Wait(() => servo() == "1001", "servo on of the drives");
            slaves.SelectedItem = "All Slaves";
            kit.Click("btnServoOn");
            // All Slaves leaves the IO slave in slot 2 off.
            Kit.Wait(() => servo() == "1011", "servo on of all but the IO slave");
            slaves.SelectedItem = "All HSP";
            kit.Click("btnServoOff");
            // All HSP turns off only slot 3.
            Kit.Wait(() => servo() == "1001", "servo off of the HSP slave");
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void JogMovesByStepsTimesSpeedAndContinuousMotionStopsWhenUnticked(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.OP();
            kit.Click("btnServoOn");
            kit.WaitView("[1] Statusword=0x407");
            // The speed bar is named trackBarCSP1 in the 16-byte build, which also has
            // trackBarCSP2 for the HSP slave's second channel.
            kit.Get<TrackBar>(bytes == 12 ? "trackBarCSP" : "trackBarCSP1").Value = 25;
            kit.Get<NumericUpDown>("numJog").Value = 4;
            kit.Click("btnJog");
            // Speed 25 times 4 steps gives 100.
            kit.WaitView("[1] Position=100\r");
            kit.Get<CheckBox>("CBValue10").Checked = true;
            kit.Click("btnJog");
            // With CBValue10 ticked, the same jog adds 25×4×10 = 1000, so 100 becomes 1100.
            kit.WaitView("[1] Position=1100\r");

            var cont = kit.Get<CheckBox>("cbCSPCont");
            // Started before cbCSPCont is ticked and disposed right after that assignment, so it
            // must fire during the motion; it unticks the box once slot 1's position passes 5000.
            var untick = new Timer { Interval = 50 };
            untick.Tick += delegate { if ((int)kit.Resp(1)[2] > 5000) cont.Checked = false; };
            untick.Start();
            cont.Checked = true;
            untick.Dispose();
            kit.WaitLog("CSP - Stop");
            Kit.Pump(500);
            // Position read half a second after the stop; one second later it must not have
            // changed.
            uint stopped = kit.Resp(1)[2];
            Assert.True(stopped > 5000);
            Kit.Pump(1000);
            Assert.Equal(stopped, kit.Resp(1)[2]);

            // Back through PreOP to OP with drive mode index 2.
            kit.DriveMode(2);
            int ticks = 0;
            untick = new Timer { Interval = 50 };
            untick.Tick += delegate { if (++ticks == 5) cont.Checked = false; };
            untick.Start();
            cont.Checked = true;
            untick.Dispose();
            // After five ticks of continuous motion in that mode, slot 1 answers CMD 0x17.
            Assert.Equal(0x17u, kit.Resp(1)[0]);

            // continuous CSV moves by the velocity each cycle, and a disconnect stops it
            kit.DriveMode(1);
            int moved = 0;
            ticks = 0;
            var disconnect = new Timer { Interval = 50 };
            disconnect.Tick += delegate
            {
                // Any modal window open at a tick is closed.
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (box != null) box.Close();
                // Largest distance past the earlier stop position seen so far.
                moved = Math.Max(moved, (int)(kit.Resp(1)[2] - stopped));
                // Disconnects once the move passes 1,000,000 or after 100 ticks, about 5 s at 50
                // ms; the assert below needs the first of these.
                if (cont.Checked && (moved > 1000000 || ++ticks == 100)) kit.Click("btnDisConn");
            };
            disconnect.Start();
            cont.Checked = true;
            disconnect.Dispose();
            kit.WaitLog("Closed");
            Assert.True(moved > 1000000);
            Assert.True(kit.Get<Button>("btnConnect").Enabled);
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void GoHomeEndsAtMinusTheOffsetAndAbortStopsIt(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.OP();
            kit.Set("txtHomeOffset", "-3000");
            kit.Get<NumericUpDown>("numHoming").Value = 33;
            kit.Click("btnGoHome");
            // Slot 1 clears bit 0x400 of Parm while homing runs.
            Kit.Wait(() => (kit.Resp(1)[1] & 0x400) == 0, "homing running");
            kit.Click("btnAbortHome");
            kit.WaitLog("Go home finish.");
            // Aborted homing leaves slot 1 at position 0.
            Assert.Equal(0u, kit.Resp(1)[2]);

            kit.Click("btnGoHome");
            // The first finish line is already in the log, so this waits for a second one.
            Kit.Wait(() => kit.Log.Split('\n').Count(l => l.Contains("Go home finish.")) == 2, "the second homing");
            // Homing ends at -(-3000) = 3000 on the drive in slot 1 and the step slave in slot 4.
            kit.WaitView("[1] Position=3000\r");
            kit.WaitView("[4] Position=3000\r");

            Assert.Equal("Input value error", Kit.Box(() => { kit.Set("txtHomeOffset", "x"); kit.Click("btnGoHome"); }));
            Assert.True(kit.Get<Button>("btnGoHome").Enabled);
            kit.Get<RadioButton>("rbCmd").Checked = true;
            // In the command view, the SDO slot (41 for 12-byte, 31 for 16-byte frames) holds CMD
            // 0 after the refused homing.
            Kit.Wait(() => kit.Text("txtSDO").StartsWith("[" + kit.sdoSlot + "] CMD=0x0\r"), "no SDO command left");
            kit.Get<RadioButton>("rbResp").Checked = true;

            kit.Set("txtHomeOffset", "-3000");
            kit.Get<ComboBox>("cbSlave2").SelectedItem = "All HSP";
            kit.Click("btnGoHome");
            // All HSP homes only slot 3; slots 1 and 4 keep bit 0x400 set.
            Kit.Wait(() => (kit.Resp(3)[1] & 0x400) == 0, "homing of the HSP slave");
            Assert.Equal(0x400u, kit.Resp(1)[1] & 0x400);
            Assert.Equal(0x400u, kit.Resp(4)[1] & 0x400);
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void SDOWriteThenReadShowsTheValue(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.PreOP(0, Kit.None);
            kit.Set("txtValue", "999");
            kit.Click("btnWrite");
            // The write logs slave 1 and the value 999 in decimal.
            kit.WaitLog("Write 1 (Drive) 0x6099:1 = 999");
            // The SDO slot answers CMD 8 to the write.
            Kit.Wait(() => kit.Resp(kit.sdoSlot)[0] == 8, "SDO write");
            kit.Click("btnRead");
            // The read answers CMD 7 with 999 shown as 0x3E7 (3×256 + 14×16 + 7).
            Kit.Wait(() => kit.Text("txtSDO").Contains("CMD=0x7") && kit.Text("txtSDO").Contains("Value=0x3E7"), "SDO read");

            // Non-numeric text is refused with a box.
            Assert.Equal("Error value", Kit.Box(() => { kit.Set("txtValue", "abc"); kit.Click("btnWrite"); }));
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void IOOutputsAndTheIOControlWindowSetTheIOSlave(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.OP();
            kit.Set("cbOutput", "5555");
            kit.Click("btnOutput");
            kit.WaitLog("Set output = 0x5555");
            // cbOutput is read as hex: 0x5555 comes back from the IO slave in slot 2 as input
            // 21845.
            kit.WaitView("[2] Input=21845\r");
            Assert.Equal("Error output value", Kit.Box(() => { kit.Set("cbOutput", "XYZ"); kit.Click("btnOutput"); }));

            kit.Click("btnIOControl");
            // btnIOControl opens frmIOControl as the only form owned by frmITE, already set to the
            // IO slave.
            var io = kit.form.OwnedForms.Single();
            Assert.Equal("2 (IO)", Kit.Field<ComboBox>(io, "cbSlave").Text);
            Kit.Field<TextBox>(io, "txtOutput").Text = "AA";
            Kit.Field<Button>(io, "btnSet").PerformClick();
            kit.WaitLog("Set 2 (IO) output = 0xAA");
            // frmIOControl's 100 ms timer shows the slave's input once the output reaches it.
            Kit.Wait(() => Kit.Field<Label>(io, "labInput").Text == "Input = 0xAA", "the IO slave's input");
            io.Close();
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void MasterOutputIsReadBackAsTheMasterInput(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.Connect();
            kit.Set("txtOutputM", "2A");
            kit.Click("btnMasterO");
            kit.WaitLog("Set Master output = 0x2A");
            kit.Click("btnMasterI");
            // The master answers CMD 0x21 with the output it was given, 0x2A, in Data1.
            Kit.Wait(() => kit.Text("txtMaster").Contains("CMD=0x21") && kit.Text("txtMaster").Contains("Data1=0x2A"), "master input");
            Assert.Equal("Error output value", Kit.Box(() => { kit.Set("txtOutputM", "XYZ"); kit.Click("btnMasterO"); }));
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void ClearAlarmIsSentToTheSlaves(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.OP();
            kit.Click("btnClearAlm");
            kit.WaitLog("Clear All Slaves alarm");
            // Clear Alarm leaves CMD 0x10 in slots 1 and 4.
            kit.WaitView("[1] CMD=0x10");
            kit.WaitView("[4] CMD=0x10");
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void StatusViewShowsResponsesOrCommandsOfTheChosenRanges(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.OP();
            kit.Click("btnServoOn");
            kit.WaitView("[1] CMD=0x11");
            // Get Status replaces the servo-on CMD 0x11 in slot 1 with CMD 0x0.
            kit.Click("btnGetStatus");
            kit.WaitView("[1] CMD=0x0\r");

            kit.Get<RadioButton>("rbCmd").Checked = true;
            foreach (var range in new[] { "cmbSlave1", "cmbSlave2", "cmbSlave3", "cmbSlave4" })
                kit.Get<ComboBox>(range).SelectedIndex = 1;
            // Index 1 of each range starts the four boxes at slots 17, 21, 25, 29 for 12-byte
            // frames and 13, 16, 19, 22 for 16-byte frames.
            var first = bytes == 12 ? new[] { 17, 21, 25, 29 } : new[] { 13, 16, 19, 22 };
            // In the command view, txtMaster shows slot 0's Parm.
            Kit.Wait(() => kit.Text("txtMaster").Contains("[0] Parm=0x"), "the command view");
            Assert.StartsWith("[" + first[0] + "] CMD=0x0", kit.Text("txtSlave1"));
            Assert.StartsWith("[" + first[1] + "] CMD=0x0", kit.Text("txtSlave5"));
            Assert.StartsWith("[" + first[2] + "] CMD=0x0", kit.Text("txtSlave9"));
            Assert.StartsWith("[" + first[3] + "] CMD=0x0", kit.Text("txtSlave13"));

            kit.Get<RadioButton>("rbResp").Checked = true;
            kit.Get<ComboBox>("cmbSlave1").SelectedIndex = 0;
            // Range index 0 in the response view starts at slot 1.
            Kit.Wait(() => kit.Text("txtSlave1").StartsWith("[1] CMD=0x0\r\n[1] Statusword=0x407"), "the response view");
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void CRCSettingIsSentWithItsWarning(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.Connect();
            kit.Get<CheckBox>("cbCRCCommand").Checked = true;
            // The warning box comes up on the click, and the master then answers CMD 4.
            Assert.Equal("Warning: changes will take effect only at next reboot.", Kit.Box(() => kit.Click("btnCRC")));
            Kit.Wait(() => kit.Resp(0)[0] == 4, "the CRC command at the master");
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void LogIsSavedAsRtfAndCleared(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.Connect();
            kit.WaitLog("Connect");
            // The About box names the frame size.
            Assert.Contains("Integrated Test Environment (" + bytes + "Byte)", Kit.Box(() => kit.Get<ToolStripMenuItem>("aboutToolStripMenuItem").PerformClick()));

            var file = System.IO.Path.GetFullPath("log.rtf");
            // Deleted first so the checks below can only pass on a file this save wrote.
            System.IO.File.Delete(file);
            var save = kit.Get<SaveFileDialog>("saveFileLog");
            // The save dialog is answered by typing the full path into its file-name box and
            // pressing its save button.
            Kit.Modal(() => kit.Get<ToolStripMenuItem>("saveAsFileToolStripMenuItem").PerformClick(), dialog =>
            {
                Kit.Field<ComboBox>(save, "fileNameComboBox").Text = file;
                Kit.Field<Button>(save, "openSaveButton").PerformClick();
            });
            // The saved log is RTF and holds the logged text.
            Assert.StartsWith(@"{\rtf", System.IO.File.ReadAllText(file));
            Assert.Contains("Connect", System.IO.File.ReadAllText(file));

            kit.Get<ToolStripMenuItem>("clearAllToolStripMenuItem").PerformClick();
            Assert.Equal("", kit.Log);
        }
    });

    [Theory, InlineData(12), InlineData(16)]
    public void SettingsAreKeptAcrossARestart(int bytes) => Kit.Sta(() =>
    {
        using (var kit = new Kit(bytes))
        {
            kit.PreOP(0, 1, 2, 3, Kit.None);
            kit.Get<ComboBox>("cmbCycleTime").SelectedIndex = 2;
            kit.Get<ComboBox>("cmbDriveMode").SelectedIndex = 1;
            kit.Get<RadioButton>("rbFreeRun").Checked = true;
            // Restart keeps the settings files; only a new Kit deletes them.
            kit.Restart();
            Assert.Equal("1000", kit.Text("cmbCycleTime"));
            Assert.Equal("CSV", kit.Text("cmbDriveMode"));
            Assert.True(kit.Get<RadioButton>("rbFreeRun").Checked);
            // PreOP with no types keeps the topology loaded at start.
            kit.PreOP();
            kit.Click("btnSetAxis");
            // Same topology as before the restart: 36 or 26 drives, 1 IO, 1 HSP and 1 Step.
            kit.WaitLog(Drives(bytes) + " drive, 1 IO, 1 HSP and 1 Step.");
        }
    });
}
