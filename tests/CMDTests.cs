/*
 * Runs the 16-byte build through Kit for what only it has. An HSP slave in slot 3 has two pulse
 * channels, and each is moved, given outputs and homed. The group and motion functions are refused
 * with a "Disabled Function." box.
 */
using System.Windows.Forms;
using Xunit;

/// <summary>The jobs that only CMD (16-byte frames) has: the HSP slave's two channels, and what it disables.</summary>
public class CMDTests
{
    [Fact]
    public void HSPSlaveMovesSetsAndHomesBothChannels() => Kit.Sta(() =>
    {
        using (var kit = new Kit(16))
        {
            kit.OP();
            kit.Click("btnServoOn");
            kit.WaitView("[3] Statusword=0x407");
            kit.Get<TrackBar>("trackBarCSP1").Value = 10;
            kit.Get<TrackBar>("trackBarCSP2").Value = 20;
            kit.Get<NumericUpDown>("numJog").Value = 3;
            kit.Click("btnJog");
            // Each channel moves by its speed times the jog steps: 10×3 = 30 and 20×3 = 60.
            kit.WaitView("[3] Position1=30\r\n[3] Input1=0x0\r\n[3] Position2=60\r");

            kit.Set("txtOutput1", "3");
            kit.Set("txtOutput2", "5");
            kit.Click("btnUpdateOutput");
            kit.WaitView("[3] Position1=30\r\n[3] Input1=0x3\r\n[3] Position2=60\r\n[3] Input2=0x5\r");

            Assert.True(kit.Get<CheckBox>("cbHSPHome").Checked);
            kit.Set("txtHomeOffset", "-3000");
            kit.Click("btnGoHome");
            kit.WaitLog("Go home finish.");
            // Homing ends at minus the offset, 3000, on both channels while Input1 keeps 0x3.
            kit.WaitView("[3] Position1=3000\r\n[3] Input1=0x3\r\n[3] Position2=3000\r");
        }
    });

    [Fact]
    public void GroupsPastTheFirstAndTheMotionWindowAreDisabled() => Kit.Sta(() =>
    {
        using (var kit = new Kit(16))
        {
            kit.PreOP(0, Kit.None);
            var group = kit.Get<ComboBox>("cmbGroup");
            Assert.Equal("Disabled Function.", Kit.Box(() => group.SelectedIndex = 1));
            // The refused choice falls back to group 0.
            Assert.Equal(0, group.SelectedIndex);
            kit.Click("btnOP");
            Kit.Wait(() => kit.Get<GroupBox>("gbMotion").Enabled, "OP");
            Assert.Equal("Disabled Function.", Kit.Box(() => kit.Click("btnSetMotion")));
        }
    });
}
