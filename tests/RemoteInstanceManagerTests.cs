/*
 * Drives RemoteInstanceManager against the stub ADSModuleAPI by editing the stub's in-memory
 * InstanceSummary objects between refreshes. It checks that the mirrors follow those edits and
 * that a refresh reports a change only when something differs.
 */
using InstanceManagerPlugin;
using ModuleShared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class RemoteInstanceManagerTests {
    [Fact]
    public async Task MirrorsRemoteInstancesAndTheirChanges() {
        // Built and discarded before any refresh, which maps summaries through the static
        // PluginMain.mapper; Init is not called.
        new PluginMain(new ConsoleLogger(), null, null, null, new FeatureManager(), null, null);
        RemoteInstanceManager manager = new RemoteInstanceManager(new Uri("http://controller:8080/"));
        InstanceSummary wildcard = new InstanceSummary { InstanceID = Guid.NewGuid(), FriendlyName = "A", BrowsableHost = "0.0.0.0", Protocol = "http", Port = 8081 };
        InstanceSummary ipv6 = new InstanceSummary { InstanceID = Guid.NewGuid(), BrowsableHost = "fd00::5", Protocol = "https", Port = 8082 };
        manager.API.ADSModule.Instances.AddRange(new[] { wildcard, ipv6 });
        manager.API.ADSModule.PortUsage[wildcard.InstanceID] = new List<PortUsage> { new PortUsage { Port = 25565 } };
        Assert.True(await manager.RefreshInstancesAsync());

        AMPInstanceBase mirror = manager.Instances.Single(i => i.InstanceID == wildcard.InstanceID);
        Assert.Equal("http://controller:8081/", mirror.URL);
        // An IPv6 literal host has to appear in brackets in the URL.
        Assert.Equal("https://[fd00::5]:8082/", manager.Instances.Single(i => i.InstanceID == ipv6.InstanceID).URL);
        Assert.Same(manager, mirror.SourceInstanceManager);
        Assert.Equal(25565, Assert.Single(mirror.GetPortUsage()).Port);
        // Nothing differs from the first refresh, so a repeat must report false.
        Assert.False(await manager.RefreshInstancesAsync());

        // The stub holds these same summary objects, so editing wildcard changes what the next
        // GetInstances returns. The mirror fetched earlier is expected to change in place.
        wildcard.FriendlyName = "B";
        Assert.True(await manager.RefreshInstancesAsync());
        Assert.Equal("B", mirror.FriendlyName);
        // The stub derives each status from its summary's Running flag, so this edit shows up
        // through RefreshStatusesAsync.
        wildcard.Running = true;
        Assert.True(await manager.RefreshStatusesAsync());
        Assert.True(mirror.Running);
    }
}
