/*
 * Keeps a local mirror of a remote controller's instances, keyed by instance ID, and each refresh
 * reports whether anything in it changed. RefreshInstancesAsync maps each summary from
 * API.ADSModule through the static PluginMain.mapper. It then either updates the known mirror in
 * place or adds a new one bound to this manager. RefreshStatusesAsync applies statuses only to
 * mirrors that already exist, so it has no effect until an instance refresh has run.
 */
using ModuleShared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace InstanceManagerPlugin {
    /// <summary>
    /// Mirrors the instances of a remote controller. Each refresh returns whether anything changed.
    /// </summary>
    public class RemoteInstanceManager : IInstanceManager {
        internal readonly Uri remoteHost;
        public RemoteAPI API { get; } = new RemoteAPI();
        private readonly Dictionary<Guid, RemoteAMPInstance> instances = new Dictionary<Guid, RemoteAMPInstance>();

        public RemoteInstanceManager(Uri remoteHost) {
            this.remoteHost = remoteHost;
        }

        public IEnumerable<AMPInstanceBase> Instances => instances.Values;

        public async Task<bool> RefreshInstancesAsync() {
            bool changed = false;
            foreach (InstanceSummary summary in await API.ADSModule.GetInstances()) {
                RemoteAMPInstance remote = PluginMain.mapper.Map<RemoteAMPInstance>(summary);
                if (instances.TryGetValue(remote.InstanceID, out RemoteAMPInstance known)) {
                    // The existing mirror object is kept and updated, so references that callers
                    // already hold see the new values; |= keeps changed true once any mirror
                    // differed.
                    changed |= known.UpdateIfDifferentFrom(remote);
                }
                else {
                    // The new mirror is bound to this manager before it is stored, so every entry
                    // in the dictionary has its source manager set.
                    remote.SetRemoteManager(this);
                    instances[remote.InstanceID] = remote;
                    changed = true;
                }
            }
            return changed;
        }

        public async Task<bool> RefreshStatusesAsync() {
            bool changed = false;
            foreach (InstanceStatus status in await API.ADSModule.GetInstanceStatuses()) {
                // Statuses for IDs that no instance refresh has added are skipped silently.
                if (instances.TryGetValue(status.InstanceID, out RemoteAMPInstance known)) {
                    changed |= known.UpdateIfDifferentFrom(status);
                }
            }
            return changed;
        }
    }
}
