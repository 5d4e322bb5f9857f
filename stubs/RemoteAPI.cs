// Stand-in for a remote controller's API client: it answers from the state it holds and connects to nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ModuleShared {
    public class RemoteAPI {
        public ADSModuleAPI ADSModule { get; set; } = new ADSModuleAPI();
    }

    public class ADSModuleAPI {
        public List<InstanceSummary> Instances { get; set; } = new List<InstanceSummary>();
        public Dictionary<Guid, List<PortUsage>> PortUsage { get; set; } = new Dictionary<Guid, List<PortUsage>>();

        public Task<IEnumerable<InstanceSummary>> GetInstances() => Task.FromResult(Instances.AsEnumerable());

        public Task<IEnumerable<InstanceStatus>> GetInstanceStatuses() =>
            Task.FromResult(Instances.Select(i => new InstanceStatus { InstanceID = i.InstanceID, Running = i.Running }));

        public Task<IEnumerable<PortUsage>> GetInstanceNetworkInfo(string instanceId) =>
            Task.FromResult(PortUsage.GetValueOrDefault(Guid.Parse(instanceId))?.AsEnumerable() ?? Enumerable.Empty<PortUsage>());
    }
}
