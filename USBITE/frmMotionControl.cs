/*
 * Turns the on-screen speed settings for three slave groups into a per-cycle command table and
 * hands it to the main form's Motion method. setItems fills the "disabled" list from the slave
 * types, and the << and >> buttons move slaves between that list and the three group lists.
 * motionPlanning builds one speed profile per group, in up to three phases, and copies each
 * profile into the PosCmd row of every slave in that group. btnStart plans the motion and then
 * passes PosCmd to the main form. The settings are read from motiondata.ini in the constructor and
 * written back by saveFile, as 32 lines in a fixed order that both methods must keep in step.
 */
using System;
using System.Windows.Forms;

namespace BrabeVia
{
    public partial class frmMotionControl : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set only while motionPlanning runs its second, recursive pass in pulse-priority mode. It
        /// tells that pass to correct the totals pulse by pulse instead of recomputing constant
        /// times again.
        /// </summary>
        bool secondAdjustment = false;

        /// <summary>
        /// Owner form passed to the constructor; its Motion method receives the planned table when
        /// Start is pressed.
        /// </summary>
        frmITE mainForm;
        /// <summary>
        /// Built anew by each motionPlanning call, sized [40, longest group length]. The row is the
        /// zero-based slave index and the column is the cycle. Rows of slaves that are in no group
        /// list stay 0, and shorter groups are padded with trailing zeros.
        /// </summary>
        int[, ] PosCmd;

        /// <summary>
        /// List entry for one slave. ToString returns Text, so the checked list boxes display and
        /// sort by it, while Value holds the slave index used as the PosCmd row.
        /// </summary>
        private struct ListItem
        {
            public string Text;
            public int Value;

            public override string ToString()
            {
                return this.Text;
            }
        }

        /// <summary>
        /// Resets all four lists and puts every slave of a listed type into the disabled list, so
        /// any earlier group assignment is lost. slaveType must have at least 40 entries.
        /// </summary>
        public void setItems(int[] slaveType)
        {
            clbDisable.Items.Clear();
            clbEnable1.Items.Clear();
            clbEnable2.Items.Clear();
            clbEnable3.Items.Clear();

            // Reused for every slave without trouble: ListItem is a struct, so each Items.Add
            // stores its own boxed copy.
            ListItem itm;
            for (int i = 0; i < 40; i++)
            {
                // Only types 0, 2 and 3 get an entry; a slave with any other type never appears in
                // a list and so never gets a PosCmd row filled.
                switch (slaveType[i])
                {
                    case 0:
                        // The two-digit padding makes the sorted lists order by slave number. For
                        // example, "02 (HSP)" sorts before "10 (Drive)", which would not hold for
                        // an unpadded "2".
                        itm.Text = string.Format("{0:D2}", i + 1) + " (Drive)";
                        itm.Value = i;
                        clbDisable.Items.Add(itm);
                        break;
                    case 2:
                        itm.Text = string.Format("{0:D2}", i + 1) + " (HSP)";
                        itm.Value = i;
                        clbDisable.Items.Add(itm);
                        break;
                    case 3:
                        itm.Text = string.Format("{0:D2}", i + 1) + " (STEP)";
                        itm.Value = i;
                        clbDisable.Items.Add(itm);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the controls and the slave lists first, then overwrites the designer defaults
        /// with saved values when a settings file is present.
        /// </summary>
        public frmMotionControl(frmITE main, int[] slaveType)
        {
            InitializeComponent();
            mainForm = main;
            setItems(slaveType);

            // The relative name resolves against the process's current directory, the same place
            // saveFile writes to.
            if (System.IO.File.Exists("motiondata.ini"))
            {
                string[] context = System.IO.File.ReadAllLines("motiondata.ini");
                // A file shorter than 32 lines is ignored entirely, and every field keeps its
                // designer default.
                if (context.Length < 32)
                    return;

                txtTarget11.Text = context[0];
                txtAccTime11.Text = context[1];
                txtConstTime11.Text = context[2];
                txtTarget12.Text = context[3];
                txtAccTime12.Text = context[4];
                txtConstTime12.Text = context[5];
                txtTarget13.Text = context[6];
                txtAccTime13.Text = context[7];
                txtPulse1.Text = context[8];

                txtTarget21.Text = context[9];
                txtAccTime21.Text = context[10];
                txtConstTime21.Text = context[11];
                txtTarget22.Text = context[12];
                txtAccTime22.Text = context[13];
                txtConstTime22.Text = context[14];
                txtTarget23.Text = context[15];
                txtAccTime23.Text = context[16];
                txtPulse2.Text = context[17];

                txtTarget31.Text = context[18];
                txtAccTime31.Text = context[19];
                txtConstTime31.Text = context[20];
                txtTarget32.Text = context[21];
                txtAccTime32.Text = context[22];
                txtConstTime32.Text = context[23];
                txtTarget33.Text = context[24];
                txtAccTime33.Text = context[25];
                txtPulse3.Text = context[26];

                // Setting Checked raises the shared CheckedChanged handlers, so the middle-phase
                // boxes and the priority-dependent fields take their enabled states from the
                // loaded values.
                cbMiddle1.Checked = context[27] == "1";
                cbMiddle2.Checked = context[28] == "1";
                cbMiddle3.Checked = context[29] == "1";

                rbTime.Checked = context[30] == "1";
                rbPulse.Checked = context[31] == "1";
            }
        }

        /// <summary>
        /// Hides rather than closes, so the same instance, with its lists and fields, can be shown
        /// again.
        /// </summary>
        private void btnQuit_Click(object sender, EventArgs e)
        {
            saveFile();
            this.Hide();
        }


        /// <summary>
        /// Shared by the three &lt;&lt; buttons. It copies the checked slaves from the disabled
        /// list into the group list that matches the clicked button, then removes them from the
        /// disabled list.
        /// </summary>
        private void btnAddGroup_Click(object sender, EventArgs e)
        {
            foreach (ListItem item in clbDisable.CheckedItems)
            {
                // The target is chosen by the button's Name string. A renamed button falls to
                // default and moves nothing into a group, although the checked items are still
                // removed from the disabled list below.
                switch (((Button)sender).Name)
                {
                    case "btnAddGroup1":
                        clbEnable1.Items.Add(item);
                        break;
                    case "btnAddGroup2":
                        clbEnable2.Items.Add(item);
                        break;
                    case "btnAddGroup3":
                        clbEnable3.Items.Add(item);
                        break;
                    default:
                        break;
                }
            }

            // Removal runs in a separate pass, from the last index down, so deleting an item never
            // shifts an index that has not yet been checked. It also keeps the disabled list from
            // changing while its checked items are being enumerated above.
            for (int i = clbDisable.Items.Count - 1; i >= 0; i--)
            {
                if (clbDisable.GetItemChecked(i))
                    clbDisable.Items.RemoveAt(i);
            }
        }

        /// <summary>
        /// Shared by the three &gt;&gt; buttons: returns the checked slaves of the chosen group
        /// list to the disabled list. An unknown button name leaves list null, and nothing happens.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            CheckedListBox list = null;
            switch (((Button)sender).Name)
            {
                case "btnRemove1":
                    list = clbEnable1;
                    break;
                case "btnRemove2":
                    list = clbEnable2;
                    break;
                case "btnRemove3":
                    list = clbEnable3;
                    break;
                default:
                    break;
            }

            if (list != null)
            {
                // Items are appended here, and the sorted disabled list places each one by its
                // text.
                foreach (ListItem item in list.CheckedItems)
                {
                    clbDisable.Items.Add(item);
                }

                for (int i = list.Items.Count - 1; i >= 0; i--)
                {
                    if (list.GetItemChecked(i))
                        list.Items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Shared by all three middle-phase check boxes. It recomputes every group box instead of
        /// looking at the sender, so one handler keeps all three in step.
        /// </summary>
        private void cbMiddle_CheckedChanged(object sender, EventArgs e)
        {
            gbMiddle1.Enabled = cbMiddle1.Checked;
            gbMiddle2.Enabled = cbMiddle2.Checked;
            gbMiddle3.Enabled = cbMiddle3.Checked;
        }

        /// <summary>
        /// Cancels every close request and runs the Quit path instead, so closing the window also
        /// saves the settings and only hides the form.
        /// </summary>
        private void frmMotionControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            btnQuit.PerformClick();
        }

        /// <summary>
        /// Runs the planning only for its side effects on the fields. In time priority it fills the
        /// total-pulse boxes; in pulse priority it rewrites the first-phase constant times. Any
        /// parse or planning exception becomes a single message.
        /// </summary>
        private void btnCount_Click(object sender, EventArgs e)
        {
            try { motionPlanning(); }
            catch (Exception) { MessageBox.Show("Input value error"); }
        }

        /// <summary>
        /// The button stays disabled during planning and motion and is re-enabled on both the error
        /// path and the normal path.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            btnStart.Enabled = false;
            try { motionPlanning(); }
            catch (Exception) { btnStart.Enabled = true; MessageBox.Show("Input value error"); return; }
            // Runs the motion at least once, then again for as long as cbRepeat is checked each
            // time Motion returns. The same PosCmd is reused, with no replanning between runs.
            do
            {
                mainForm.Motion(PosCmd);
            } while (cbRepeat.Checked);
            btnStart.Enabled = true;
        }

        /// <summary>
        /// For each group it fills one array with a per-cycle speed: a ramp up to the first target,
        /// a constant stretch, an optional ramp to the middle target with its own constant stretch,
        /// and a ramp down to 0. Running sums give each group's total pulses. Depending on the
        /// priority button, those totals are either shown or used to adjust the profile toward the
        /// requested totals. Finally each profile is copied into PosCmd.
        /// </summary>
        private void motionPlanning()
        {
            long max_Count;

            long target_1_count = 0;
            long target_2_count = 0;
            long target_3_count = 0;

            long target_1_n, target_2_n, target_3_n;
            // Profile length in cycles: first acceleration plus first constant plus deceleration,
            // plus the middle acceleration and constant when that phase is checked. With the
            // defaults and no middle phase this is 10 + 990 + 10 = 1010.
            target_1_n = long.Parse(txtAccTime11.Text) + long.Parse(txtConstTime11.Text) + long.Parse(txtAccTime13.Text);
            if (cbMiddle1.Checked == true)
                target_1_n += long.Parse(txtAccTime12.Text) + long.Parse(txtConstTime12.Text);

            target_2_n = long.Parse(txtAccTime21.Text) + long.Parse(txtConstTime21.Text) + long.Parse(txtAccTime23.Text);
            if (cbMiddle2.Checked == true)
                target_2_n += long.Parse(txtAccTime22.Text) + long.Parse(txtConstTime22.Text);

            target_3_n = long.Parse(txtAccTime31.Text) + long.Parse(txtConstTime31.Text) + long.Parse(txtAccTime33.Text);
            if (cbMiddle3.Checked == true)
                target_3_n += long.Parse(txtAccTime32.Text) + long.Parse(txtConstTime32.Text);

            // Every array gets the longest group's length, so a group that finishes earlier ends
            // in zero cycles.
            max_Count = Math.Max(Math.Max(target_1_n, target_2_n), target_3_n);
            PosCmd = new int[40, max_Count];

            int[] slave_1_Cmd1 = new int[max_Count];
            int[] slave_2_Cmd1 = new int[max_Count];
            int[] slave_3_Cmd1 = new int[max_Count];

            int counter = 0;
            int i = 0;
            double tmp = 0;
            double esum = 0;

            // Ramp up: tmp rises by target/AccTime each cycle and is truncated to an int. With
            // target 10 over 10 cycles the values are 1, 2, …, 10, which sum to 55.
            for (i = 1; i <= int.Parse(txtAccTime11.Text); i++)
            {
                tmp = tmp + double.Parse(txtTarget11.Text) / double.Parse(txtAccTime11.Text);
                slave_1_Cmd1[counter] = (int)tmp;
                esum = slave_1_Cmd1[counter] - tmp;
                if (esum >= 1.0)
                {
                    slave_1_Cmd1[counter] = slave_1_Cmd1[counter] + 1; esum = esum - 1;
                }
                else if (esum <= -1.0)
                {
                    slave_1_Cmd1[counter] = slave_1_Cmd1[counter] - 1; esum = esum + 1;
                }
                target_1_count += slave_1_Cmd1[counter++];
            }

            // Holds the first target for ConstTime cycles; the defaults give 990 × 10 = 9900
            // pulses.
            for (i = 1; i <= int.Parse(txtConstTime11.Text); i++)
            {
                slave_1_Cmd1[counter++] = int.Parse(txtTarget11.Text);
                target_1_count += int.Parse(txtTarget11.Text);

            }

            // Restarts the next ramp from the exact first target, not from the accumulated tmp.
            tmp = int.Parse(txtTarget11.Text);
            if (cbMiddle1.Checked == true)
            {
                // Ramp from the first target to the middle target. With 10 to 20 over 20 cycles,
                // tmp rises by 0.5 per cycle, giving 10, 11, 11, 12, …, 20 after truncation.
                for (i = 1; i <= int.Parse(txtAccTime12.Text); i++)
                {
                    tmp = tmp + (double.Parse(txtTarget12.Text) - double.Parse(txtTarget11.Text)) / double.Parse(txtAccTime12.Text);
                    slave_1_Cmd1[counter] = (int)tmp;
                    esum = slave_1_Cmd1[counter] - tmp;
                    if (esum >= 1.0)
                    {
                        slave_1_Cmd1[counter] = slave_1_Cmd1[counter] + 1; esum = esum - 1;
                    }
                    else if (esum <= -1.0)
                    {
                        slave_1_Cmd1[counter] = slave_1_Cmd1[counter] - 1; esum = esum + 1;
                    }
                    target_1_count += slave_1_Cmd1[counter++];
                }

                for (i = 1; i <= int.Parse(txtConstTime12.Text); i++)
                {
                    slave_1_Cmd1[counter++] = int.Parse(txtTarget12.Text);
                    target_1_count += int.Parse(txtTarget12.Text);
                }

                tmp = int.Parse(txtTarget12.Text);
            }

            // Ramp down: tmp falls by the last reached target divided by the deceleration time.
            // From 10 over 10 cycles this gives 9, 8, …, 0, which sums to 45, so the default total
            // is 55 + 9900 + 45 = 10000.
            for (i = 1; i <= int.Parse(txtAccTime13.Text); i++)
            {
                tmp = tmp - (cbMiddle1.Checked ? double.Parse(txtTarget12.Text) : double.Parse(txtTarget11.Text)) / double.Parse(txtAccTime13.Text);
                slave_1_Cmd1[counter] = (int)tmp;
                esum = slave_1_Cmd1[counter] - tmp;
                if (esum >= 1.0)
                {
                    slave_1_Cmd1[counter] = slave_1_Cmd1[counter] + 1; esum = esum - 1;
                }
                else if (esum <= -1.0)
                {
                    slave_1_Cmd1[counter] = slave_1_Cmd1[counter] - 1; esum = esum + 1;
                }
                target_1_count += slave_1_Cmd1[counter++];
            }

            // Forces the final cycle of the profile to zero speed. The running total was summed
            // before this, so it still counts whatever that cycle held, which matters only when
            // the last value was not already 0 (for example with a zero deceleration time).
            if (counter > 0) slave_1_Cmd1[counter - 1] = 0;


            // Group 2 repeats group 1's steps with its own fields; only the counter, tmp and esum
            // need resetting, since each group has its own array and total.
            counter = 0;
            tmp = 0;
            esum = 0;

            for (i = 1; i <= int.Parse(txtAccTime21.Text); i++)
            {
                tmp = tmp + double.Parse(txtTarget21.Text) / double.Parse(txtAccTime21.Text);
                slave_2_Cmd1[counter] = (int)tmp;
                esum = slave_2_Cmd1[counter] - tmp;
                if (esum >= 1.0)
                {
                    slave_2_Cmd1[counter] = slave_2_Cmd1[counter] + 1; esum = esum - 1;
                }
                else if (esum <= -1.0)
                {
                    slave_2_Cmd1[counter] = slave_2_Cmd1[counter] - 1; esum = esum + 1;
                }
                target_2_count += slave_2_Cmd1[counter++];
            }

            for (i = 1; i <= int.Parse(txtConstTime21.Text); i++)
            {
                slave_2_Cmd1[counter++] = int.Parse(txtTarget21.Text);
                target_2_count += int.Parse(txtTarget21.Text);

            }

            tmp = int.Parse(txtTarget21.Text);
            if (cbMiddle2.Checked == true)
            {
                for (i = 1; i <= int.Parse(txtAccTime22.Text); i++)
                {
                    tmp = tmp + (double.Parse(txtTarget22.Text) - double.Parse(txtTarget21.Text)) / double.Parse(txtAccTime22.Text);
                    slave_2_Cmd1[counter] = (int)tmp;
                    esum = slave_2_Cmd1[counter] - tmp;
                    if (esum >= 1.0)
                    {
                        slave_2_Cmd1[counter] = slave_2_Cmd1[counter] + 1; esum = esum - 1;
                    }
                    else if (esum <= -1.0)
                    {
                        slave_2_Cmd1[counter] = slave_2_Cmd1[counter] - 1; esum = esum + 1;
                    }
                    target_2_count += slave_2_Cmd1[counter++];
                }

                for (i = 1; i <= int.Parse(txtConstTime22.Text); i++)
                {
                    slave_2_Cmd1[counter++] = int.Parse(txtTarget22.Text);
                    target_2_count += int.Parse(txtTarget22.Text);
                }

                tmp = int.Parse(txtTarget22.Text);
            }

            for (i = 1; i <= int.Parse(txtAccTime23.Text); i++)
            {
                tmp = tmp - (cbMiddle2.Checked ? double.Parse(txtTarget22.Text) : double.Parse(txtTarget21.Text)) / double.Parse(txtAccTime23.Text);
                slave_2_Cmd1[counter] = (int)tmp;
                esum = slave_2_Cmd1[counter] - tmp;
                if (esum >= 1.0)
                {
                    slave_2_Cmd1[counter] = slave_2_Cmd1[counter] + 1; esum = esum - 1;
                }
                else if (esum <= -1.0)
                {
                    slave_2_Cmd1[counter] = slave_2_Cmd1[counter] - 1; esum = esum + 1;
                }
                target_2_count += slave_2_Cmd1[counter++];
            }

            if (counter > 0) slave_2_Cmd1[counter - 1] = 0;

            // Group 3 repeats the same steps with its own fields.
            counter = 0;
            tmp = 0;
            esum = 0;

            for (i = 1; i <= int.Parse(txtAccTime31.Text); i++)
            {
                tmp = tmp + double.Parse(txtTarget31.Text) / double.Parse(txtAccTime31.Text);
                slave_3_Cmd1[counter] = (int)tmp;
                esum = slave_3_Cmd1[counter] - tmp;
                if (esum >= 1.0)
                {
                    slave_3_Cmd1[counter] = slave_3_Cmd1[counter] + 1; esum = esum - 1;
                }
                else if (esum <= -1.0)
                {
                    slave_3_Cmd1[counter] = slave_3_Cmd1[counter] - 1; esum = esum + 1;
                }
                target_3_count += slave_3_Cmd1[counter++];
            }

            for (i = 1; i <= int.Parse(txtConstTime31.Text); i++)
            {
                slave_3_Cmd1[counter++] = int.Parse(txtTarget31.Text);
                target_3_count += int.Parse(txtTarget31.Text);

            }

            tmp = int.Parse(txtTarget31.Text);
            if (cbMiddle3.Checked == true)
            {
                for (i = 1; i <= int.Parse(txtAccTime32.Text); i++)
                {
                    tmp = tmp + (double.Parse(txtTarget32.Text) - double.Parse(txtTarget31.Text)) / double.Parse(txtAccTime32.Text);
                    slave_3_Cmd1[counter] = (int)tmp;
                    esum = slave_3_Cmd1[counter] - tmp;
                    if (esum >= 1.0)
                    {
                        slave_3_Cmd1[counter] = slave_3_Cmd1[counter] + 1; esum = esum - 1;
                    }
                    else if (esum <= -1.0)
                    {
                        slave_3_Cmd1[counter] = slave_3_Cmd1[counter] - 1; esum = esum + 1;
                    }
                    target_3_count += slave_3_Cmd1[counter++];
                }

                for (i = 1; i <= int.Parse(txtConstTime32.Text); i++)
                {
                    slave_3_Cmd1[counter++] = int.Parse(txtTarget32.Text);
                    target_3_count += int.Parse(txtTarget32.Text);
                }

                tmp = int.Parse(txtTarget32.Text);
            }

            for (i = 1; i <= int.Parse(txtAccTime33.Text); i++)
            {
                tmp = tmp - (cbMiddle3.Checked ? double.Parse(txtTarget32.Text) : double.Parse(txtTarget31.Text)) / double.Parse(txtAccTime33.Text);
                slave_3_Cmd1[counter] = (int)tmp;
                esum = slave_3_Cmd1[counter] - tmp;
                if (esum >= 1.0)
                {
                    slave_3_Cmd1[counter] = slave_3_Cmd1[counter] + 1; esum = esum - 1;
                }
                else if (esum <= -1.0)
                {
                    slave_3_Cmd1[counter] = slave_3_Cmd1[counter] - 1; esum = esum + 1;
                }
                target_3_count += slave_3_Cmd1[counter++];
            }

            if (counter > 0) slave_3_Cmd1[counter - 1] = 0;

            // Time priority: the phase times are taken as given, and the resulting total pulses
            // are shown.
            if (rbTime.Checked == true)
            {
                txtPulse1.Text = target_1_count.ToString();
                txtPulse2.Text = target_2_count.ToString();
                txtPulse3.Text = target_3_count.ToString();
            }

            // Pulse priority runs in two passes. The first pass rewrites each group's first-phase
            // constant time to come near the requested total, then replans. The second pass
            // spreads the remaining difference over single cycles.
            if (rbPulse.Checked == true)
            {
                if (secondAdjustment == false)
                {
                    long total;

                    // Subtracting the constant stretch's share from the total leaves the pulses of
                    // all other phases; the rest of the request, divided by the first target, is
                    // the new constant time. For example, a request of 10005 with defaults gives
                    // (10005 − (10000 − 990 × 10)) / 10 = 9905 / 10 = 990 by integer division. A
                    // target of 0 sets the time to 0.
                    total = int.Parse(txtTarget11.Text) == 0 ? 0 : (int.Parse(txtPulse1.Text) - (target_1_count - int.Parse(txtConstTime11.Text) * int.Parse(txtTarget11.Text))) / int.Parse(txtTarget11.Text);
                    // A request smaller than the ramps alone would give a negative time, so it is
                    // clamped to 0.
                    total = total < 0 ? 0 : total;
                    txtConstTime11.Text = total.ToString();

                    total = int.Parse(txtTarget21.Text) == 0 ? 0 : (int.Parse(txtPulse2.Text) - (target_2_count - int.Parse(txtConstTime21.Text) * int.Parse(txtTarget21.Text))) / int.Parse(txtTarget21.Text);
                    total = total < 0 ? 0 : total;
                    txtConstTime21.Text = total.ToString();

                    total = int.Parse(txtTarget31.Text) == 0 ? 0 : (int.Parse(txtPulse3.Text) - (target_3_count - int.Parse(txtConstTime31.Text) * int.Parse(txtTarget31.Text))) / int.Parse(txtTarget31.Text);
                    total = total < 0 ? 0 : total;
                    txtConstTime31.Text = total.ToString();

                    // The recursive call rebuilds all profiles from the updated fields and fills
                    // PosCmd itself. The outer call returns at once and discards its own arrays.
                    // Any exception in that call reaches the caller's catch.
                    secondAdjustment = true; 
                    motionPlanning(); 
                    return;
                }
                else
                {
                    // Cleared first so the next planning run starts again from the first pass.
                    secondAdjustment = false;
                    long total;

                    // Shortfall left by the integer division. In the example above, 10005 − 10000
                    // = 5, so the first 5 cycles each gain one pulse, and the ramp starts 2, 3, 4,
                    // 5, 6 instead of 1, 2, 3, 4, 5. A negative value takes one pulse from each of
                    // the first cycles instead.
                    total = int.Parse(txtPulse1.Text) - target_1_count;
                    // One pulse is changed per cycle, so the difference must be smaller than the
                    // array length (max_Count). Otherwise the profile is left as planned and only
                    // a message is shown.
                    if (Math.Abs(total) < slave_1_Cmd1.Length)
                    {
                        for (i = 0; total > 0; i++)
                        {
                            slave_1_Cmd1[i] += 1;
                            total--;
                        }
                        for (i = 0; total < 0; i++)
                        {
                            slave_1_Cmd1[i] -= 1;
                            total++;
                        }
                    }
                    else
                        System.Windows.Forms.MessageBox.Show("Under the condition, the target speed 1 cannot be reached.");

                    total = int.Parse(txtPulse2.Text) - target_2_count;
                    if (Math.Abs(total) < slave_2_Cmd1.Length)
                    {
                        for (i = 0; total > 0; i++)
                        {
                            slave_2_Cmd1[i] += 1;
                            total--;
                        }
                        for (i = 0; total < 0; i++)
                        {
                            slave_2_Cmd1[i] -= 1;
                            total++;
                        }
                    }
                    else
                        System.Windows.Forms.MessageBox.Show("Under the condition, the target speed 2 cannot be reached.");

                    total = int.Parse(txtPulse3.Text) - target_3_count;
                    if (Math.Abs(total) < slave_3_Cmd1.Length)
                    {
                        for (i = 0; total > 0; i++)
                        {
                            slave_3_Cmd1[i] += 1;
                            total--;
                        }
                        for (i = 0; total < 0; i++)
                        {
                            slave_3_Cmd1[i] -= 1;
                            total++;
                        }
                    }
                    else
                        System.Windows.Forms.MessageBox.Show("Under the condition, the target speed 3 cannot be reached.");
                }
            }            
            
            // Each slave in a group list gets a full copy of that group's profile in its PosCmd
            // row. A slave can sit in only one list, because the move buttons take it out of the
            // list it came from.
            foreach (ListItem item in clbEnable1.Items)
            {
                for (i = 0; i < max_Count; i++)
                {
                    PosCmd[item.Value, i] = slave_1_Cmd1[i];
                }
            }

            foreach (ListItem item in clbEnable2.Items)
            {
                for (i = 0; i < max_Count; i++)
                {
                    PosCmd[item.Value, i] = slave_2_Cmd1[i];
                }
            }

            foreach (ListItem item in clbEnable3.Items)
            {
                for (i = 0; i < max_Count; i++)
                {
                    PosCmd[item.Value, i] = slave_3_Cmd1[i];
                }
            }
        }

        /// <summary>
        /// In pulse priority the total-pulse boxes become inputs and the first-phase constant times
        /// become computed outputs; in time priority the roles swap.
        /// </summary>
        private void rbPriority_CheckedChanged(object sender, EventArgs e)
        {
            txtPulse1.Enabled = txtPulse2.Enabled = txtPulse3.Enabled = rbPulse.Checked; 
            txtConstTime11.Enabled = txtConstTime21.Enabled = txtConstTime31.Enabled = rbTime.Checked;
        }

        /// <summary>
        /// Writes the 32 lines in exactly the order the constructor reads them: nine fields per
        /// group, then the three middle-phase flags and the two priority flags as "1" or "0".
        /// </summary>
        private void saveFile()
        {
            System.Text.StringBuilder context = new System.Text.StringBuilder();
            context.AppendLine(txtTarget11.Text);
            context.AppendLine(txtAccTime11.Text);
            context.AppendLine(txtConstTime11.Text);
            context.AppendLine(txtTarget12.Text);
            context.AppendLine(txtAccTime12.Text);
            context.AppendLine(txtConstTime12.Text);
            context.AppendLine(txtTarget13.Text);
            context.AppendLine(txtAccTime13.Text);
            context.AppendLine(txtPulse1.Text);

            context.AppendLine(txtTarget21.Text);
            context.AppendLine(txtAccTime21.Text);
            context.AppendLine(txtConstTime21.Text);
            context.AppendLine(txtTarget22.Text);
            context.AppendLine(txtAccTime22.Text);
            context.AppendLine(txtConstTime22.Text);
            context.AppendLine(txtTarget23.Text);
            context.AppendLine(txtAccTime23.Text);
            context.AppendLine(txtPulse2.Text);

            context.AppendLine(txtTarget31.Text);
            context.AppendLine(txtAccTime31.Text);
            context.AppendLine(txtConstTime31.Text);
            context.AppendLine(txtTarget32.Text);
            context.AppendLine(txtAccTime32.Text);
            context.AppendLine(txtConstTime32.Text);
            context.AppendLine(txtTarget33.Text);
            context.AppendLine(txtAccTime33.Text);
            context.AppendLine(txtPulse3.Text);

            context.AppendLine(cbMiddle1.Checked ? "1" : "0");
            context.AppendLine(cbMiddle2.Checked ? "1" : "0");
            context.AppendLine(cbMiddle3.Checked ? "1" : "0");
            context.AppendLine(rbTime.Checked ? "1" : "0");
            context.AppendLine(rbPulse.Checked ? "1" : "0");

            // Replaces the file on each save, in the same current-directory location the
            // constructor reads from.
            System.IO.File.WriteAllText("motiondata.ini", context.ToString());
        }
    }
}
