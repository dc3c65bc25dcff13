/*
 * Drives a USB-attached master and up to 40 slaves from one form: handlers fill the shared
 * ECMUSB.cmdData frame and send it with USBTx, and a BackgroundWorker keeps reading
 * ECMUSB.respData and reports to the UI thread about every 50 reads. Slot 0 of the frame addresses
 * the master, slots 1 to 40 the slaves, and slot 41 carries SDO requests. State changes are
 * requested by a button and confirmed only later, when a progress report shows the requested
 * state. The per-slave types chosen in the 16 select icons are stored in slaveTypeSelected, which
 * checkTopology turns into counts, combo lists and the five Topology words. The streaming loops
 * (jog, continuous, Motion) raise motionSending so that other handlers add their entries to the
 * next streamed frame instead of sending their own.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace BrabeVia
{
    public partial class frmITE : Form
    {
        /// <summary>
        /// Static lock shared by USBTx, the background read loop and the close call, so a write, a
        /// read and closing the device never overlap.
        /// </summary>
        private static Object _USBLock = new Object();

        /// <summary>
        /// Sixteen icons show one group of slaves at a time, and cmbGroup_SelectedIndexChanged
        /// pages them over the 40 slaves.
        /// </summary>
        private select[] selectIcon = new select[16];
        /// <summary>
        /// Type code per slave, 48 long because three pages of 16 icons are saved into it; in the
        /// third page, icons 9 to 16 have no slave and write into entries 40 to 47.
        /// </summary>
        private int[] slaveTypeSelected = new int[48];
        /// <summary>
        /// Page whose icon states are currently shown; -1 until the first page is loaded, so
        /// nothing is saved back on the first switch.
        /// </summary>
        private int preGroup = -1;

        /// <summary>
        /// Set from the kit version in the response; when true it enables the extra slave groups
        /// and the motion window, and checkIsSk uses it to pick the back color.
        /// </summary>
        private bool isSK = false; // SK or SN
        /// <summary>
        /// Cleared on close; USBTx exits the process if asked to send while this is false, and the
        /// read loop stops when it is false.
        /// </summary>
        internal bool isOpen = false;
        /// <summary>
        /// Set by btnGoHome_Click and polled in the progress handler until the homing slave reports
        /// its status bit.
        /// </summary>
        internal bool inHomingMode = false;
        internal bool goHomeStart = false;
        /// <summary>
        /// Raised when homing is seen as done; the next report copies actual positions into
        /// TargetPosition and re-enables the home buttons.
        /// </summary>
        internal bool goHomeFinish = false;

        /// <summary>
        /// Commanded position per slave (index = slave number - 1); jog, continuous and Motion add
        /// steps to it, and it is seeded from reported positions after servo-on and homing.
        /// </summary>
        private int[] TargetPosition;

        /// <summary>
        /// Counts filled by checkTopology; DriveCnt and IOCnt also give how many entries of
        /// DriveSlaves and IOSlaves are valid.
        /// </summary>
        internal byte DriveCnt = 0; //How many slaves
        internal byte IOCnt = 0; //How many slaves
        internal byte HSPCnt = 0; //How many slaves
        internal byte StepCnt = 0; //How many slaves

        /// <summary>
        /// Countdown read by the progress handler: 1 to 9 adopts whatever state the response
        /// reports, and 10 or more waits for requestedState, giving up when it reaches 10.
        /// </summary>
        private byte stateCheck = 0; //OK means it changed state
        /// <summary>
        /// Countdown read by the progress handler: it logs the slave count after SET_AXIS, and
        /// after servo-on it copies reported positions into TargetPosition.
        /// </summary>
        private byte slavesCheck = 0; //OK means gathered CMD normally
        /// <summary>
        /// Five words of eight 4-bit fields, one field per slave, built by checkTopology and sent
        /// one word per SET_AXIS frame.
        /// </summary>
        private UInt32[] Topology = new UInt32[5];

        /// <summary>
        /// Pause between reads in the background loop, and how many reads make up one progress
        /// report.
        /// </summary>
        internal int timeToRead = 10; //ms
        internal int timesToShow = 50;

        /// <summary>
        /// Output word the streaming loops put in Data2 of CSP and CSV commands; set from
        /// txtOutput1 as hex.
        /// </summary>
        private UInt32 slaveOutput1 = 0x0;

        /// <summary>
        /// Last slave given GO_HOME; only its status is polled to decide that homing has finished.
        /// </summary>
        private int homingSlave = 0;
        /// <summary>
        /// Jog step, velocity or torque taken from the track bar; negative values are kept as their
        /// two's-complement bits and cast back to int where used.
        /// </summary>
        private UInt32 CSP_Value = 0x0;
        private frmMotionControl frmMotion = null;
        /// <summary>
        /// Frames sent since the current loop started; every fifth send the loop pauses and pumps
        /// messages.
        /// </summary>
        private int sendCnt = 0;

        /// <summary>
        /// Set when slot 41 held a request on the previous streamed frame, so that the request goes
        /// out on one frame and is replaced with NOP on the next.
        /// </summary>
        private bool SDOClear = false;
        /// <summary>
        /// Failed reports so far; used to ask about disabling the check on the 5th, 105th, 205th
        /// failure and so on.
        /// </summary>
        private int CRCErrorCnt = 0;
        /// <summary>
        /// When true, reports are processed even if no read in the batch succeeded.
        /// </summary>
        private bool disableCRCCheck = false;

        /// <summary>
        /// Static so frmMotionControl and frmIOControl can read it; true while a streaming loop
        /// owns the command frame.
        /// </summary>
        public static bool motionSending;

        #region System

        /// <summary>
        /// Values match the state byte in the response; the 0x1x members differ from the base
        /// states only by 0x10, which the progress handler strips with % 0x10.
        /// </summary>
        internal enum state : int { Init = 1, PreOP = 2, SafeOP = 4, OP = 8, FI = 0x11, FP = 0x12, FS = 0x14, FO = 0x18 };
        state nowState = 0;
        state requestedState;
        /// <summary>
        /// One entry per IO slave, in slave order, holding the last output written by
        /// btnOutput_Click; sized by checkTopology.
        /// </summary>
        internal UInt32[] outputValue;
        internal byte[] IOSlaves;
        internal byte[] DriveSlaves;

        /// <summary>
        /// Builds the designer controls, selects the first item of each setup combo, and adds the
        /// 16 icons in a row 25 pixels apart, starting at x=130.
        /// </summary>
        public frmITE()
        {
            InitializeComponent();
            

            // The offset and DC mode combos each hold one item, so index 0 is their only value.
            cmbCycleTime.SelectedIndex = cmbOffset.SelectedIndex = cmbDriveMode.SelectedIndex = cmbDCMode.SelectedIndex = 0;

            for (int i = 0; i < 16; i++)
            {
                selectIcon[i] = new select();
                selectIcon[i].Location = new Point(130 + 25 * i, 32);
                selectIcon[i].AutoSize = false;
                selectIcon[i].Size = new System.Drawing.Size(20, 113);
                selectIcon[i].labNum.Text = (i + 1).ToString();
                gbNetSetup.Controls.Add(selectIcon[i]);
            }
            // Sized for the 40 slave slots of the command frame, slots 1 to 40.
            IOSlaves = new byte[40];
            DriveSlaves = new byte[40];
            TargetPosition = new int[40];
            frmITE.motionSending = false;

            // Paints the back color for the not-SK case until a version response says otherwise.
            checkIsSk();
        }
        /// <summary>
        /// Enables the group boxes allowed in a state: only SDO access and net setup in PreOP,
        /// homing and SDO in SafeOP, and everything except net setup in OP; any state ends with the
        /// state buttons enabled again.
        /// </summary>
        private void buttonControl(state s)
        {
            switch (s)
            {
                case state.Init:
                    gbNetSetup.Enabled = gbOutput.Enabled = gbServo.Enabled = gbCSC.Enabled = gbMotion.Enabled = gbHome.Enabled = gbObject.Enabled = gbClearAlm.Enabled = false;
                    break;

                case state.PreOP:
                    gbOutput.Enabled = gbServo.Enabled = gbCSC.Enabled = gbMotion.Enabled = gbHome.Enabled = gbClearAlm.Enabled = false;
                    gbObject.Enabled = gbNetSetup.Enabled = true;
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
                    // Slave I/O needs at least one IO slave, since outputValue has one entry per
                    // IO slave.
                    gbOutput.Enabled = outputValue.Length > 0;
                    break;
            }
            gbState.Enabled = true;
        }

        /// <summary>
        /// Opens the device, asks the master for its version, and starts the read loop; stateCheck
        /// = 2 makes the next two reports adopt the reported state and kit version.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (ECMUSB.OpenECMUSB() == true)
            {
                isOpen = true;
                btnConnect.Enabled = false;
                btnDisConn.Enabled = gbState.Enabled = gbMasterIO.Enabled = gbCRC.Enabled = true;

                resetCmd();
                ECMUSB.cmdData[0].CMD = ECMUSB.GET_VER;
                USBTx();
                stateCheck = 2;

                if (!bgwGetResp.IsBusy) bgwGetResp.RunWorkerAsync();

                // Rebuilds the slave lists from the saved types so the slave combos are filled
                // right after connecting.
                checkTopology();
                logMessage("Connect");
            }
            else
            {
                MessageBox.Show("Open Failed." + Environment.NewLine + "No Slaves found.");
                logMessage("Connect Failed",true);
            }
        }

        /// <summary>
        /// Sets the selection color before appending so the new line appears red for errors and
        /// black otherwise.
        /// </summary>
        internal void logMessage(String msg, Boolean isError=false)
        {
            richtxtLog.SelectionColor = isError ? Color.Red : Color.Black;
            richtxtLog.AppendText(DateTime.Now.ToString("MM-dd HH:mm:ss ") + " " + msg + "\r\n");
        }

        /// <summary>
        /// Unchecking the continuous box runs its handler at once, while isOpen is still true, so a
        /// CSV stream can still send its zero-velocity frame before the connection closes.
        /// </summary>
        private void btnDisConn_Click(object sender, EventArgs e)
        {
            cbCSPCont.Checked = false;
            bgwGetResp.CancelAsync();
            isOpen = btnDisConn.Enabled = false;
            gbMotion.Enabled = gbCSC.Enabled = gbServo.Enabled = gbState.Enabled = gbNetSetup.Enabled = false;
            gbOutput.Enabled = gbHome.Enabled = gbObject.Enabled = gbClearAlm.Enabled = gbMasterIO.Enabled = gbCRC.Enabled = false;
            btnConnect.Enabled = true;
            // Taken under the USB lock so a read in progress finishes before the device is closed.
            lock (_USBLock) ECMUSB.CloseECMUSB();
            logMessage("Closed");
        }

        /// <summary>
        /// Sends the five Topology words in five SET_AXIS frames, with Parm as the word index 0 to
        /// 4; slavesCheck = 1 makes the next SET_AXIS response log the slave count.
        /// </summary>
        private void btnSetAxis_Click(object sender, EventArgs e)
        {
            slavesCheck = 1;
            checkTopology();
            resetCmd();
            ECMUSB.cmdData[0].CMD = ECMUSB.SET_AXIS;

            for (ushort i = 0; i < 5; i++)
            {
                ECMUSB.cmdData[0].Parm = i;
                ECMUSB.cmdData[0].Data1 = Topology[i];
                USBTx();
            }

            logMessage("Set Axis- " + Environment.NewLine + DriveCnt + " drive, " + IOCnt + " IO, " + HSPCnt + " HSP and " + StepCnt + " Step.");
        }

        /// <summary>
        /// Saves the visible icon states, then scans the 40 types to rebuild the counts, the drive
        /// and IO slave lists, the Topology words and both slave combos.
        /// </summary>
        private void checkTopology()
        {
            // Called with nulls only to run the save-and-reload of the current page, so icon
            // changes not yet saved are in slaveTypeSelected before the scan.
            cmbGroup_SelectedIndexChanged(null, null);
            DriveCnt = IOCnt = HSPCnt = StepCnt = 0;
            for (int i = 0; i < Topology.Length; i++) Topology[i] = 0x0;
            // cbSlave gets no "All Slaves" entry, so its index 0 is the first configured slave;
            // btnRead and btnWrite rely on that with SelectedIndex + 1.
            cbSlave.Items.Clear();
            cbSlave2.Items.Clear();

            cbSlave2.Items.Add("All Slaves");

            for (int i = 0; i < 40; i++)
            {
                switch (slaveTypeSelected[i])
                {
                    case ECMUSB.DRIVE:
                        DriveSlaves[DriveCnt++] = (byte)(i + 1);
                        cbSlave.Items.Add((i + 1) + " (Drive)");
                        cbSlave2.Items.Add((i + 1) + " (Drive)");
                        break;
                    case ECMUSB.IO:
                        cbSlave.Items.Add((i + 1) + " (IO)");
                        cbSlave2.Items.Add((i + 1) + " (IO)");
                        IOSlaves[IOCnt++] = (byte)(i + 1);
                        // Each slave owns 4 bits: slave 10 (i = 9) as IO adds 16^1 = 0x10 to
                        // Topology[1]; HSP adds twice that and Step three times, while drives add
                        // nothing and leave their field 0.
                        Topology[i / 8] += (UInt32)Math.Pow(16, (i % 8));
                        break;
                    case ECMUSB.HSP:
                        HSPCnt++;
                        cbSlave.Items.Add((i + 1) + " (HSP)");
                        cbSlave2.Items.Add((i + 1) + " (HSP)");
                        Topology[i / 8] += (UInt32)(Math.Pow(16, (i % 8)) * 2);
                        break;
                    case 0x03:
                        StepCnt++;
                        cbSlave.Items.Add((i + 1) + " (Step)");
                        cbSlave2.Items.Add((i + 1) + " (Step)");
                        Topology[i / 8] += (UInt32)(Math.Pow(16, (i % 8)) * 3);
                        break;
                }
            }
            // Group entries are added only when such slaves exist; slaveAnalysis sees them by
            // their "All" prefix and type suffix.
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

            // New array on every scan, so earlier output values are dropped.
            outputValue = new UInt32[IOCnt];
            cbSlave.SelectedIndex = cbSlave2.SelectedIndex = 0;
        }

        /// <summary>
        /// Zeroes every entry of the command frame up to ECMUSB.DEF_MA_MAX, so the next send
        /// carries only what the caller fills in.
        /// </summary>
        public static void resetCmd()
        {
            for (int i = 0; i < ECMUSB.DEF_MA_MAX; i++)
            {
                ECMUSB.cmdData[i].CMD = ECMUSB.cmdData[i].Parm = 0;
                ECMUSB.cmdData[i].Data1 = ECMUSB.cmdData[i].Data2 = 0;
            }
        }

        /// <summary>
        /// From Init it first requests PreOP, and from PreOP it runs Set Axis, Set DC and Drive
        /// Mode, each followed by a 1 s pause and a message pump so the progress handler can update
        /// nowState before the next check.
        /// </summary>
        private void btnOP_Click(object sender, EventArgs e)
        {
            gbState.Enabled = false;

            if (nowState == state.Init)
            {
                btnPreOP.PerformClick();
                Thread.Sleep(1000);
                Application.DoEvents();
            }

            if (nowState == state.PreOP)
            {
                btnSetAxis.PerformClick();
                Thread.Sleep(1000);
                Application.DoEvents();
                btnSetDC.PerformClick();
                Thread.Sleep(1000);
                Application.DoEvents();
                btnDriveMode.PerformClick();
                Thread.Sleep(1000);
                Application.DoEvents();
            }

            logMessage("Change to OP");
            resetCmd();
            ECMUSB.cmdData[0].CMD = ECMUSB.SET_STATE; //Change to OP state
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = ECMUSB.STATE_OPERATIONAL;
            ECMUSB.cmdData[0].Data2 = 0x0;
            USBTx();
            requestedState = state.OP;
            // Reports while stateCheck counts down from 20 to 10 wait for OP; that is 11 reports,
            // each about 50 reads of at least 10 ms apart.
            stateCheck = 20;
        }

        /// <summary>
        /// Puts the same DRIVE_MODE command into all 40 slave slots; Data1 is the chosen mode and
        /// Data2 is FREERUN or DCSYNC from the radio buttons.
        /// </summary>
        private void btnDriveMode_Click(object sender, EventArgs e)
        {
            resetCmd();
            UInt32 data1;
            switch (cmbDriveMode.Text)
            {
                case "CSP": data1 = ECMUSB.CSP_MODE;btnJog.Visible = true; break;
                case "CSV": data1 = ECMUSB.CSV_MODE;btnJog.Visible = false; break; 
                case "CST": data1 = ECMUSB.CST_MODE; btnJog.Visible = false; break;
                default:
                    // Keeps CSP if the combo text matches none of the three names.
                    data1 = ECMUSB.CSP_MODE;
                    break;
            }
            UInt32 data2 = rbFreeRun.Checked ? ECMUSB.FREERUN : ECMUSB.DCSYNC;
            for (int i = 1; i < 41; i++)
            {
                ECMUSB.cmdData[i].CMD = ECMUSB.DRIVE_MODE; //Set drive mode
                ECMUSB.cmdData[i].Parm = 0;
                ECMUSB.cmdData[i].Data1 = data1;
                ECMUSB.cmdData[i].Data2 = data2;
            }
            USBTx();
            logMessage("Set Drive Mode = " + cmbDriveMode.Text +", "+ (rbFreeRun.Checked ? "FREERUN" : "DCSYNC"));
        }

        /// <summary>
        /// Data1 is the cycle time number as listed, for example 1000; Data2 packs the offset in
        /// the low 16 bits and the DC mode index above them, for example 65535 + 0x10000 * 0 =
        /// 0xFFFF.
        /// </summary>
        private void btnSetDC_Click(object sender, EventArgs e)
        {
            ECMUSB.cmdData[0].CMD = ECMUSB.SET_DC; //Set DC
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = UInt32.Parse(cmbCycleTime.Text);
            ECMUSB.cmdData[0].Data2 =UInt32.Parse( cmbOffset.Text) + (UInt32)(0x10000 * cmbDCMode.SelectedIndex) ;
            USBTx();
            logMessage("Set Cycle Time = " + cmbCycleTime.Text + "\r\n Set Offset = " + cmbOffset.Text + "\r\n Set Mode = " + cmbDCMode.Text);
        }

        /// <summary>
        /// Requests PreOP in slot 0, then sends an empty frame so the request is not repeated on
        /// later frames; stateCheck = 14 allows five mismatched reports before giving up.
        /// </summary>
        private void btnPreOP_Click(object sender, EventArgs e)
        {
            logMessage("Change to PreOP");
            resetCmd();
            ECMUSB.cmdData[0].CMD = ECMUSB.SET_STATE; //Change to PreOP state
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = ECMUSB.STATE_PRE_OP; //state
            ECMUSB.cmdData[0].Data2 = 0x0;
            USBTx();
            gbState.Enabled = false;
            requestedState = state.PreOP;
            stateCheck = 14;
            resetCmd();
            USBTx();
        }

        /// <summary>
        /// From PreOP it first runs Set Axis, Set DC and Drive Mode with 1 s pauses, as btnOP_Click
        /// does, then requests SafeOP and follows with an empty frame.
        /// </summary>
        private void btnSafeOP_Click(object sender, EventArgs e)
        {
            gbState.Enabled = false;

            if (nowState == state.PreOP)
            {
                btnSetAxis.PerformClick();
                Thread.Sleep(1000);
                Application.DoEvents();
                btnSetDC.PerformClick();
                Thread.Sleep(1000);
                Application.DoEvents();
                btnDriveMode.PerformClick();
                Thread.Sleep(1000);
                Application.DoEvents();
            }

            logMessage("Change to SafeOP");
            resetCmd();
            ECMUSB.cmdData[0].CMD = ECMUSB.SET_STATE; //Change to SafeOP state
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = ECMUSB.STATE_SAFE_OP;
            ECMUSB.cmdData[0].Data2 = 0x0;
            USBTx();
            Thread.Sleep(10);
            requestedState = state.SafeOP;
            stateCheck = 20;
            resetCmd();
            USBTx();
        }

        /// <summary>
        /// Sends SV_ON to the slaves chosen in cbSlave2; IO slaves are skipped, and the scan stops
        /// at the first unassigned slave.
        /// </summary>
        private void btnServoOn_Click(object sender, EventArgs e)
        {
            resetCmd();
            int startSlave, endSlave, slaveType;
            bool allSlaves;
            slaveAnalysis(out allSlaves, out startSlave, out endSlave, out slaveType);
            for (int i = startSlave; i <= endSlave; i++)
            {
                if (slaveTypeSelected[i - 1] == ECMUSB.IO) continue;
                if (slaveTypeSelected[i - 1] == ECMUSB.None) break;
                if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    ECMUSB.cmdData[i].CMD = ECMUSB.SV_ON;
            }
            USBTx();

            switch(cmbDriveMode.Text)
            {
                case "CSP":
                    // In CSP the next report copies each servo-on slave's reported position into
                    // TargetPosition, so jogging starts from the actual position.
                    slavesCheck = 1;
                    break;
               case "CSV":
               case "CST":
                    // For CSV and CST every drive, HSP and Step slave then gets a CSV command with
                    // zero velocity.
                    resetCmd();
                    for (int i = 1; i < 41; i++)
                    {
                        if (slaveTypeSelected[i-1] == ECMUSB.DRIVE || slaveTypeSelected[i-1] == ECMUSB.HSP || slaveTypeSelected[i-1] == 0x03)
                        {
                            ECMUSB.cmdData[i].CMD = ECMUSB.CSV;
                            ECMUSB.cmdData[i].Data1 = 0; //Target velocity
                        }
                    }
                    USBTx();
                    break;
                default:
                    break;
            }

            logMessage(cbSlave2.Text + " Servo on");
        }

        private void btnServoOff_Click(object sender, EventArgs e)
        {
            cbCSPCont.Checked = false;
            resetCmd();
            int startSlave, endSlave, slaveType;
            bool allSlaves;
            slaveAnalysis(out allSlaves, out startSlave, out endSlave, out slaveType);
            for (int i = startSlave; i <= endSlave; i++)
            {
                if (slaveTypeSelected[i - 1] == ECMUSB.IO) continue;
                if (slaveTypeSelected[i - 1] == ECMUSB.None) break;
                if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    ECMUSB.cmdData[i].CMD = ECMUSB.SV_OFF;
            }
            USBTx();
            logMessage(cbSlave2.Text + " Servo off");
        }

        /// <summary>
        /// Sends numJog.Value frames, each adding CSP_Value to the target of every chosen slave; in
        /// CSV and CST the raw value is sent as velocity or torque instead.
        /// </summary>
        private void btnJog_Click(object sender, EventArgs e)
        {
            // Integer division: 2000 gives 2000 / 1000 * 2 = 4, while 250 or 500 give 0, so the
            // pause becomes Sleep(0) here because this handler has no minimum of 1.
            int timeDelay = int.Parse(cmbCycleTime.Text) / 1000 * 2;

            int startSlave, endSlave, slaveType;
            bool allSlaves;

            logMessage(cbSlave2.Text + " CSP - " + (int)CSP_Value + " pulse " + numJog.Value + " times");

            resetCmd();
            slaveAnalysis(out allSlaves, out startSlave, out endSlave, out slaveType);
            sendCnt = 0;

            //Send first cyclic and Mode
            for (int i = startSlave; i <= endSlave; i++)
            {
                if (slaveTypeSelected[i-1] == ECMUSB.IO) continue;
                if (slaveTypeSelected[i-1] == ECMUSB.None) break;
                if (slaveTypeSelected[i-1] == slaveType || allSlaves)
                {
                    ECMUSB.cmdData[i].CMD = ECMUSB.CSP;
                    ECMUSB.cmdData[i].Parm = 0;
                    // The first frame is only prepared with the current target and output word;
                    // the loop below overwrites Data1 before anything is sent.
                    ECMUSB.cmdData[i].Data1 = (UInt32)TargetPosition[i-1];
                    ECMUSB.cmdData[i].Data2 = slaveOutput1;
                }
            }
            for (int j = 0; j < numJog.Value; j++)
            {
                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i-1] == ECMUSB.IO) continue;
                    if (slaveTypeSelected[i-1] == ECMUSB.None) break;
                    if (slaveTypeSelected[i-1] == slaveType || allSlaves)
                    {
                        TargetPosition[i - 1] += (int)CSP_Value;
                        switch (cmbDriveMode.Text)
                        {
                            case "CSP":
                                ECMUSB.cmdData[i].Data1 = (UInt32)TargetPosition[i - 1]; //Target position
                                break;
                            case "CSV":
                                ECMUSB.cmdData[i].Data1 = (UInt32)CSP_Value; //Target Velocity
                                break;
                            case "CST":
                                ECMUSB.cmdData[i].Data1 = (UInt32)CSP_Value; //Target Torque
                                break;
                        }
                    }
                }
                USBTx();
                // Pauses and pumps messages after every fifth frame, or when the low 16 bits of
                // the master's Data2, shown as FIFO in the response panel, are below 100.
                if(++sendCnt % 5 == 0 || (ECMUSB.respData[0].Data2&0xFFFF)<100)
                {
                    System.Threading.Thread.Sleep(timeDelay);
                    System.Windows.Forms.Application.DoEvents();
                }
                
            }
        }

        /// <summary>
        /// Requests Init the same way btnPreOP_Click requests PreOP; stateCheck = 15 allows six
        /// mismatched reports.
        /// </summary>
        private void btnInit_Click(object sender, EventArgs e)
        {
            logMessage("Change to Init");
            resetCmd();
            ECMUSB.cmdData[0].CMD = ECMUSB.SET_STATE; //Change to Init state
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = ECMUSB.STATE_INIT;
            ECMUSB.cmdData[0].Data2 = 0x0;
            USBTx();
            gbState.Enabled = false;
            requestedState = state.Init;
            stateCheck = 15;
            resetCmd();
            USBTx();
        }

        /// <summary>
        /// Closes the device, saves the visible page of icons, then writes 48 type lines followed
        /// by the cycle time, offset, DC mode and drive mode indexes and a 0 for FreeRun or 1 for
        /// DCSYNC.
        /// </summary>
        private void frmITE_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isOpen) btnDisConn.PerformClick();

            StringBuilder sb = new StringBuilder();
            for (int k = 0; k < selectIcon.Length; k++) slaveTypeSelected[preGroup * 16 + k] = selectIcon[k].selected;
            for (int i = 0; i < slaveTypeSelected.Length; i++) sb.AppendLine(slaveTypeSelected[i].ToString());
            sb.AppendLine(cmbCycleTime.SelectedIndex.ToString());
            sb.AppendLine(cmbOffset.SelectedIndex.ToString());
            sb.AppendLine(cmbDCMode.SelectedIndex.ToString());
            sb.AppendLine(cmbDriveMode.SelectedIndex.ToString());
            sb.AppendLine(rbFreeRun.Checked ? "0" : "1");

            File.WriteAllText("userdata.ini", sb.ToString());
        }

        /// <summary>
        /// Exits if the library file is missing, puts the UI in its disconnected state, then
        /// restores settings from userdata.ini in the layout frmITE_FormClosing writes.
        /// </summary>
        private void frmITE_Shown(object sender, EventArgs e)
        {
            checkDLL();
            btnDisConn_Click(null, null);
            if (File.Exists("userdata.ini"))
            {
                try
                {
                    string[] records = File.ReadAllLines("userdata.ini");
                    // Needs 48 + 5 = 53 lines; a shorter file keeps the defaults, and a parse
                    // error is ignored with whatever was read up to that point kept.
                    if (records.Length >= slaveTypeSelected.Length + 5)
                    {
                        for (int i = 0; i < slaveTypeSelected.Length; i++) slaveTypeSelected[i] = int.Parse(records[i]);
                        cmbCycleTime.SelectedIndex = int.Parse(records[slaveTypeSelected.Length]);
                        cmbOffset.SelectedIndex = int.Parse(records[slaveTypeSelected.Length+1]);
                        cmbDCMode.SelectedIndex = int.Parse(records[slaveTypeSelected.Length + 2]);
                        cmbDriveMode.SelectedIndex = int.Parse(records[slaveTypeSelected.Length + 3]);
                        rbFreeRun.Checked = records[slaveTypeSelected.Length + 4] == "0";
                    }
                    // Slave 1 is given the drive type when it has none, so the list never starts
                    // unassigned.
                    if (slaveTypeSelected[0] == ECMUSB.None) slaveTypeSelected[0] = ECMUSB.DRIVE;
                }
                catch (Exception ) { }
            }

            // Moving cmbGroup from -1 to 0 raises its handler, which loads page 0 into the icons.
            cmbGroup.SelectedIndex = cmbSlave1.SelectedIndex = cmbSlave2.SelectedIndex = cmbSlave3.SelectedIndex = cmbSlave4.SelectedIndex = 0;

            this.Text = this.Text + "_" + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
        }

        /// <summary>
        /// While checked, this handler streams frames in a loop, pumping messages so that
        /// unchecking can end it; the unchecking runs this handler again nested, which logs Stop
        /// and sends the CSV stop frame before the outer loop also ends.
        /// </summary>
        private void cbCSPCont_CheckedChanged(object sender, EventArgs e)
        {
            int timeDelay = int.Parse(cmbCycleTime.Text) / 1000 * 2;
            // With 250 or 500 the division gives 0, so the pause is raised to 1.
            if (timeDelay < 1) timeDelay = 1;
            int startSlave, endSlave, slaveType;
            bool allSlaves;
            slaveAnalysis(out allSlaves, out startSlave, out endSlave, out slaveType);
            if (cbCSPCont.Checked) logMessage(cbSlave2.Text + " CSP - Start");
            else logMessage(cbSlave2.Text + " CSP - Stop");

            // Slot 0 gets NOP so the master takes no action on the streamed frames.
            ECMUSB.cmdData[0].CMD = ECMUSB.NOP;
            frmITE.motionSending = true;

            while (cbCSPCont.Checked)
            {
                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == ECMUSB.IO) continue;
                    if (slaveTypeSelected[i - 1] == ECMUSB.None) break;
                    if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    {
                        TargetPosition[i - 1] += (int)CSP_Value;
                        switch (cmbDriveMode.Text)
                        {
                            case "CSP":
                                ECMUSB.cmdData[i].CMD = ECMUSB.CSP;
                                ECMUSB.cmdData[i].Data1 = (UInt32)TargetPosition[i - 1]; //Target position
                                ECMUSB.cmdData[i].Data2 = slaveOutput1;
                                break;
                            case "CSV":
                                ECMUSB.cmdData[i].CMD = ECMUSB.CSV;
                                // Drives get the step times 1000 and other slaves the step itself;
                                // wrap-around keeps the sign, so a track value of -5 gives
                                // 0xFFFFFFFB * 1000, which is -5000 as int.
                                ECMUSB.cmdData[i].Data1 = (UInt32)(CSP_Value * (ulong)(slaveTypeSelected[i-1] == ECMUSB.DRIVE ? 1000 : 1)); //Target Velocity
                                ECMUSB.cmdData[i].Data2 = slaveOutput1;
                                break;
                            case "CST":
                                ECMUSB.cmdData[i].CMD = ECMUSB.CST;
                                ECMUSB.cmdData[i].Data1 = CSP_Value; //Target Torque
                                break;
                        }
                    }
                }

                //Clear SDO
                if (SDOClear)
                {
                    ECMUSB.cmdData[41].CMD = ECMUSB.NOP;
                    SDOClear = false;
                }
                // An SDO request put in slot 41 by btnRead or btnWrite during streaming goes out
                // on one frame and is replaced with NOP on the next.
                SDOClear = ECMUSB.cmdData[41].CMD != 0;

                USBTx();

                if(++sendCnt%5 == 0 || (ECMUSB.respData[0].Data2&0xFFFF)<100)
                {
                    System.Threading.Thread.Sleep(timeDelay);
                    System.Windows.Forms.Application.DoEvents();
                }
                
            }

            // In CSV, stopping sends a zero velocity to the chosen slaves so they don't keep
            // running at the last speed.
            if (isOpen && !cbCSPCont.Checked && cmbDriveMode.Text == "CSV")
            {
                //Clear control buffer
                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i-1]==0x01) continue;
                    if (slaveTypeSelected[i - 1] == ECMUSB.None) break;
                    if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    {
                        ECMUSB.cmdData[i].CMD = ECMUSB.CSV; //Change CSV
                        ECMUSB.cmdData[i].Data1 = 0;//Target velocity
                    }
                }
                USBTx();
            }
            frmITE.motionSending = false;
        }

        /// <summary>
        /// Every write goes through here under the USB lock; a failed write, or a call while
        /// closed, shows two messages and ends the process.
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
        /// Shows the outgoing frame instead of the response: slot 0 in the master box, slot 41 in
        /// the SDO box, and four slaves per column for the page chosen in each column's combo.
        /// </summary>
        private void displayCmd()
        {
            txtMaster.Text = "[0] CMD=0x" + Convert.ToString(ECMUSB.cmdData[0].CMD, 16).ToUpper()
                + "\r\n[0] Parm=0x" + Convert.ToString(ECMUSB.cmdData[0].Parm, 16).ToUpper()
                + "\r\n[0] Data1=0x" + Convert.ToString(ECMUSB.cmdData[0].Data1, 16).ToUpper()
                + "\r\n[0] Data2=0x" + Convert.ToString(ECMUSB.cmdData[0].Data2, 16).ToUpper();

            txtSDO.Text = "[" + 41 + "] CMD=0x" + Convert.ToString(ECMUSB.cmdData[41].CMD, 16).ToUpper()
                + "\r\n[" + 41 + "] Slave=0x" + Convert.ToString(ECMUSB.cmdData[41].Parm, 16).ToUpper()
                + "\r\n[" + 41 + "] Index=0x" + Convert.ToString(ECMUSB.cmdData[41].Data1, 16).ToUpper()
                + "\r\n[" + 41 + "] Value=0x" + Convert.ToString(ECMUSB.cmdData[41].Data2, 16).ToUpper();

            // Page index 0 shows slaves 1 to 4, and index 1 shows 17 to 20.
            txtSlave1.Text = checkCommand(cmbSlave1.SelectedIndex * 16 + 1, cmbSlave1.SelectedIndex * 16 + 4);
            txtSlave5.Text = checkCommand(cmbSlave2.SelectedIndex * 16 + 5, cmbSlave2.SelectedIndex * 16 + 8);
            txtSlave9.Text = checkCommand(cmbSlave3.SelectedIndex * 16 + 9, cmbSlave3.SelectedIndex * 16 + 12);
            txtSlave13.Text = checkCommand(cmbSlave4.SelectedIndex * 16 + 13, cmbSlave4.SelectedIndex * 16 + 16);
        }

        /// <summary>
        /// Called by the motion window with an array of 40 rows by N steps; Length / 40 is N, so
        /// int[40,100] sends 100 frames, and row i-1 is the step list for slave i.
        /// </summary>
        public void Motion(int[,] PosCmd)
        {
            sendCnt = 0;
            int timeDelay = int.Parse(cmbCycleTime.Text) / 1000 * 2;
            if (timeDelay < 1) timeDelay = 1;
            frmITE.motionSending = true;
            for (int index = 0; index < PosCmd.Length / 40; index++)
            {
                //Motion
                for (int i = 1; i < 41; i++)
                {
                    if (slaveTypeSelected[i-1] == ECMUSB.DRIVE || slaveTypeSelected[i-1] == ECMUSB.HSP || slaveTypeSelected[i-1] == 0x03)
                    {
                        ECMUSB.cmdData[i].CMD = ECMUSB.CSP;
                        if (cmbDriveMode.Text == "CSP")
                        {
                            // In CSP each value is added to the target, and in CSV it is sent as
                            // the velocity; in CST the slot keeps the CSP command with whatever
                            // target and output it already held.
                            TargetPosition[i - 1] += PosCmd[i - 1, index];
                            ECMUSB.cmdData[i].Data1 = (UInt32)TargetPosition[i - 1]; //Target position
                            ECMUSB.cmdData[i].Data2 = slaveOutput1;
                        }
                        else if (cmbDriveMode.Text == "CSV")
                        {
                            ECMUSB.cmdData[i].CMD = ECMUSB.CSV;
                            ECMUSB.cmdData[i].Data1 = (UInt32)PosCmd[i - 1, index]; //Target velocity
                            ECMUSB.cmdData[i].Data2 = slaveOutput1;
                        }

                    }
                }

                //Clear SDO
                if (SDOClear)
                {
                    ECMUSB.cmdData[41].CMD = ECMUSB.NOP;
                    SDOClear = false;
                }
                SDOClear = ECMUSB.cmdData[41].CMD != 0;

                USBTx();

                // Post-increment: this loop pauses on its first frame and then every fifth, unlike
                // the jog and continuous loops, which pause from the fifth frame on.
                if(sendCnt++%5 == 0 || (ECMUSB.respData[0].Data2&0xFFFF)<100)
                {
                    System.Threading.Thread.Sleep(timeDelay);
                    System.Windows.Forms.Application.DoEvents();
                }
                
            }
            frmITE.motionSending = false;
        }

        /// <summary>
        /// A negative track value becomes its two's-complement bits: -5 with X 10 becomes (uint)-5
        /// * 10 = 0xFFFFFFCE, which is -50 when cast back to int.
        /// </summary>
        private void trackBarCSP_ValueChanged(object sender, EventArgs e)
        {
            CSP_Value = (uint)trackBarCSP.Value * (CBValue10.Checked ? (uint)10 : 1);
            label7.Text = (trackBarCSP.Value * (CBValue10.Checked ? (uint)10 : 1)).ToString() + " x";
        }

        /// <summary>
        /// Sends Abort_HOME to the chosen non-IO slaves, stopping at the first unassigned slave.
        /// </summary>
        private void btnAbortHome_Click(object sender, EventArgs e)
        {
            resetCmd();
            int startSlave, endSlave, slaveType;
            bool allSlaves;
            slaveAnalysis(out allSlaves, out startSlave, out endSlave, out slaveType);
            for (int i = startSlave; i <= endSlave; i++)
            {
                if (slaveTypeSelected[i - 1] == ECMUSB.IO) continue;
                if (slaveTypeSelected[i - 1] == ECMUSB.None) break;
                if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                {
                    ECMUSB.cmdData[i].CMD = ECMUSB.Abort_HOME;
                }
            }
            USBTx();

            logMessage(cbSlave2.Text + " Abort homing.");
        }

        /// <summary>
        /// Writes three SDOs per chosen slave (mode, homing method, offset), waits 1 s, then sends
        /// GO_HOME; goHomeStart makes the progress handler poll until homing finishes.
        /// </summary>
        private void btnGoHome_Click(object sender, EventArgs e)
        {
            btnGoHome.Enabled = false;
            resetCmd();
            int startSlave, endSlave, slaveType;
            bool allSlaves;
            slaveAnalysis(out allSlaves, out startSlave, out endSlave, out slaveType);

            ECMUSB.cmdData[41].CMD = ECMUSB.SDO_WR; //Write SDO

            try
            {
                // Parsed as signed and cast, so "-100" is sent as 0xFFFFFF9C.
                uint homeOffset = (uint)int.Parse(txtHomeOffset.Text);
                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == ECMUSB.IO) continue;
                    if (slaveTypeSelected[i - 1] == ECMUSB.None) break;
                    if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    {
                        // Parm follows btnWrite_Click's layout, size * 256 + slave, so 0x100 + i
                        // is a 1-byte write to slave i and 0x400 + i below is a 4-byte write.
                        ECMUSB.cmdData[41].Parm = (ushort)(0x100 + i);
                        ECMUSB.cmdData[41].Data1 = 0x60600000; //Change to homing mode
                        ECMUSB.cmdData[41].Data2 = 6;
                        USBTx();
                        ECMUSB.cmdData[41].Parm = (ushort)(0x100 + i);
                        ECMUSB.cmdData[41].Data1 = 0x60980000; //Select homing mode
                        ECMUSB.cmdData[41].Data2 = (uint)numHoming.Value;
                        USBTx();
                        ECMUSB.cmdData[41].Parm = (ushort)(0x400 + i);
                        ECMUSB.cmdData[41].Data1 = 0x607C0000; // Homing offset
                        ECMUSB.cmdData[41].Data2 = homeOffset;
                        USBTx();
                        logMessage(cbSlave2.Text + " Set home mode = " + numHoming.Value + ", offset = " +txtHomeOffset.Text);
                    }
                }
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();
                logMessage(cbSlave2.Text + " Go home start");
                resetCmd();
                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == ECMUSB.IO) continue;
                    if (slaveTypeSelected[i - 1] == ECMUSB.None) break;
                    if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    {
                        ECMUSB.cmdData[i].CMD = ECMUSB.GO_HOME;
                        // Ends as the last chosen slave, so only that slave's status decides that
                        // homing has finished.
                        homingSlave = i;
                    }
                }
                USBTx();
                goHomeStart = true;
            }
            catch (Exception ) { resetCmd(); btnGoHome.Enabled = true; MessageBox.Show("Input value error"); }
        }

        /// <summary>
        /// Writes the same hex value to every IO slave and records it in outputValue in slave
        /// order; while streaming it only fills the slots and the next streamed frame carries them.
        /// </summary>
        private void btnOutput_Click(object sender, EventArgs e)
        {
            if (!frmITE.motionSending) resetCmd();
            try
            {
                var counter = 0;
                uint data1 = Convert.ToUInt32(cbOutput.Text, 16);
                for (int i = 1; i < 41; i++)
                {
                    if (slaveTypeSelected[i - 1] == ECMUSB.IO)
                    {
                        ECMUSB.cmdData[i].CMD = ECMUSB.IO_WR; //Change output state
                        ECMUSB.cmdData[i].Data1 = data1; //Output state
                        outputValue[counter++] = data1;
                    }
                }
                if (!frmITE.motionSending) USBTx();
                logMessage("Set output = 0x" + cbOutput.Text);
            }
            catch (Exception ) { MessageBox.Show("Error output value"); }
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            if (!frmITE.motionSending) resetCmd();
            // The object is the hex index followed by the subindex padded to 4 digits: "6099" and
            // "1" give "60990001", parsed as 0x60990001.
            string stringObject = (txtIndex.Text) + txtSubIndex.Text.PadLeft(4, '0');

            ECMUSB.cmdData[41].CMD = ECMUSB.SDO_RD; //Read SDO
            // Slave number is the combo index + 1, because checkTopology fills cbSlave with
            // configured slaves only.
            ECMUSB.cmdData[41].Parm = (ushort)(cbSlave.SelectedIndex + 1);
            try { ECMUSB.cmdData[41].Data1 = Convert.ToUInt32(stringObject, 16); }
            catch (Exception ) { MessageBox.Show("Error value"); return; }
            if (!frmITE.motionSending) USBTx();
            logMessage("Read " + cbSlave.Text + " 0x" + (txtIndex.Text) + ":" + (txtSubIndex.Text));
        }

        private void btnWrite_Click(object sender, EventArgs e)
        {
            if (!frmITE.motionSending) resetCmd();
            string stringObject = (txtIndex.Text) + txtSubIndex.Text.PadLeft(4, '0');
            try
            {
                ECMUSB.cmdData[41].CMD = ECMUSB.SDO_WR; //Write SDO
                // Size goes in the high byte: size 4 on the first listed slave gives 4 * 256 + 0 +
                // 1 = 0x0401.
                ECMUSB.cmdData[41].Parm = (ushort)(ushort.Parse(txtSize.Text) * 256 + cbSlave.SelectedIndex + 1);
                ECMUSB.cmdData[41].Data1 = Convert.ToUInt32(stringObject, 16);
                // The decimal value is parsed as signed and cast, so "-1" is sent as 0xFFFFFFFF.
                ECMUSB.cmdData[41].Data2 = (uint)int.Parse(txtValue.Text);
                if (!frmITE.motionSending) USBTx();
                logMessage("Write " + cbSlave.Text + " 0x" + (txtIndex.Text) + ":" + (txtSubIndex.Text) + " = " + txtValue.Text);
            }
            catch (Exception ) { MessageBox.Show("Error value"); }
        }

        /// <summary>
        /// Turns cbSlave2's text into a range and a type filter: "All ..." gives slaves 1 to 40,
        /// any other entry uses the combo index as both start and end, and a "Drive", "IO", "HSP"
        /// or "Step" suffix sets slaveType and clears allSlaves.
        /// </summary>
        private void slaveAnalysis(out bool allSlaves, out int startSlave, out int endSlave, out int slaveType)
        {
            endSlave = startSlave = slaveType = 0;
            allSlaves = true;
            // "All Slaves" matches no suffix, so allSlaves stays true and every type passes; "All
            // Drive" gives 1 to 40 limited to drives, and "3 (HSP)" gives the combo index with HSP
            // only.
            if (cbSlave2.Text.StartsWith("All"))
            {
                startSlave = 1; endSlave = 40;
            }
            else
            {
                startSlave = endSlave = cbSlave2.SelectedIndex;
            }
            if (cbSlave2.Text.EndsWith("Drive"))
            {
                allSlaves = false;
                slaveType = ECMUSB.DRIVE;
            }
            else if (cbSlave2.Text.EndsWith("IO"))
            {
                allSlaves = false;
                slaveType = ECMUSB.IO;
            }
            else if (cbSlave2.Text.EndsWith("HSP"))
            {
                allSlaves = false;
                slaveType = ECMUSB.HSP;
            }
            else if (cbSlave2.Text.EndsWith("Step"))
            {
                allSlaves = false;
                slaveType = 0x03;
            }
        }

        /// <summary>
        /// Sends ALM_CLR to the chosen slaves; unlike servo commands it does not skip IO slaves.
        /// </summary>
        private void btnClearAlm_Click(object sender, EventArgs e)
        {
            resetCmd();
            int startSlave, endSlave, slaveType;
            bool allSlaves;
            slaveAnalysis(out allSlaves, out startSlave, out endSlave, out slaveType);
            for (int i = startSlave; i <= endSlave; i++)
            {
                if (slaveTypeSelected[i - 1] == ECMUSB.None) break;
                if (slaveTypeSelected[i - 1] == slaveType || allSlaves)
                    ECMUSB.cmdData[i].CMD = ECMUSB.ALM_CLR;
            }
            USBTx();
            logMessage("Clear " + cbSlave2.Text + " alarm");
        }

        /// <summary>
        /// Runs on the worker thread: each pass reads one response under the lock, and every
        /// timesToShow reads it reports how many of them succeeded, then resets both counters.
        /// </summary>
        private void bgwGetResp_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int readCnt = 0;
            int readCntCorrect = 0;
            while (true)
            {
                // Stops when cancelled by Close or when the connection is marked closed.
                if (bgwGetResp.CancellationPending || !isOpen)
                    return;
                try
                {
                    lock (_USBLock)
                    {
                        if (ECMUSB.ECMUSBRead()) readCntCorrect++;
                        if (++readCnt % timesToShow == 0)
                        {
                            bgwGetResp.ReportProgress(readCntCorrect);
                            readCntCorrect = 0;
                            readCnt = 0;
                        }
                    }
                }
                catch (Exception ) { }
                System.Threading.Thread.Sleep(timeToRead);
            }
        }

        /// <summary>
        /// Runs on the UI thread once per batch; a batch with at least one good read, or any batch
        /// while the CRC check is disabled, updates the displays, the state tracking, the slave
        /// scan and the homing poll.
        /// </summary>
        private void bgwGetResp_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (disableCRCCheck || e.ProgressPercentage > 0) //Check CRC for all responses from slaves
            {
                // The master's CMD holds the command echo in the low byte and an error code in the
                // high byte; Parm holds the state and CRC bytes, and Data2 holds the FIFO count
                // and full count as two 16-bit halves.
                byte cmd = (byte)(ECMUSB.respData[0].CMD & 0xFF);
                byte err = (byte)(ECMUSB.respData[0].CMD / 256);
                byte state = (byte)(ECMUSB.respData[0].Parm & 0xFF);
                byte crc = (byte)(ECMUSB.respData[0].Parm / 256);
                UInt16 fifo = (UInt16)(ECMUSB.respData[0].Data2 % 65536);
                UInt16 fifof = (UInt16)(ECMUSB.respData[0].Data2 / 65536);

                if (rbResp.Checked)
                {
                    txtMaster.Text = "[0] CMD=0x" + Convert.ToString(cmd, 16).ToUpper()
                        + "\r\n[0] ErrCode=0x" + Convert.ToString(err, 16).ToUpper()
                        + "\r\n[0] State=0x" + Convert.ToString(state, 16).ToUpper()
                        + "\r\n[0] CRC=0x" + Convert.ToString(crc, 16).ToUpper()
                        + "\r\n[0] Data1=0x" + Convert.ToString(ECMUSB.respData[0].Data1, 16).ToUpper()
                        + "\r\n[0] FIFO=0x" + Convert.ToString(fifo, 16).ToUpper()
                        + "\r\n[0] Full=0x" + Convert.ToString(fifof, 16).ToUpper();

                    txtSDO.Text = "[" + 41 + "] CMD=0x" + Convert.ToString(ECMUSB.respData[41].CMD, 16).ToUpper()
                        + "\r\n[" + 41 + "] Slave=0x" + Convert.ToString(ECMUSB.respData[41].Parm, 16).ToUpper()
                        + "\r\n[" + 41 + "] Index=0x" + Convert.ToString(ECMUSB.respData[41].Data1, 16).ToUpper()
                        + "\r\n[" + 41 + "] Value=0x" + Convert.ToString(ECMUSB.respData[41].Data2, 16).ToUpper();

                    txtSlave1.Text = checkResponse(cmbSlave1.SelectedIndex * 16 + 1, cmbSlave1.SelectedIndex * 16 + 4);
                    txtSlave5.Text = checkResponse(cmbSlave2.SelectedIndex * 16 + 5, cmbSlave2.SelectedIndex * 16 + 8);
                    txtSlave9.Text = checkResponse(cmbSlave3.SelectedIndex * 16 + 9, cmbSlave3.SelectedIndex * 16 + 12);
                    txtSlave13.Text = checkResponse(cmbSlave4.SelectedIndex * 16 + 13, cmbSlave4.SelectedIndex * 16 + 16);
                }
                if (rbCmd.Checked) displayCmd();
                #region state change
                // Waiting for a requested state: a match sets nowState and enables buttons;
                // otherwise it counts down, and at 10 it gives up, re-enables the state buttons,
                // and warns only when the reported state is 0 or above 0x08.
                if (stateCheck >= 10)
                {
                    if ((int)requestedState == state)
                    {
                        nowState = requestedState;
                        buttonControl(nowState);
                        stateCheck = 0;
                    }
                    else
                        if (stateCheck == 10)
                        {
                            stateCheck = 0;
                            gbState.Enabled = true;
                            if (state > 0x08 || state == 0x00) MessageBox.Show("Requested state change fail.");
                        }
                        else
                            stateCheck--;
                }
                else
                    if (stateCheck > 0)
                    {
                        // The connect path: % 0x10 keeps the low nibble, so 0x12 is taken as
                        // PreOP; it also shows the kit version from Data1 in the title and sets
                        // isSK from its second byte.
                        nowState = (frmITE.state)(state % 0x10);
                        buttonControl(nowState);
                        stateCheck--;
                        this.Text = "TELTAVIA MELVAVEL USB Integrated Test Environment (12Byte) _ Kit Ver " + ECMUSB.respData[0].Data1.ToString() + "_" + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
                        UInt32 kitVer = ECMUSB.respData[0].Data1 & 0xFF00;
                        isSK = kitVer == 0x5800;
                        checkIsSk();
                    }
                #endregion

                #region Collect CMD
                if (slavesCheck > 0)
                {
                    // After Set Axis, only a response echoing SET_AXIS counts; then Data1 is
                    // logged as the slave count.
                    if (cmd == ECMUSB.SET_AXIS)
                    {
                        if (--slavesCheck == 0) logMessage(ECMUSB.respData[0].Data1 + " slaves found.");
                    }
                    else
                    {
                        if (slavesCheck == 1)
                        {
                            // After servo-on the first report copies the positions of slaves whose
                            // echo is SV_ON; slavesCheck is then 0, so later reports skip this.
                            for (int i = 1; i <= 40; i++)
                                if (slavesCheck == 1 && (slaveTypeSelected[i - 1] == ECMUSB.DRIVE || slaveTypeSelected[i - 1] == ECMUSB.HSP || slaveTypeSelected[i - 1] == 0x03) && (ECMUSB.respData[i].CMD & 0xFF) == ECMUSB.SV_ON)
                                {
                                    TargetPosition[i - 1] = (int)ECMUSB.respData[i].Data1;
                                }
                        }
                        slavesCheck--;
                    }
                }
                #endregion

                #region Check go home state
                // While homing, each report sends an empty frame, waits 100 ms, reads once more,
                // and tests bit 0x400 of the homing slave's status word.
                if (goHomeStart && isOpen)
                {
                    resetCmd();
                    USBTx();
                    Thread.Sleep(100);
                    Application.DoEvents();
                    lock (_USBLock) if (isOpen) ECMUSB.ECMUSBRead();
                    if (goHomeStart && (ECMUSB.respData[homingSlave].Parm & 0x400) > 0)
                    {
                        goHomeStart = false;
                        goHomeFinish = true;
                    }
                }
                if (goHomeFinish)
                {
                    // Homing moved the axes, so targets are reset to the reported positions before
                    // CSP commands resume.
                    for (int i = 1; i <= 40; i++)
                        if (slaveTypeSelected[i - 1] == ECMUSB.DRIVE || slaveTypeSelected[i - 1] == ECMUSB.HSP || slaveTypeSelected[i - 1] == 0x03)
                            TargetPosition[i - 1] = (int)ECMUSB.respData[i].Data1;
                    goHomeFinish = false;
                    btnAbortHome.Enabled = true;
                    btnGoHome.Enabled = true;
                    logMessage("Go home finish.");
                }
                #endregion
            }
            else
            {
                // No read in the batch succeeded; the logged number is the count before this
                // failure.
                logMessage("Read Failed. (CRC mismatch)" + CRCErrorCnt++,true);
                // True on the 5th, 105th, 205th failure and so on; choosing OK disables the check
                // for the rest of the session.
                if(CRCErrorCnt % 100 == 5) // Check CRC failed for 5 times
                {
                    disableCRCCheck = true;
                    if(MessageBox.Show("Disable CRC Check?", "CRC", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                        disableCRCCheck = false;
                }
            }
        }

        /// <summary>
        /// Formats the response of slaves _start to _end, capped at the number of configured
        /// slaves; with 6 slaves the 5~8 column shows 5 and 6 only, and the pages from 17 on show
        /// nothing.
        /// </summary>
        private String checkResponse(int _start, int _end)
        {
            StringBuilder result = new StringBuilder();
            for (int i = _start; i <= Math.Min(_end,IOCnt+DriveCnt+HSPCnt+StepCnt); i++)
            {
                // Only in OP are the fields labeled by slave type; in other states all four fields
                // are shown raw.
                if (nowState == state.OP)
                {
                    if (slaveTypeSelected[i - 1] == ECMUSB.DRIVE)
                    {
                        // For drives Data2 carries torque as a signed low 16 bits and the alarm
                        // code in the high 16 bits.
                        result.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.respData[i].CMD, 16).ToUpper()
                            + "\r\n[" + i + "] Statusword=0x" + Convert.ToString(ECMUSB.respData[i].Parm, 16).ToUpper()
                            + "\r\n[" + i + "] Position=" + ((int)ECMUSB.respData[i].Data1).ToString()
                            + "\r\n[" + i + "] Torque =" + ((short)ECMUSB.respData[i].Data2).ToString()
                            + "\r\n[" + i + "] ALM Code =" + (ECMUSB.respData[i].Data2 / 65536).ToString() + "\r\n\r\n");
                    }
                    else
                        if (slaveTypeSelected[i - 1] == ECMUSB.IO)
                        {
                            result.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.respData[i].CMD, 16).ToUpper()
                                + "\r\n[" + i + "] Reserved=0x" + Convert.ToString(ECMUSB.respData[i].Parm, 16).ToUpper()
                                + "\r\n[" + i + "] Input=" + ECMUSB.respData[i].Data1.ToString()
                                + "\r\n[" + i + "] Reserved=" + ECMUSB.respData[i].Data2.ToString() + "\r\n\r\n");
                        }
                        else
                            if (slaveTypeSelected[i - 1] == ECMUSB.HSP)
                            {
                                result.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.respData[i].CMD, 16).ToUpper()
                                    + "\r\n[" + i + "] Statusword=0x" + Convert.ToString(ECMUSB.respData[i].Parm, 16).ToUpper()
                                    + "\r\n[" + i + "] Position1=" + ((int)ECMUSB.respData[i].Data1).ToString()
                                    + "\r\n[" + i + "] Input1=0x" + Convert.ToString(ECMUSB.respData[i].Data2, 16).ToUpper() + "\r\n\r\n");
                            }
                            else
                                if (slaveTypeSelected[i - 1] == 0x03)
                                {
                                    result.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.respData[i].CMD, 16).ToUpper()
                                    + "\r\n[" + i + "] Statusword=0x" + Convert.ToString(ECMUSB.respData[i].Parm, 16).ToUpper()
                                    + "\r\n[" + i + "] Position=" + ((int)ECMUSB.respData[i].Data1).ToString()
                                    + "\r\n[" + i + "] Reserved=" + ECMUSB.respData[i].Data2.ToString() + "\r\n\r\n");
                                }
                }
                else
                {
                    result.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.respData[i].CMD, 16).ToUpper()
                        + "\r\n[" + i + "] Reserved=0x" + Convert.ToString(ECMUSB.respData[i].Parm, 16).ToUpper()
                        + "\r\n[" + i + "] Data1=" + ECMUSB.respData[i].Data1.ToString()
                        + "\r\n[" + i + "] Data2=" + ECMUSB.respData[i].Data2.ToString() + "\r\n\r\n");
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Lists the four outgoing fields of each slot from _start to _end, without the slave-count
        /// cap that checkResponse applies.
        /// </summary>
        private String checkCommand(int _start, int _end)
        {
            StringBuilder result = new StringBuilder();
            for (int i = _start; i <= _end; i++)
            {
                result.Append("[" + i + "] CMD=0x" + Convert.ToString(ECMUSB.cmdData[i].CMD, 16).ToUpper()
                            + "\r\n[" + i + "] Parm=0x" + Convert.ToString(ECMUSB.cmdData[i].Parm, 16).ToUpper()
                            + "\r\n[" + i + "] Data1=" + ECMUSB.cmdData[i].Data1.ToString()
                            + "\r\n[" + i + "] Data2=" + ECMUSB.cmdData[i].Data2.ToString() + "\r\n\r\n");
            }
            return result.ToString();
        }

        /// <summary>
        /// Opens the IO panel with one entry per IO slave; the panel gets this form so it can use
        /// USBTx and the shared frame.
        /// </summary>
        private void btnIOControl_Click(object sender, EventArgs e)
        {
            var frm = new frmIOControl(this);
            for (int i = 0; i < 40; i++) if (slaveTypeSelected[i] == ECMUSB.IO) frm.cbSlave.Items.Add((i + 1) + " (IO)");
            frm.cbSlave.SelectedIndex = 0;
            frm.Show(this);
        }

        /// <summary>
        /// Re-applies the track bar value so the X 10 factor takes effect at once.
        /// </summary>
        private void CBValue10_CheckedChanged(object sender, EventArgs e)
        {
            trackBarCSP_ValueChanged(sender, e);
        }

        /// <summary>
        /// Builds the about box from the assembly's product version.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StringBuilder aboutMsg = new StringBuilder();
            aboutMsg.AppendLine("MELVAVEL-SK Integrated Test Environment (12Byte)");
            aboutMsg.AppendLine("Ver " + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
            aboutMsg.AppendLine();
            aboutMsg.AppendLine("(c)2018 TELTAVIA Corporation. All rights reserved.");
            aboutMsg.AppendLine("http://www.teltavia.example/");
            MessageBox.Show(aboutMsg.ToString(), "About");
        }

        private void clearAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richtxtLog.Clear();
        }

        /// <summary>
        /// Saves the log as rich text so the red error lines keep their color.
        /// </summary>
        private void saveAsFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if(saveFileLog.ShowDialog() == DialogResult.OK && saveFileLog.FileName.Length>0)
            {
                richtxtLog.SaveFile(saveFileLog.FileName,RichTextBoxStreamType.RichText);
            }
        }
        #endregion

        /// <summary>
        /// Saves the 16 icon states into the previous page's entries, then loads the new page; page
        /// 2 maps icons 1 to 8 to slaves 33 to 40, and the other eight show "-", get type 4, and
        /// are disabled.
        /// </summary>
        private void cmbGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isSK || cmbGroup.SelectedIndex == 0)
            {
                for (int i = 0; i < 16; i++)
                {
                    if (cmbGroup.SelectedIndex * 16 + i + 1 <= 40)
                    {
                        selectIcon[i].labNum.Text = (cmbGroup.SelectedIndex * 16 + i + 1).ToString();
                        selectIcon[i].Enabled = true;
                        if (preGroup != -1) slaveTypeSelected[preGroup * 16 + i] = selectIcon[i].selected;
                        if(cmbGroup.SelectedIndex != -1) selectIcon[i].selected = slaveTypeSelected[cmbGroup.SelectedIndex * 16 + i];
                    }
                    else
                    {
                        if(preGroup != -1) slaveTypeSelected[preGroup * 16 + i] = selectIcon[i].selected;
                        selectIcon[i].labNum.Text = "-";
                        selectIcon[i].selected = 4;
                        selectIcon[i].Enabled = false;
                    }
                }
                // Only the first icon of page 0 is marked as first.
                selectIcon[0].isFirst = cmbGroup.SelectedIndex == 0;
                preGroup = cmbGroup.SelectedIndex;
            }
            else
            {
                // Without SK only page 0 is allowed; resetting the index raises this handler
                // again, which reloads page 0.
                if (cmbGroup.SelectedIndex > 0) MessageBox.Show("Disabled Function.");
                cmbGroup.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reuses the open motion window and refreshes its slave types, or creates a new one if
        /// none is open or it was closed.
        /// </summary>
        private void btnSetMotion_Click(object sender, EventArgs e)
        {
            if (isSK)
            {
                if (frmMotion == null || frmMotion.IsDisposed)
                    frmMotion = new frmMotionControl(this, slaveTypeSelected);
                else
                    frmMotion.setItems(slaveTypeSelected);
                frmMotion.Show();
            }
            else MessageBox.Show("Disabled Function.");
        }

        /// <summary>
        /// Stores the hex output word; when not streaming it also sends it to the chosen HSP slaves
        /// in the low 16 bits of Data2, keeping each slave's target in CSP and a zero value
        /// otherwise.
        /// </summary>
        private void btnUpdateOutput_Click(object sender, EventArgs e)
        {
            try { slaveOutput1 = Convert.ToUInt32(txtOutput1.Text, 16); }
            catch (Exception ) { MessageBox.Show("Error output value"); return; }
            // While streaming, the loops read slaveOutput1 on each frame, so no frame is sent
            // here.
            if (!frmITE.motionSending)
            {             
                int startSlave, endSlave, slaveType;
                bool allSlaves;
                slaveAnalysis(out allSlaves, out startSlave, out endSlave, out slaveType);
                for (int i = startSlave; i <= endSlave; i++)
                {
                    if (slaveTypeSelected[i - 1] == ECMUSB.IO) continue;
                    if (slaveTypeSelected[i - 1] == ECMUSB.None) break;
                    if (slaveTypeSelected[i - 1] == ECMUSB.HSP && (slaveType == ECMUSB.HSP || allSlaves))
                    {
                        ECMUSB.cmdData[i].CMD = ECMUSB.CSP;
                        switch (cmbDriveMode.Text)
                        {
                            case "CSP":
                                ECMUSB.cmdData[i].CMD = ECMUSB.CSP; //Target position
                                ECMUSB.cmdData[i].Parm = 0;
                                ECMUSB.cmdData[i].Data1 = (UInt32)TargetPosition[i - 1];
                                ECMUSB.cmdData[i].Data2 = (UInt16)slaveOutput1;
                                break;
                            case "CSV":
                                ECMUSB.cmdData[i].CMD = ECMUSB.CSV; //Target Velocity
                                ECMUSB.cmdData[i].Parm = 0;
                                ECMUSB.cmdData[i].Data1 = 0;
                                ECMUSB.cmdData[i].Data2 = (UInt16)slaveOutput1;
                                break;
                            case "CST":
                                ECMUSB.cmdData[i].CMD = ECMUSB.CSV; //Target Torque
                                ECMUSB.cmdData[i].Parm = 0;
                                ECMUSB.cmdData[i].Data1 = 0;
                                ECMUSB.cmdData[i].Data2 = (UInt16)slaveOutput1;
                                break;
                        }
                    }
                }
                USBTx();
            }
        }

        /// <summary>
        /// Asks the master for its inputs; the value returns in the next responses shown in the
        /// master box.
        /// </summary>
        private void btnMasterI_Click(object sender, EventArgs e)
        {
            if (!frmITE.motionSending) resetCmd();
            ECMUSB.cmdData[0].CMD = ECMUSB.LIO_RD; //Get master IO
            ECMUSB.cmdData[0].Data1 = 0;
            if (!frmITE.motionSending) USBTx();
        }

        private void btnMasterO_Click(object sender, EventArgs e)
        {
            if (!frmITE.motionSending) resetCmd();
            try
            {
                // Parsed as hex, so the default "3F" becomes 0x3F.
                uint data1 = Convert.ToUInt32(txtOutputM.Text, 16);
                ECMUSB.cmdData[0].CMD = ECMUSB.LIO_WR; //Set master IO
                ECMUSB.cmdData[0].Data1 = data1;
                if (!frmITE.motionSending) USBTx();
                logMessage("Set Master output = 0x" + txtOutputM.Text);
            }
            catch (Exception ) { MessageBox.Show("Error output value"); }
        }

        /// <summary>
        /// Exits at once if the USB library file is not in the working directory.
        /// </summary>
        private void checkDLL()
        {
            if (!File.Exists("NEXTWUSBLib.dll"))
            {
                MessageBox.Show("The NEXTWUSBLib.dll file is missing.");
                Environment.Exit(Environment.ExitCode);
            }
        }

        /// <summary>
        /// Sends an empty frame so the next responses reflect the current status without issuing a
        /// command.
        /// </summary>
        private void btnGetStatus_Click(object sender, EventArgs e)
        {
            resetCmd();
            USBTx();
        }

        /// <summary>
        /// Builds a flag word: 0x01 for command CRC and 0x10 for response CRC, so both give 0x11;
        /// it is sent in slot 0 with command 0x04.
        /// </summary>
        private void btnCRC_Click(object sender, EventArgs e)
        {
            resetCmd();
            UInt32 para = 0;
            if (cbCRCCommand.Checked) para += 0x01;
            if (cbCRCResponse.Checked) para += 0x10;
            ECMUSB.cmdData[0].CMD = 0x04;
            ECMUSB.cmdData[0].Parm = 0;
            ECMUSB.cmdData[0].Data1 = para;
            ECMUSB.cmdData[0].Data2 = 0;
            USBTx();
            MessageBox.Show("Warning: changes will take effect only at next reboot.");
        }

        /// <summary>
        /// The SK case gets the standard control color and the other case the pink back color.
        /// </summary>
        private void checkIsSk()
        {
            BackColor = isSK ? SystemColors.Control : Color.MistyRose;
        }



    }
}
