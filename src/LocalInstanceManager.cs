/*
 * Stops a locally managed instance and reports whether the stop went through. Daemon instances are
 * stopped only on Windows, by running the instance's AMPService.exe with a stop command and
 * blocking until it exits. Other instances get a soft stop first: a Windows IPC shutdown plus a
 * main-window close, or SIGUSR1 and SIGUSR2 sent through kill on other systems. The method then
 * polls for exit, and if the instance is still running it forces the stop and clears the
 * instance's KnownProcess.
 */
using GSMyAdmin.Authentication;
using ModuleShared;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using static ModuleShared.Utilities;

namespace InstanceManagerPlugin {
    public partial class LocalInstanceManager : IInstanceManager {
        public enum InstanceStartMode {
            Direct = 0,
            Screen,
            Tmux,
            NoHup
        }

        public enum IMAuditEvents {
            CreateInstance = 0
        }

        /// <summary>
        /// Returns false for a daemon on a non-Windows OS, a missing service executable, a
        /// non-Windows process with no PID, or a forced stop that throws.
        /// </summary>
        public async Task<bool> StopInstanceAsync(LocalAMPInstance instance) {
            if (instance.Daemon) {
                if (OS == SupportedOS.Windows) {
                    ProcessStartInfo psi = new ProcessStartInfo() {
                        FileName = Path.Combine(instance.Path, "AMPService.exe"),
                        WorkingDirectory = instance.Path,
                        Arguments = "-silent -name=" + instance.InstanceName + " -stop",
                        Verb = instance.IsDaemonUserManaged ? "" : "runas",
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                    // A missing service executable returns false and leaves KnownProcess
                    // untouched.
                    if (!File.Exists(psi.FileName)) {
                        return false;
                    }

                    log.Info("Waiting for instance to stop...");
                    // Blocks the calling thread synchronously until the service's stop command
                    // exits.
                    AMPProcess.Start(psi, null, false, false, false, false).WaitForExit();
                    instance.KnownProcess = null;
                    return true;
                }
                return false;
            }

            // On Windows a null process is tolerated here; on other systems it ends the method
            // below.
            Process process = GetProcess(instance);
            log.Info("Requesting soft-stop...");

            if (OS == SupportedOS.Windows) {
                try {
                    SendWindowsIPCShutdown(instance);
                    process?.CloseMainWindow();
                    process?.Close();
                }
                catch { }
            }
            else if (process != null) {
                // Output is discarded; SIGUSR1 goes first, then SIGUSR2, to the same PID.
                RunUtility(UnixUtils.kill, $"-SIGUSR1 {process.Id}", instance.Path, null, false, _ => { });
                RunUtility(UnixUtils.kill, $"-SIGUSR2 {process.Id}", instance.Path, null, false, _ => { });
            }
            else {
                log.Info($"Couldn't get a PID for {instance.InstanceName}! Something went wrong, you'll need to kill the process manually.");
                return false;
            }

            log.Info("Waiting for instance to stop...");
            int maxAttempts = 40;
            int attempts = 0;

            if (OS == SupportedOS.Windows) {
                // The process is looked up again because Close() released the earlier Process
                // object's resources.
                process = GetProcess(instance);
            }

            // With attempts going 0 through 40, there are at most 41 waits of 500 ms, about 20.5
            // s. The loop ends early once Running is false or the process is null.
            while (instance.Running && attempts <= maxAttempts && process != null) {
                attempts++;
                await AMPProcess.WaitForExitAsync(process, 500);
            }

            // A null process also takes the else branch below.
            if (instance.Running && process != null) {
                log.Info("Soft-stop request was ignored after waiting for 20 seconds, force stopping...");
                try {
                    if (OS == SupportedOS.Linux) {
                        string sessionName = "AMP_" + instance.InstanceName;
                        // The tmux session is named "AMP_" plus the instance name; it is killed
                        // before the process is signalled.
                        RunUtility(UnixUtils.tmux, "kill-session -t \"" + sessionName + "\"", "", null, true, null);
                        RunUtility(UnixUtils.kill, $"-SIGTERM {process.Id}", instance.Path, null, false, null);
                        await AMPProcess.WaitForExitAsync(process, 10000);

                        // If the process is still running after the 10-second SIGTERM wait, it is
                        // sent SIGKILL.
                        if (instance.Running) {
                            log.Warning("SIGTERM failed after 10 seconds, killing process...");
                            RunUtility(UnixUtils.kill, $"-SIGKILL {process.Id}", instance.Path, null, false, null);
                        }
                    }
                    else {
                        // Every OS other than Linux, including Windows, uses Process.Kill.
                        process.Kill();
                    }
                }
                catch (Exception ex) {
                    log.Warning($"Force stop failed, the instance may still be running: {ex.Message}");
                    return false;
                }
                // A last bounded wait of up to 10 s before KnownProcess is cleared.
                process.WaitForExit(10000);
            }
            else {
                log.Info("Instance was shut down gracefully.");
            }

            // Cleared and reported as success once a process was found, whether it stopped softly
            // or by a forced stop that raised no error.
            instance.KnownProcess = null;
            return true;
        }
    }
}
