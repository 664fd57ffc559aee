// Stand-in for the native device library CALMANV5Lib (a COM type library that cannot be had).
// It drives no hardware. Every licence is refused and the licence lists hold nothing.
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace CALMANV5Lib
{
    [ComImport, Guid("69F364A6-8FBC-4A9A-8739-903BB6E8E35D"), CoClass(typeof(LoaderClass))]
    public interface Loader
    {
        void SetRuntime(uint seconds);
        int LoadV4(string loaderFile, string userName);
        string ReadFeatures(string catFile);
        int LicenseAdd(string license, string serialNumber);
        int LicenseErase(string serialNumber);
        string get_LicenseEnum(string serialNumber);
        string get_LicenseInformation(string serialNumber);
        string get_LicenseLicenses(string serialNumber);
        string LicenseDevices { get; }
        string ClientLicenses { get; }
        int LogLevel { get; }
        int SetLogLevel(int level);
        void SetLogPath(string path);
        void WriteLog(string device, string message);
        void WriteLogError(string device, string message);
        string Version { get; }
        int SerialPorts { get; }
        string SerialPortsEx { get; }
    }

    public class LoaderClass : Loader
    {
        /// <summary>
        /// The seconds that the latest SetRuntime call sent, for the tests.
        /// </summary>
        public static uint Runtime { get; private set; }

        string logPath = "";

        public void SetRuntime(uint seconds)
        {
            Runtime = seconds;
        }

        /// <summary>
        /// Accepts any readable XML file; its root's Version attribute is the loader's version.
        /// </summary>
        public int LoadV4(string loaderFile, string userName)
        {
            try
            {
                Version = (string)XDocument.Load(loaderFile).Root.Attribute("Version") ?? "";
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public string ReadFeatures(string catFile) => File.ReadAllText(catFile);

        public int LicenseAdd(string license, string serialNumber) => 0;
        public int LicenseErase(string serialNumber) => 1;
        public string get_LicenseEnum(string serialNumber) => "";
        public string get_LicenseInformation(string serialNumber) => "";
        public string get_LicenseLicenses(string serialNumber) => "";
        public string LicenseDevices => "";
        public string ClientLicenses => "";

        public int LogLevel { get; private set; }

        public int SetLogLevel(int level)
        {
            if (level < 0)
                return 0;
            LogLevel = level;
            return 1;
        }

        public void SetLogPath(string path)
        {
            logPath = path;
        }

        public void WriteLog(string device, string message)
        {
            File.AppendAllText(Path.Combine(logPath, "Loader.log"), device + ": " + message + Environment.NewLine);
        }

        public void WriteLogError(string device, string message)
        {
            WriteLog(device, "ERROR " + message);
        }

        public string Version { get; private set; } = "";
        public int SerialPorts => SerialPort.GetPortNames().Length;
        public string SerialPortsEx => string.Join(",", SerialPort.GetPortNames());
    }
}
