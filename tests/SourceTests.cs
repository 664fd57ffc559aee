/*
 * Exercises sources and the UIRT remote. A Host hands out sources by hardware ID or by a
 * SourceHardwareInit, and the tests check socket, EXE and serial setup, pattern commands as read
 * by a paired meter, fullscreen and resync, controls and colour space, connect cancellation and
 * disposal. The static SourceClass.Connecting.LastPort and SourceClass.LastANSI record the last
 * port used and the last ANSI command sent, so they are read straight after the call under test.
 * The UIRT tests show that only one remote can be connected at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalAppPlatform;
using CALMANV5Lib;
using Xunit;

namespace CalWinCOM.Tests
{
    public class SourceTests : IDisposable
    {
        readonly Host host = new Host();
        public void Dispose() => host.Dispose();

        [Fact]
        public void ASocketSourceConnectsOverTheNetworkButIsNotLicensed()
        {
            using (ICalSource source = host.Source())
            {
                Assert.True(source.IsConnected);
                Assert.False(source.IsLicensed);
                Assert.True(source.IsSocket && source.IsAutomated);
                Assert.False(source.IsLocal || source.IsEXE || source.IsSerial);
                // The name joins the hardware ID with the IP, and the version is that ID
                // zero-padded to twelve digits. A socket source records port 0.
                Assert.Equal("Source 2 on 127.0.0.1", source.Name);
                Assert.Equal("000000000002", source.Version);
                Assert.Equal(2, source.SourceID);
                Assert.Equal(0, SourceClass.Connecting.LastPort);
            }
        }

        [Fact]
        public void AnExeLoadsItsDllAndAnAddressableSerialSourcePacksGroupAndIDAboveThePort()
        {
            using (ICalSource exe = host.Factory.GetSource(new SourceHardwareInit { HadwareID = 4, EXE = true, Dll = "patterns.exe", Socket = true, IP = "127.0.0.1" }))
            {
                Assert.True(exe.IsEXE && exe.IsLocal);
            }
            using (ICalSource serial = host.Factory.GetSource(new SourceHardwareInit { HadwareID = 5, Path = "generator", COMM = true, CommPort = 3, Addressable = true, CommGroup = 1, CommID = 2 }))
            {
                // The port 3 sits in the low 16 bits, the ID 2 in the next byte and the group 1 in
                // the top byte, giving 0x01020003.
                Assert.Equal(0x01020003, SourceClass.Connecting.LastPort);
                Assert.True(serial.IsSerial);
                Assert.Equal("Source 5 on generator", serial.Name);
            }
        }

        [Fact]
        public void PatternsShowOnTheScreenTheMeterReads()
        {
            using (ICalSource source = host.Source())
            using (ICalMeter meter = host.Meter())
            {
                Assert.True(source.CommandV4("Red", 50, true));
                Assert.True(source.IsPercent);
                Assert.Equal(10, source.Bits);
                meter.ReadXYZ(100);
                // Red at 50 percent with a 2.2 gamma reads Y = 21.26 × 0.5^2.2.
                Assert.Equal(21.26 * Math.Pow(0.5, 2.2), meter.Y, 6);

                Assert.True(source.ANSI_Command(4, 3, true));
                // The recorded text shows the arguments are taken as columns (4), then rows (3),
                // then the inverse flag.
                Assert.Equal("ANSI rows 3 cols 4 inverse 1", SourceClass.LastANSI);
                meter.ReadXYZ(100);
                Assert.Equal(100, meter.Y, 6);

                Assert.True(source.CommandRGB(0, 0, 1023, true, 10));
                Assert.True(source.IsRGB);
                meter.ReadXYZ(100);
                // With 10 bits, 1023 is full scale, so full blue reads the sRGB blue Y of 7.22.
                Assert.Equal(7.22, meter.Y, 6);

                // An unknown pattern name fails and leaves its reason in Message.
                Assert.False(source.CommandV4("Plaid", 50, false));
                Assert.True(source.IsMessage);
                Assert.Equal("unknown command Plaid", source.Message);
            }
        }

        [Fact]
        public void FullscreenFollowsOnlyASuccessfulCallAndSourceTypeIsReadOnce()
        {
            using (ICalSource source = host.Source())
            using (ICalSource uncreated = host.Source(-1))
            {
                source.SetDelay(0.5);
                source.SetRange(true);
                source.EnableFullScreen(true);
                Assert.True(source.IsFullscreen);
                uncreated.EnableFullScreen(true);
                Assert.False(uncreated.IsFullscreen);
                Assert.True(source.ReSync());
                Assert.False(uncreated.ReSync());

                Assert.False(source.IsDVD);
                // SetDVDPlayer succeeds, yet IsDVD stays false while IsIR stays true, so the type
                // flags keep the values they had before the call.
                Assert.True(source.SetDVDPlayer(3));
                Assert.False(source.IsDVD);
                Assert.True(source.IsIR);
            }
        }

        [Fact]
        public void ControlsAndTheColourSpaceReadBack()
        {
            using (ICalSource source = host.Source())
            {
                Assert.True(source.SetControl("Brightness", 40));
                Assert.True(source.SetControlValue("Contrast", 60));
                Assert.True(source.SetControlString("Mode", "Movie", true));
                Assert.True(source.SetColorspace("\u0001\u0002", "BT.2020"));
                // An empty control name is rejected.
                Assert.False(source.SetControl("", 1));

                Assert.Equal(40, source.GetControlValue("Brightness"));
                Assert.Equal(60, source.GetControlValue("Contrast"));
                Assert.Equal("Movie", source.GetControlString("Mode"));
                Assert.Equal("BT.2020", source.GetControlString("Colorspace"));
                // The list gives control names in the order they were first set, with the colour
                // space stored as the "Colorspace" control.
                Assert.Equal("Brightness,Contrast,Mode,Colorspace", source.GetControlList(""));
            }
        }

        [Fact]
        public void CancelSourceConnectFailsTheConnectInProgress()
        {
            Task<ICalSource> connecting = Task.Run(() => host.Source());
            while (!connecting.IsCompleted)
            {
                // The cancel is repeated every 5 ms so that it reaches the connect while it is
                // still running.
                host.Factory.CancelSourceConnect();
                Thread.Sleep(5);
            }
            using (ICalSource source = connecting.Result)
                Assert.False(source.IsConnected);
        }

        [Fact]
        public void AFailedReleaseIsLoggedWithTheHardwareIDAndASecondDisposeIsHarmless()
        {
            ICalSource source = host.Source(-1);
            // Releasing the uncreated source reports its hardware ID. The second Dispose yields no
            // error text.
            Assert.Contains("Could not release source ID: -1", Host.Errors(source.Dispose));
            Assert.Equal("", Host.Errors(source.Dispose));
        }
    }

    public class UIRTTests
    {
        [Fact]
        public void TheRemoteLearnsTheCodeItSent()
        {
            using (var host = new Host())
            using (ICalUIRT remote = host.Factory.GetUIRT())
            {
                Assert.True(remote.Connected);
                // Learn fails until a code has been sent. After SendPronto it returns that same
                // Pronto string, at 100 percent and strength 4.
                Assert.False(remote.Learn());
                remote.SendPronto("0000 006D 0022 0002");
                Assert.True(remote.Learn());
                Assert.Equal(100, remote.LearnPercent);
                Assert.Equal(4, remote.LearnSignalStrength);
                Assert.Equal("0000 006D 0022 0002", remote.LearnPronto);
            }
        }

        [Fact]
        public void ConnectedTellsWhetherCreateSucceededAndDisposeFreesTheDevice()
        {
            using (var host = new Host())
            {
                // While the first remote is held, a second one does not connect. Once the first is
                // disposed, twice with no error, a third one connects.
                ICalUIRT first = host.Factory.GetUIRT();
                using (ICalUIRT second = host.Factory.GetUIRT())
                    Assert.False(second.Connected);
                first.Dispose();
                first.Dispose();
                using (ICalUIRT third = host.Factory.GetUIRT())
                    Assert.True(third.Connected);
            }
        }
    }
}
