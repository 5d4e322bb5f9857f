/*
 * Tests StopInstanceAsync against real child processes started through sh. The manager is obtained
 * the way the host obtains it: a PluginMain is built with a capturing logger and a fresh
 * FeatureManager, Init is called and the registered feature is read back. xUnit creates a new
 * class instance for each test, so log starts empty every time. The stop tests check the boolean
 * result, the process state and the logged messages.
 */
using InstanceManagerPlugin;
using ModuleShared;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

public class LocalInstanceManagerTests {
    private class Log : ILogger {
        public readonly List<string> Lines = new List<string>();
        public void Info(string message) => Lines.Add(message);
        public void Warning(string message) => Lines.Add(message);
    }

    private readonly Log log = new Log();

    private LocalInstanceManager Load(out WebMethodsBase api) {
        FeatureManager features = new FeatureManager();
        new PluginMain(log, null, null, null, features, null, null).Init(out api);
        return features.GetFeature<LocalInstanceManager>();
    }

    /// <summary>
    /// exec replaces the shell with sleep, so KnownProcess is the sleeping process itself and
    /// signals sent to it reach sleep directly. A null script gives an instance with no process at
    /// all.
    /// </summary>
    private static LocalAMPInstance Instance(string script) => new LocalAMPInstance {
        InstanceName = "test", Path = Path.GetTempPath(),
        KnownProcess = script == null ? null : Process.Start(new ProcessStartInfo("sh") { ArgumentList = { "-c", script }, RedirectStandardOutput = true })
    };

    [Fact]
    public void InitRegistersLocalInstanceManagerWithoutApiMethods() {
        Assert.NotNull(Load(out WebMethodsBase api));
        Assert.Null(api);
    }

    [Fact]
    public async Task SoftStopRequestStopsGracefully() {
        LocalAMPInstance instance = Instance("exec sleep 60");
        Process process = instance.KnownProcess;
        Assert.True(await Load(out _).StopInstanceAsync(instance));
        Assert.True(process.HasExited);
        Assert.Contains("Instance was shut down gracefully.", log.Lines);
    }

    [Fact]
    public async Task IgnoredSoftStopIsForced() {
        // Ignored signal dispositions survive exec, so sleep also ignores USR1 and USR2. Its echo
        // of "ready" marks the point where the trap is in place.
        LocalAMPInstance instance = Instance("trap '' USR1 USR2; echo ready; exec sleep 60");
        Process process = instance.KnownProcess;
        // Blocks until "ready" is printed, so the stop cannot begin before the trap is set.
        process.StandardOutput.ReadLine();
        Assert.True(await Load(out _).StopInstanceAsync(instance));
        Assert.True(process.HasExited);
        Assert.Contains(log.Lines, line => line.Contains("force stopping"));
        Assert.Null(instance.KnownProcess);
    }

    [Fact]
    public async Task NoProcessGivesFalse() {
        Assert.False(await Load(out _).StopInstanceAsync(Instance(null)));
    }

    [Fact]
    public async Task DaemonOnLinuxGivesFalse() {
        LocalAMPInstance instance = Instance("exec sleep 60");
        instance.Daemon = true;
        Assert.False(await Load(out _).StopInstanceAsync(instance));
        Assert.True(instance.Running);
        // The manager left the process running, so the test kills it itself rather than leave a
        // 60-second sleep behind.
        instance.KnownProcess.Kill();
    }
}
