/*
 * Hosts the main window and tray icon. On load it starts the jar through Utils.RunJar, then starts
 * a SocketListener without awaiting it and passes the form in. On close it disposes the listener
 * and then the tray icon.
 */
using System;
using System.Windows.Forms;

namespace GalnoTix.Components
{
    public class MainForm : Form
    {
        private readonly NotifyIcon tepsiSimgesi = new NotifyIcon { Icon = Marka.TepsiSimgesi(), Text = Marka.ProgramAdi, Visible = true };
        private SocketListener dinleyici;

        public MainForm()
        {
            Text = Marka.ProgramAdi;
            Icon = Marka.FormSimgesi();
            BackgroundImage = Marka.Logo();
            BackgroundImageLayout = ImageLayout.Center;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Utils.RunJar(this);
            dinleyici = new SocketListener();
            // The task is discarded, so OnLoad returns at once and the message loop keeps running
            // while listening goes on.
            _ = dinleyici.StartListeningAsync(this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // dinleyici is still null if the form closes before OnLoad assigns it.
            dinleyici?.Dispose();
            tepsiSimgesi.Dispose();
            base.OnFormClosed(e);
        }
    }
}
