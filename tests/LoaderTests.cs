/*
 * Checks the services that WinCOM_Bootstrapper hands to the host: a single CalLoaderCOM serves as
 * loader, log writer, serial port query and licensing, and the factory connects a meter. Further
 * tests cover how a reliable time reaches the loader, how a missing or unreadable loader file
 * makes the bootstrapper throw, reading a cat file, the log level and log output, the serial port
 * listing, and licence calls. Each test builds its own Host, which writes a Loader.xml with
 * version 5.1 into a fresh temporary folder and deletes that folder when disposed.
 */
using System;
using System.IO;
using System.IO.Ports;
using CalAppPlatform;
using CALMANV5Lib;
using Xunit;

namespace CalWinCOM.Tests
{
    public class LoaderTests
    {
        [Fact]
        public void BootstrapperHandsOnOneLoaderAsAllFourServicesAndItsFactoryMakesAMeter()
        {
            using (var host = new Host())
            {
                var services = host.Bootstrapper;
                Assert.IsType<CalLoaderCOM>(services.Loader);
                Assert.Same(services.Loader, services.LogWriter);
                Assert.Same(services.Loader, services.QuerySerialPorts);
                Assert.Same(services.Loader, services.Licensing);
                // The 5.1 comes from the Version attribute that Host writes into Loader.xml.
                Assert.Equal("5.1", services.Loader.Version);
                using (ICalMeter meter = host.Factory.GetMeter(7, new MeterDeviceInfo { MeterTypeID = 3, Dll = "meter.dll" }))
                    Assert.True(meter.IsConnected);
            }
        }

        [Fact]
        public void ReliableTimeReachesTheLoaderAsWholeSecondsSince2000AndEarlierTimesAsZero()
        {
            // 2000-01-02 00:00:01.5 lies 86400 + 1 seconds after the start of 2000; the half
            // second is dropped, which gives 86401. LoaderClass.Runtime is read through the type
            // straight after each Host is built.
            using (new Host(new DateTime(2000, 1, 2, 0, 0, 1, 500)))
                Assert.Equal(86401u, LoaderClass.Runtime);
            // A time before 2000 gives 0.
            using (new Host(new DateTime(1999, 12, 31)))
                Assert.Equal(0u, LoaderClass.Runtime);
        }

        [Fact]
        public void AMissingLoaderFileIsNamedAndARefusedOneGivesTheNativeResult()
        {
            using (var host = new Host())
            {
                string missing = host.InFolder("Missing.xml");
                // The file is missing from a folder that does exist, yet a
                // DirectoryNotFoundException is expected, with the full path in its message.
                var notFound = Assert.Throws<DirectoryNotFoundException>(() => new WinCOM_Bootstrapper(new LoaderPaths { LoaderFilePath = missing }, "tester", null));
                Assert.Contains(missing, notFound.Message);

                File.WriteAllText(host.InFolder("Broken.xml"), "not xml");
                // The loader refuses a file that is not XML, and the ArgumentException carries the
                // native last error, here 0.
                var refused = Assert.Throws<ArgumentException>(() => new WinCOM_Bootstrapper(new LoaderPaths { LoaderFilePath = host.InFolder("Broken.xml") }, "tester", null));
                Assert.Contains("last error: 0", refused.Message);
            }
        }

        [Fact]
        public void ReadCatFileXMLReturnsWhatTheLoaderReadsFromTheFile()
        {
            using (var host = new Host())
            {
                File.WriteAllText(host.InFolder("Features.cat"), "<Features><Meter /></Features>");
                // The text is expected back unchanged from the file.
                Assert.Equal("<Features><Meter /></Features>", host.Bootstrapper.Loader.ReadCatFileXML(host.InFolder("Features.cat")));
            }
        }

        [Fact]
        public void LogWriterKeepsItsLevelRefusesABadOneAndWritesToTheLogFolder()
        {
            using (var host = new Host())
            {
                ICalLogWriter log = host.Bootstrapper.LogWriter;
                log.LogLevel = 3;
                // Assert.Throws requires exactly System.Exception and not a subclass; the refused
                // level leaves 3 in place.
                Assert.Throws<Exception>(() => log.LogLevel = -1);
                Assert.Equal(3, log.LogLevel);

                // After SetLogPath the writer writes Loader.log in that folder; ordinary lines
                // read "device: message" and error lines put ERROR before the message.
                // ReadAllLines reads the whole file, so no other lines may be there.
                log.SetLogPath(host.Folder);
                log.WriteLog("Meter", "reading taken");
                log.WriteLogError("Source", "no signal");
                Assert.Equal(new[] { "Meter: reading taken", "Source: ERROR no signal" }, File.ReadAllLines(host.InFolder("Loader.log")));
            }
        }

        [Fact]
        public void SerialPortsAreThisMachines()
        {
            using (var host = new Host())
            {
                // The count and the comma-joined names must match what System.IO.Ports reports on
                // the machine running the test, in the same order; on a machine without serial
                // ports they are 0 and an empty string.
                string[] ports = SerialPort.GetPortNames();
                Assert.Equal(ports.Length, host.Bootstrapper.QuerySerialPorts.SerialPorts);
                Assert.Equal(string.Join(",", ports), host.Bootstrapper.QuerySerialPorts.SerialPortsEx);
            }
        }

        [Fact]
        public void EveryLicenceIsRefusedAndOnlyAnEraseRaisesLicenseChange()
        {
            using (var host = new Host())
            {
                ICalLicensing licensing = host.Bootstrapper.Licensing;
                int changes = 0;
                // Counts LicenseChange events: the refused add raises none, and the erase raises
                // one.
                licensing.LicenseChange += (sender, e) => changes++;

                Assert.False(licensing.LicenseAdd("ABCD-1234", "SN1"));
                Assert.Equal(0, changes);
                // With no licence added, each query answers with an empty string.
                Assert.Equal("", licensing.LicenseEnum("SN1"));
                Assert.Equal("", licensing.LicenseInformation("SN1"));
                Assert.Equal("", licensing.LicenseLicenses("SN1"));
                Assert.Equal("", licensing.LicenseDevices);
                Assert.Equal("", licensing.LicensedClientList);

                licensing.LicenseErase("SN1");
                Assert.Equal(1, changes);
            }
        }
    }
}
