// Stand-in for the host's instance types: only the members that the plug-in reads and overrides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModuleShared {
    /// <summary>
    /// What a controller reports of one instance. An instance carries the same fields.
    /// </summary>
    public class InstanceSummary {
        public Guid InstanceID { get; set; }
        public string FriendlyName { get; set; }
        public string AMPVersion { get; set; }
        public bool Suspended { get; set; }
        public string AppState { get; set; }
        public string ReleaseStream { get; set; }
        public string BrowsableHost { get; set; }
        public string Protocol { get; set; }
        public int Port { get; set; }
        public virtual bool Running { get; set; }
    }

    public abstract class AMPInstanceBase : InstanceSummary {
        public virtual string URL => null;
        public virtual IInstanceManager SourceInstanceManager => null;
        public virtual IEnumerable<EndpointInfo> ApplicationEndpoints { get; set; }
        public virtual IEnumerable<PortUsage> GetPortUsage() => Enumerable.Empty<PortUsage>();
        public virtual void InstallDaemon() { }
        public virtual void UninstallDaemon() { }
        public virtual void Refresh() { }
        public virtual void SaveChanges() { }
    }

    public class InstanceStatus {
        public Guid InstanceID { get; set; }
        public bool Running { get; set; }
    }

    public class PortUsage {
        public string Name { get; set; }
        public int Port { get; set; }
        public string Protocol { get; set; }
    }

    public class EndpointInfo { }
}
