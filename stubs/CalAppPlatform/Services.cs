// Stand-in for the host application's platform assembly (namespace CalAppPlatform), which cannot be had:
// only the members that CalWinCOM calls.
using System;

namespace CalAppPlatform
{
    public interface ICalLoader
    {
        string LoaderXMLPath { get; }
        string UserName { get; }
        string LicenseCachePath { get; set; }
        string Version { get; }
        string ReadCatFileXML(string catFilePath);
    }

    public interface ICalLogWriter
    {
        int LogLevel { get; set; }
        void WriteLog(string device, string message);
        void WriteLogError(string device, string message);
        void SetLogPath(string path);
    }

    public interface ICalLicensing
    {
        event EventHandler LicenseChange;
        bool LicenseAdd(string license, string serialNumber);
        string LicenseEnum(string serialNumber);
        void LicenseErase(string serialNumber);
        string LicenseInformation(string serialNumber);
        string LicenseLicenses(string serialNumber);
        string LicenseDevices { get; }
        string LicensedClientList { get; }
    }

    public interface ICalQuerySerialPorts
    {
        int SerialPorts { get; }
        string SerialPortsEx { get; }
    }

    public interface IHardwareFactorySource
    {
        ICalMeter GetMeter(int meterSerial, IMeterDeviceInfo deviceInfo);
        ICalSource GetSource(ISourceHardwareInit sourceInit);
        ICalDisplay GetDisplay(IDisplayInitObject displayInit);
        ICalUIRT GetUIRT();
        void CancelMeterConnect();
        void CancelSourceConnect();
        void CancelDisplayConnect();
        string InventoryMetersUSB();
        string InventoryMeterSerial(int manufacturerMask, int portNumber);
    }
}
