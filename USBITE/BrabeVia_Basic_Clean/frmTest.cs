/*
 * Runs scripted hardware tests by driving a second form, frmITE. It clicks that form's buttons
 * from code, fills in its inputs, and then polls the shared ECMUSB.respData array until the
 * expected value shows up in a chosen field. On load it builds a table of test items and shows it
 * in a grid. Start runs each ticked row whose Title is "Basic Test" or "All", and that test writes
 * "OK" or "Fail" into the row's Result column. All waiting happens on the UI thread using
 * Thread.Sleep and Application.DoEvents, so queued messages are processed between polls. Each
 * step's progress and failures are logged in colour to the rich text box.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using System.Drawing;

namespace BrabeVia
{
    public class frmTest : Form
    {
        private System.ComponentModel.IContainer components = null;

        public frmTest()
        {
            InitializeComponent();
        }

        DataGridView gvTestItems;
        Button btnStart;
        RichTextBox richtxtLog;

        /// <summary>
        /// The frmITE instance that every test drives. It is created on load, and each test
        /// recreates it if it is null or has been disposed. All button clicks and input values go
        /// through this form.
        /// </summary>
        frmITE frmMain;
        /// <summary>
        /// Backing table for gvTestItems. btnStart_Click uses the Title column to choose a test,
        /// and the test writes its outcome back into the same row's Result column.
        /// </summary>
        DataTable testItems;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout code. The only event wiring in this class is made here: the Start
        /// button's Click event and the form's Load event.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.gvTestItems = new System.Windows.Forms.DataGridView();
            this.btnStart = new System.Windows.Forms.Button();
            this.richtxtLog = new System.Windows.Forms.RichTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.gvTestItems)).BeginInit();
            this.SuspendLayout();
            // 
            // gvTestItems
            // 
            this.gvTestItems.AllowUserToAddRows = false;
            this.gvTestItems.AllowUserToDeleteRows = false;
            this.gvTestItems.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.gvTestItems.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.gvTestItems.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.gvTestItems.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gvTestItems.DefaultCellStyle = dataGridViewCellStyle4;
            this.gvTestItems.Location = new System.Drawing.Point(12, 47);
            this.gvTestItems.Name = "gvTestItems";
            this.gvTestItems.RowTemplate.Height = 27;
            this.gvTestItems.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gvTestItems.Size = new System.Drawing.Size(614, 198);
            this.gvTestItems.TabIndex = 0;
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(632, 71);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 2;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // richtxtLog
            // 
            this.richtxtLog.Location = new System.Drawing.Point(13, 252);
            this.richtxtLog.Name = "richtxtLog";
            this.richtxtLog.ReadOnly = true;
            this.richtxtLog.Size = new System.Drawing.Size(708, 331);
            this.richtxtLog.TabIndex = 3;
            this.richtxtLog.Text = "";
            // 
            // frmTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(733, 595);
            this.Controls.Add(this.richtxtLog);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.gvTestItems);
            this.Name = "frmTest";
            this.Text = "frmTest";
            this.Load += new System.EventHandler(this.frmTest_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gvTestItems)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Builds and binds the test table first, then shows the driven form minimized and owned by
        /// this form.
        /// </summary>
        private void frmTest_Load(object sender, EventArgs e)
        {
            addTestItems();

            // A disposed form cannot be shown again, so a fresh frmITE is created when the old one
            // is gone.
            if ((frmMain == null) || (frmMain.IsDisposed == true))
                frmMain = new frmITE();

            frmMain.WindowState = FormWindowState.Minimized;
            frmMain.Show(this);

            frmMain.gbNetSetup.Enabled = true;
        }

        private void addTestItems()
        {
            // Numbers the rows 1, 2, 3 in the order they are added below.
            int iNo = 1;
            testItems = new DataTable();
            testItems.Columns.Add("Selected", typeof(bool));
            testItems.Columns.Add("Number", typeof(int));
            testItems.Columns.Add("Title", typeof(string));
            testItems.Columns.Add("Description", typeof(string));
            testItems.Columns.Add("Result", typeof(string));

            // Selected starts false, so nothing runs until the user ticks a row. The Selected
            // value is never DBNull, which keeps the (bool) cast in btnStart_Click from throwing.
            testItems.Rows.Add(false, iNo++, "Basic Test", "Basic test", "");
            testItems.Rows.Add(false, iNo++, "All", "All Function Test", "");
            // btnStart_Click has no case for the "Parameter" title, so ticking this row runs
            // nothing and its Result stays empty.
            testItems.Rows.Add(false, iNo++, "Parameter", "Parameter write / read", "");

            gvTestItems.DataSource = testItems;
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // The tests call Application.DoEvents while they wait, which could deliver a second
            // Start click mid-run. Disabling the button blocks that nested run until the loop
            // ends.
            btnStart.Enabled = false;
            foreach (DataRow dr in testItems.Rows)
            {
                if ((bool)dr["Selected"] == true)
                {
                    // These strings must match the Title values added in addTestItems exactly; any
                    // other title falls through to default and does nothing.
                    switch ((string)dr["Title"])
                    {
                        case "Basic Test":
                            testBasic(dr);
                            break;
                        case "All":
                            testAll(dr);
                            break;
                        default:
                            break;
                    }
                }
            }
            btnStart.Enabled = true;
        }

        /// <summary>
        /// Steps the device from connect through Pre-OP, axis setup, DC setup, drive mode, Safe-OP,
        /// a parameter read/write/restore, OP, servo on, homing, a jog move check, servo off, Init
        /// and disconnect. Missing responses log in red, mark the row Fail and return at once,
        /// skipping the remaining steps including Init and disconnect. Value mismatches (read-back,
        /// home offset, move distance) mark Fail but let the sequence continue.
        /// </summary>
        private void testBasic(DataRow dr)
        {
            uint currentPos;

            this.richtxtLog.AppendText("Basic Test started...\r\n");
            // Clearing Result first matters because the last step writes "OK" only when Result is
            // not already "Fail".
            dr["Result"] = "";

            // Unlike frmTest_Load, a form recreated here is shown in its normal window state.
            if ((frmMain == null) || (frmMain.IsDisposed == true))
            {
                frmMain = new frmITE();
                frmMain.Show(this);
            }

            frmMain.timesToShow = 100;
            frmMain.timeToRead = 10;

            // PerformClick runs frmITE's handler synchronously, so isOpen is already final when it
            // is checked on the next line.
            frmMain.btnConnect.PerformClick();

            if (frmMain.isOpen == false)
            {
                failReason("Device not found", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Device found and opened...\r\n");

            // The bool returned by waitUntilEnable is ignored; after its timeout of roughly two
            // seconds the sequence carries on even if the group box is still disabled.
            waitUntilEnable(frmMain.gbNetSetup);

            frmMain.btnPreOP.PerformClick();

            // Column 1 for slave 0 compares the low byte of respData[0].Parm against the requested
            // state value.
            if (waitUntilResponse(0, 1, ECMUSB.STATE_PRE_OP) == false)
            {
                failReason("No response. Set PreOP Mode Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Changed to Pre OP Mode...\r\n");

            waitUntilEnable(frmMain.btnSafeOP);

            frmMain.btnSetAxis.PerformClick();

            // Column 0 passes once the CMD field of respData[0] echoes SET_AXIS.
            if (waitUntilResponse(0, 0, ECMUSB.SET_AXIS) == false)
            {
                failReason("No response. Set Axis Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            // After SET_AXIS, Data1 of slot 0 is logged as the number of slaves found.
            richtxtLog.AppendText(ECMUSB.respData[0].Data1.ToString() + " slaves found...\r\n");

            frmMain.btnSetDC.PerformClick();

            if (waitUntilResponse(0, 0, ECMUSB.SET_DC) == false)
            {
                failReason("No response. Set DC Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("DC Setted...\r\n");

            Thread.Sleep(100);

            // Drive mode is set only when at least one drive exists. Later steps still index
            // DriveSlaves[0] whether or not this branch ran.
            if (frmMain.DriveCnt > 0)
            {
                frmMain.btnDriveMode.PerformClick();

                Thread.Sleep(100);

                if (waitUntilResponse(frmMain.DriveSlaves[0], 0, 2054) == false)
                {
                    failReason("No response. Set Drive Mode Fail.", Color.Red);
                    dr["Result"] = "Fail";
                    return;
                }

                this.richtxtLog.AppendText("Drive Mode Setted...\r\n");
            }

            frmMain.btnSafeOP.PerformClick();

            Thread.Sleep(1000);

            if (waitUntilResponse(0, 1, ECMUSB.STATE_SAFE_OP) == false)
            {
                failReason("No response. Set Safe OP Mode Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Changed to Safe OP Mode...\r\n");

            waitUntilEnable(frmMain.btnRead);

            Thread.Sleep(1000);

            frmMain.btnRead.PerformClick();

            // The SDO read is confirmed through response slot 41, whose Data2 then holds the value
            // that was read.
            if (waitUntilResponse(41, 0, ECMUSB.SDO_RD) == false)
            {
                failReason("No response. Read Parameter Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            // Saves the original parameter value so it can be written back after the
            // write/read-back check.
            currentPos = ECMUSB.respData[41].Data2;
            this.richtxtLog.AppendText("Read 0x6099:1 = " + currentPos.ToString() + "\r\n");

            Thread.Sleep(100);

            // The text box is filled before the click so frmITE's write handler picks up 999.
            frmMain.txtValue.Text = "999";

            frmMain.btnWrite.PerformClick();

            Thread.Sleep(1000);

            if (waitUntilResponse(41, 0, ECMUSB.SDO_WR) == false)
            {
                failReason("No response. Write Parameter Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Write 0x6099:1 = " + frmMain.txtValue.Text + "\r\n");

            Thread.Sleep(1000);
            frmMain.btnRead.PerformClick();

            Thread.Sleep(100);

            if (waitUntilResponse(41, 0, ECMUSB.SDO_RD) == false)
            {
                failReason("No response. Read Parameter Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            // txtValue still holds "999" here, so the parse succeeds. A mismatch marks Fail but
            // does not return, so the original value is still restored below.
            if (ECMUSB.respData[41].Data2 == uint.Parse(frmMain.txtValue.Text))
                this.richtxtLog.AppendText("Read 0x6099:1 = " + ECMUSB.respData[41].Data2.ToString() + " Pass! \r\n");
            else
            {
                failReason("Read 0x6099:1 = " + ECMUSB.respData[41].Data2.ToString() + "Not " + frmMain.txtValue.Text + " Fail! ", Color.Red);
                dr["Result"] = "Fail";
            }

            Thread.Sleep(100);

            // Writes the saved value back. For example, if the first read returned 0, 0 is written
            // and logged.
            frmMain.txtValue.Text = currentPos.ToString();

            frmMain.btnWrite.PerformClick();

            if (waitUntilResponse(41, 0, ECMUSB.SDO_WR) == false)
            {
                failReason("No response. Write Parameter Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Write 0x6099:1 = " + frmMain.txtValue.Text + "\r\n");

            Thread.Sleep(100);

            frmMain.btnOP.PerformClick();

            if (waitUntilResponse(0, 1, ECMUSB.STATE_OPERATIONAL) == false)
            {
                failReason("No response.Changed to OP Mode Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Changed to OP Mode...\r\n");
            waitUntilEnable(frmMain.btnServoOn);
            Thread.Sleep(100);

            frmMain.btnServoOn.PerformClick();

            Thread.Sleep(100);

            // Servo on is confirmed by the CMD field of the first drive slave; testAll checks
            // status bits through column 11 instead.
            if (waitUntilResponse(frmMain.DriveSlaves[0], 0, 2065) == false)
            {
                failReason("No response.Servo On Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Servo On...\r\n");

            // Homing method 35 with offset -3000 is set before the click. The check below expects
            // Data1 of the drive slave to read 3000.
            frmMain.txtHomeOffset.Text = "-3000";
            frmMain.numHoming.Value = 35;

            frmMain.btnGoHome.PerformClick();

            if (waitUntilResponse(frmMain.DriveSlaves[0], 0, 2048) == false)
            {
                failReason("No response. Set Home Mode Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            Thread.Sleep(100);

            if (ECMUSB.respData[frmMain.DriveSlaves[0]].Data1 == 3000)
                this.richtxtLog.AppendText("Go Home Mode 35, offset -3000 success \r\n");
            else
            {
                failReason("Home Offset error.", Color.Red);
                dr["Result"] = "Fail";
            }

            Thread.Sleep(500);

            frmMain.trackBarCSP.Value = 100;
            frmMain.numJog.Value = 200;

            // currentPos is reused here as the starting position of the drive slave, taken before
            // the jog.
            currentPos = ECMUSB.respData[frmMain.DriveSlaves[0]].Data1;
            // The UI is frozen for the full eight seconds; only the DoEvents afterwards lets
            // queued messages run.
            Thread.Sleep(8000);
            Application.DoEvents();
            frmMain.btnJog.PerformClick();
            Thread.Sleep(500);

            if (waitUntilResponse(frmMain.DriveSlaves[0], 0, 2069) == false)
            {
                failReason("No response...Set CSP Fail", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            Thread.Sleep(500);

            this.richtxtLog.AppendText("Move form " + currentPos.ToString() + " to " + ECMUSB.respData[frmMain.DriveSlaves[0]].Data1.ToString() + "...\r\n");
            this.richtxtLog.AppendText("Send 20000 pulse. Move " + (ECMUSB.respData[frmMain.DriveSlaves[0]].Data1 - currentPos).ToString() + " pulse...\r\n");
            // Both operands are uint, so a move in the negative direction wraps around rather than
            // going below zero. For example, 1000 - 1200 gives 4294967096, which is not below
            // 19998. The threshold allows up to 2 pulses fewer than the 20000 in the log message.
            if ((ECMUSB.respData[frmMain.DriveSlaves[0]].Data1 - currentPos) < 19998)
            {
                failReason("Warning! The drive may lose the pulse...", Color.Red);
                dr["Result"] = "Fail";
            }

            frmMain.btnServoOff.PerformClick();

            if (waitUntilResponse(frmMain.DriveSlaves[0], 0, 2066) == false)
            {
                failReason("No response.Servo Off Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Servo Off...\r\n");

            if (frmMain.IOSlaves[0] != 0x00)
            {

            }
            else
            {
                // Printed in blue as a notice only; Result is left unchanged.
                failReason("No IO Slaves found. Skip the IO test...", Color.Blue);
            }
            frmMain.btnInit.PerformClick();

            if (waitUntilResponse(0, 1, ECMUSB.STATE_INIT) == false)
            {
                failReason("No response.Changed to Init Mode Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Changed to Init Mode...\r\n");
            frmMain.btnDisConn.PerformClick();
            // The row becomes "OK" only if no earlier check in this run set it to "Fail".
            if ((string)dr["Result"] != "Fail") dr["Result"] = "OK";
            richtxtLog.AppendText("Disconnection...Test " + dr["Result"] + "\r\n");
        }

        /// <summary>
        /// Follows the same connect-to-disconnect pattern as testBasic with a different sequence.
        /// It runs a write test after Pre-OP, selects a cycle time and drive mode, goes from Pre-OP
        /// straight to OP, starts and aborts homing method 1, then homes with method 33, cycles
        /// through Safe-OP back to OP, and clears an alarm if one is reported. It finishes with the
        /// same jog, servo-off, Init and disconnect steps. Servo state is checked through status
        /// bits (column 11) rather than CMD echoes.
        /// </summary>
        private void testAll(DataRow dr)
        {
            uint currentPos;

            this.richtxtLog.AppendText("All Test started...\r\n");
            dr["Result"] = "";

            if ((frmMain == null) || (frmMain.IsDisposed == true))
            {
                frmMain = new frmITE();
                frmMain.Show(this);
            }

            frmMain.timesToShow = 100;
            frmMain.timeToRead = 10;

            frmMain.btnConnect.PerformClick();

            if (frmMain.isOpen == false)
            {
                failReason("Device not found", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Device found and opened...\r\n");

            waitUntilEnable(frmMain.btnPreOP);

            frmMain.btnPreOP.PerformClick();

            if (waitUntilResponse(0, 1, ECMUSB.STATE_PRE_OP) == false)
            {
                failReason("No response. Set PreOP Mode Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }
            this.richtxtLog.AppendText("Changed to Pre OP Mode...\r\n");

            // frmITE.resetCmd is static and is called on the class, not on frmMain; the pause lets
            // the write test complete before axis setup starts.
            frmITE.resetCmd();
            ECMUSB.ECMUSBWriteTest();
            Thread.Sleep(500);

            waitUntilEnable(frmMain.btnSetAxis);
            frmMain.btnSetAxis.PerformClick();

            if (waitUntilResponse(0, 0, ECMUSB.SET_AXIS) == false)
            {
                failReason("No response. Set Axis Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            richtxtLog.AppendText(ECMUSB.respData[0].Data1.ToString() + " slaves found...\r\n");
            // The selection is made before the click so the DC handler reads the third cycle-time
            // entry.
            frmMain.cmbCycleTime.SelectedIndex = 2;
            frmMain.btnSetDC.PerformClick();

            if (waitUntilResponse(0, 0, ECMUSB.SET_DC) == false)
            {
                failReason("No response. Set DC Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("DC Setted...\r\n");

            Thread.Sleep(100);

            if (frmMain.DriveCnt > 0)
            {
                frmMain.cmbDriveMode.SelectedIndex = 0;
                frmMain.btnDriveMode.PerformClick();

                Thread.Sleep(100);

                if (waitUntilResponse(frmMain.DriveSlaves[0], 0, ECMUSB.DRIVE_MODE) == false)
                {
                    failReason("No response. Set Drive Mode Fail.", Color.Red);
                    dr["Result"] = "Fail";
                    return;
                }

                this.richtxtLog.AppendText("Drive Mode Setted...\r\n");
            }

            waitUntilEnable(frmMain.btnOP);
            frmMain.btnOP.PerformClick();
            if (waitUntilResponse(0, 1, ECMUSB.STATE_OPERATIONAL) == false)
            {
                failReason("No response.Changed to OP Mode Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Changed to OP Mode...\r\n");
            waitUntilEnable(frmMain.btnServoOn);
            Thread.Sleep(100);

            frmMain.btnServoOn.PerformClick();

            Thread.Sleep(100);

            // Column 11 yields 1 only when all three low bits of Parm are set.
            if (waitUntilResponse(frmMain.DriveSlaves[0], 11, 1) == false)
            {
                failReason("No response.Servo On Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Servo On...\r\n");

            frmMain.txtHomeOffset.Text = "0";
            frmMain.numHoming.Value = 1;

            frmMain.btnGoHome.PerformClick();

            Thread.Sleep(1000);
            Application.DoEvents();

            // Expects bit 0x400 of Parm to be clear, so this passes while homing method 1 is still
            // in progress, before the target is reached.
            if (waitUntilResponse(frmMain.DriveSlaves[0], 6, 0) == false)
            {
                failReason("No response. Go Home Fail. (Home Method = 1)", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Go Home Mode 1, offset 0 start \r\n");

            // Method 1 is aborted without waiting for it to finish; the GoHome button must be
            // enabled again before homing is restarted.
            frmMain.btnAbortHome.PerformClick();

            this.richtxtLog.AppendText("Abort Home. \r\n");

            waitUntilEnable(frmMain.btnGoHome);

            frmMain.txtHomeOffset.Text = "-3000";
            frmMain.numHoming.Value = 33;

            frmMain.btnGoHome.PerformClick();

            Thread.Sleep(2000);
            Application.DoEvents();

            // Here bit 0x400 must be set, so homing method 33 has to reach its target within the
            // wait.
            if (waitUntilResponse(frmMain.DriveSlaves[0], 6, 1) == false)
            {
                failReason("No response. Set Home Mode Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            Thread.Sleep(1000);
            Application.DoEvents();

            // As in testBasic, an offset of -3000 is expected to show up as 3000 in Data1.
            if (ECMUSB.respData[frmMain.DriveSlaves[0]].Data1 == 3000)
                this.richtxtLog.AppendText("Go Home Mode 33, offset -3000 success \r\n");
            else
            {
                failReason("Home Offset error.", Color.Red);
                dr["Result"] = "Fail";
            }
            Thread.Sleep(500);
            Application.DoEvents();

            frmMain.btnSafeOP.PerformClick();
            Thread.Sleep(500);
            Application.DoEvents();

            if (waitUntilResponse(0, 1, ECMUSB.STATE_SAFE_OP) == false)
            {
                failReason("No response. Set Safe OP Mode Fail.", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Changed to Safe OP Mode...\r\n");

            waitUntilEnable(frmMain.btnOP);
            frmMain.btnOP.PerformClick();
            Thread.Sleep(100);
            Application.DoEvents();

            if (waitUntilResponse(0, 1, ECMUSB.STATE_OPERATIONAL) == false)
            {
                failReason("No response.Changed to OP Mode Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Changed to OP Mode...\r\n");

            // A nonzero Data2 on the drive slave triggers Clear Alarm, which passes once Data2
            // polls back to 0 through column 3.
            if (ECMUSB.respData[frmMain.DriveSlaves[0]].Data2 != 0x00)
            {
                this.richtxtLog.AppendText("Test Clear Alarm...\r\n");
                frmMain.btnClearAlm.PerformClick();

                if (waitUntilResponse(frmMain.DriveSlaves[0], 3, 0) == false)
                {
                    failReason("Clear Alarm Fail...", Color.Red);
                    dr["Result"] = "Fail";
                    return;
                }
                this.richtxtLog.AppendText("Clear Alarm Pass...\r\n");
            }

            frmMain.btnServoOn.PerformClick();

            Thread.Sleep(100);

            if (waitUntilResponse(frmMain.DriveSlaves[0], 11, 1) == false)
            {
                failReason("No response.Servo On Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Servo On...\r\n");

            frmMain.trackBarCSP.Value = 100;
            frmMain.numJog.Value = 200;

            currentPos = ECMUSB.respData[frmMain.DriveSlaves[0]].Data1;

            Thread.Sleep(8000);
            Application.DoEvents();

            frmMain.btnJog.PerformClick();
            Thread.Sleep(500);

            if (waitUntilResponse(frmMain.DriveSlaves[0], 0, ECMUSB.CSP) == false)
            {
                failReason("No response...Set CSP Fail", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            Thread.Sleep(500);

            this.richtxtLog.AppendText("Move form " + currentPos.ToString() + " to " + ECMUSB.respData[frmMain.DriveSlaves[0]].Data1.ToString() + "...\r\n");
            this.richtxtLog.AppendText("Send 20000 pulse. Move " + (ECMUSB.respData[frmMain.DriveSlaves[0]].Data1 - currentPos).ToString() + " pulse...\r\n");
            if ((ECMUSB.respData[frmMain.DriveSlaves[0]].Data1 - currentPos) < 19998)
            {
                failReason("Warning! The drive may lose the pulse...", Color.Red);
                dr["Result"] = "Fail";
            }

            frmMain.btnServoOff.PerformClick();

            // Passes as soon as any of the three low Parm bits clears, which makes column 11 read
            // 0.
            if (waitUntilResponse(frmMain.DriveSlaves[0], 11, 0) == false)
            {
                failReason("No response.Servo Off Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Servo Off...\r\n");

            if (frmMain.IOSlaves[0] != 0x00)
            {

            }
            else
            {
                failReason("No IO Slaves found. Skip the IO test...", Color.Blue);
            }
            frmMain.btnInit.PerformClick();

            if (waitUntilResponse(0, 1, ECMUSB.STATE_INIT) == false)
            {
                failReason("No response.Changed to Init Mode Fail...", Color.Red);
                dr["Result"] = "Fail";
                return;
            }

            this.richtxtLog.AppendText("Changed to Init Mode...\r\n");
            frmMain.btnDisConn.PerformClick();
            if ((string)dr["Result"] != "Fail") dr["Result"] = "OK";
            richtxtLog.AppendText("Disconnection...Test " + dr["Result"] + "\r\n");
        }

        /// <summary>
        /// SelectionColor is set before AppendText so the appended text takes that colour, then
        /// reset to black so later plain AppendText calls are not tinted. The same method is used
        /// for the blue notices, which are not failures.
        /// </summary>
        private void failReason(string message, Color fontColor)
        {
            richtxtLog.SelectionColor = fontColor;
            richtxtLog.AppendText(message + "\r\n");
            richtxtLog.SelectionColor = Color.Black;
        }

        /// <summary>
        /// Reads one field of ECMUSB.respData[slave], chosen by the column code, and polls until it
        /// equals expectValue. A value that already matches returns true with no wait. Otherwise it
        /// sleeps 50 ms, runs DoEvents and re-reads. Column 1 uses only the low byte of Parm for
        /// slave 0 but the whole of Parm for other slaves. Columns 6 and 11 reduce Parm bits to 0
        /// or 1.
        /// </summary>
        private bool waitUntilResponse(byte slave, byte column, uint expectValue)
        {
            int waitTime = 0;

            // Column codes 4, 5 and any unlisted code leave value at 0, so they succeed only when
            // expectValue is 0, and then immediately.
            uint value = 0;
            switch (column)
            {
                case 0:
                    value = ECMUSB.respData[slave].CMD;
                    break;
                case 1:
                    if (slave == 0)
                        value = (uint)(ECMUSB.respData[0].Parm % 256);
                    else
                        value = ECMUSB.respData[slave].Parm;
                    break;
                case 2:
                    value = ECMUSB.respData[slave].Data1;
                    break;
                case 3:
                    value = ECMUSB.respData[slave].Data2;
                    break;
                case 6:
                    value = (uint)((ECMUSB.respData[slave].Parm & 0x400) > 0 ? 1 : 0);   //Target Reached
                    break;
                case 11:
                    value = (uint)((ECMUSB.respData[slave].Parm & 0x07) == 0x07 ? 1 : 0);
                    break;
                case 4:
                    break;
                case 5:
                    break;
                default:
                    break;
            }


            while (value != expectValue)
            {
                Thread.Sleep(50);
                Application.DoEvents();

                // The post-increment compares the old count, so false comes on the 202nd pass,
                // after 202 sleeps: about 10.1 seconds plus DoEvents time.
                if (waitTime++ > 200)
                    return false;

                // This switch must match the one above exactly; otherwise the first read and the
                // polled reads would compare different fields.
                switch (column)
                {
                    case 0:
                        value = ECMUSB.respData[slave].CMD;
                        break;
                    case 1:
                        if (slave == 0)
                            value = (uint)(ECMUSB.respData[0].Parm % 256);
                        else
                            value = ECMUSB.respData[slave].Parm;
                        break;
                    case 2:
                        value = ECMUSB.respData[slave].Data1;
                        break;
                    case 3:
                        value = ECMUSB.respData[slave].Data2;
                        break;
                    case 6:
                        value = (uint)((ECMUSB.respData[slave].Parm & 0x400) > 0 ? 1 : 0);   //Target Reached
                        break;
                    case 11:
                        value = (uint)((ECMUSB.respData[slave].Parm & 0x07) == 0x07 ? 1 : 0);
                        break;
                    case 4:
                        break;
                    case 5:
                        break;
                    default:
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Waits up to about two seconds for a control on the driven form to become enabled,
        /// running DoEvents between 10 ms polls. It returns false on timeout, though every caller
        /// here ignores the result.
        /// </summary>
        private bool waitUntilEnable(Control waitControl)
        {
            int waitTime = 0;

            // This first 100 ms sleep runs no DoEvents, so a control that is already enabled still
            // costs this delay.
            Thread.Sleep(100);

            while (waitControl.Enabled == false)
            {
                Thread.Sleep(10);
                Application.DoEvents();

                // As in waitUntilResponse, false comes after 202 polls: about 2 seconds on top of
                // the first 100 ms.
                if (waitTime++ > 200)
                    return false;
            }

            return true;
        }
    }
}
