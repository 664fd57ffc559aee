// Stand-in for the host application's platform assembly (namespace CalAppPlatform), which cannot be had:
// only the members that CalWinCOM calls.
namespace CalAppPlatform
{
    public interface ILoaderPaths
    {
        string LoaderFilePath { get; }
    }

    public interface IMeterDeviceInfo
    {
        int MeterTypeID { get; }
        string Dll { get; }
    }

    public interface ISourceHardwareInit
    {
        int HadwareID { get; }
        bool EXE { get; }
        string Dll { get; }
        bool Socket { get; }
        string IP { get; }
        string Path { get; }
        bool COMM { get; }
        int CommPort { get; }
        bool Addressable { get; }
        int CommGroup { get; }
        int CommID { get; }
    }

    public interface IDisplayInitObject
    {
        int DisplayID { get; }
        int InstanceNumber { get; }
        bool Socket { get; }
        string IP { get; }
        bool COMM { get; }
        int CommPort { get; }
        bool Addressable { get; }
        int CommGroup { get; }
        int CommID { get; }
        bool EXE { get; }
        string Dll { get; }
    }

    /// <summary>
    /// The plain objects the host fills in and hands to the library.
    /// </summary>
    public class LoaderPaths : ILoaderPaths
    {
        public string LoaderFilePath { get; set; }
    }

    public class MeterDeviceInfo : IMeterDeviceInfo
    {
        public int MeterTypeID { get; set; }
        public string Dll { get; set; }
    }

    public class SourceHardwareInit : ISourceHardwareInit
    {
        public int HadwareID { get; set; }
        public bool EXE { get; set; }
        public string Dll { get; set; }
        public bool Socket { get; set; }
        public string IP { get; set; }
        public string Path { get; set; }
        public bool COMM { get; set; }
        public int CommPort { get; set; }
        public bool Addressable { get; set; }
        public int CommGroup { get; set; }
        public int CommID { get; set; }
    }

    public class DisplayInitObject : IDisplayInitObject
    {
        public int DisplayID { get; set; }
        public int InstanceNumber { get; set; }
        public bool Socket { get; set; }
        public string IP { get; set; }
        public bool COMM { get; set; }
        public int CommPort { get; set; }
        public bool Addressable { get; set; }
        public int CommGroup { get; set; }
        public int CommID { get; set; }
        public bool EXE { get; set; }
        public string Dll { get; set; }
    }
}
