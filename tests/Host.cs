using System;
using System.IO;
using CalAppPlatform;
using CalWinCOM;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalWinCOM.Tests
{
    /// <summary>
    /// Does the host's part: a loader file in a folder of its own, and a bootstrapper started on it.
    /// </summary>
    public class Host : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly WinCOM_Bootstrapper Bootstrapper;

        public Host(DateTime? reliableTime = null)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(InFolder("Loader.xml"), "<Loader Version=\"5.1\" />");
            Bootstrapper = new WinCOM_Bootstrapper(new LoaderPaths { LoaderFilePath = InFolder("Loader.xml") }, "tester", reliableTime);
        }

        public string InFolder(string name) => Path.Combine(Folder, name);
        public IHardwareFactorySource Factory => Bootstrapper.FactorySource;
        public ICalMeter Meter(int meterTypeID = 3, string dll = "meter.dll") => Factory.GetMeter(7, new MeterDeviceInfo { MeterTypeID = meterTypeID, Dll = dll });
        public ICalSource Source(int hardwareID = 2) => Factory.GetSource(new SourceHardwareInit { HadwareID = hardwareID, Socket = true, IP = "127.0.0.1" });

        /// <summary>
        /// What the action writes to standard error, where the platform logs and reports errors.
        /// </summary>
        public static string Errors(Action action)
        {
            TextWriter standardError = Console.Error;
            var errors = new StringWriter();
            Console.SetError(errors);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(standardError);
            }
            return errors.ToString();
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }
}
