/*
 * Runs the library end to end from the command line. It starts the bootstrapper on a loader file
 * and prints the loader version and serial ports. Its factory then opens a source and a meter, and
 * each of four colours is shown and then measured. Last, it opens a display and prints its name
 * and licence state.
 */
using System;
using System.IO;
using CalAppPlatform;
using CalWinCOM;

namespace Example
{
    /// <summary>
    /// Does the host's part: starts the library on a loader file and uses the services it hands on.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // With no argument, the loader file defaults to Loader.xml in the executable's own
            // directory.
            string loaderFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Loader.xml");
            var platform = new WinCOM_Bootstrapper(new LoaderPaths { LoaderFilePath = loaderFile }, Environment.UserName, DateTime.Now);
            Console.WriteLine("Loader version: " + platform.Loader.Version);
            Console.WriteLine("Serial ports: " + platform.QuerySerialPorts.SerialPorts + " (" + platform.QuerySerialPorts.SerialPortsEx + ")");

            IHardwareFactorySource factory = platform.FactorySource;
            // The nested using blocks dispose the meter and then the source before the display is
            // opened.
            using (ICalSource source = factory.GetSource(new SourceHardwareInit { HadwareID = 1, Socket = true, IP = "127.0.0.1" }))
            using (ICalMeter meter = factory.GetMeter(1, new MeterDeviceInfo { MeterTypeID = 1, Dll = "meter.dll" }))
            {
                Console.WriteLine("Source: " + source.Name + ", meter: " + meter.Name);
                foreach (string colour in new[] { "White", "Red", "Green", "Blue" })
                {
                    source.CommandV4(colour, 100, false);
                    meter.ReadXYZ(0);
                    // The -6 alignment left-pads each colour name to six characters so the X, Y
                    // and Z columns line up.
                    Console.WriteLine($"{colour,-6} X {meter.X:F2}  Y {meter.Y:F2}  Z {meter.Z:F2}");
                }
            }

            using (ICalDisplay display = factory.GetDisplay(new DisplayInitObject { DisplayID = 1, Socket = true, IP = "127.0.0.1" }))
                Console.WriteLine("Display: " + display.Name + ", licensed: " + display.IsLicensed);
        }
    }
}
