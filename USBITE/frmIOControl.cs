/*
 * Provides a tool window for one IO slave picked in cbSlave, whose index is mapped through
 * mainForm.IOSlaves to a frame slot. A 100 ms timer shows that slot's respData Data1 in hex. Set
 * Output stages command 0x14 with the typed hex value in cmdData, records it in
 * mainForm.outputValue and logs it.
 */
using System;
using System.Windows.Forms;

namespace BrabeVia
{
    public class frmIOControl : Form
    {
        private System.ComponentModel.IContainer components = null;

        public frmIOControl(frmITE main)
        {
            InitializeComponent();
            mainForm = main;
        }

        internal ComboBox cbSlave;
        Label labInput;
        TextBox txtOutput;
        Button btnSet;
        Timer tmrInput;

        frmITE mainForm;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cbSlave = new System.Windows.Forms.ComboBox();
            this.labInput = new System.Windows.Forms.Label();
            this.txtOutput = new System.Windows.Forms.TextBox();
            this.btnSet = new System.Windows.Forms.Button();
            this.tmrInput = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // cbSlave
            // 
            this.cbSlave.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSlave.Location = new System.Drawing.Point(12, 12);
            this.cbSlave.Name = "cbSlave";
            this.cbSlave.Size = new System.Drawing.Size(100, 23);
            this.cbSlave.TabIndex = 0;
            // 
            // labInput
            // 
            this.labInput.Location = new System.Drawing.Point(12, 45);
            this.labInput.Name = "labInput";
            this.labInput.Size = new System.Drawing.Size(181, 20);
            this.labInput.TabIndex = 1;
            this.labInput.Text = "Input = ";
            // 
            // txtOutput
            // 
            this.txtOutput.Location = new System.Drawing.Point(12, 72);
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.Size = new System.Drawing.Size(100, 23);
            this.txtOutput.TabIndex = 2;
            this.txtOutput.Text = "0";
            // 
            // btnSet
            // 
            this.btnSet.Location = new System.Drawing.Point(118, 71);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(75, 25);
            this.btnSet.TabIndex = 3;
            this.btnSet.Text = "Set Output";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // tmrInput
            // 
            this.tmrInput.Enabled = true;
            this.tmrInput.Interval = 100;
            this.tmrInput.Tick += new System.EventHandler(this.tmrInput_Tick);
            // 
            // frmIOControl
            // 
            this.ClientSize = new System.Drawing.Size(205, 108);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.txtOutput);
            this.Controls.Add(this.labInput);
            this.Controls.Add(this.cbSlave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmIOControl";
            this.Text = "IO Control";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void tmrInput_Tick(object sender, EventArgs e)
        {
            labInput.Text = "Input = 0x" + Convert.ToString(ECMUSB.respData[mainForm.IOSlaves[cbSlave.SelectedIndex]].Data1, 16).ToUpper();
        }

        private void btnSet_Click(object sender, EventArgs e)
        {
            // The commands are reset and the frame is sent at once only when frmITE.motionSending
            // is false; otherwise the value is only staged in cmdData.
            if (!frmITE.motionSending) frmITE.resetCmd();
            try
            {
                int slave = mainForm.IOSlaves[cbSlave.SelectedIndex];
                // Parses hex, so "AA" gives 170; bad or too-large text throws to the catch before
                // anything is written.
                uint data1 = Convert.ToUInt32(txtOutput.Text, 16);
                ECMUSB.cmdData[slave].CMD = 0x14; //Change output state
                ECMUSB.cmdData[slave].Data1 = data1; //Output state
                // outputValue is indexed by the combo position, not by the slot number.
                mainForm.outputValue[cbSlave.SelectedIndex] = data1;
                if (!frmITE.motionSending) mainForm.USBTx();
                mainForm.logMessage("Set " + cbSlave.Text + " output = 0x" + txtOutput.Text);
            }
            catch (Exception) { MessageBox.Show("Error output value"); }
        }
    }
}
