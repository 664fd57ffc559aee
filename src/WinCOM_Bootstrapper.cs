/*
 * Supplies the COM-based implementations to the platform bootstrapper. One shared loader object
 * serves as loader, log writer, serial-port query and licence controller, and each hardware
 * request gets a new factory.
 */
using System;
using CalAppPlatform;


namespace CalWinCOM
{
    public class WinCOM_Bootstrapper : PlatformBootstrapper
    {
        /// <summary>
        /// Static, so the value stored last by any instance's callback is the one that every loader
        /// creation reads.
        /// </summary>
        static DateTime? _ReliableTime;

        public WinCOM_Bootstrapper(ILoaderPaths loaderPaths, string userName, DateTime? reliableTime) : base(loaderPaths, userName, () => { _ReliableTime = reliableTime; }, 1)
        {}

        CalLoaderCOM PrivateLoader;
        CalLoaderCOM _Loader
        {
            get
            {
                // Double-checked lock: the loader is built at most once per instance, from
                // LoaderPaths.LoaderFilePath and a fixed user name rather than from the GetLoader
                // arguments.
                if (PrivateLoader == null)
                {
                    lock (this)
                    {
                        if (PrivateLoader == null)
                        {
                            PrivateLoader = new CalLoaderCOM(LoaderPaths.LoaderFilePath, "CalMAN User", _ReliableTime);
                        }
                    }
                }
                return PrivateLoader;

            }
        }


        protected override ICalLoader GetLoader(string calLoaderFullPath, string userName)
        {
            return _Loader;
        }
        protected override ICalLogWriter GetLogWriter(int LogLevel)
        {
            return _Loader;
        }
        protected override ICalQuerySerialPorts GetQuerySerialPorts() 
        { 
            return _Loader; 
        }
        protected override ICalLicensing GetLicenseControler()
        {
            return _Loader;
        }
        protected override IHardwareFactorySource GetFactorySource()
        {
            return new COM_HardwareFactorySource();
        }
    }
}
