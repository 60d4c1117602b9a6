/*
 * Pairs a process id with a port number as a plain settable data holder.
 */
namespace GalnoTix.Components {
    public class Prc {
        public int Pid { get; set; }
        public int Port { get; set; }
    }
}
