// Stand-in for the host panel that loads the plug-in: only the members that the plug-in calls.
using System;
using System.Collections.Generic;

namespace ModuleShared {
    public abstract class AMPPlugin {
        public abstract void Init(out WebMethodsBase APIMethods);
        public abstract bool HasFrontendContent { get; }
    }

    public abstract class WebMethodsBase { }

    public class AMPDependencyAttribute(string pluginName) : Attribute {
        public string PluginName => pluginName;
    }

    public class EnumDisplayNameAttribute(string displayName) : Attribute {
        public string DisplayName => displayName;
    }

    public class IgnoreSettingAttribute : Attribute { }

    public interface ILogger {
        void Info(string message);
        void Warning(string message);
    }

    public class ConsoleLogger : ILogger {
        public void Info(string message) => Console.WriteLine("[Info] " + message);
        public void Warning(string message) => Console.WriteLine("[Warning] " + message);
    }

    public interface IFeatureManager {
        void RegisterFeature<T>(T feature);
        T GetFeature<T>();
    }

    public class FeatureManager : IFeatureManager {
        private readonly Dictionary<Type, object> features = new Dictionary<Type, object>();
        public void RegisterFeature<T>(T feature) => features[typeof(T)] = feature;
        public T GetFeature<T>() => (T)features.GetValueOrDefault(typeof(T));
    }

    public interface IAuditLog { }
    public interface IPlatformInfo { }
    public interface IRunningTasksManager { }
    public interface IAMPInstanceInfo { }
    public interface IInstanceManager { }
}

namespace GSMyAdmin.Authentication {
    public interface IAuthenticationProvider { }
}
