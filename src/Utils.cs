/*
 * Manages connector.jar in the application folder. RunJar starts it with java and logs any start
 * failure, shows it to the user and does not rethrow it. refreshJar overwrites the file with bytes
 * downloaded from a configured address. KillProcessByPort finds the owners of a local port by
 * parsing netstat -ano output and kills them. JarRestart kills and then starts the jar, in that
 * order.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using log4net;

namespace GalnoTix.Components
{
    internal static class Utils
    {
        private const string JarAdi = "connector.jar";
        private static readonly string JarYolu = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, JarAdi);
        private static readonly ILog Log = LogManager.GetLogger(typeof(Utils));

        /// <summary>
        /// NoInlining keeps this frame on the stack, so StackFrame(1) is the caller of
        /// GetCurrentMethod.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethod() { return new StackFrame(1).GetMethod().Name; }

        public static void KillProcessByPort(int port)
        {
            var netstat = Process.Start(new ProcessStartInfo("netstat", "-ano") { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true });
            var surecler = netstat.StandardOutput.ReadToEnd().Split('\n')
                .Select(satir => satir.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(sutunlar => sutunlar.Length == 5 && sutunlar[4].All(char.IsDigit))
                .Select(sutunlar => new Prc { Pid = int.Parse(sutunlar[4]), Port = int.Parse(sutunlar[1].Substring(sutunlar[1].LastIndexOf(':') + 1)) });
            // Distinct stops a process that has several rows on the port from being killed twice.
            foreach (int pid in surecler.Where(prc => prc.Port == port).Select(prc => prc.Pid).Distinct())
            {
                Process surec = Process.GetProcessById(pid);
                Log.Info($"Metod Adı : {GetCurrentMethod()}, sonlandırılan süreç : {pid}");
                surec.Kill();
                // Waiting lets the process exit before JarRestart starts a replacement.
                surec.WaitForExit();
            }
        }

        public static void refreshJar(string version)
        {
            // The configured value is a format string, and its {0} receives the version.
            string adres = string.Format(ConfigurationManager.AppSettings["JarGuncellemeAdresi"], version);
            Log.Info($"Metod Adı : {GetCurrentMethod()}, adres : {adres}");
            File.WriteAllBytes(JarYolu, new WebClient().DownloadData(adres));
        }

        public static void RunJar(MainForm form)
        {
            try
            {
                Process.Start(new ProcessStartInfo("java", $"-jar \"{JarYolu}\"") { UseShellExecute = false, CreateNoWindow = true });
            }
            catch (Exception ex)
            {
                Log.Error($"Metod Name : {GetCurrentMethod()}, Hata : {ex}", ex);
                MessageBox.Show(form, ex.Message, Marka.ProgramAdi, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// A null form means a start error message box has no owner window.
        /// </summary>
        public static void JarRestart(int port) { KillProcessByPort(port); RunJar(null); }
    }
}
