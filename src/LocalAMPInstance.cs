using ModuleShared;
using System.Diagnostics;

namespace InstanceManagerPlugin {
    /// <summary>
    /// An instance on this machine. It is running while its known process has not exited.
    /// </summary>
    public class LocalAMPInstance : AMPInstanceBase {
        public string InstanceName { get; set; }
        public string Path { get; set; }
        public bool Daemon { get; set; }
        public bool IsDaemonUserManaged { get; set; }
        public Process KnownProcess { get; set; }
        public override bool Running => KnownProcess?.HasExited == false;
    }
}
