using GSMyAdmin.Authentication;
using ModuleShared;
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;

namespace InstanceManagerPlugin {
    public partial class LocalInstanceManager {
        private readonly ILogger log;

        public LocalInstanceManager(ILogger log, IAuditLog audit, IPlatformInfo platform, IRunningTasksManager tasks, IFeatureManager features,
            IAuthenticationProvider auth, IAMPInstanceInfo instance) {
            this.log = log;
        }

        /// <summary>
        /// A fresh handle on the instance's running process, or null when it has none or it has gone.
        /// </summary>
        private Process GetProcess(LocalAMPInstance instance) {
            try {
                return instance.Running ? Process.GetProcessById(instance.KnownProcess.Id) : null;
            }
            catch (ArgumentException) {
                return null;
            }
        }

        /// <summary>
        /// Asks the instance to shut down over the named pipe that bears its name (Windows only).
        /// </summary>
        private void SendWindowsIPCShutdown(LocalAMPInstance instance) {
            using NamedPipeClientStream pipe = new NamedPipeClientStream(".", instance.InstanceName, PipeDirection.Out);
            pipe.Connect(1000);
            pipe.Write(Encoding.UTF8.GetBytes("shutdown"));
        }
    }
}
