// Does the host's part: constructs PluginMain with the host's services, calls Init and runs one command.
using InstanceManagerPlugin;
using ModuleShared;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

FeatureManager features = new FeatureManager();
// Init registers a LocalInstanceManager with features, which is read back on the next line; the
// API methods it puts out are discarded.
new PluginMain(new ConsoleLogger(), null, null, null, features, null, null).Init(out _);
LocalInstanceManager local = features.GetFeature<LocalInstanceManager>();

if (args.Length >= 4 && args[0] == "stop") {
    Process process = null;
    try {
        // GetProcessById throws ArgumentException when no process has that ID; the catch then
        // leaves process null, so the stop is attempted with no known process.
        process = Process.GetProcessById(int.Parse(args[3]));
    }
    catch (ArgumentException) { }
    // Daemon is set only when a fifth argument is exactly "daemon"; ElementAtOrDefault gives null
    // when there are just four arguments.
    LocalAMPInstance instance = new LocalAMPInstance {
        InstanceName = args[1], Path = args[2], KnownProcess = process, Daemon = args.ElementAtOrDefault(4) == "daemon"
    };
    Console.WriteLine(await local.StopInstanceAsync(instance));
}
else if (args.Length >= 3 && args[0] == "remote") {
    RemoteInstanceManager remote = new RemoteInstanceManager(new Uri(args[1]));
    foreach (string file in args.Skip(2)) {
        // Each file replaces the whole ADSModule state, so the refreshes below compare that state
        // with mirrors built from earlier files. Instances absent from a later file stay listed,
        // because the refreshes never remove one.
        remote.API.ADSModule = JsonConvert.DeserializeObject<ADSModuleAPI>(File.ReadAllText(file));
        // The non-short-circuit | makes the status refresh run even when the instance refresh has
        // already reported a change.
        bool changed = await remote.RefreshInstancesAsync() | await remote.RefreshStatusesAsync();
        Console.WriteLine($"{file}: changed {changed}");
        foreach (AMPInstanceBase instance in remote.Instances) {
            string ports = string.Join(", ", instance.GetPortUsage().Select(p => $"{p.Name} {p.Port}/{p.Protocol}"));
            Console.WriteLine($"  {instance.FriendlyName}, running {instance.Running}, {instance.URL}, ports: {ports}");
        }
    }
}
else {
    Console.WriteLine("usage: stop NAME PATH PID [daemon]");
    Console.WriteLine("       remote URL STATE.json [STATE.json ...]");
}
