/*
 * Holds the program's display names, executable and process names, and loads its form icon, tray
 * icon and logo from resources embedded in the running assembly. Both icons go through one helper
 * that differs only in the requested size. Each loader returns null when its resource is not
 * found.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace GalnoTix.Components
{
    /// <summary>
    /// Uygulamanın kullanıcıya gösterilen marka kimliği.
    /// </summary>
    public static class Marka
    {
        // Kullanıcıya gösterilen ad.
        public const string ProgramAdi = "Doğru Connector";
        // Cümle içinde kullanılan ad.
        public const string MetinIciProgramAdi = "Doğru Connector";

        public const string ExeAdi = "WeltaRel.exe";
        // Windows süreç adı.
        public const string SurecAdi = "WeltaRel";

        /// <summary>
        /// These names must match the manifest resource names embedded in the assembly, or the
        /// loaders return null.
        /// </summary>
        private static readonly string SimgeKaynagi = "GalnoTix.zenlanex.ico";
        private static readonly string LogoKaynagi = "GalnoTix.Resources.zenlanex_logo.png";

        public static Icon FormSimgesi() { return SimgeOku(SystemInformation.IconSize); }
        public static Icon TepsiSimgesi() { return SimgeOku(SystemInformation.SmallIconSize); }
        public static Image Logo() {
            if (LogoKaynagi == null) { return null; }
            using (Stream akim = Assembly.GetExecutingAssembly().GetManifestResourceStream(LogoKaynagi)) {
                if (akim == null) { return null; }
                // Copying into a new Bitmap lets the stream be disposed, because an image from
                // Image.FromStream needs its stream kept open.
                using (Image ham = Image.FromStream(akim)) { return new Bitmap(ham); }
            }
        }

        private static Icon SimgeOku(Size boyut) {
            if (SimgeKaynagi == null) { return null; }
            using (Stream akim = Assembly.GetExecutingAssembly().GetManifestResourceStream(SimgeKaynagi)) {
                if (akim == null) { return null; }
                return new Icon(akim, boyut);
            }
        }
    }
}
