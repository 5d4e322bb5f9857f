// Stand-in for the host's process utilities: only the members that the plug-in calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace ModuleShared {
    public static class Utilities {
        public enum SupportedOS { Windows, Linux }

        public enum UnixUtils { kill, tmux }

        public static SupportedOS OS => OperatingSystem.IsWindows() ? SupportedOS.Windows : SupportedOS.Linux;

        /// <summary>
        /// Runs the utility and hands each line it prints to output (dropped when output is null).
        /// </summary>
        public static void RunUtility(UnixUtils utility, string args, string workingDirectory, IDictionary<string, string> environment,
            bool waitForExit, Action<string> output) {
            ProcessStartInfo psi = new ProcessStartInfo(utility.ToString(), args) { WorkingDirectory = workingDirectory, RedirectStandardOutput = true };
            foreach (KeyValuePair<string, string> variable in environment ?? new Dictionary<string, string>()) {
                psi.Environment[variable.Key] = variable.Value;
            }
            Process process = Process.Start(psi);
            process.OutputDataReceived += (_, line) => {
                if (line.Data != null) {
                    output?.Invoke(line.Data);
                }
            };
            process.BeginOutputReadLine();
            if (waitForExit) {
                process.WaitForExit();
            }
        }

        public static T UnwrapTask<T>(this Task<T> task) => task.GetAwaiter().GetResult();
    }

    public static class AMPProcess {
        public static Process Start(ProcessStartInfo psi, params object[] hostOptions) => Process.Start(psi);

        /// <summary>
        /// Done when the process exits or the time is up.
        /// </summary>
        public static Task WaitForExitAsync(Process process, int milliseconds) =>
            Task.WhenAny(process.WaitForExitAsync(), Task.Delay(milliseconds));
    }
}
