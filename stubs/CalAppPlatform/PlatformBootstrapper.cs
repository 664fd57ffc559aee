// Stand-in for the host application's platform assembly (namespace CalAppPlatform), which cannot be had:
// only the members that CalWinCOM calls.
using System;

namespace CalAppPlatform
{
    /// <summary>
    /// The host constructs one bootstrapper and takes the platform services from its properties.
    /// </summary>
    public abstract class PlatformBootstrapper
    {
        public ILoaderPaths LoaderPaths { get; }
        public ICalLoader Loader { get; }
        public ICalLogWriter LogWriter { get; }
        public ICalQuerySerialPorts QuerySerialPorts { get; }
        public ICalLicensing Licensing { get; }
        public IHardwareFactorySource FactorySource { get; }

        protected PlatformBootstrapper(ILoaderPaths loaderPaths, string userName, Action beforeServices, int logLevel)
        {
            LoaderPaths = loaderPaths;
            beforeServices();
            Loader = GetLoader(LoaderPaths.LoaderFilePath, userName);
            LogWriter = GetLogWriter(logLevel);
            QuerySerialPorts = GetQuerySerialPorts();
            Licensing = GetLicenseControler();
            FactorySource = GetFactorySource();
        }

        protected abstract ICalLoader GetLoader(string calLoaderFullPath, string userName);
        protected abstract ICalLogWriter GetLogWriter(int LogLevel);
        protected abstract ICalQuerySerialPorts GetQuerySerialPorts();
        protected abstract ICalLicensing GetLicenseControler();
        protected abstract IHardwareFactorySource GetFactorySource();
    }
}
