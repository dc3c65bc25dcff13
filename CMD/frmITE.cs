/*
 * Drives a USB-attached controller from a Windows Forms test panel. Handlers fill the shared
 * ECMUSB.cmdData slots and push them with USBTx: slot 0 for the master, 1–30 for slaves, 31 for
 * object reads and writes. bgwGetResp reads ECMUSB.respData in the background and hands batches to
 * the UI thread, whose progress handler refreshes the display and finishes the state requests,
 * slave checks and homing that buttons started through the stateCheck, slavesCheck and goHome
 * flags. Slave types chosen in the select cells live in slaveTypeSelected and are saved to and
 * loaded from userdata.ini. Continuous jogging and Motion stream frames on the UI thread, and
 * while motionSending is set other buttons only stage values for that stream to send.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace BrabeVia
{
    public partial class frmITE : Form
    {

        /// <summary>
        /// Sixteen cells in the Net Setup box; they show one group of sixteen slave numbers at a
        /// time, chosen by cmbGroup.
        /// </summary>
        select[] selectIcon = new select[16];
        /// <summary>
        /// Slave type per slave number minus one, in three groups of sixteen: 0 Drive, 1 IO, 2 HSP,
        /// 3 Step, 4 for a cell past slave 30, and 15 stops every per-slave loop at that slot. Only
        /// the first 30 entries feed commands.
        /// </summary>
        private int[] slaveTypeSelected = new int[48];
        /// <summary>
        /// Group whose cells are currently on screen; -1 until the first group change, so nothing
        /// is written back on the first load.
        /// </summary>
        int preGroup = -1;

        /// <summary>
        /// Gates the groups beyond the first, the Motion window and the form background colour.
        /// </summary>
        bool isSK = false;
        /// <summary>
        /// Set on connect and cleared on close; the worker stops when it clears, and USBTx ends the
        /// process if asked to send while it is false.
        /// </summary>
        internal bool isOpen = false;
        internal bool inHomingMode = false;
        /// <summary>
        /// goHomeStart makes every progress report poll the homing slave; goHomeFinish then reloads
        /// positions once and re-enables the home buttons.
        /// </summary>
        internal bool goHomeStart = false;
        internal bool goHomeFinish = false;
        /// <summary>
        /// Per-type counts from checkTopology; checkResponse uses their sum as the number of slaves
        /// it shows.
        /// </summary>
        internal byte DriveCnt = 0;
        internal byte IOCnt = 0;
        internal byte HSPCnt = 0;
        internal byte StepCnt = 0;
        /// <summary>
        /// Countdown driven by progress reports: 10 and above means a requested state is awaited, 1
        /// to 9 means the reported state is simply adopted into nowState.
        /// </summary>
        byte stateCheck = 0;
        /// <summary>
        /// When nonzero, the next progress reports either log the slave count (reply command 2) or
        /// copy actual positions into TargetPosition.
        /// </summary>
        byte slavesCheck = 0;

        /// <summary>
        /// Values match the low state byte of respData[0].Parm; each F member is a base state plus
        /// 0x10, and the progress handler keeps only the low four bits when it adopts the state
        /// directly.
        /// </summary>
        internal enum state : int
        {
            Init = 1,
            PreOP = 2,
            SafeOP = 4,
            OP = 8,
            FI = 0x11,
            FP = 0x12,
            FS = 0x14,
            FO = 0x18
        }

        /// <summary>
        /// Last state confirmed by a progress report; it decides which group boxes buttonControl
        /// enables.
        /// </summary>
        state nowState;
        state requestedState;
        /// <summary>
        /// Packed slave types for SET_AXIS, one four-bit digit per slave and eight slaves per word;
        /// Drive slaves add 0, so only IO, HSP and Step leave a mark.
        /// </summary>
        uint[] Topology = new uint[5];
        /// <summary>
        /// Worker pause in milliseconds between reads; with timesToShow the UI is updated once per
        /// 50 reads, about every half second plus read time.
        /// </summary>
        internal int timeToRead = 10;
        internal int timesToShow = 50;
        /// <summary>
        /// Output words for HSP slaves, parsed from the two hex boxes by btnUpdateOutput and copied
        /// into every HSP frame built later.
        /// </summary>
        private uint slaveOutput1 = 0;
        private uint slaveOutput2 = 0;
        /// <summary>
        /// Last slave given the go-home command; its reply status is polled to detect the end of
        /// homing.
        /// </summary>
        private int homingSlave = 0;
        /// <summary>
        /// Jog step per frame from the track bars, stored as uint; a step of -1000 becomes
        /// 4294966296 and is cast back to int when added, so it still subtracts 1000.
        /// </summary>
        private uint CSP_Value1 = 0;
        private uint CSP_Value2 = 0;
        /// <summary>
        /// Frames sent by the streaming loops, used to sleep only on every fifth frame.
        /// </summary>
        int sendCnt = 0;
        /// <summary>
        /// True when slot 31 held an object request in the frame just sent; the streaming loops
        /// then clear it so the request goes out in exactly one frame.
        /// </summary>
        bool SDOClear = false;
        /// <summary>
        /// Failed report batches; the fifth, 105th and so on ask whether to stop checking.
        /// </summary>
        int CRCErrorCnt = 0;
        /// <summary>
        /// When true, progress reports are processed even if no read in the batch succeeded.
        /// </summary>
        bool disableCRCCheck = false;

        public frmITE()
        {
            InitializeComponent();

            // DropDownList boxes start with no selection; index 0 gives values that btnSetDC and
            // btnDriveMode can parse.
            cmbCycleTime.SelectedIndex = cmbOffset.SelectedIndex = cmbDriveMode.SelectedIndex = cmbDCMode.SelectedIndex = 0;

            // Cells sit 25 pixels apart from x = 130, so cell 16 lands at x = 505; the group
            // selector relabels their numbers later.
            for (int i = 0; i < 16; i++)
            {
                selectIcon[i] = new select();
                selectIcon[i].Location = new System.Drawing.Point(130 + 25 * i, 32);
                selectIcon[i].AutoSize = false;
                selectIcon[i].Size = new System.Drawing.Size(20, 113);
                selectIcon[i].labNum.Text = (i + 1).ToString();
                gbNetSetup.Controls.Add(selectIcon[i]);
            }

            // Thirty slaves at most; TargetPosition holds a first-axis position for slaves 1 to 30
            // at 0..29 and an HSP second axis at 30..59.
            IOSlaves = new byte[30];
            DriveSlaves = new byte[30];
            TargetPosition = new int[60];
            motionSending = false;

            checkIsSk();
        }


        /// <summary>
        /// Enables the group boxes that fit the confirmed state: Init allows only state changes,
        /// PreOP adds Net Setup and object access, SafeOP adds homing setup, OP enables drive, jog,
        /// motion and homing. The F states leave the boxes as they are, and State Control is always
        /// re-enabled.
        /// </summary>
        private void buttonControl(state s)
        {
            switch (s)
            {
                default:
                    break;
                case state.Init:
                    gbNetSetup.Enabled = false;

                    gbOutput.Enabled = gbServo.Enabled = gbCSC.Enabled = gbMotion.Enabled = gbHome.Enabled = gbObject.Enabled = gbClearAlm.Enabled = false;

                    break;
                case state.PreOP:
                    gbOutput.Enabled = gbServo.Enabled = gbCSC.Enabled = gbMotion.Enabled = gbHome.Enabled = gbClearAlm.Enabled = false;
                    gbNetSetup.Enabled = gbObject.Enabled = true;
                    break;
                case state.SafeOP:
                    btnGoHome.Enabled = false;
                    gbNetSetup.Enabled = gbOutput.Enabled = gbServo.Enabled = gbCSC.Enabled = gbMotion.Enabled = gbClearAlm.Enabled = false;

                    gbHome.Enabled = gbObject.Enabled = true;
                    btnAbortHome.Enabled = numHoming.Enabled = true;
                    break;
                case state.OP:
                    gbNetSetup.Enabled = false;
                    btnAbortHome.Enabled = numHoming.Enabled = true;
                    btnGoHome.Enabled = true;
                    gbObject.Enabled = gbServo.Enabled = gbClearAlm.Enabled = true;
                    gbCSC.Enabled = gbMotion.Enabled = gbHome.Enabled = true;

                    // Slave I/O is enabled only when checkTopology found IO slaves, since
                    // outputValue has one entry per IO slave.
                    gbOutput.Enabled = outputValue.Length > 0;
                    break;
                case state.FI:
                    break;
                case state.FP:
                    break;
                case state.FS:
                    break;
                case state.FO:
                    break;
            }
            gbState.Enabled = true;
        }

        /// <summary>
        /// Opens the link, sends master command 0xF0 in slot 0 and starts the reader. stateCheck =
        /// 2 makes the next two progress reports adopt the reported state and put Data1 in the
        /// title; checkTopology then builds the slave lists from the saved types.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (ECMUSB.OpenECMUSB())
            {
                isOpen = true;
                btnConnect.Enabled = false;
                btnDisConn.Enabled = gbState.Enabled = gbMasterIO.Enabled = gbCRC.Enabled = true;
                resetCmd();
                ECMUSB.cmdData[0].CMD = 0xF0;
                USBTx();
                stateCheck = 2;
                if (!bgwGetResp.IsBusy) bgwGetResp.RunWorkerAsync();
                checkTopology();
                logMessage("Connect");
            }
            else
            {
                MessageBox.Show("Open Failed." + Environment.NewLine + "No Slaves found.");
                logMessage("Connect Failed", true);
            }
        }
        /// <summary>
        /// Appends a time-stamped line to the log, red for errors; the colour survives Save As File
        /// because the log is written as RTF.
        /// </summary>
        internal void logMessage(string msg, bool isError = false)
        {
            richtxtLog.SelectionColor = isError ? System.Drawing.Color.Red : System.Drawing.Color.Black;
            richtxtLog.AppendText(DateTime.Now.ToString("MM-dd HH:mm:ss ") + " " + msg + "\r\n");
        }
        /// <summary>
        /// Unchecking cbCSPCont ends a running continuous loop, and clearing isOpen stops the
        /// worker even before cancellation is seen. The close runs under _USBLock so it cannot cut
        /// into a read or write in progress. frmITE_Shown calls this with null arguments to start
        /// in the disconnected layout.
        /// </summary>
        private void btnDisConn_Click(object sender, EventArgs e)
        {
            cbCSPCont.Checked = false;
            bgwGetResp.CancelAsync();

            btnDisConn.Enabled = isOpen = false;
            gbNetSetup.Enabled = gbState.Enabled = gbServo.Enabled = gbCSC.Enabled = gbMotion.Enabled = false;
            gbOutput.Enabled = gbHome.Enabled = gbObject.Enabled = gbClearAlm.Enabled = gbMasterIO.Enabled = gbCRC.Enabled = false;

            btnConnect.Enabled = true;
            lock (_USBLock) ECMUSB.CloseECMUSB();

            logMessage("Closed");
        }

        /// <summary>
        /// Sends command 2 four times with Parm 0 to 3 and Data1 = Topology[Parm], covering slaves
        /// 1 to 32 at eight per word. slavesCheck = 1 lets the next report with reply command 2 log
        /// how many slaves were found.
        /// </summary>
        private void btnSetAxis_Click(object sender, EventArgs e)
        {
            slavesCheck = 1;
            checkTopology();
            resetCmd();
            ECMUSB.cmdData[0].CMD = 2;
            for (ushort i = 0; i < 4; i++)
            {
                ECMUSB.cmdData[0].Parm = i;
                ECMUSB.cmdData[0].Data1 = Topology[i];
                USBTx();
            }

            logMessage("Set Axis- " + Environment.NewLine + DriveCnt + " drive, " + IOCnt + " IO, " + HSPCnt + " HSP and " + StepCnt + " Step.");


        }


        /// <summary>
        /// Rebuilds counts, Topology and both slave lists from slaveTypeSelected. Slaves are added
        /// in number order and only types 0 to 3 are listed, so cbSlave2 position n is slave n when
        /// no earlier slave is left out. Example: slave 10 (i = 9) as HSP adds 2 * 16^1 = 0x20 to
        /// Topology[1].
        /// </summary>
        private void checkTopology()
        {
            // Calling the group handler with the same group stores the cells back into
            // slaveTypeSelected and reloads them, so edits made in the panel are counted.
            cmbGroup_SelectedIndexChanged(null, null);

            StepCnt = HSPCnt = IOCnt = DriveCnt = 0;
            for (int i = 0; i < Topology.Length; i++) Topology[i] = 0;
            cbSlave.Items.Clear();
            cbSlave2.Items.Clear();
            cbSlave2.Items.Add("All Slaves");


            for (int i = 0; i < 30; i++)
            {
                switch (slaveTypeSelected[i])
                {
                    case 0:
                        DriveSlaves[DriveCnt++] = (byte)(i + 1);
                        cbSlave.Items.Add((i + 1) + " (Drive)");
                        cbSlave2.Items.Add((i + 1) + " (Drive)");
                        break;
                    case 1:
                        cbSlave.Items.Add((i + 1) + " (IO)");
                        cbSlave2.Items.Add((i + 1) + " (IO)");
                        IOSlaves[IOCnt++] = (byte)(i + 1);
                        Topology[i / 8] += (uint)Math.Pow(16, i % 8);
                        break;
                    case 2:
                        HSPCnt++;
                        cbSlave.Items.Add((i + 1) + " (HSP)");
                        cbSlave2.Items.Add((i + 1) + " (HSP)");
                        Topology[i / 8] += (uint)(Math.Pow(16, i % 8) * 2);
                        break;
                    case 3:
                        StepCnt++;
                        cbSlave.Items.Add((i + 1) + " (Step)");
                        cbSlave2.Items.Add((i + 1) + " (Step)");
                        Topology[i / 8] += (uint)(Math.Pow(16, i % 8) * 3);
                        break;

                }
            }

            // Type-wide entries are offered only when such slaves exist; slaveAnalysis recognises
            // them by the trailing type name.
            if (DriveCnt > 0)
            {
                cbSlave2.Items.Add("All Drive");
            }
            if (HSPCnt > 0)
            {
                cbSlave2.Items.Add("All HSP");
            }

            if (StepCnt > 0)
            {
                cbSlave2.Items.Add("All Step");
            }

            // Sized to the IO count found, so btnOutput can store one value per IO slave in list
            // order.
            outputValue = new uint[IOCnt];
            cbSlave2.SelectedIndex = cbSlave.SelectedIndex = 0;

        }

        /// <summary>
        /// Zeroes all 32 command slots. Handlers that build a fresh frame call it first so no slot
        /// repeats a command from an earlier frame.
        /// </summary>
        public static void resetCmd()
        {
            for (int i = 0; i < 32; i++)
            {
                ECMUSB.cmdData[i].Data1 = ECMUSB.cmdData[i].Data2 = ECMUSB.cmdData[i].Data3 = 0;
                ECMUSB.cmdData[i].Parm = ECMUSB.cmdData[i].CMD = 0;
            }
        }
        /// <summary>
        /// Walks up from Init: PreOP first, then the Net Setup sends, then the OP request, each
        /// followed by a one-second sleep and DoEvents so queued progress reports can update
        /// nowState. If a state is not confirmed in time, the next branch is skipped and OP is
        /// requested from wherever the link stands.
        /// </summary>
        private void btnOP_Click(object sender, EventArgs e)
        {
            gbState.Enabled = false;
            if (nowState == state.Init)
            {
                btnPreOP.PerformClick();
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();
            }
            if (nowState == state.PreOP)
            {
                btnSetAxis.PerformClick();
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();
                btnSetDC.PerformClick();
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();
                btnDriveMode.PerformClick();
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();

            }
            logMessage("Change to OP");
            resetCmd();
            // Command 1 requests a state; Data1 carries the value 8 that the reply's low state
            // byte must equal.
            ECMUSB.cmdData[0].CMD = 1;
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = 8;
            ECMUSB.cmdData[0].Data2 = 0;

            USBTx();
            requestedState = state.OP;
            // Twenty gives the progress handler ten mismatching reports, counting 20 down to 11,
            // before it gives up at 10.
            stateCheck = 20;
        }

        /// <summary>
        /// Puts command 6 into all thirty slave slots with Data1 = 8, 9 or 10 for CSP, CSV or CST
        /// and Data2 = 0 for FreeRun or 1 for DCSYNC. The Jog button is shown only for CSP.
        /// </summary>
        private void btnDriveMode_Click(object sender, EventArgs e)
        {
            resetCmd();
            uint driveMode;
            switch (cmbDriveMode.Text)
            {
                case "CSP":
                    driveMode = 8;
                    btnJog.Visible = true;
                    break;
                case "CSV":
                    driveMode = 9;
                    btnJog.Visible = false;
                    break;
                case "CST":
                    driveMode = 10;
                    btnJog.Visible = false;
                    break;
                default:
                    driveMode = 8;
                    break;
            }
            uint DCMode = rbFreeRun.Checked ? (uint)0 : 1;
            for (int i = 1; i < 31; i++)
            {
                ECMUSB.cmdData[i].CMD = 6;
                ECMUSB.cmdData[i].Parm = 0;
                ECMUSB.cmdData[i].Data1 = driveMode;
                ECMUSB.cmdData[i].Data2 = DCMode;
            }
            USBTx();
            logMessage("Set Drive Mode = " + cmbDriveMode.Text + ", " + (rbFreeRun.Checked ? "FREERUN" : "DCSYNC"));
        }

        /// <summary>
        /// Does not reset the frame: only slot 0 is rewritten, with Data1 = the cycle time and
        /// Data2 = offset plus 65536 times the DC mode index. With 65535 and index 0, Data2 is
        /// 0x0000FFFF; both texts must parse or uint.Parse throws.
        /// </summary>
        private void btnSetDC_Click(object sender, EventArgs e)
        {
            ECMUSB.cmdData[0].CMD = 3;
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = uint.Parse(cmbCycleTime.Text);
            ECMUSB.cmdData[0].Data2 = uint.Parse(cmbOffset.Text) + (uint)(65536 * cmbDCMode.SelectedIndex);
            USBTx();

            logMessage("Set Cycle Time = " + cmbCycleTime.Text + "\r\n Set Offset = " + cmbOffset.Text + "\r\n Set Mode = " + cmbDCMode.Text);
        }

        /// <summary>
        /// Requests PreOP with command 1 and Data1 = 2; stateCheck = 14 allows four mismatching
        /// reports before the request is given up.
        /// </summary>
        private void btnPreOP_Click(object sender, EventArgs e)
        {
            logMessage("Change to PreOP");
            resetCmd();
            ECMUSB.cmdData[0].CMD = 1;
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = 2;
            ECMUSB.cmdData[0].Data2 = 0;
            USBTx();
            gbState.Enabled = false;
            requestedState = state.PreOP;
            stateCheck = 14;

            // A second, all-zero frame leaves cmdData empty, so a later handler that skips
            // resetCmd does not send the state request again.
            resetCmd();
            USBTx();


        }

        /// <summary>
        /// From PreOP it first sends axis, DC and drive-mode setup with one-second pauses; then it
        /// requests SafeOP with Data1 = 4 and waits up to ten reports like btnOP.
        /// </summary>
        private void btnSafeOP_Click(object sender, EventArgs e)
        {
            gbState.Enabled = false;
            if (nowState == state.PreOP)
            {
                btnSetAxis.PerformClick();
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();
                btnSetDC.PerformClick();
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();
                btnDriveMode.PerformClick();
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();

            }

            logMessage("Change to SafeOP");
            resetCmd();
            ECMUSB.cmdData[0].CMD = 1;
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = 4;
            ECMUSB.cmdData[0].Data2 = 0;

            USBTx();

            System.Threading.Thread.Sleep(10);
            requestedState = state.SafeOP;
            stateCheck = 20;

            resetCmd();
            USBTx();

        }

        /// <summary>
        /// Sends 0x11 to each chosen non-IO slave, stopping at the first slot marked 15.
        /// </summary>
        private void btnServoOn_Click(object sender, EventArgs e)
        {
            resetCmd();

            slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType);

            for (int i = startSlave; i <= endSlave; i++)
            {
                if (slaveTypeSelected[i - 1] == 1) continue;

                if (slaveTypeSelected[i - 1] == 15) break;

                // With allSlaves set (All Slaves or a single slave) the type test is bypassed;
                // otherwise only slaves of the chosen type get the command.
                if (slaveTypeSelected[i - 1] == slaveType || allSlaves) ECMUSB.cmdData[i].CMD = 0x11;
            }

            USBTx();
            // In CSP, slavesCheck = 1 copies each servoed slave's actual position into
            // TargetPosition on the next report, so later steps start from where the axis stands.
            // In CSV and CST, every Drive, HSP and Step slot instead gets command 0x16 with Data1
            // = 0.
            switch (cmbDriveMode.Text)
            {
                case "CSP":
                    slavesCheck = 1;
                    break;
                case "CSV":
                case "CST":
                    resetCmd();
                    for (int i = 1; i < 31; i++)
                    {
                        if (slaveTypeSelected[i - 1] == 0 || slaveTypeSelected[i - 1] == 2 || slaveTypeSelected[i - 1] == 3)
                        {
                            ECMUSB.cmdData[i].CMD = 0x16;
                            ECMUSB.cmdData[i].Data1 = 0;
                        }
                    }
                    USBTx();
                    break;
                default:
                    break;
            }


            logMessage(cbSlave2.Text + " Servo on");

        }

        /// <summary>
        /// Stops continuous jogging first, then sends 0x12 to the chosen non-IO slaves.
        /// </summary>
        private void btnServoOff_Click(object sender, EventArgs e)
        {
            cbCSPCont.Checked = false;

            resetCmd();
            slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType);
            for (int i = startSlave; i <= endSlave; i++)
            {
                if (slaveTypeSelected[i - 1] == 1) continue;

                if (slaveTypeSelected[i - 1] == 15) break;

                if (slaveTypeSelected[i - 1] == slaveType || allSlaves) ECMUSB.cmdData[i].CMD = 0x12;
            }

            USBTx();
            logMessage(cbSlave2.Text + " Servo off");

        }

        /// <summary>
        /// Sends numJog frames, each adding the current step to TargetPosition. Example: step 50,
        /// count 3, position 1000 gives 1050, 1100 and 1150. The frame is cleared once before the
        /// loop, so a slot written only in Data1 keeps CMD 0.
        /// </summary>
        private void btnJog_Click(object sender, EventArgs e)
        {
            logMessage(cbSlave2.Text + " CSP - " + (int)CSP_Value1 + " pulse " + numJog.Value + " times");

            resetCmd();
            slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType);
            for (int j = 0; j < numJog.Value; j++)
            {

                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == 1) continue;

                    if (slaveTypeSelected[i - 1] == 15) break;

                    // HSP slaves carry two axes in a CSCHSP frame; the second axis lives at index
                    // i - 1 + 30 and both output words ride along.
                    if (slaveTypeSelected[i - 1] == 2 && (slaveType == 2 || allSlaves))
                    {
                        TargetPosition[i - 1] += (int)CSP_Value1;
                        TargetPosition[i - 1 + 30] += (int)CSP_Value2;
                        ECMUSB.CSCHSP p = new ECMUSB.CSCHSP();
                        switch (cmbDriveMode.Text)
                        {
                            case "CSP":
                                p.CMD = 0x15; p.Parm = 0; p.Pulse1 = (uint)TargetPosition[i - 1]; p.InOut1 = (ushort)slaveOutput1; p.Pulse2 = (uint)TargetPosition[i - 1 + 30]; p.InOut2 = (ushort)slaveOutput2;
                                ECMUSB.cmdData[i] = p;
                                break;
                            case "CSV":
                                p.CMD = 0x16; p.Parm = 0; p.Pulse1 = (uint)CSP_Value1; p.InOut1 = (ushort)slaveOutput1; p.Pulse2 = (uint)CSP_Value2; p.InOut2 = (ushort)slaveOutput2;
                                ECMUSB.cmdData[i] = p;
                                break;
                            case "CST":
                                ECMUSB.cmdData[i].Data1 = CSP_Value1;
                                break;
                            default:
                                break;
                        }

                    }

                    else if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    {
                        // The non-HSP position is advanced in every mode, though only the CSP
                        // branch sends it.
                        TargetPosition[i - 1] += (int)CSP_Value1;
                        switch (cmbDriveMode.Text)
                        {
                            case "CSP":
                                ECMUSB.cmdData[i].CMD = 0x15; ECMUSB.cmdData[i].Parm = 0; ECMUSB.cmdData[i].Data1 = (uint)TargetPosition[i - 1]; ECMUSB.cmdData[i].Data2 = 0;
                                break;
                            case "CSV":
                                ECMUSB.cmdData[i].Data1 = CSP_Value1;
                                break;
                            case "CST":
                                ECMUSB.cmdData[i].Data1 = CSP_Value1;
                                break;
                            default:
                                break;
                        }
                    }


                }


                // One frame per repeat, sent back to back with no pause.
                USBTx();
            }
        }

        /// <summary>
        /// Requests Init with Data1 = 1 and waits up to five mismatching reports (15 down to 11),
        /// then sends a clearing frame as btnPreOP does.
        /// </summary>
        private void btnInit_Click(object sender, EventArgs e)
        {
            logMessage("Change to Init");
            resetCmd();
            ECMUSB.cmdData[0].CMD = 1;
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = 1;
            ECMUSB.cmdData[0].Data2 = 0;
            USBTx();
            gbState.Enabled = false;
            requestedState = state.Init;
            stateCheck = 15;


            resetCmd();
            USBTx();
        }

        /// <summary>
        /// Closing first disconnects, then writes userdata.ini: 48 type lines, then the cycle time,
        /// offset, DC mode and drive mode indexes, then 0 for FreeRun or 1 for DCSYNC. frmITE_Shown
        /// reads the lines back in this exact order, so both must change together.
        /// </summary>
        private void frmITE_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isOpen) btnDisConn.PerformClick();

            // Save

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Cells on screen may hold edits not yet stored, so the current group is written back
            // first.
            for (int i = 0; i < selectIcon.Length; i++) slaveTypeSelected[preGroup * 16 + i] = selectIcon[i].selected;

            for (int i = 0; i < slaveTypeSelected.Length; i++) sb.AppendLine(slaveTypeSelected[i].ToString());

            sb.AppendLine(cmbCycleTime.SelectedIndex.ToString());
            sb.AppendLine(cmbOffset.SelectedIndex.ToString());
            sb.AppendLine(cmbDCMode.SelectedIndex.ToString());
            sb.AppendLine(cmbDriveMode.SelectedIndex.ToString());
            sb.AppendLine(rbFreeRun.Checked ? "0" : "1");
            File.WriteAllText("userdata.ini", sb.ToString());
        }

        /// <summary>
        /// Checks for the DLL, forces the disconnected layout, then loads userdata.ini when it has
        /// at least 53 lines. A parse error stops the load at that point and keeps whatever was
        /// already read.
        /// </summary>
        private void frmITE_Shown(object sender, EventArgs e)
        {
            checkDLL();

            btnDisConn_Click(null, null);
            if (File.Exists("userdata.ini"))
            {
                try
                {
                    string[] str = File.ReadAllLines("userdata.ini");
                    if (str.Length >= slaveTypeSelected.Length + 5)
                    {
                        for (int i = 0; i < slaveTypeSelected.Length; i++) slaveTypeSelected[i] = int.Parse(str[i]);
                        cmbCycleTime.SelectedIndex = int.Parse(str[slaveTypeSelected.Length]);
                        cmbOffset.SelectedIndex = int.Parse(str[slaveTypeSelected.Length + 1]);
                        cmbDCMode.SelectedIndex = int.Parse(str[slaveTypeSelected.Length + 2]);
                        cmbDriveMode.SelectedIndex = int.Parse(str[slaveTypeSelected.Length + 3]);
                        rbFreeRun.Checked = str[slaveTypeSelected.Length + 4] == "0";
                    }

                    // Slave 1 may not be the end marker, or every per-slave loop would stop before
                    // any slave.
                    if (slaveTypeSelected[0] == 15) slaveTypeSelected[0] = 0;
                }
                catch (Exception)
                {
                }
            }
            // Setting cmbGroup from no selection to 0 fires its handler, which loads group 0 into
            // the cells; preGroup is still -1 so nothing is written back.
            cmbGroup.SelectedIndex = cmbSlave1.SelectedIndex = cmbSlave2.SelectedIndex = cmbSlave3.SelectedIndex = cmbSlave4.SelectedIndex = 0;

            Text += "_" + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
        }
        /// <summary>
        /// Runs a send loop on the UI thread while the button stays checked; DoEvents inside lets
        /// the next click uncheck it, which re-enters this handler with Checked false and skips the
        /// loop, after which the outer loop ends on its next test. Sleep time is twice the cycle in
        /// milliseconds with integer division: 250 or 500 gives 0, raised to 1, and 2000 gives 4.
        /// </summary>
        private void cbCSPCont_CheckedChanged(object sender, EventArgs e)
        {
            int sleepTime = int.Parse(cmbCycleTime.Text) / 1000 * 2;
            if (sleepTime < 1) sleepTime = 1;

            slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType);
            if (cbCSPCont.Checked) logMessage(cbSlave2.Text + " CSP - Start"); else logMessage(cbSlave2.Text + " CSP - Stop");
            // Slot 0 is cleared so no master command repeats in the streamed frames.
            ECMUSB.cmdData[0].CMD = 0x00;
            motionSending = true;
            while (cbCSPCont.Checked)
            {
                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == 1) continue;

                    if (slaveTypeSelected[i - 1] == 15) break;

                    // Drive and Step slaves take one axis each; IO slots are left untouched, so an
                    // IO output staged during the stream keeps being sent.
                    if (slaveTypeSelected[i - 1] == 0 && (slaveType == 0 || allSlaves) || slaveTypeSelected[i - 1] == 3 && (slaveType == 3 || allSlaves))
                    {
                        ECMUSB.cmdData[i].CMD = 0x15;
                        switch (cmbDriveMode.Text)
                        {
                            case "CSP":
                                TargetPosition[i - 1] += (int)CSP_Value1;
                                ECMUSB.cmdData[i].Data1 = (uint)TargetPosition[i - 1];
                                break;
                            case "CSV":
                                ECMUSB.cmdData[i].CMD = 0x16;
                                // CSV sends the step times 1000: a step of 5 gives 5000, and -5
                                // wraps to the uint form of -5000.
                                ECMUSB.cmdData[i].Data1 = CSP_Value1 * 1000;
                                break;
                            case "CST":
                                ECMUSB.cmdData[i].CMD = 0x17;
                                ECMUSB.cmdData[i].Data1 = CSP_Value1;
                                break;
                            default:
                                break;
                        }
                    }

                    
                    else if (slaveTypeSelected[i - 1] == 2 && (slaveType == 2 || allSlaves))
                    {
                        ECMUSB.cmdData[i].CMD = 0x15;

                        ECMUSB.CSCHSP p = new ECMUSB.CSCHSP();
                        switch (cmbDriveMode.Text)
                        {
                            case "CSP":
                                TargetPosition[i - 1] += (int)CSP_Value1;
                                TargetPosition[i - 1 + 30] += (int)CSP_Value2;

                                p.CMD = 0x15; p.Parm = 0; p.Pulse1 = (uint)TargetPosition[i - 1]; p.InOut1 = (ushort)slaveOutput1; p.Pulse2 = (uint)TargetPosition[i - 1 + 30]; p.InOut2 = (ushort)slaveOutput2;
                                ECMUSB.cmdData[i] = p;
                                break;
                            case "CSV":
                                p.CMD = 0x16; p.Parm = 0; p.Pulse1 = (uint)CSP_Value1; p.InOut1 = (ushort)slaveOutput1; p.Pulse2 = (uint)CSP_Value2; p.InOut2 = (ushort)slaveOutput2;
                                ECMUSB.cmdData[i] = p;

                                break;
                            default:
                                break;
                        }



                    }

                }

                // Object requests staged by btnRead or btnWrite during streaming sit in slot 31:
                // the first frame sends them and sets SDOClear, the next clears the slot, so each
                // goes out once.
                if (SDOClear)
                {
                    ECMUSB.cmdData[31].CMD = 0;
                    SDOClear = false;
                }
                SDOClear = ECMUSB.cmdData[31].CMD != 0;

                USBTx();
                sendCnt++;
                // Pausing on every fifth frame, or when the low 16 bits of respData[0].Data2
                // (shown as FIFO) fall below 100, is also the only point where the UI can process
                // the stop click.
                if (sendCnt % 5 == 0 || ECMUSB.respData[0].Data2 % 65536 < 100)
                {
                    System.Threading.Thread.Sleep(sleepTime);
                    Application.DoEvents();
                }
            }

            // After a CSV stream, a final frame with both pulse fields 0 goes to the chosen
            // slaves. The isOpen test matters: if Close ended the stream, USBTx would see the link
            // closed and end the process.
            if (isOpen && !cbCSPCont.Checked && cmbDriveMode.Text == "CSV")
            {
                ECMUSB.CSCHSP p = new ECMUSB.CSCHSP();
                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == 1) continue;

                    if (slaveTypeSelected[i - 1] == 15) break;

                    if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    {
                        p.CMD = 0x16; p.Parm = 0; p.Pulse1 = 0; p.InOut1 = (ushort)slaveOutput1; p.Pulse2 = 0; p.InOut2 = (ushort)slaveOutput2;
                        ECMUSB.cmdData[i] = p;
                    }
                }
                USBTx();
            }
            // Handlers may again build and send their own frames.
            motionSending = false;
        }



        #region USB control

        /// <summary>
        /// Static lock shared by USBTx, the reader worker, the go-home poll and the close.
        /// </summary>
        static Object _USBLock = new object();
        /// <summary>
        /// Writes the whole cmdData frame under the lock. Any failure, including a call while
        /// isOpen is false, shows two messages and ends the process.
        /// </summary>
        public void USBTx()
        {
            lock (_USBLock)
            {
                if (!isOpen || !ECMUSB.ECMUSBWrite())
                {
                    MessageBox.Show(DateTime.Now.ToString("MM-dd HH:mm") + " Write Failed");
                    MessageBox.Show("USB speed is too low. Please use another usb port.");
                    Environment.Exit(Environment.ExitCode);
                }
            }
        }


        /// <summary>
        /// Shows the outgoing frame instead of the reply when Command is chosen: master slot 0,
        /// object slot 31 and three slaves per column, where list index 1 moves the first column
        /// from slaves 1–3 to 13–15.
        /// </summary>
        private void displayCmd()
        {
            txtMaster.Text = "[0] CMD=0x" + Convert.ToString (ECMUSB.cmdData[0].CMD,16).ToUpper() + 
                "\r\n[0] Parm=0x" + Convert.ToString(ECMUSB.cmdData[0].Parm, 16).ToUpper() +
                "\r\n[0] Data1=0x" + Convert.ToString(ECMUSB.cmdData[0].Data1, 16).ToUpper() +
                "\r\n[0] Data2=0x" + Convert.ToString(ECMUSB.cmdData[0].Data2, 16).ToUpper() +
                "\r\n[0] Data3=0x" + Convert.ToString(ECMUSB.cmdData[0].Data3, 16).ToUpper();

            txtSDO.Text = "[" + 31 + "] CMD=0x" + Convert.ToString(ECMUSB.cmdData[31].CMD, 16).ToUpper() +
                "\r\n[" + 31 + "] Slave=0x" + Convert.ToString(ECMUSB.cmdData[31].Parm, 16).ToUpper() +
                "\r\n[" + 31 + "] Index=0x" + Convert.ToString(ECMUSB.cmdData[31].Data1, 16).ToUpper() +
                "\r\n[" + 31 + "] Value=0x" + Convert.ToString(ECMUSB.cmdData[31].Data2, 16).ToUpper() +
                "\r\n[" + 31 + "] Data3=0x" + Convert.ToString(ECMUSB.cmdData[31].Data3, 16).ToUpper();



            txtSlave1.Text = checkCommand(cmbSlave1.SelectedIndex * 12 + 1, cmbSlave1.SelectedIndex * 12 + 3);
            txtSlave5.Text = checkCommand(cmbSlave2.SelectedIndex * 12 + 4, cmbSlave2.SelectedIndex * 12 + 6);
            txtSlave9.Text = checkCommand(cmbSlave3.SelectedIndex * 12 + 7, cmbSlave3.SelectedIndex * 12 + 9);
            txtSlave13.Text = checkCommand(cmbSlave4.SelectedIndex * 12 + 10, cmbSlave4.SelectedIndex * 12 + 12);

        }
        #endregion

        /// <summary>
        /// Absolute commanded positions, built up step by step; servo-on and homing reset them from
        /// actual positions.
        /// </summary>
        int[] TargetPosition;

        /// <summary>
        /// Reused while open, so repeated Motion clicks show the same window.
        /// </summary>
        frmMotionControl frmMotion;
        /// <summary>
        /// Set while a stream runs; buttons then stage values in cmdData and leave sending to the
        /// stream.
        /// </summary>
        public static bool motionSending;
        /// <summary>
        /// Sends one frame per column of PosCmd, whose rows 0–29 are per-slave first-axis steps and
        /// rows 30–59 HSP second axes; Length / 60 is the column count. In CSP the steps are added
        /// to TargetPosition, in CSV they are sent as given. The pause test reads sendCnt before it
        /// grows, so frames 1, 6, 11 and so on are followed by a sleep.
        /// </summary>
        public void Motion(int[,] PosCmd)
        {
            sendCnt = 0;
            int sleepTime = int.Parse(cmbCycleTime.Text) / 1000 * 2;
            if (sleepTime < 1) sleepTime = 1;

            motionSending = true;
            for (int i = 0; i < PosCmd.Length / 60; i++)
            {
                for (int j = 1; j < 31; j++)
                {
                    if (slaveTypeSelected[j - 1] == 0 || slaveTypeSelected[j - 1] == 3)
                    {
                        ECMUSB.cmdData[j].CMD = 0x15;
                        if (cmbDriveMode.Text == "CSP")
                        {
                            TargetPosition[j - 1] += PosCmd[j - 1, i];
                            ECMUSB.cmdData[j].Data1 = (uint)TargetPosition[j - 1];
                            // Drive and Step frames carry the first output word in Data2.
                            ECMUSB.cmdData[j].Data2 = slaveOutput1;
                        }
                        else if (cmbDriveMode.Text == "CSV")
                        {
                            ECMUSB.cmdData[j].CMD = 0x16;
                            ECMUSB.cmdData[j].Data1 = (uint)PosCmd[j - 1, i];
                            ECMUSB.cmdData[j].Data2 = slaveOutput1;
                        }
                    }
                    else if (slaveTypeSelected[j - 1] == 2)
                    {
                        ECMUSB.CSCHSP p = new ECMUSB.CSCHSP();
                        switch (cmbDriveMode.Text)
                        {
                            case "CSP":
                                TargetPosition[j - 1] += PosCmd[j - 1, i];
                                TargetPosition[j - 1 + 30] += PosCmd[j - 1 + 30, i];
                                p.CMD = 0x15; p.Parm = 0; p.Pulse1 = (uint)TargetPosition[j - 1]; p.InOut1 = (ushort)slaveOutput1; p.Pulse2 = (uint)TargetPosition[j - 1 + 30]; p.InOut2 = (ushort)slaveOutput2;
                                ECMUSB.cmdData[j] = p;
                                break;
                            case "CSV":
                                p.CMD = 0x16; p.Parm = 0; p.Pulse1 = (uint)PosCmd[j - 1, i]; p.InOut1 = (ushort)slaveOutput1; p.Pulse2 = (uint)PosCmd[j - 1 + 30, i]; p.InOut2 = (ushort)slaveOutput2;
                                ECMUSB.cmdData[j] = p;
                                break;
                            default:
                                break;
                        }



                    }

                }
                if (SDOClear)
                {
                    ECMUSB.cmdData[31].CMD = 0;
                    SDOClear = false;
                }
                SDOClear = ECMUSB.cmdData[31].CMD != 0;

                USBTx();
                if (sendCnt++ % 5 == 0 || ECMUSB.respData[0].Data2 % 65536 < 100)
                {
                    System.Threading.Thread.Sleep(sleepTime);
                    Application.DoEvents();
                }
            }

            motionSending = false;
        }

        /// <summary>
        /// Both track bars and the ×10 box share this handler: a bar at -7 with ×10 checked shows
        /// -70 and stores a step of -70 as uint.
        /// </summary>
        private void trackBarCSP_ValueChanged(object sender, EventArgs e)
        {
            CSP_Value1 = (uint)(trackBarCSP1.Value * (CBValue10.Checked ? 10 : 1));
            CSP_Value2 = (uint)(trackBarCSP2.Value * (CBValue10.Checked ? 10 : 1));
            label7.Text = (trackBarCSP1.Value * (CBValue10.Checked ? 10 : 1)).ToString() + " x";
            label25.Text = (trackBarCSP2.Value * (CBValue10.Checked ? 10 : 1)).ToString();
        }
        /// <summary>
        /// Sends 0x19 to the chosen non-IO slaves.
        /// </summary>
        private void btnAbortHome_Click(object sender, EventArgs e)
        {
            resetCmd();
            slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType);
            for (int i = startSlave; i <= endSlave; i++)
            {
                if (slaveTypeSelected[i - 1] == 1) continue;

                if (slaveTypeSelected[i - 1] == 15) break;

                if (slaveTypeSelected[i - 1] == slaveType || allSlaves) ECMUSB.cmdData[i].CMD = 0x19;
            }

            USBTx();
            logMessage(cbSlave2.Text + " Abort homing.");
        }

        /// <summary>
        /// Writes homing objects to each chosen slave through slot 31, one USBTx per object, then
        /// starts homing with 0x18 and leaves the progress handler to watch for the end. Parm =
        /// size × 256 + slave, so 256 + i writes one byte and 1024 + i four bytes; Data1 is the
        /// object index shifted left 16 bits with subindex 0.
        /// </summary>
        private void btnGoHome_Click(object sender, EventArgs e)
        {
            btnGoHome.Enabled = false;
            bool hspHomeSet = false;
            resetCmd();

            slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType);

            ECMUSB.cmdData[31].CMD = 8;
            try
            {
                // Parsed before any send, so a bad offset reaches the catch with nothing sent; a
                // negative offset becomes its two's-complement uint.
                uint homeOffset = (uint)int.Parse(txtHomeOffset.Text);
                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == 1) continue;

                    if (slaveTypeSelected[i - 1] == 15) break;

                    if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    {
                        ECMUSB.cmdData[31].Parm = (ushort)(256 + i);
                        ECMUSB.cmdData[31].Data1 = 0x6060 * 65536; //Modes of operation
                        ECMUSB.cmdData[31].Data2 = 6;
                        USBTx();
                        ECMUSB.cmdData[31].Parm = (ushort)(256 + i);
                        ECMUSB.cmdData[31].Data1 = 0x6098 * 65536; //Homing Method
                        ECMUSB.cmdData[31].Data2 = (uint)numHoming.Value;
                        USBTx();
                        ECMUSB.cmdData[31].Parm = (ushort)(1024 + i);
                        ECMUSB.cmdData[31].Data1 = 0x607C * 65536; //Home Offset
                        ECMUSB.cmdData[31].Data2 = homeOffset;
                        USBTx();
                    }

                    // HSP second-axis objects sit 0x800 above the first-axis ones. With the box
                    // checked every chosen HSP slave gets them; unchecked, the first chosen HSP
                    // slave is passed over and sets hspHomeSet, so every later one gets them.
                    if ((cbHSPHome.Checked || hspHomeSet) && slaveTypeSelected[i - 1] == 2 && (slaveType == 2 || allSlaves))
                    {
                        ECMUSB.cmdData[31].Parm = (ushort)(256 + i);
                        ECMUSB.cmdData[31].Data1 = 0x6860 * 65536; //Modes of operation
                        ECMUSB.cmdData[31].Data2 = 6;
                        USBTx();
                        ECMUSB.cmdData[31].Parm = (ushort)(256 + i);
                        ECMUSB.cmdData[31].Data1 = 0x6898 * 65536; //Homing Method
                        ECMUSB.cmdData[31].Data2 = (uint)numHoming.Value;
                        USBTx();
                        ECMUSB.cmdData[31].Parm = (ushort)(1024 + i);
                        ECMUSB.cmdData[31].Data1 = 0x687C * 65536; //Home Offset
                        ECMUSB.cmdData[31].Data2 = homeOffset;
                        USBTx();
                    }
                    else if (slaveTypeSelected[i - 1] == 2 && (slaveType == 2 || allSlaves))
                    {
                        hspHomeSet = true;
                    }
                }
                logMessage("Set home mode = " + numHoming.Value + ", offset = " + txtHomeOffset.Text);
                // One-second pause with DoEvents before the start command follows the object
                // writes.
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();
                logMessage("Go home start");
                resetCmd();

                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == 1) continue;

                    if (slaveTypeSelected[i - 1] == 15) break;

                    if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    {
                        ECMUSB.cmdData[i].CMD = 0x18;
                        // Only the last slave in the range is remembered, so homing is judged
                        // finished by that slave alone.
                        homingSlave = i;
                    }
                }
                USBTx();

                // From here every progress report polls homingSlave until bit 0x0400 of its reply
                // Parm is set.
                goHomeStart = true;
            }
            catch (Exception)
            {
                // Clears the object request staged in slot 31 before the try, so it is not sent
                // with the next frame.
                resetCmd();
                btnGoHome.Enabled = true;
                MessageBox.Show("Input value error");
            }

        }

        /// <summary>
        /// Parses the combo text as hex, e.g. 5555 to 0x5555, and sends command 0x14 with it to
        /// every IO slave, keeping a copy per IO slave in outputValue. While a stream runs, the
        /// slots are only staged.
        /// </summary>
        private void btnOutput_Click(object sender, EventArgs e)
        {
            if (!motionSending) resetCmd();

            try
            {
                int k = 0;
                uint output = Convert.ToUInt32(cbOutput.Text, 16);
                for (int i = 1; i < 31; i++)
                {
                    if (slaveTypeSelected[i - 1] == 1)
                    {
                        ECMUSB.cmdData[i].CMD = 0x14;
                        ECMUSB.cmdData[i].Data1 = output;
                        outputValue[k++] = output;
                    }
                }

                if (!motionSending) USBTx();
                logMessage("Set output = 0x" + cbOutput.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Error output value");
            }
        }

        /// <summary>
        /// Queues an object read in slot 31: command 7, Parm = list position + 1, Data1 = index and
        /// subindex as hex digits, e.g. 6099 and 1 give 0x60990001.
        /// </summary>
        private void btnRead_Click(object sender, EventArgs e)
        {
            if (!motionSending) resetCmd();

            // PadLeft makes the subindex four hex digits so the index lands in the upper 16 bits.
            string stringObject = txtIndex.Text + txtSubIndex.Text.PadLeft(4, '0');

            ECMUSB.cmdData[31].CMD = 7;
            ECMUSB.cmdData[31].Parm = (ushort)(cbSlave.SelectedIndex + 1);
            try
            {
                ECMUSB.cmdData[31].Data1 = Convert.ToUInt32(stringObject, 16);
            }
            catch (Exception)
            {
                MessageBox.Show("Error value");
                return;
            }

            if (!motionSending) USBTx();
            logMessage("Read " + cbSlave.Text + " 0x" + txtIndex.Text + ":" + txtSubIndex.Text);
        }

        /// <summary>
        /// Same layout as a read with command 8, plus the byte size times 256 in Parm (size 4 on
        /// the first item gives 0x401) and the decimal value in Data2; a negative value is sent as
        /// its uint form.
        /// </summary>
        private void btnWrite_Click(object sender, EventArgs e)
        {
            if (!motionSending) resetCmd();

            string stringObject = txtIndex.Text + txtSubIndex.Text.PadLeft(4, '0');

            try
            {
                ECMUSB.cmdData[31].CMD = 8;
                ECMUSB.cmdData[31].Parm = (ushort)(ushort.Parse(txtSize.Text) * 256 + cbSlave.SelectedIndex + 1);
                ECMUSB.cmdData[31].Data1 = Convert.ToUInt32(stringObject, 16);
                ECMUSB.cmdData[31].Data2 = (uint)int.Parse(txtValue.Text);
                if (!motionSending) USBTx();


                logMessage("Write " + cbSlave.Text + " 0x" + txtIndex.Text + ":" + txtSubIndex.Text + " = " + txtValue.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Error value");
            }


        }

        /// <summary>
        /// Turns the cbSlave2 text into a slave range and type filter. 'All ...' covers slaves 1 to
        /// 30; a single entry uses its list index as the slave number. Only type-wide entries end
        /// in a type name, so 'All Drive' sets type 0 and allSlaves false, while '3 (Drive)' ends
        /// in ')' and keeps allSlaves true for slave 3 alone.
        /// </summary>
        void slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType)
        {
            slaveType = endSlave = startSlave = 0;
            allSlaves = true;
            if (cbSlave2.Text.StartsWith("All"))
            {
                startSlave = 1;
                endSlave = 30;

            }
            else
            {
                startSlave = endSlave = cbSlave2.SelectedIndex;

            }

            if (cbSlave2.Text.EndsWith("Drive"))
            {
                allSlaves = false;
                slaveType = 0;
            }
            else if (cbSlave2.Text.EndsWith("IO"))
            {
                allSlaves = false;
                slaveType = 1;
            }
            else if (cbSlave2.Text.EndsWith("HSP"))
            {
                allSlaves = false;
                slaveType = 2;
            }
            else if (cbSlave2.Text.EndsWith("Step"))
            {
                allSlaves = false;
                slaveType = 3;
            }
        }
        /// <summary>
        /// Sends 0x10 to the chosen slaves; unlike the other per-slave handlers it does not skip IO
        /// slaves.
        /// </summary>
        private void btnClearAlm_Click(object sender, EventArgs e)
        {
            resetCmd();
            slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType);

            for (int i = startSlave; i <= endSlave; i++)
            {
                if (slaveTypeSelected[i - 1] == 15)
                {
                    break;
                }

                if (slaveTypeSelected[i - 1] == slaveType || allSlaves) ECMUSB.cmdData[i].CMD = 0x10;
            }

            USBTx();
            logMessage("Clear " + cbSlave2.Text + " alarm");
        }

        /// <summary>
        /// Reads replies in a loop until cancelled or closed, counting successful reads. After
        /// every timesToShow reads it reports that count as the progress value, so a report of 0
        /// means the whole batch failed. Read exceptions are ignored and the loop keeps going.
        /// </summary>
        private void bgwGetResp_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int readCnt = 0, readCntCorrect = 0;

            while (true)
            {
                if (bgwGetResp.CancellationPending || !isOpen) return;
                try
                {
                    lock (_USBLock)
                    {
                        if (ECMUSB.ECMUSBRead()) readCntCorrect++;
                        readCnt++;
                        if (readCnt % timesToShow == 0)
                        {
                            bgwGetResp.ReportProgress(readCntCorrect);
                            readCntCorrect = 0;
                            readCnt = 0;
                        }
                    }
                }
                catch (Exception) { }

                System.Threading.Thread.Sleep(timeToRead);
            }

        }

        /// <summary>
        /// Runs on the UI thread once per batch. A batch with no good read is logged as a CRC
        /// mismatch unless checking is disabled; otherwise the master reply is split into fields
        /// that drive the display, state tracking, slave checks and homing.
        /// </summary>
        private void bgwGetResp_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (disableCRCCheck || e.ProgressPercentage > 0)
            {
                // respData[0] packs two fields per word: CMD low byte command and high byte error,
                // Parm low byte state and high byte CRC, Data2 low half count and high half full
                // flag. Example: Parm 0x0008 gives state 8 and CRC 0.
                byte cmd = (byte)(ECMUSB.respData[0].CMD & 0xFF);
                byte err = (byte)((ECMUSB.respData[0].CMD & 0xFF00) / 256);
                byte state = (byte)(ECMUSB.respData[0].Parm & 0xFF);
                byte crc = (byte)((ECMUSB.respData[0].Parm & 0xFF00) / 256);
                ushort fifoCnt = (ushort)(ECMUSB.respData[0].Data2 & 0xFFFF);
                ushort fifoFull = (ushort)((ECMUSB.respData[0].Data2 & 0xFFFF0000) / 65536);

                if (rbResp.Checked)
                {
                    txtMaster.Text = "[0] CMD=0x" + Convert.ToString(cmd, 16).ToUpper() + "\r\n[0] ErrCode=0x" + Convert.ToString(err, 16).ToUpper() + "\r\n" +
                                                    "[0] State=0x" + Convert.ToString(state, 16).ToUpper() +
                                                    "\r\n[0] CRC=0x" + Convert.ToString(crc, 16).ToUpper() +
                                                    "\r\n[0] Data1=0x" + Convert.ToString(ECMUSB.respData[0].Data1, 16).ToUpper() +
                                                     "\r\n[0] FIFO=0x" + Convert.ToString(fifoCnt, 16).ToUpper()+
                                                    "\r\n[0] Full=0x" + Convert.ToString(fifoFull, 16).ToUpper();
                    txtSDO.Text = "[" + 31 + "] CMD=0x" + Convert.ToString(ECMUSB.respData[31].CMD, 16).ToUpper() +
                    "\r\n[" + 31 + "] Slave=0x" + Convert.ToString(ECMUSB.respData[31].Parm, 16).ToUpper() +
                    "\r\n[" + 31 + "] Index=0x" + Convert.ToString(ECMUSB.respData[31].Data1, 16).ToUpper() +
                    "\r\n[" + 31 + "] Value=0x" + Convert.ToString(ECMUSB.respData[31].Data2, 16).ToUpper();

                    txtSlave1.Text = checkResponse(cmbSlave1.SelectedIndex * 12 + 1, cmbSlave1.SelectedIndex * 12 + 3);
                    txtSlave5.Text = checkResponse(cmbSlave2.SelectedIndex * 12 + 4, cmbSlave2.SelectedIndex * 12 + 6);
                    txtSlave9.Text = checkResponse(cmbSlave3.SelectedIndex * 12 + 7, cmbSlave3.SelectedIndex * 12 + 9);
                    txtSlave13.Text = checkResponse(cmbSlave4.SelectedIndex * 12 + 10, cmbSlave4.SelectedIndex * 12 + 12);
                }

                if (rbCmd.Checked) displayCmd();
                // Waiting for a requested state: a match sets nowState and the buttons; otherwise
                // the count drops until it reaches 10, when State Control is re-enabled and a
                // message appears only if the reported state is 0 or above 8.
                if (stateCheck >= 10)
                {
                    if ((int)requestedState == state)
                    {
                        nowState = requestedState;
                        buttonControl(nowState);
                        stateCheck = 0;
                    }
                    else if (stateCheck == 10)
                    {
                        stateCheck = 0;
                        gbState.Enabled = true;
                        if (state > 8 || state == 0)
                            MessageBox.Show("Requested state change fail.");
                    }
                    else
                    {
                        stateCheck--;
                    }
                }
                else if (stateCheck > 0)
                {
                    // Counts 1 to 9 adopt the reported state, with the 0x10 bit dropped by % 16,
                    // and put Data1 into the title.
                    nowState = (frmITE.state)(state % 16);
                    buttonControl(nowState);
                    stateCheck--;
                    Text = "TELTAVIA MELVAVEL USB Integrated Test Environment (16Byte) _ Kit Ver " + ECMUSB.respData[0].Data1.ToString() + "_" + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
                }
                if (slavesCheck > 0)
                {
                    // A reply to SET_AXIS carries the found slave count in Data1; the log line is
                    // written when the count reaches zero.
                    if (cmd == 2)
                    {
                        if (--slavesCheck == 0) logMessage(ECMUSB.respData[0].Data1 + " slaves found.");
                    }
                    else
                    {
                        // Otherwise, at the last count, positions are taken from each Drive, HSP
                        // or Step slave whose reply command is 0x11, so CSP steps after servo-on
                        // start from the actual position.
                        if (slavesCheck == 1)
                        {
                            for (int i = 1; i <= 30; i++)
                            {
                                if ((slaveTypeSelected[i - 1] == 0 || slaveTypeSelected[i - 1] == 2 || slaveTypeSelected[i - 1] == 3) && (ECMUSB.respData[i].CMD & 0xFF) == 0x11)
                                {
                                    TargetPosition[i - 1] = (int)ECMUSB.respData[i].Data1;
                                    if (slaveTypeSelected[i - 1] == 2) TargetPosition[i - 1 + 30] = (int)((ECMUSB.CSCHSP)ECMUSB.respData[i]).Pulse2;
                                }
                            }
                        }
                        slavesCheck--;
                    }

                }

                // Each report sends an all-zero frame, waits 100 ms, reads once more under the
                // lock and tests bit 0x0400 of the homing slave's reply Parm; isOpen is tested
                // again because DoEvents may have closed the link.
                if (goHomeStart && isOpen)
                {
                    resetCmd();
                    USBTx();
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();
                    lock (_USBLock) if (isOpen) ECMUSB.ECMUSBRead();
                    if (goHomeStart && (ECMUSB.respData[homingSlave].Parm & 0x0400) > 0)
                    {
                        goHomeStart = false;
                        goHomeFinish = true;
                    }
                }
                // After homing, commanded positions are reloaded from the replies so the next jog
                // starts from there.
                if (goHomeFinish)
                {

                    for (int i = 1; i <= 30; i++)
                    {
                        if (slaveTypeSelected[i - 1] == 0 || slaveTypeSelected[i - 1] == 2 || slaveTypeSelected[i - 1] == 3) TargetPosition[i - 1] = (int)ECMUSB.respData[i].Data1;
                        if (slaveTypeSelected[i - 1] == 2) TargetPosition[i - 1 + 30] = (int)((ECMUSB.CSCHSP)ECMUSB.respData[i]).Pulse2;
                    }
                    goHomeFinish = false;
                    btnAbortHome.Enabled = btnGoHome.Enabled = true;
                    logMessage("Go home finish.");
                }
            }
            else
            {
                // CRCErrorCnt is logged before it grows, so the first failure prints 0. The prompt
                // appears when the count reaches 5, 105, 205 and so on; checking stays disabled
                // unless Cancel is chosen.
                logMessage("Read Failed. (CRC mismatch)" + (CRCErrorCnt++), true);
                if (CRCErrorCnt % 100 == 5)
                {
                    disableCRCCheck = true;
                    if (MessageBox.Show("Disable CRC Check?", "CRC", MessageBoxButtons.OKCancel) == DialogResult.Cancel) disableCRCCheck = false;

                }
            }


        }
        /// <summary>
        /// Formats replies for slaves _start to _end, capped at the total slave count: with five
        /// slaves, column 4–6 shows 4 and 5 and the next column is empty. In OP each type gets
        /// named fields; in other states raw fields.
        /// </summary>
        private string checkResponse(int _start, int _end)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = _start; i <= Math.Min(_end, IOCnt + DriveCnt + HSPCnt + StepCnt); i++)
            {
                if (nowState == state.OP)
                {
                    if (slaveTypeSelected[i - 1] == 0)
                    {
                        // Drive Data2 holds a signed 16-bit torque in the low half and the alarm
                        // code in the high half.
                        sb.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.respData[i].CMD, 16).ToUpper() +
                      "\r\n[" + i + "] Statusword=0x" + Convert.ToString(ECMUSB.respData[i].Parm, 16).ToUpper() +
                      "\r\n[" + i + "] Position=" + ((int)ECMUSB.respData[i].Data1) +
                      "\r\n[" + i + "] Torque =" + ((short)ECMUSB.respData[i].Data2) +
                    "\r\n[" + i + "] ALM Code =" + (ECMUSB.respData[i].Data2 / 65536) +
                      "\r\n\r\n");
                    }
                    else if (slaveTypeSelected[i - 1] == 1)
                    {
                        sb.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.respData[i].CMD, 16).ToUpper() +
                        "\r\n[" + i + "] Reserved=0x" + Convert.ToString(ECMUSB.respData[i].Parm, 16).ToUpper() +
                      "\r\n[" + i + "] Input=" + ECMUSB.respData[i].Data1 +
                         "\r\n[" + i + "] Reserved=" + (ECMUSB.respData[i].Data2) +
                        "\r\n\r\n");

                    }
                    else if (slaveTypeSelected[i - 1] == 2)
                    {
                        // HSP replies are read through CSCHSP to show both axes and both input
                        // words.
                        ECMUSB.CSCHSP p = (ECMUSB.CSCHSP)ECMUSB.respData[i];
                        sb.Append("[" + i + "] CMD=0x" + Convert.ToString(p.CMD, 16).ToUpper() +
                        "\r\n[" + i + "] Statusword=0x" + Convert.ToString(p.Parm, 16).ToUpper() +
                      "\r\n[" + i + "] Position1=" + ((int)p.Pulse1) +
                        "\r\n[" + i + "] Input1=0x" + Convert.ToString(p.InOut1, 16).ToUpper() +
                      "\r\n[" + i + "] Position2=" + ((int)p.Pulse2) +
                         "\r\n[" + i + "] Input2=0x" + Convert.ToString(p.InOut2, 16).ToUpper() +
                        "\r\n\r\n");

                    }
                    else if (slaveTypeSelected[i - 1] == 3)
                    {
                        sb.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.respData[i].CMD, 16).ToUpper() +
                        "\r\n[" + i + "] Statusword=0x" + Convert.ToString(ECMUSB.respData[i].Parm, 16).ToUpper() +
                      "\r\n[" + i + "] Position=" + ((int)ECMUSB.respData[i].Data1) +
                        "\r\n[" + i + "] Reserved=" + ECMUSB.respData[i].Data2 +
                        "\r\n\r\n");

                    }
                }
                else
                {
                    sb.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.respData[i].CMD, 16).ToUpper() +
                    "\r\n[" + i + "] Reserved=0x" + Convert.ToString(ECMUSB.respData[i].Parm, 16).ToUpper() +
                      "\r\n[" + i + "] Data1=" + ECMUSB.respData[i].Data1 +
                    "\r\n[" + i + "] Data2=" + ECMUSB.respData[i].Data2 +
                    "\r\n\r\n");

                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Formats outgoing slots _start to _end for the Command view, with no cap on slave count.
        /// </summary>
        private string checkCommand(int _start, int _end)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = _start; i <= _end; i++)
            {
                sb.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.cmdData[i].CMD, 16).ToUpper() +
                    "\r\n[" + i + "] Parm=0x" + Convert.ToString(ECMUSB.cmdData[i].Parm, 16).ToUpper() +
                      "\r\n[" + i + "] Data1=" + ECMUSB.cmdData[i].Data1 +
                    "\r\n[" + i + "] Data2=" + ECMUSB.cmdData[i].Data2 +
                    "\r\n[" + i + "] Data3=" + ECMUSB.cmdData[i].Data3 +
                    "\r\n\r\n");
            }
            return sb.ToString();
        }


        /// <summary>
        /// Opens a new IO window listing only IO slaves, given this form both as constructor
        /// argument and as owner.
        /// </summary>
        private void btnIOControl_Click(object sender, EventArgs e)
        {
            frmIOControl frm = new frmIOControl(this);
            for (int i = 0; i < 30; i++) if (slaveTypeSelected[i] == 1) frm.cbSlave.Items.Add((i + 1) + " (IO)");
            // The Slave I/O box holding this button is enabled only when checkTopology found IO
            // slaves, so index 0 exists then.
            frm.cbSlave.SelectedIndex = 0;
            frm.Show(this);
        }

        /// <summary>
        /// Rescales both steps at once.
        /// </summary>
        private void CBValue10_CheckedChanged(object sender, EventArgs e)
        {
            trackBarCSP_ValueChanged(sender, e);
        }

        /// <summary>
        /// Shows the product text and the running assembly's ProductVersion.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("MELVAVEL-SK Integrated Test Environment (16Byte)");
            sb.AppendLine("Ver " + System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion);
            sb.AppendLine();
            sb.AppendLine("(c)2018 TELTAVIA Corporation. All rights reserved.");
            sb.AppendLine("http://www.vendor.example/");
            MessageBox.Show(sb.ToString(), "About");
        }

        private void clearAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richtxtLog.Clear();
        }

        /// <summary>
        /// Saves as RTF so red error lines keep their colour.
        /// </summary>
        private void saveAsFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (saveFileLog.ShowDialog() == DialogResult.OK && saveFileLog.FileName.Length > 0)
            {
                richtxtLog.SaveFile(saveFileLog.FileName, RichTextBoxStreamType.RichText);
            }
        }

        /// <summary>
        /// Swaps groups: each cell's type is saved into slaveTypeSelected at preGroup, then loaded
        /// for the new group. Cells past slave 30 show '-', are set to 4 and disabled; group 1 puts
        /// slaves 17 to 30 in cells 1 to 14. Without isSK only group 0 is allowed and other choices
        /// snap back to it, which re-enters this handler.
        /// </summary>
        private void cmbGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isSK || cmbGroup.SelectedIndex == 0)
            {
                for (int i = 0; i < 16; i++)
                {
                    if (cmbGroup.SelectedIndex * 16 + i + 1 <= 30)
                    {
                        selectIcon[i].labNum.Text = (cmbGroup.SelectedIndex * 16 + i + 1).ToString();
                        selectIcon[i].Enabled = true;
                        if (preGroup != -1) slaveTypeSelected[preGroup * 16 + i] = selectIcon[i].selected;
                        if (cmbGroup.SelectedIndex != -1) selectIcon[i].selected = slaveTypeSelected[cmbGroup.SelectedIndex * 16 + i];
                    }
                    else
                    {
                        if (preGroup != -1) slaveTypeSelected[preGroup * 16 + i] = selectIcon[i].selected;
                        selectIcon[i].labNum.Text = "-";
                        selectIcon[i].selected = 4;
                        selectIcon[i].Enabled = false;
                    }
                }
                selectIcon[0].isFirst = (cmbGroup.SelectedIndex == 0);
                preGroup = cmbGroup.SelectedIndex;
            }
            else
            {
                if (cmbGroup.SelectedIndex > 0) MessageBox.Show("Disabled Function.");
                cmbGroup.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reuses the open Motion window with the current types, or creates it if closed.
        /// </summary>
        private void btnSetMotion_Click(object sender, EventArgs e)
        {
            if (isSK)
            {
                if (frmMotion == null || frmMotion.IsDisposed) frmMotion = new frmMotionControl(this, slaveTypeSelected);
                else frmMotion.setItems(slaveTypeSelected);

                frmMotion.Show();
            }
            else MessageBox.Show("Disabled Function.");
        }

        internal uint[] outputValue;
        internal byte[] IOSlaves, DriveSlaves;
        /// <summary>
        /// Parses both hex output words. When idle, it resends each chosen HSP slave with those
        /// words: in CSP at the unchanged TargetPosition, in CSV or CST with both pulses 0. While
        /// streaming, the new words are picked up by the next frames.
        /// </summary>
        private void btnUpdateOutput_Click(object sender, EventArgs e)
        {
            try
            {
                slaveOutput1 = Convert.ToUInt32(txtOutput1.Text, 16);
                slaveOutput2 = Convert.ToUInt32(txtOutput2.Text, 16);
            }
            catch (Exception)
            {
                MessageBox.Show("Error output value");
                return;
            }

            if (!motionSending)
            {
                slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType);

                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == 1) continue;

                    if (slaveTypeSelected[i - 1] == 15) break;

                    if (slaveTypeSelected[i - 1] == 2 && (slaveType == 2 || allSlaves))
                    {
                        ECMUSB.cmdData[i].CMD = 0x15;

                        ECMUSB.CSCHSP p = new ECMUSB.CSCHSP();
                        switch (cmbDriveMode.Text)
                        {
                            case "CSP":
                                p.CMD = 0x15; p.Parm = 0; p.Pulse1 = (uint)TargetPosition[i - 1]; p.InOut1 = (ushort)slaveOutput1; p.Pulse2 = (uint)TargetPosition[i - 1 + 30]; p.InOut2 = (ushort)slaveOutput2;
                                ECMUSB.cmdData[i] = p;
                                break;
                            case "CSV":
                            case "CST":
                                p.CMD = 0x16; p.Parm = 0; p.Pulse1 = 0; p.InOut1 = (ushort)slaveOutput1; p.Pulse2 = 0; p.InOut2 = (ushort)slaveOutput2;
                                ECMUSB.cmdData[i] = p;
                                break;
                            default:
                                break;
                        }



                    }
                }
                USBTx();
            }
        }

        /// <summary>
        /// Sends master command 0x21; its reply arrives through the worker's later reads.
        /// </summary>
        private void btnMasterI_Click(object sender, EventArgs e)
        {
            if (!motionSending) resetCmd();

            ECMUSB.cmdData[0].CMD = 0x21;
            ECMUSB.cmdData[0].Data1 = 0;

            if (!motionSending) USBTx();
        }

        /// <summary>
        /// Sends master command 0x22 with the hex value, e.g. 3F as 0x3F.
        /// </summary>
        private void btnMasterO_Click(object sender, EventArgs e)
        {
            if (!motionSending) resetCmd();

            try
            {
                uint output = Convert.ToUInt32(txtOutputM.Text, 16);
                ECMUSB.cmdData[0].CMD = 0x22;
                ECMUSB.cmdData[0].Data1 = output;

                if (!motionSending) USBTx();
                logMessage("Set Master output = 0x" + txtOutputM.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Error output value");
            }
        }


        /// <summary>
        /// Ends the program at start-up when the DLL file is not in the working directory.
        /// </summary>
        private void checkDLL()
        {
            if (!File.Exists("NEXTWUSBLib.dll"))
            {
                MessageBox.Show("The NEXTWUSBLib.dll file is missing.");
                System.Environment.Exit(Environment.ExitCode);
            }
        }

        /// <summary>
        /// Sends an all-zero frame; replies keep arriving through the worker.
        /// </summary>
        private void btnGetStatus_Click(object sender, EventArgs e)
        {
            resetCmd();
            USBTx();
        }

        /// <summary>
        /// Bit 0x01 enables CRC on commands and 0x10 on responses, so both boxes give 0x11; sent as
        /// master command 4.
        /// </summary>
        private void btnCRC_Click(object sender, EventArgs e)
        {
            resetCmd();

            uint CRC_EN = 0;
            if (cbCRCCommand.Checked) CRC_EN += 0x01;
            if (cbCRCResponse.Checked) CRC_EN += 0x10;

            ECMUSB.cmdData[0].CMD = 4;
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = CRC_EN;
            ECMUSB.cmdData[0].Data2 = 0;
            USBTx();

            MessageBox.Show("Warning: changes will take effect only at next reboot.");
        }

        /// <summary>
        /// Without isSK the form background turns misty rose.
        /// </summary>
        private void checkIsSk()
        {
            BackColor = isSK ? System.Drawing.SystemColors.Control : System.Drawing.Color.MistyRose;
        }
    }
}
