/*
 * Checks the rules the jobs rest on: the CRC8 check value, the byte layout of the CSCHSP command
 * frame and its conversion to transData, how the slave icons step through types and how Set Axis
 * turns each group's choices into a summary and Topology words, and how motion profile planning
 * counts pulses, adjusts the constant time or refuses an unreachable speed. The extern aliases
 * keep apart BrabeVia types that more than one referenced assembly defines under the same names.
 */
extern alias usbite;
extern alias cmd;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RulesTests
{
    [Fact]
    public void CRC8HasTheCheckValueOfItsPolynomial()
    {
        // The ASCII digits 123456789 are the customary CRC check input, and both calls must give
        // the same 0xF4.
        var c8 = new usbite::BrabeVia.CRC8();
        Assert.Equal(0xF4, c8.CRC(Encoding.ASCII.GetBytes("123456789")));
        // The overload gets offset 2 and length 9, so the dashes on both sides are skipped and
        // only the nine digits are hashed; a wrong offset or length would change the result.
        Assert.Equal(0xF4, c8.CRC(Encoding.ASCII.GetBytes("--123456789--"), 2, 9));
    }

    [Fact]
    public void CSCHSPAndTransDataKeepEveryByteInPlace()
    {
        // Each field's little-endian bytes continue the count: CMD 0x0100 gives 00 01, Parm 0x0302
        // gives 02 03, Pulse1 gives 04 to 07, and so on to InOut2 giving 0E 0F. The 16 bytes read
        // 0 to 15 only if the fields keep this order with no padding.
        var p = new cmd::BrabeVia.ECMUSB.CSCHSP { CMD = 0x0100, Parm = 0x0302, Pulse1 = 0x07060504, InOut1 = 0x0908, Pulse2 = 0x0D0C0B0A, InOut2 = 0x0F0E };
        // The conversion to transData must keep the bytes, and the explicit cast back in the last
        // assert must give a struct equal to p.
        cmd::BrabeVia.ECMUSB.transData t = p;
        var inPlace = Enumerable.Range(0, 16).Select(i => (byte)i).ToArray();
        Assert.Equal(inPlace, Bytes(p));
        Assert.Equal(inPlace, Bytes(t));
        Assert.Equal(p, (cmd::BrabeVia.ECMUSB.CSCHSP)t);
    }

    /// <summary>
    /// Returns a boxed struct's unmanaged layout by marshalling it into a freshly allocated native
    /// block and copying that block out; fDeleteOld is false because the block holds no earlier
    /// structure.
    /// </summary>
    static byte[] Bytes(object s)
    {
        var bytes = new byte[Marshal.SizeOf(s)];
        var ptr = Marshal.AllocHGlobal(bytes.Length);
        Marshal.StructureToPtr(s, ptr, false);
        Marshal.Copy(ptr, bytes, 0, bytes.Length);
        Marshal.FreeHGlobal(ptr);
        return bytes;
    }

    [Fact]
    public void IconsStepTheTypesAndSetAxisSendsTheTopologyOfEveryGroup() => Kit.Sta(() =>
    {
        using (var kit = new Kit(12))
        {
            kit.PreOP();
            var icons = kit.Get<Control[]>("selectIcon");
            // Select is lazy, so each click happens only when ToArray runs; icon 1 steps 1, 2, 3,
            // the none value, then back to 0.
            var steps = Enumerable.Range(0, 5).Select(n => { Kit.ClickIcon(icons[1]); return Kit.Field<int>(icons[1], "selected"); });
            Assert.Equal(new[] { 1, 2, 3, Kit.None, 0 }, steps.ToArray());
            // Icon 0 steps 1, 2, 3 and back to 0, never taking the none value.
            steps = Enumerable.Range(0, 4).Select(n => { Kit.ClickIcon(icons[0]); return Kit.Field<int>(icons[0], "selected"); });
            Assert.Equal(new[] { 1, 2, 3, 0 }, steps.ToArray());

            kit.Topology(0, 1, 2, 3, Kit.None, 0, 0, 0, 1, 2);
            var group = kit.Get<ComboBox>("cmbGroup");
            group.SelectedIndex = 1;
            Assert.Equal("17", icons[0].Controls[0].Text);
            kit.Topology(3, 1);
            group.SelectedIndex = 2;
            // In group 2 the ninth icon shows a dash and is disabled.
            Assert.Equal("-", icons[8].Controls[0].Text);
            Assert.False(icons[8].Enabled);
            kit.Click("btnSetAxis");
            kit.WaitLog("32 drive, 3 IO, 2 HSP and 2 Step.");
            kit.WaitLog("4 slaves found.");
            // Topology holds one word per group; the first, 0x3210, matches group 0's types 0, 1,
            // 2, 3 as one hex digit each, starting from the lowest.
            Assert.Equal(new uint[] { 0x3210, 0x21, 0x13, 0, 0 }, kit.Get<uint[]>("Topology"));
            group.SelectedIndex = 0;
            // Back in group 0, icon 4 still holds the none value from the first Topology call.
            Assert.Equal(Kit.None, Kit.Field<int>(icons[4], "selected"));
        }
    });

    [Fact]
    public void ProfilePlanningCountsPulsesAdjustsTheConstantTimeOrSaysItCannotBeReached() => Kit.Sta(() =>
    {
        // Deleting motiondata.ini makes the form start from its defaults, not from a profile saved
        // by an earlier run.
        File.Delete("motiondata.ini");
        var motion = Kit.Start(new usbite::BrabeVia.frmMotionControl(null, new int[48]));
        Func<string, TextBox> text = name => Kit.Field<TextBox>(motion, name);
        var count = Kit.Field<Button>(motion, "btnCount");
        var disabled = Kit.Field<CheckedListBox>(motion, "clbDisable");
        disabled.SetItemChecked(0, true);
        Kit.Field<Button>(motion, "btnAddGroup2").PerformClick();

        // time priority: the pulses are the profile's totals, the middle phase included
        Kit.Field<CheckBox>(motion, "cbMiddle1").Checked = true;
        count.PerformClick();
        Assert.Equal("50345", text("txtPulse1").Text);
        Assert.Equal("10000", text("txtPulse2").Text);

        // pulse priority: the constant time is adjusted and the rest spread over the first cycles
        Kit.Field<RadioButton>(motion, "rbPulse").Checked = true;
        text("txtPulse2").Text = "20005";
        count.PerformClick();
        // With 20005 pulses asked for, the constant time of group 2 becomes 1990.
        Assert.Equal("1990", text("txtConstTime21").Text);
        var posCmd = Kit.Field<int[,]>(motion, "PosCmd");
        // The first row of PosCmd must add up to exactly the 20005 pulses asked for, so no
        // remainder is lost in rounding.
        Assert.Equal(20005, Enumerable.Range(0, posCmd.GetLength(1)).Sum(i => posCmd[0, i]));

        // group 1 unused: no times and no target speed
        foreach (var name in new[] { "txtTarget11", "txtAccTime11", "txtConstTime11", "txtAccTime12", "txtConstTime12", "txtAccTime13", "txtPulse1" }) text(name).Text = "0";
        // With all of group 1's values at zero, its constant time stays 0 and the row's total does
        // not change.
        count.PerformClick();
        Assert.Equal("0", text("txtConstTime11").Text);
        posCmd = Kit.Field<int[,]>(motion, "PosCmd");
        Assert.Equal(20005, Enumerable.Range(0, posCmd.GetLength(1)).Sum(i => posCmd[0, i]));

        text("txtPulse3").Text = "-50000";
        // Pulse 3 of -50000 cannot be reached under the other settings; Kit.Box gives the text of
        // the message shown during the click.
        Assert.Equal("Under the condition, the target speed 3 cannot be reached.", Kit.Box(() => count.PerformClick()));
        motion.Dispose();
    });
}
