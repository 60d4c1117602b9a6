using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using log4net;
using Newtonsoft.Json;

namespace GalnoTix.Components
{
    /// <summary>
    /// Owns one TCP listener bound to the loopback address, so only processes on the same machine
    /// can connect. It starts listening as soon as it is constructed, and Dispose stops it.
    /// </summary>
    internal class SocketListener : IDisposable
    {
        private const int Port = 49258;
        private readonly TcpListener _listener;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public SocketListener()
        {
            _listener = new TcpListener(IPAddress.Loopback, Port);
            // Start is called in the constructor, so creating the object throws a SocketException
            // if the port is already taken.
            _listener.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        /// <summary>
        /// Handles one client at a time: it accepts a connection, reads a single line of JSON, acts
        /// on its metodName field, then closes that connection before accepting the next. Nothing
        /// is sent back to the client.
        /// </summary>
        public async Task StartListeningAsync(MainForm form)
        {
            try
            {
                Log.Info("Metod Adı : StartListeningAsync, metoduna girildi.");
                while (true)
                {
                    using (var client = await _listener.AcceptTcpClientAsync())
                    {
                        using (var stream = client.GetStream())
                        using (var reader = new StreamReader(stream))
                        {
                            // Only the first line of each connection is read. At end of stream
                            // ReadLineAsync returns null, which the emptiness check skips.
                            var responseString = await reader.ReadLineAsync();
                            if (!string.IsNullOrEmpty(responseString))
                            {
                                // The error handler marks every deserialization error as handled,
                                // so malformed JSON does not throw here. The result may then be
                                // null, which each branch below checks.
                                dynamic connectorResponse = JsonConvert.DeserializeObject(responseString, new JsonSerializerSettings { Error = (s, e) => e.ErrorContext.Handled = true });
                                Log.Info($"Metod Adı : {Utils.GetCurrentMethod()}, responseString : {responseString}");
                                
                                if (connectorResponse != null && connectorResponse.metodName?.ToString() == "Jar-Guncelle")
                                {
                                    // The message is expected to look like
                                    // {"metodName":"Jar-Guncelle","jarPort":8080,"version":"..."}.
                                    // If jarPort is missing or not numeric, the cast throws and
                                    // the catch ends the loop.
                                    Utils.KillProcessByPort((int)connectorResponse.jarPort);
                                    Utils.refreshJar((string)connectorResponse.version);
                                    Utils.RunJar(form);
                                    continue;
                                }
                                if (connectorResponse != null && connectorResponse.metodName?.ToString() == "Jar-Yeniden-Baslat") 
                                {
                                    Utils.JarRestart((int)connectorResponse.jarPort);
                                    continue;
                                }
                                if (connectorResponse != null && connectorResponse.metodName?.ToString() == "Connector-Close")
                                {
                                    Log.Info($"Metod Adı : {Utils.GetCurrentMethod()}{Marka.ExeAdi} den çıkış yapılıyor");
                                    // The listener is stopped before the application exits, and
                                    // return ends the accept loop.
                                    Dispose();
                                    Application.Exit();
                                    return;
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, even from a single bad request, ends listening for good. The user
                // then sees a message box, and no further commands are accepted.
                Log.Error($"Metod Name : {Utils.GetCurrentMethod()}, Hata : {ex}", ex);
                MessageBox.Show(ex.Message, Marka.ProgramAdi, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
