/*
 * Represents an instance reported by a RemoteInstanceManager. Lifecycle overrides do nothing here,
 * and port usage is fetched through the remote manager's API. The host and URL are computed on
 * first use and cached, and nothing in this class clears those caches. SetRemoteManager must run
 * before Host, URL or GetPortUsage are used, since they read mgr. The UpdateIfDifferentFrom
 * overloads merge fresh state and report whether anything changed.
 */
using AutoMapper;
using ModuleShared;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;

namespace InstanceManagerPlugin {
    internal class RemoteAMPInstance : AMPInstanceBase {
        public void SetRemoteManager(RemoteInstanceManager mgr) {
            this.mgr = mgr;
        }

        public override void InstallDaemon() { }

        public override void Refresh() { }

        public override void SaveChanges() { }

        public override bool Running { get; set; }

        public override void UninstallDaemon() { }

        public override IInstanceManager SourceInstanceManager => this.mgr;

        private string UpdateHost() {
            CachedHost = new string[] { "localhost", "0.0.0.0", "127.0.0.1", "::", "[::1]" }.Contains(BrowsableHost) ? this.mgr.remoteHost.Host : BrowsableHost;
            return CachedHost;
        }

        public override IEnumerable<PortUsage> GetPortUsage() {
            return this.mgr.API.ADSModule.GetInstanceNetworkInfo(this.InstanceID.ToString()).UnwrapTask();
        }


        private string Host => CachedHost ?? UpdateHost();


        private string UpdateURL() {
            string host = Host;
            if (host.Contains(":") && !host.StartsWith("[")) {
                host = "[" + host + "]";
            }
            CachedURL = $"{Protocol}://{host}:{Port}/";
            return CachedURL;
        }
        private RemoteInstanceManager mgr;
        private string CachedHost;
        private string CachedURL;

        /// <summary>
        /// Only Running is compared and copied. The method returns true when it changed.
        /// </summary>
        internal bool UpdateIfDifferentFrom(InstanceStatus status) {
            bool diff = Running != status.Running;
            Running = status.Running;
            return diff;
        }
        /// <summary>
        /// Six fields are compared, and all six are copied only when at least one differs.
        /// </summary>
        internal bool UpdateIfDifferentFrom(AMPInstanceBase instance) {
            bool diff = Running != instance.Running || AMPVersion != instance.AMPVersion || Suspended != instance.Suspended
                || AppState != instance.AppState || ReleaseStream != instance.ReleaseStream || FriendlyName != instance.FriendlyName;
            if (diff) {
                Running = instance.Running;
                AMPVersion = instance.AMPVersion;
                Suspended = instance.Suspended;
                AppState = instance.AppState;
                ReleaseStream = instance.ReleaseStream;
                FriendlyName = instance.FriendlyName;
            }
            return diff;
        }
        public override string URL => CachedURL ?? UpdateURL();

        public override IEnumerable<EndpointInfo> ApplicationEndpoints { get; set; }
    }
}
