namespace BrabeVia
{
    partial class frmMotionControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtConstTime11 = new System.Windows.Forms.TextBox();
            this.txtAccTime11 = new System.Windows.Forms.TextBox();
            this.txtTarget11 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.gbMiddle1 = new System.Windows.Forms.GroupBox();
            this.txtConstTime12 = new System.Windows.Forms.TextBox();
            this.txtAccTime12 = new System.Windows.Forms.TextBox();
            this.txtTarget12 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.txtAccTime13 = new System.Windows.Forms.TextBox();
            this.txtTarget13 = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.cbMiddle1 = new System.Windows.Forms.CheckBox();
            this.btnAddGroup1 = new System.Windows.Forms.Button();
            this.btnRemove1 = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.txtConstTime21 = new System.Windows.Forms.TextBox();
            this.txtAccTime21 = new System.Windows.Forms.TextBox();
            this.txtTarget21 = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.gbMiddle2 = new System.Windows.Forms.GroupBox();
            this.txtConstTime22 = new System.Windows.Forms.TextBox();
            this.txtAccTime22 = new System.Windows.Forms.TextBox();
            this.txtTarget22 = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.txtAccTime23 = new System.Windows.Forms.TextBox();
            this.txtTarget23 = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.cbMiddle2 = new System.Windows.Forms.CheckBox();
            this.btnAddGroup2 = new System.Windows.Forms.Button();
            this.btnRemove2 = new System.Windows.Forms.Button();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.txtConstTime31 = new System.Windows.Forms.TextBox();
            this.txtAccTime31 = new System.Windows.Forms.TextBox();
            this.txtTarget31 = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.gbMiddle3 = new System.Windows.Forms.GroupBox();
            this.txtConstTime32 = new System.Windows.Forms.TextBox();
            this.txtAccTime32 = new System.Windows.Forms.TextBox();
            this.txtTarget32 = new System.Windows.Forms.TextBox();
            this.label25 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.txtAccTime33 = new System.Windows.Forms.TextBox();
            this.txtTarget33 = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.cbMiddle3 = new System.Windows.Forms.CheckBox();
            this.btnAddGroup3 = new System.Windows.Forms.Button();
            this.btnRemove3 = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnQuit = new System.Windows.Forms.Button();
            this.clbDisable = new System.Windows.Forms.CheckedListBox();
            this.clbEnable1 = new System.Windows.Forms.CheckedListBox();
            this.clbEnable2 = new System.Windows.Forms.CheckedListBox();
            this.clbEnable3 = new System.Windows.Forms.CheckedListBox();
            this.labPulse1 = new System.Windows.Forms.Label();
            this.labPulse2 = new System.Windows.Forms.Label();
            this.labPulse3 = new System.Windows.Forms.Label();
            this.btnCount = new System.Windows.Forms.Button();
            this.rbTime = new System.Windows.Forms.RadioButton();
            this.rbPulse = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtPulse1 = new System.Windows.Forms.TextBox();
            this.txtPulse2 = new System.Windows.Forms.TextBox();
            this.txtPulse3 = new System.Windows.Forms.TextBox();
            this.cbRepeat = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.gbMiddle1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.gbMiddle2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.gbMiddle3.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(162, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Target Speed (Pulse/Cycle)";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtConstTime11);
            this.groupBox1.Controls.Add(this.txtAccTime11);
            this.groupBox1.Controls.Add(this.txtTarget11);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(273, 136);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "First Phase";
            // 
            // txtConstTime11
            // 
            this.txtConstTime11.Location = new System.Drawing.Point(198, 100);
            this.txtConstTime11.Name = "txtConstTime11";
            this.txtConstTime11.Size = new System.Drawing.Size(60, 25);
            this.txtConstTime11.TabIndex = 1;
            this.txtConstTime11.Text = "990";
            // 
            // txtAccTime11
            // 
            this.txtAccTime11.Location = new System.Drawing.Point(198, 62);
            this.txtAccTime11.Name = "txtAccTime11";
            this.txtAccTime11.Size = new System.Drawing.Size(60, 25);
            this.txtAccTime11.TabIndex = 1;
            this.txtAccTime11.Text = "10";
            // 
            // txtTarget11
            // 
            this.txtTarget11.Location = new System.Drawing.Point(198, 24);
            this.txtTarget11.Name = "txtTarget11";
            this.txtTarget11.Size = new System.Drawing.Size(60, 25);
            this.txtTarget11.TabIndex = 1;
            this.txtTarget11.Text = "10";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 103);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(174, 15);
            this.label3.TabIndex = 0;
            this.label3.Text = "Constant Speed Time (Cycle)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(158, 15);
            this.label2.TabIndex = 0;
            this.label2.Text = "Acceleration Time (Cycle)";
            // 
            // gbMiddle1
            // 
            this.gbMiddle1.Controls.Add(this.txtConstTime12);
            this.gbMiddle1.Controls.Add(this.txtAccTime12);
            this.gbMiddle1.Controls.Add(this.txtTarget12);
            this.gbMiddle1.Controls.Add(this.label4);
            this.gbMiddle1.Controls.Add(this.label5);
            this.gbMiddle1.Controls.Add(this.label6);
            this.gbMiddle1.Enabled = false;
            this.gbMiddle1.Location = new System.Drawing.Point(291, 12);
            this.gbMiddle1.Name = "gbMiddle1";
            this.gbMiddle1.Size = new System.Drawing.Size(271, 136);
            this.gbMiddle1.TabIndex = 1;
            this.gbMiddle1.TabStop = false;
            // 
            // txtConstTime12
            // 
            this.txtConstTime12.Location = new System.Drawing.Point(198, 100);
            this.txtConstTime12.Name = "txtConstTime12";
            this.txtConstTime12.Size = new System.Drawing.Size(60, 25);
            this.txtConstTime12.TabIndex = 1;
            this.txtConstTime12.Text = "2000";
            // 
            // txtAccTime12
            // 
            this.txtAccTime12.Location = new System.Drawing.Point(198, 62);
            this.txtAccTime12.Name = "txtAccTime12";
            this.txtAccTime12.Size = new System.Drawing.Size(60, 25);
            this.txtAccTime12.TabIndex = 1;
            this.txtAccTime12.Text = "20";
            // 
            // txtTarget12
            // 
            this.txtTarget12.Location = new System.Drawing.Point(198, 24);
            this.txtTarget12.Name = "txtTarget12";
            this.txtTarget12.Size = new System.Drawing.Size(60, 25);
            this.txtTarget12.TabIndex = 1;
            this.txtTarget12.Text = "20";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 103);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(174, 15);
            this.label4.TabIndex = 0;
            this.label4.Text = "Constant Speed Time (Cycle)";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 65);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(151, 15);
            this.label5.TabIndex = 0;
            this.label5.Text = "Acc. / Dec. Time (Cycle)";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 30);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(162, 15);
            this.label6.TabIndex = 0;
            this.label6.Text = "Target Speed (Pulse/Cycle)";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.txtAccTime13);
            this.groupBox3.Controls.Add(this.txtTarget13);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Location = new System.Drawing.Point(568, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(266, 103);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Last Phase";
            // 
            // txtAccTime13
            // 
            this.txtAccTime13.Location = new System.Drawing.Point(198, 62);
            this.txtAccTime13.Name = "txtAccTime13";
            this.txtAccTime13.Size = new System.Drawing.Size(60, 25);
            this.txtAccTime13.TabIndex = 1;
            this.txtAccTime13.Text = "10";
            // 
            // txtTarget13
            // 
            this.txtTarget13.Location = new System.Drawing.Point(198, 24);
            this.txtTarget13.Name = "txtTarget13";
            this.txtTarget13.ReadOnly = true;
            this.txtTarget13.Size = new System.Drawing.Size(60, 25);
            this.txtTarget13.TabIndex = 1;
            this.txtTarget13.Text = "0";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 65);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(158, 15);
            this.label8.TabIndex = 0;
            this.label8.Text = "Deceleration Time (Cycle)";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 30);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(162, 15);
            this.label9.TabIndex = 0;
            this.label9.Text = "Target Speed (Pulse/Cycle)";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(840, 18);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(93, 15);
            this.label10.TabIndex = 3;
            this.label10.Text = "Slaves Enabled";
            // 
            // cbMiddle1
            // 
            this.cbMiddle1.AutoSize = true;
            this.cbMiddle1.Location = new System.Drawing.Point(293, 2);
            this.cbMiddle1.Name = "cbMiddle1";
            this.cbMiddle1.Size = new System.Drawing.Size(110, 19);
            this.cbMiddle1.TabIndex = 2;
            this.cbMiddle1.Text = " Middle Phase";
            this.cbMiddle1.UseVisualStyleBackColor = true;
            this.cbMiddle1.CheckedChanged += new System.EventHandler(this.cbMiddle_CheckedChanged);
            // 
            // btnAddGroup1
            // 
            this.btnAddGroup1.Location = new System.Drawing.Point(977, 63);
            this.btnAddGroup1.Name = "btnAddGroup1";
            this.btnAddGroup1.Size = new System.Drawing.Size(59, 23);
            this.btnAddGroup1.TabIndex = 4;
            this.btnAddGroup1.Text = "<<";
            this.btnAddGroup1.UseVisualStyleBackColor = true;
            this.btnAddGroup1.Click += new System.EventHandler(this.btnAddGroup_Click);
            // 
            // btnRemove1
            // 
            this.btnRemove1.Location = new System.Drawing.Point(977, 92);
            this.btnRemove1.Name = "btnRemove1";
            this.btnRemove1.Size = new System.Drawing.Size(59, 23);
            this.btnRemove1.TabIndex = 4;
            this.btnRemove1.Text = ">>";
            this.btnRemove1.UseVisualStyleBackColor = true;
            this.btnRemove1.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(1052, 12);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(96, 15);
            this.label11.TabIndex = 3;
            this.label11.Text = "Slaves Disabled";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.txtConstTime21);
            this.groupBox4.Controls.Add(this.txtAccTime21);
            this.groupBox4.Controls.Add(this.txtTarget21);
            this.groupBox4.Controls.Add(this.label12);
            this.groupBox4.Controls.Add(this.label13);
            this.groupBox4.Controls.Add(this.label14);
            this.groupBox4.Location = new System.Drawing.Point(12, 177);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(273, 136);
            this.groupBox4.TabIndex = 1;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "First Phase";
            // 
            // txtConstTime21
            // 
            this.txtConstTime21.Location = new System.Drawing.Point(198, 100);
            this.txtConstTime21.Name = "txtConstTime21";
            this.txtConstTime21.Size = new System.Drawing.Size(60, 25);
            this.txtConstTime21.TabIndex = 1;
            this.txtConstTime21.Text = "990";
            // 
            // txtAccTime21
            // 
            this.txtAccTime21.Location = new System.Drawing.Point(198, 62);
            this.txtAccTime21.Name = "txtAccTime21";
            this.txtAccTime21.Size = new System.Drawing.Size(60, 25);
            this.txtAccTime21.TabIndex = 1;
            this.txtAccTime21.Text = "10";
            // 
            // txtTarget21
            // 
            this.txtTarget21.Location = new System.Drawing.Point(198, 24);
            this.txtTarget21.Name = "txtTarget21";
            this.txtTarget21.Size = new System.Drawing.Size(60, 25);
            this.txtTarget21.TabIndex = 1;
            this.txtTarget21.Text = "10";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 103);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(174, 15);
            this.label12.TabIndex = 0;
            this.label12.Text = "Constant Speed Time (Cycle)";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 65);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(158, 15);
            this.label13.TabIndex = 0;
            this.label13.Text = "Acceleration Time (Cycle)";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 30);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(162, 15);
            this.label14.TabIndex = 0;
            this.label14.Text = "Target Speed (Pulse/Cycle)";
            // 
            // gbMiddle2
            // 
            this.gbMiddle2.Controls.Add(this.txtConstTime22);
            this.gbMiddle2.Controls.Add(this.txtAccTime22);
            this.gbMiddle2.Controls.Add(this.txtTarget22);
            this.gbMiddle2.Controls.Add(this.label15);
            this.gbMiddle2.Controls.Add(this.label16);
            this.gbMiddle2.Controls.Add(this.label17);
            this.gbMiddle2.Enabled = false;
            this.gbMiddle2.Location = new System.Drawing.Point(291, 177);
            this.gbMiddle2.Name = "gbMiddle2";
            this.gbMiddle2.Size = new System.Drawing.Size(271, 136);
            this.gbMiddle2.TabIndex = 1;
            this.gbMiddle2.TabStop = false;
            // 
            // txtConstTime22
            // 
            this.txtConstTime22.Location = new System.Drawing.Point(198, 100);
            this.txtConstTime22.Name = "txtConstTime22";
            this.txtConstTime22.Size = new System.Drawing.Size(60, 25);
            this.txtConstTime22.TabIndex = 1;
            this.txtConstTime22.Text = "2000";
            // 
            // txtAccTime22
            // 
            this.txtAccTime22.Location = new System.Drawing.Point(198, 62);
            this.txtAccTime22.Name = "txtAccTime22";
            this.txtAccTime22.Size = new System.Drawing.Size(60, 25);
            this.txtAccTime22.TabIndex = 1;
            this.txtAccTime22.Text = "20";
            // 
            // txtTarget22
            // 
            this.txtTarget22.Location = new System.Drawing.Point(198, 24);
            this.txtTarget22.Name = "txtTarget22";
            this.txtTarget22.Size = new System.Drawing.Size(60, 25);
            this.txtTarget22.TabIndex = 1;
            this.txtTarget22.Text = "20";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 103);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(174, 15);
            this.label15.TabIndex = 0;
            this.label15.Text = "Constant Speed Time (Cycle)";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(6, 65);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(151, 15);
            this.label16.TabIndex = 0;
            this.label16.Text = "Acc. / Dec. Time (Cycle)";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 30);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(162, 15);
            this.label17.TabIndex = 0;
            this.label17.Text = "Target Speed (Pulse/Cycle)";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.txtAccTime23);
            this.groupBox6.Controls.Add(this.txtTarget23);
            this.groupBox6.Controls.Add(this.label19);
            this.groupBox6.Controls.Add(this.label20);
            this.groupBox6.Location = new System.Drawing.Point(568, 177);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(266, 103);
            this.groupBox6.TabIndex = 1;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Last Phase";
            // 
            // txtAccTime23
            // 
            this.txtAccTime23.Location = new System.Drawing.Point(198, 62);
            this.txtAccTime23.Name = "txtAccTime23";
            this.txtAccTime23.Size = new System.Drawing.Size(60, 25);
            this.txtAccTime23.TabIndex = 1;
            this.txtAccTime23.Text = "10";
            // 
            // txtTarget23
            // 
            this.txtTarget23.Location = new System.Drawing.Point(198, 24);
            this.txtTarget23.Name = "txtTarget23";
            this.txtTarget23.ReadOnly = true;
            this.txtTarget23.Size = new System.Drawing.Size(60, 25);
            this.txtTarget23.TabIndex = 1;
            this.txtTarget23.Text = "0";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(6, 65);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(158, 15);
            this.label19.TabIndex = 0;
            this.label19.Text = "Deceleration Time (Cycle)";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(6, 30);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(162, 15);
            this.label20.TabIndex = 0;
            this.label20.Text = "Target Speed (Pulse/Cycle)";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(840, 183);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(93, 15);
            this.label21.TabIndex = 3;
            this.label21.Text = "Slaves Enabled";
            // 
            // cbMiddle2
            // 
            this.cbMiddle2.AutoSize = true;
            this.cbMiddle2.Location = new System.Drawing.Point(293, 167);
            this.cbMiddle2.Name = "cbMiddle2";
            this.cbMiddle2.Size = new System.Drawing.Size(110, 19);
            this.cbMiddle2.TabIndex = 2;
            this.cbMiddle2.Text = " Middle Phase";
            this.cbMiddle2.UseVisualStyleBackColor = true;
            this.cbMiddle2.CheckedChanged += new System.EventHandler(this.cbMiddle_CheckedChanged);
            // 
            // btnAddGroup2
            // 
            this.btnAddGroup2.Location = new System.Drawing.Point(977, 228);
            this.btnAddGroup2.Name = "btnAddGroup2";
            this.btnAddGroup2.Size = new System.Drawing.Size(59, 23);
            this.btnAddGroup2.TabIndex = 4;
            this.btnAddGroup2.Text = "<<";
            this.btnAddGroup2.UseVisualStyleBackColor = true;
            this.btnAddGroup2.Click += new System.EventHandler(this.btnAddGroup_Click);
            // 
            // btnRemove2
            // 
            this.btnRemove2.Location = new System.Drawing.Point(977, 257);
            this.btnRemove2.Name = "btnRemove2";
            this.btnRemove2.Size = new System.Drawing.Size(59, 23);
            this.btnRemove2.TabIndex = 4;
            this.btnRemove2.Text = ">>";
            this.btnRemove2.UseVisualStyleBackColor = true;
            this.btnRemove2.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.txtConstTime31);
            this.groupBox7.Controls.Add(this.txtAccTime31);
            this.groupBox7.Controls.Add(this.txtTarget31);
            this.groupBox7.Controls.Add(this.label22);
            this.groupBox7.Controls.Add(this.label23);
            this.groupBox7.Controls.Add(this.label24);
            this.groupBox7.Location = new System.Drawing.Point(12, 348);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(273, 136);
            this.groupBox7.TabIndex = 1;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "First Phase";
            // 
            // txtConstTime31
            // 
            this.txtConstTime31.Location = new System.Drawing.Point(198, 100);
            this.txtConstTime31.Name = "txtConstTime31";
            this.txtConstTime31.Size = new System.Drawing.Size(60, 25);
            this.txtConstTime31.TabIndex = 1;
            this.txtConstTime31.Text = "990";
            // 
            // txtAccTime31
            // 
            this.txtAccTime31.Location = new System.Drawing.Point(198, 62);
            this.txtAccTime31.Name = "txtAccTime31";
            this.txtAccTime31.Size = new System.Drawing.Size(60, 25);
            this.txtAccTime31.TabIndex = 1;
            this.txtAccTime31.Text = "10";
            // 
            // txtTarget31
            // 
            this.txtTarget31.Location = new System.Drawing.Point(198, 24);
            this.txtTarget31.Name = "txtTarget31";
            this.txtTarget31.Size = new System.Drawing.Size(60, 25);
            this.txtTarget31.TabIndex = 1;
            this.txtTarget31.Text = "10";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(6, 103);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(174, 15);
            this.label22.TabIndex = 0;
            this.label22.Text = "Constant Speed Time (Cycle)";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(6, 65);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(158, 15);
            this.label23.TabIndex = 0;
            this.label23.Text = "Acceleration Time (Cycle)";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(6, 30);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(162, 15);
            this.label24.TabIndex = 0;
            this.label24.Text = "Target Speed (Pulse/Cycle)";
            // 
            // gbMiddle3
            // 
            this.gbMiddle3.Controls.Add(this.txtConstTime32);
            this.gbMiddle3.Controls.Add(this.txtAccTime32);
            this.gbMiddle3.Controls.Add(this.txtTarget32);
            this.gbMiddle3.Controls.Add(this.label25);
            this.gbMiddle3.Controls.Add(this.label26);
            this.gbMiddle3.Controls.Add(this.label27);
            this.gbMiddle3.Enabled = false;
            this.gbMiddle3.Location = new System.Drawing.Point(291, 348);
            this.gbMiddle3.Name = "gbMiddle3";
            this.gbMiddle3.Size = new System.Drawing.Size(271, 136);
            this.gbMiddle3.TabIndex = 1;
            this.gbMiddle3.TabStop = false;
            // 
            // txtConstTime32
            // 
            this.txtConstTime32.Location = new System.Drawing.Point(198, 100);
            this.txtConstTime32.Name = "txtConstTime32";
            this.txtConstTime32.Size = new System.Drawing.Size(60, 25);
            this.txtConstTime32.TabIndex = 1;
            this.txtConstTime32.Text = "2000";
            // 
            // txtAccTime32
            // 
            this.txtAccTime32.Location = new System.Drawing.Point(198, 62);
            this.txtAccTime32.Name = "txtAccTime32";
            this.txtAccTime32.Size = new System.Drawing.Size(60, 25);
            this.txtAccTime32.TabIndex = 1;
            this.txtAccTime32.Text = "20";
            // 
            // txtTarget32
            // 
            this.txtTarget32.Location = new System.Drawing.Point(198, 24);
            this.txtTarget32.Name = "txtTarget32";
            this.txtTarget32.Size = new System.Drawing.Size(60, 25);
            this.txtTarget32.TabIndex = 1;
            this.txtTarget32.Text = "20";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(6, 103);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(174, 15);
            this.label25.TabIndex = 0;
            this.label25.Text = "Constant Speed Time (Cycle)";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(6, 65);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(151, 15);
            this.label26.TabIndex = 0;
            this.label26.Text = "Acc. / Dec. Time (Cycle)";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(6, 30);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(162, 15);
            this.label27.TabIndex = 0;
            this.label27.Text = "Target Speed (Pulse/Cycle)";
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.txtAccTime33);
            this.groupBox9.Controls.Add(this.txtTarget33);
            this.groupBox9.Controls.Add(this.label29);
            this.groupBox9.Controls.Add(this.label30);
            this.groupBox9.Location = new System.Drawing.Point(568, 348);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(266, 103);
            this.groupBox9.TabIndex = 1;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "Last Phase";
            // 
            // txtAccTime33
            // 
            this.txtAccTime33.Location = new System.Drawing.Point(198, 62);
            this.txtAccTime33.Name = "txtAccTime33";
            this.txtAccTime33.Size = new System.Drawing.Size(60, 25);
            this.txtAccTime33.TabIndex = 1;
            this.txtAccTime33.Text = "10";
            // 
            // txtTarget33
            // 
            this.txtTarget33.Location = new System.Drawing.Point(198, 24);
            this.txtTarget33.Name = "txtTarget33";
            this.txtTarget33.ReadOnly = true;
            this.txtTarget33.Size = new System.Drawing.Size(60, 25);
            this.txtTarget33.TabIndex = 1;
            this.txtTarget33.Text = "0";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(6, 65);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(158, 15);
            this.label29.TabIndex = 0;
            this.label29.Text = "Deceleration Time (Cycle)";
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(6, 30);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(162, 15);
            this.label30.TabIndex = 0;
            this.label30.Text = "Target Speed (Pulse/Cycle)";
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(840, 354);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(93, 15);
            this.label31.TabIndex = 3;
            this.label31.Text = "Slaves Enabled";
            // 
            // cbMiddle3
            // 
            this.cbMiddle3.AutoSize = true;
            this.cbMiddle3.Location = new System.Drawing.Point(293, 334);
            this.cbMiddle3.Name = "cbMiddle3";
            this.cbMiddle3.Size = new System.Drawing.Size(110, 19);
            this.cbMiddle3.TabIndex = 2;
            this.cbMiddle3.Text = " Middle Phase";
            this.cbMiddle3.UseVisualStyleBackColor = true;
            this.cbMiddle3.CheckedChanged += new System.EventHandler(this.cbMiddle_CheckedChanged);
            // 
            // btnAddGroup3
            // 
            this.btnAddGroup3.Location = new System.Drawing.Point(977, 399);
            this.btnAddGroup3.Name = "btnAddGroup3";
            this.btnAddGroup3.Size = new System.Drawing.Size(59, 23);
            this.btnAddGroup3.TabIndex = 4;
            this.btnAddGroup3.Text = "<<";
            this.btnAddGroup3.UseVisualStyleBackColor = true;
            this.btnAddGroup3.Click += new System.EventHandler(this.btnAddGroup_Click);
            // 
            // btnRemove3
            // 
            this.btnRemove3.Location = new System.Drawing.Point(977, 428);
            this.btnRemove3.Name = "btnRemove3";
            this.btnRemove3.Size = new System.Drawing.Size(59, 23);
            this.btnRemove3.TabIndex = 4;
            this.btnRemove3.Text = ">>";
            this.btnRemove3.UseVisualStyleBackColor = true;
            this.btnRemove3.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnStart
            // 
            this.btnStart.Font = new System.Drawing.Font("新細明體", 13.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btnStart.Location = new System.Drawing.Point(840, 487);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(113, 41);
            this.btnStart.TabIndex = 5;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnQuit
            // 
            this.btnQuit.Font = new System.Drawing.Font("新細明體", 13.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btnQuit.Location = new System.Drawing.Point(1055, 487);
            this.btnQuit.Name = "btnQuit";
            this.btnQuit.Size = new System.Drawing.Size(106, 41);
            this.btnQuit.TabIndex = 5;
            this.btnQuit.Text = "Quit";
            this.btnQuit.UseVisualStyleBackColor = true;
            this.btnQuit.Click += new System.EventHandler(this.btnQuit_Click);
            // 
            // clbDisable
            // 
            this.clbDisable.CheckOnClick = true;
            this.clbDisable.FormattingEnabled = true;
            this.clbDisable.Location = new System.Drawing.Point(1055, 36);
            this.clbDisable.Name = "clbDisable";
            this.clbDisable.Size = new System.Drawing.Size(121, 444);
            this.clbDisable.Sorted = true;
            this.clbDisable.TabIndex = 6;
            // 
            // clbEnable1
            // 
            this.clbEnable1.CheckOnClick = true;
            this.clbEnable1.FormattingEnabled = true;
            this.clbEnable1.Location = new System.Drawing.Point(840, 36);
            this.clbEnable1.Name = "clbEnable1";
            this.clbEnable1.Size = new System.Drawing.Size(120, 104);
            this.clbEnable1.Sorted = true;
            this.clbEnable1.TabIndex = 7;
            // 
            // clbEnable2
            // 
            this.clbEnable2.CheckOnClick = true;
            this.clbEnable2.FormattingEnabled = true;
            this.clbEnable2.Location = new System.Drawing.Point(840, 207);
            this.clbEnable2.Name = "clbEnable2";
            this.clbEnable2.Size = new System.Drawing.Size(120, 104);
            this.clbEnable2.Sorted = true;
            this.clbEnable2.TabIndex = 7;
            // 
            // clbEnable3
            // 
            this.clbEnable3.CheckOnClick = true;
            this.clbEnable3.FormattingEnabled = true;
            this.clbEnable3.Location = new System.Drawing.Point(840, 378);
            this.clbEnable3.Name = "clbEnable3";
            this.clbEnable3.Size = new System.Drawing.Size(120, 104);
            this.clbEnable3.Sorted = true;
            this.clbEnable3.TabIndex = 7;
            // 
            // labPulse1
            // 
            this.labPulse1.AutoSize = true;
            this.labPulse1.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.labPulse1.Location = new System.Drawing.Point(569, 124);
            this.labPulse1.Name = "labPulse1";
            this.labPulse1.Size = new System.Drawing.Size(91, 20);
            this.labPulse1.TabIndex = 8;
            this.labPulse1.Text = "Total Pulse";
            // 
            // labPulse2
            // 
            this.labPulse2.AutoSize = true;
            this.labPulse2.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.labPulse2.Location = new System.Drawing.Point(569, 291);
            this.labPulse2.Name = "labPulse2";
            this.labPulse2.Size = new System.Drawing.Size(91, 20);
            this.labPulse2.TabIndex = 8;
            this.labPulse2.Text = "Total Pulse";
            // 
            // labPulse3
            // 
            this.labPulse3.AutoSize = true;
            this.labPulse3.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.labPulse3.Location = new System.Drawing.Point(569, 464);
            this.labPulse3.Name = "labPulse3";
            this.labPulse3.Size = new System.Drawing.Size(91, 20);
            this.labPulse3.TabIndex = 8;
            this.labPulse3.Text = "Total Pulse";
            // 
            // btnCount
            // 
            this.btnCount.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btnCount.Location = new System.Drawing.Point(132, 24);
            this.btnCount.Name = "btnCount";
            this.btnCount.Size = new System.Drawing.Size(140, 30);
            this.btnCount.TabIndex = 5;
            this.btnCount.Text = "Count Pulse";
            this.btnCount.UseVisualStyleBackColor = true;
            this.btnCount.Click += new System.EventHandler(this.btnCount_Click);
            // 
            // rbTime
            // 
            this.rbTime.AutoSize = true;
            this.rbTime.Checked = true;
            this.rbTime.Location = new System.Drawing.Point(20, 18);
            this.rbTime.Name = "rbTime";
            this.rbTime.Size = new System.Drawing.Size(106, 19);
            this.rbTime.TabIndex = 9;
            this.rbTime.TabStop = true;
            this.rbTime.Text = "Time Priority";
            this.rbTime.UseVisualStyleBackColor = true;
            this.rbTime.CheckedChanged += new System.EventHandler(this.rbPriority_CheckedChanged);
            // 
            // rbPulse
            // 
            this.rbPulse.AutoSize = true;
            this.rbPulse.Location = new System.Drawing.Point(20, 43);
            this.rbPulse.Name = "rbPulse";
            this.rbPulse.Size = new System.Drawing.Size(106, 19);
            this.rbPulse.TabIndex = 9;
            this.rbPulse.Text = "Pulse Priority";
            this.rbPulse.UseVisualStyleBackColor = true;
            this.rbPulse.CheckedChanged += new System.EventHandler(this.rbPriority_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbPulse);
            this.groupBox2.Controls.Add(this.rbTime);
            this.groupBox2.Controls.Add(this.btnCount);
            this.groupBox2.Location = new System.Drawing.Point(291, 490);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(282, 68);
            this.groupBox2.TabIndex = 10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Auto Adjustment";
            // 
            // txtPulse1
            // 
            this.txtPulse1.Enabled = false;
            this.txtPulse1.Location = new System.Drawing.Point(766, 125);
            this.txtPulse1.Name = "txtPulse1";
            this.txtPulse1.Size = new System.Drawing.Size(60, 25);
            this.txtPulse1.TabIndex = 1;
            this.txtPulse1.Text = "10000";
            // 
            // txtPulse2
            // 
            this.txtPulse2.Enabled = false;
            this.txtPulse2.Location = new System.Drawing.Point(766, 292);
            this.txtPulse2.Name = "txtPulse2";
            this.txtPulse2.Size = new System.Drawing.Size(60, 25);
            this.txtPulse2.TabIndex = 1;
            this.txtPulse2.Text = "10000";
            // 
            // txtPulse3
            // 
            this.txtPulse3.Enabled = false;
            this.txtPulse3.Location = new System.Drawing.Point(766, 459);
            this.txtPulse3.Name = "txtPulse3";
            this.txtPulse3.Size = new System.Drawing.Size(60, 25);
            this.txtPulse3.TabIndex = 1;
            this.txtPulse3.Text = "10000";
            // 
            // cbRepeat
            // 
            this.cbRepeat.AutoSize = true;
            this.cbRepeat.Location = new System.Drawing.Point(843, 533);
            this.cbRepeat.Name = "cbRepeat";
            this.cbRepeat.Size = new System.Drawing.Size(67, 19);
            this.cbRepeat.TabIndex = 11;
            this.cbRepeat.Text = "Repeat";
            this.cbRepeat.UseVisualStyleBackColor = true;
            // 
            // frmMotionControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1188, 569);
            this.Controls.Add(this.cbRepeat);
            this.Controls.Add(this.txtPulse3);
            this.Controls.Add(this.txtPulse2);
            this.Controls.Add(this.txtPulse1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.labPulse3);
            this.Controls.Add(this.labPulse2);
            this.Controls.Add(this.labPulse1);
            this.Controls.Add(this.clbEnable3);
            this.Controls.Add(this.clbEnable2);
            this.Controls.Add(this.clbEnable1);
            this.Controls.Add(this.clbDisable);
            this.Controls.Add(this.btnQuit);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnRemove3);
            this.Controls.Add(this.btnRemove2);
            this.Controls.Add(this.btnRemove1);
            this.Controls.Add(this.btnAddGroup3);
            this.Controls.Add(this.btnAddGroup2);
            this.Controls.Add(this.btnAddGroup1);
            this.Controls.Add(this.cbMiddle3);
            this.Controls.Add(this.cbMiddle2);
            this.Controls.Add(this.cbMiddle1);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label31);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.groupBox9);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.gbMiddle3);
            this.Controls.Add(this.gbMiddle2);
            this.Controls.Add(this.gbMiddle1);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox1);
            this.Name = "frmMotionControl";
            this.Text = "Motion Control";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMotionControl_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbMiddle1.ResumeLayout(false);
            this.gbMiddle1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.gbMiddle2.ResumeLayout(false);
            this.gbMiddle2.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.gbMiddle3.ResumeLayout(false);
            this.gbMiddle3.PerformLayout();
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtConstTime11;
        private System.Windows.Forms.TextBox txtAccTime11;
        private System.Windows.Forms.TextBox txtTarget11;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox gbMiddle1;
        private System.Windows.Forms.TextBox txtConstTime12;
        private System.Windows.Forms.TextBox txtAccTime12;
        private System.Windows.Forms.TextBox txtTarget12;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox txtAccTime13;
        private System.Windows.Forms.TextBox txtTarget13;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox cbMiddle1;
        private System.Windows.Forms.Button btnAddGroup1;
        private System.Windows.Forms.Button btnRemove1;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TextBox txtConstTime21;
        private System.Windows.Forms.TextBox txtAccTime21;
        private System.Windows.Forms.TextBox txtTarget21;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.GroupBox gbMiddle2;
        private System.Windows.Forms.TextBox txtConstTime22;
        private System.Windows.Forms.TextBox txtAccTime22;
        private System.Windows.Forms.TextBox txtTarget22;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.TextBox txtAccTime23;
        private System.Windows.Forms.TextBox txtTarget23;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.CheckBox cbMiddle2;
        private System.Windows.Forms.Button btnAddGroup2;
        private System.Windows.Forms.Button btnRemove2;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.TextBox txtConstTime31;
        private System.Windows.Forms.TextBox txtAccTime31;
        private System.Windows.Forms.TextBox txtTarget31;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.GroupBox gbMiddle3;
        private System.Windows.Forms.TextBox txtConstTime32;
        private System.Windows.Forms.TextBox txtAccTime32;
        private System.Windows.Forms.TextBox txtTarget32;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.TextBox txtAccTime33;
        private System.Windows.Forms.TextBox txtTarget33;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.CheckBox cbMiddle3;
        private System.Windows.Forms.Button btnAddGroup3;
        private System.Windows.Forms.Button btnRemove3;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnQuit;
        private System.Windows.Forms.CheckedListBox clbDisable;
        private System.Windows.Forms.CheckedListBox clbEnable1;
        private System.Windows.Forms.CheckedListBox clbEnable2;
        private System.Windows.Forms.CheckedListBox clbEnable3;
        private System.Windows.Forms.Label labPulse1;
        private System.Windows.Forms.Label labPulse2;
        private System.Windows.Forms.Label labPulse3;
        private System.Windows.Forms.Button btnCount;
        private System.Windows.Forms.RadioButton rbTime;
        private System.Windows.Forms.RadioButton rbPulse;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txtPulse1;
        private System.Windows.Forms.TextBox txtPulse2;
        private System.Windows.Forms.TextBox txtPulse3;
        private System.Windows.Forms.CheckBox cbRepeat;

    }
}
