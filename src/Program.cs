/*
 * Sets up log4net from the XML configuration before any logger writes, then runs MainForm on an
 * STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace GalnoTix.Components
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            log4net.Config.XmlConfigurator.Configure();
            Application.Run(new MainForm());
        }
    }
}
