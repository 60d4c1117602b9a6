using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using GalnoTix.Components;
using Xunit;

public class WeltaRelTestleri
{
    private const int JarPortu = 18080;
    /// <summary>
    /// Each Set releases one wait: Istek starts one form run, and Bitti reports that run's end.
    /// </summary>
    private static readonly AutoResetEvent Istek = new AutoResetEvent(false), Bitti = new AutoResetEvent(false);

    // Under Mono all forms need one UI thread; it runs MainForm as Program.Main does.
    static WeltaRelTestleri()
    {
        var arayuz = new Thread(() => { while (Istek.WaitOne()) { Application.Run(new MainForm()); Bitti.Set(); } }) { IsBackground = true };
        arayuz.SetApartmentState(ApartmentState.STA);
        arayuz.Start();
    }

    private static void Baslat()
    {
        // Clears a jar left from an earlier run, so the wait below sees this run's process.
        Utils.KillProcessByPort(JarPortu);
        Istek.Set();
        // Bekle polls up to 150 times at 100 ms, about 15 seconds.
        Bekle(() => Pid(49258) != null && Pid(JarPortu) != null);
    }

    private static void Kapat()
    {
        Gonder("{\"metodName\":\"Connector-Close\"}");
        Assert.True(Bitti.WaitOne(5000));
        Assert.Null(Pid(49258));
    }

    private static void Gonder(string satir)
    {
        using (var istemci = new TcpClient("127.0.0.1", 49258))
        using (var yazici = new StreamWriter(istemci.GetStream())) { yazici.WriteLine(satir); }
    }

    private static string Pid(int port)
    {
        var ss = Process.Start(new ProcessStartInfo("ss", $"-Hltnp sport = :{port}") { UseShellExecute = false, RedirectStandardOutput = true });
        string pid = Regex.Match(ss.StandardOutput.ReadToEnd(), @"pid=(\d+)").Groups[1].Value;
        // With no match, Groups[1].Value is empty, which maps to null, meaning the port has no
        // owner.
        return pid == "" ? null : pid;
    }

    private static void Bekle(Func<bool> kosul)
    {
        // The check after the loop decides the result, so a condition that first turns true on the
        // last poll still passes.
        for (int i = 0; i < 150 && !kosul(); i++) { Thread.Sleep(100); }
        Assert.True(kosul());
    }

    private static void Komut(string metod, string ek = "")
    {
        string eski = Pid(JarPortu);
        Gonder($"{{\"metodName\":\"{metod}\",\"jarPort\":{JarPortu}{ek}}}");
        // The pattern fails while the port has no owner, so the brief gap during a restart keeps
        // the wait going.
        Bekle(() => Pid(JarPortu) is string yeni && yeni != eski);
    }

    [Fact]
    public void BaslayincaJarCalisirSoketDinlerBosVeBozukSatirAtlanirConnectorCloseKapatir()
    {
        Baslat();
        Gonder("");
        // Kapat only succeeds afterwards if the listener survived these malformed lines.
        Gonder("{"); Gonder("{}");
        Kapat();
    }

    [Fact]
    public void MarkaGomuluSanatiVerir()
    {
        Assert.NotNull(Marka.FormSimgesi());
        Assert.NotNull(Marka.TepsiSimgesi());
        Assert.NotNull(Marka.Logo());
    }

    [Fact]
    public void JarYenidenBaslatYalnizTamPortaYeniSurecKoyar()
    {
        Baslat();
        string jar = Pid(JarPortu);
        // 8080 is a suffix of 18080, and the jar's PID must not change.
        Utils.KillProcessByPort(8080);
        Assert.Equal(jar, Pid(JarPortu));
        Komut("Jar-Yeniden-Baslat");
        Kapat();
    }

    [Fact]
    public void JarGuncelleSunulanJariKoyupCalistirir()
    {
        string klasor = AppDomain.CurrentDomain.BaseDirectory + "/";
        Baslat();
        Komut("Jar-Guncelle", ",\"version\":\"2.0\"");
        // Compares against the jar served for version 2.0, located relative to the test output
        // folder.
        Assert.Equal(File.ReadAllBytes(klasor + "../../../../stubs/out/guncelleme/2.0/connector.jar"), File.ReadAllBytes(klasor + "connector.jar"));
        Kapat();
    }
}
