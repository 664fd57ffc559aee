/*
 * Wraps the native loader COM object, which is the platform's entry point, and exposes it at once
 * as loader, log writer, licensing and serial-port query interfaces. Nothing else is usable until
 * the constructor succeeds. It optionally sets a runtime clock, checks that the loader file exists
 * and loads it, throwing if either check fails. Every later member forwards to that same loader
 * instance. Licence changes made through this class raise LicenseChange for subscribers.
 */
using CALMANV5Lib;
using System;
using System.IO;

namespace CalWinCOM
{
    public class CalLoaderCOM : CalAppPlatform.ICalLoader, IDisposable, CalAppPlatform.ICalLogWriter, CalAppPlatform.ICalLicensing, CalAppPlatform.ICalQuerySerialPorts
    {
        Loader loader;
        public string LoaderXMLPath { get; private set; }
        public string UserName { get; private set; }
        public string LicenseCachePath {get;set;}

        public CalLoaderCOM(string calLoaderFullPath, string userName, DateTime? loaderTime)
        {
        
            loader = new LoaderClass();

            // The runtime is passed as whole seconds since a fixed epoch and is applied before the
            // file is loaded. For a time one day past the epoch the value is 86400. A time before
            // the epoch gives a negative span, which is clamped to 0 so the uint cast never wraps.
            if (loaderTime.HasValue)
            {
                DateTime pointInTime = new DateTime(2000, 1, 1);
                TimeSpan x = new TimeSpan(loaderTime.Value.Ticks - pointInTime.Ticks);
                uint secondsValue = (uint)(x.TotalSeconds > 0 ? x.TotalSeconds : 0);
                loader.SetRuntime(secondsValue);
            }

            LoaderXMLPath = calLoaderFullPath;
            UserName = userName;

            //is the file missing?
            FileInfo theLoader = new FileInfo(calLoaderFullPath);
            // Throws DirectoryNotFoundException even though it is the file that is missing, so
            // callers catching by type must expect that exception here.
            if (!theLoader.Exists)
            {
                throw new DirectoryNotFoundException(theLoader.FullName + " does not exsist");
            }

            //I want to force and exception if the UserName, Loader file name, path, or file stream are invalid
            //Because this IS the entry point to the Platform
            int result = loader.LoadV4(theLoader.FullName, userName);
            // LoadV4 signals success with 1. Any other code is put into the message of an
            // ArgumentException, so the constructor throws and no instance is returned.
            if (result != 1)
            {
                throw new ArgumentException(string.Format("Loader failed, last error: {0} |Loader Location: {1} |User Name: {2}", result, calLoaderFullPath, userName));
            }
        }

        public string ReadCatFileXML(string catFilePath)
        {
            return loader.ReadFeatures(catFilePath);
        }

        public bool LicenseAdd(string license, string serialNumber)
        {
            // LicenseChange fires only when the native add returns 1, whereas LicenseErase below
            // raises it every time it is called.
            bool added = loader.LicenseAdd(license, serialNumber) == 1;
            if (added)
            {
                OnLicenseChange();
            }
            return added;
        }
        public string LicenseEnum(string serialNumber)
        {
            return loader.get_LicenseEnum(serialNumber);
        }
        public void LicenseErase(string serialNumber)
        {
            loader.LicenseErase(serialNumber);
            OnLicenseChange();
        }
        public string LicenseInformation(string serialNumber)
        {
            return loader.get_LicenseInformation(serialNumber);
        }
        public string LicenseLicenses(string serialNumber)
        {
            return loader.get_LicenseLicenses(serialNumber);
        }

        public event EventHandler LicenseChange;

        private void OnLicenseChange()
        {
            if (LicenseChange != null)
            {
                LicenseChange(this, new EventArgs());
            }
        }

        public int LogLevel
        {
            get
            {
                return loader.LogLevel;
            }
            set
            {
               var worked = loader.SetLogLevel(value);
               // A return other than 1 becomes a plain Exception, so assigning LogLevel can throw.
               if (worked != 1)
               {
                   throw new Exception("Could not set log level");
               }
            }
        }

        public void WriteLog(string device, string message)
        {
            loader.WriteLog(device, message);
        }
        public void WriteLogError(string device, string message)
        {
            loader.WriteLogError(device, message);
        }
        public void SetLogPath(string path)
        {
            loader.SetLogPath(path);
        }

        public string LicenseDevices
        {
            get { return loader.LicenseDevices; }
        }

        public string LicensedClientList
        {
            get { return loader.ClientLicenses; }
        }

        public string Version
        {
            get { return loader.Version; }
        }

        public string SerialPortsEx
        {
            get { return loader.SerialPortsEx; }
        }

        public int SerialPorts
        {
            get { return loader.SerialPorts; }
        }

        #region IDisposable Members
        bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                try
                {
                    // Releases the native loader; no native shutdown call is made.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(loader);
                    // Clearing the field makes any member called after disposal fail with
                    // NullReferenceException rather than reaching a released object.
                    loader = null;
                }
                catch
                {
                }
            }
            // Set even when the release threw and was swallowed, so a second Dispose never retries
            // the release.
            disposedValue = true;
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
