extern alias usbite;
using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class Smoke
{
    [Fact]
    public void Runs()
    {
        Exception err = null;
        var t = new Thread(() => {
            try {
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                var f = new usbite::BrabeVia.frmITE();
                f.Show();
                for (int i = 0; i < 50; i++) { Application.DoEvents(); Thread.Sleep(10); }
                Console.WriteLine("ctx " + SynchronizationContext.Current + " cwd " + Environment.CurrentDirectory + " enabled " + f.gbNetSetup.Enabled);
                f.btnConnect.PerformClick();
                for (int i = 0; i < 300; i++) { Application.DoEvents(); Thread.Sleep(10); }
                Console.WriteLine("title " + f.Text);
                f.Close();
            } catch (Exception e) { err = e; }
        });
        t.SetApartmentState(ApartmentState.STA);
        t.Start(); t.Join();
        if (err != null) throw err;
    }
}
