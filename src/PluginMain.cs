/*
 * Plugin entry point that builds one shared AutoMapper mapper, keeps the services it is given, and
 * on Init registers a LocalInstanceManager built from those services as a feature. It exposes no
 * web API methods and no frontend content.
 */
using GSMyAdmin.Authentication;
using ModuleShared;
using AutoMapper;

namespace InstanceManagerPlugin {
    /// <summary>
    /// Declares that this plugin depends on SystemUserManagerPlugin.
    /// </summary>
    [AMPDependency("SystemUserManagerPlugin")]
    public class PluginMain : AMPPlugin {
        /// <summary>
        /// Static and shared, so each new PluginMain replaces it.
        /// </summary>
        internal static IMapper mapper;

        public PluginMain(ILogger log, IAuditLog audit, IPlatformInfo platformInfo, IRunningTasksManager taskManager, IFeatureManager features,
            IAuthenticationProvider auth, IAMPInstanceInfo instance) {
            MapperConfiguration config = new MapperConfiguration(cfg => {
                cfg.CreateMap<AMPInstanceBase, InstanceSummary>();
                // MemberList.Source makes validation require that every InstanceSummary member is
                // mapped onto RemoteAMPInstance.
                cfg.CreateMap<InstanceSummary, RemoteAMPInstance>(MemberList.Source);
            });
            // Throws during construction if either map fails validation.
            config.AssertConfigurationIsValid();
            mapper = config.CreateMapper();
            this.log = log;
            this.audit = audit;
            platform = platformInfo;
            this.features = features;
            this.auth = auth;
            this.instance = instance;
            tasks = taskManager;
        }

        public override void Init(out WebMethodsBase APIMethods) {
            LocalInstanceManager localManager = new LocalInstanceManager(log, audit, platform, tasks, features, auth, instance);
            // Null means this plugin adds no web API methods.
            APIMethods = null;
            this.features.RegisterFeature<LocalInstanceManager>(localManager);
        }

        private readonly ILogger log;
        private readonly IAuditLog audit;
        private readonly IPlatformInfo platform;
        private readonly IFeatureManager features;
        private readonly IAuthenticationProvider auth;
        private readonly IAMPInstanceInfo instance;
        private readonly IRunningTasksManager tasks;

        public override bool HasFrontendContent => false;
    }
}
