/*
 * Exercises the meter side of the platform through ICalMeter objects made by a Host. Each test
 * opens meters and sources with using blocks, then checks connection state, identity strings,
 * readings, black init, sync, modes, calibration tables, settings, connect cancellation and
 * disposal. Several tests pair a source with a meter, so whatever the source is commanded to show
 * decides what the meter reads next. That means the command must come before the read.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalAppPlatform;
using Xunit;

namespace CalWinCOM.Tests
{
    public class MeterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own Host,
        /// and Dispose releases it when the test ends.
        /// </summary>
        readonly Host host = new Host();
        public void Dispose() => host.Dispose();

        [Fact]
        public void AStartedMeterIsConnectedButNotLicensedAndNamesItself()
        {
            // The default meter connects but is unlicensed. Its name, serial and version strings
            // are built from the meter type 3, serial 7 and driver "meter.dll".
            using (ICalMeter meter = host.Meter())
            {
                Assert.True(meter.IsConnected);
                Assert.False(meter.IsLicensed);
                Assert.Equal("Meter 3 (meter.dll)", meter.Name);
                Assert.Equal("7", meter.SerialNumber);
                Assert.Equal("meter.dll-7", meter.DeviceSerialNumber);
                Assert.Equal("meter.dll", meter.Version);
                Assert.Equal("type 3", meter.Version2);
                Assert.Equal("sound 1", meter.Version3);
            }
        }

        [Fact]
        public void AFailedCreateOrLoadLeavesTheMeterDisconnected()
        {
            // A meter type of -1 makes create fail, and an empty driver name makes load fail.
            // Either failure leaves the meter disconnected, and reads on it return false instead
            // of throwing.
            using (ICalMeter noType = host.Meter(meterTypeID: -1))
            using (ICalMeter noDriver = host.Meter(dll: ""))
            {
                Assert.False(noType.IsConnected);
                Assert.False(noDriver.IsConnected);
                Assert.False(noDriver.ReadXYZ(100));
            }
        }

        [Fact]
        public void ReadingsFollowThePatternTheSourceShows()
        {
            using (ICalSource source = host.Source())
            using (ICalMeter meter = host.Meter())
            {
                // Full white (255, 255, 255) reads as the D65 white point, X 95.05, Y 100, Z
                // 108.9, rounded to two places.
                Assert.True(source.CommandRGB(255, 255, 255, false, 10));
                Assert.True(meter.ReadXYZ(100));
                Assert.Equal(new[] { 95.05, 100, 108.9 }, new[] { Math.Round(meter.X, 2), Math.Round(meter.Y, 2), Math.Round(meter.Z, 2) });
                // With the screen unchanged, a trigger given the current Y returns false.
                Assert.False(meter.TriggerXYZ(100, 1, meter.Y));

                Assert.True(source.CommandRGB(255, 0, 0, false, 10));
                // After switching to pure red, a trigger with level 100 succeeds and reads the
                // sRGB red primary, Y 21.26. YMin and YMax then span from red's 21.26 up to the
                // earlier white's 100.
                Assert.True(meter.TriggerXYZ(100, 1, 100));
                Assert.Equal(new[] { 41.24, 21.26, 1.93 }, new[] { Math.Round(meter.X, 2), Math.Round(meter.Y, 2), Math.Round(meter.Z, 2) });
                Assert.Equal(21.26, Math.Round(meter.YMin, 2));
                Assert.Equal(100, Math.Round(meter.YMax, 2));
                Assert.True(meter.IR1 > meter.IR2 && meter.IR2 > 0);

                Assert.True(meter.ReadSpectrum(100));
                // The 81 samples start at 380 nm in 5 nm steps, reaching 380 + 80 × 5 = 780 nm.
                // The wavelength 610 maps to index (610 − 380) / 5 = 46, where red reads 1. The
                // wavelength 450 maps to index 14, where it reads 0.
                Assert.Equal(81, meter.SpectrumSamples);
                Assert.Equal(380, meter.SpectrumBase);
                Assert.Equal(5, meter.SpectrumIncrement);
                Assert.Equal(1, meter.GetSpectrumIntensity((610 - 380) / 5), 6);
                Assert.Equal(0, meter.GetSpectrumIntensity((450 - 380) / 5), 6);
            }
        }

        [Fact]
        public void BlackInitIsRequiredUntilDone()
        {
            using (ICalMeter meter = host.Meter())
            {
                // A new meter needs black init and is not calibrated until DoInit succeeds.
                Assert.True(meter.RequiresInit);
                Assert.False(meter.IsCalibrated);
                Assert.Equal("Black init required", meter.InitMessage);

                Assert.True(meter.DoInit(true));
                Assert.False(meter.RequiresInit);
                Assert.True(meter.IsCalibrated);
                Assert.Equal(3600, meter.BlackInitInteval);
                // The range 3590 to 3600 allows a few seconds to pass between DoInit and the read
                // of the countdown from the 3600 s interval.
                Assert.InRange(meter.RemainingBlackInit, 3590, 3600);
                Assert.StartsWith("Black init done", meter.InitMessage);
            }
        }

        [Fact]
        public void SyncTakesTheScreensRateUnlessTheUserSetOne()
        {
            using (ICalMeter meter = host.Meter())
            {
                Assert.True(meter.CanSync);
                Assert.False(meter.IsSynced);
                // DoSync(true) takes the screen's 60 Hz, and this is not a user sync.
                Assert.True(meter.DoSync(true));
                Assert.True(meter.IsSynced);
                Assert.False(meter.IsUserSync);
                Assert.Equal(60, meter.RefreshRate);

                // Setting RefreshRate to 50 before DoSync(false) makes the sync a user sync at 50
                // Hz.
                meter.RefreshRate = 50;
                Assert.True(meter.DoSync(false));
                Assert.True(meter.IsUserSync);
                Assert.Equal("Synced to 50 Hz", meter.SyncMessage);

                meter.MeterSyncMode = (MeterSyncModes)2;
                Assert.Equal((MeterSyncModes)2, meter.MeterSyncMode);
            }
        }

        [Fact]
        public void ModesCalibrationTablesAndTheMatrixShapeTheReadings()
        {
            using (ICalSource source = host.Source())
            using (ICalMeter meter = host.Meter())
            {
                Assert.True(meter.SetMeterMode(1));
                Assert.True(meter.IsCRT);
                Assert.Equal("Projector", meter.GetModeName(2));
                // Mode 9 does not exist yet, so selecting it fails. Once a calibration table is
                // stored under 9 with the name "Panel", it can be selected.
                Assert.False(meter.SetMeterMode(9));

                double[] xyz = { 1, 2, 3 };
                Assert.True(meter.UpdateCalibrationTableXYZ(xyz, xyz, xyz, xyz, xyz, xyz, xyz, xyz, 9, "Panel"));
                Assert.Equal("Panel", meter.GetModeName(9));
                Assert.True(meter.SetMeterMode(9));
                // A null in one of the eight tables makes the IR update fail.
                Assert.False(meter.UpdateCalibrationTableXYZIR(xyz, xyz, xyz, null, xyz, xyz, xyz, xyz, 10, "Broken"));

                source.CommandRGB(0, 0, 255, false, 10);
                // Blue reads X 18.05, Y 7.22, Z 95.05. The matrix rows {0,0,1}, {0,2,0} and
                // {1,0,0} give X = Z = 95.05, Y = 2 × 7.22 = 14.44 and Z = X = 18.05.
                meter.SetMatrix(new double[] { 0, 0, 1 }, new double[] { 0, 2, 0 }, new double[] { 1, 0, 0 }, 0);
                meter.ReadXYZ(100);
                Assert.Equal(new[] { 95.05, 14.44, 18.05 }, new[] { Math.Round(meter.X, 2), Math.Round(meter.Y, 2), Math.Round(meter.Z, 2) });
            }
        }

        [Fact]
        public void SettingsReachTheMeterAndReadBack()
        {
            using (ICalMeter meter = host.Meter())
            {
                meter.LowLightHandlerEnabled = true;
                meter.LowLightExposureMode = 2.5;
                meter.LowLightTriggerLevel = 0.1;
                meter.StandardExposure = 0.5;
                meter.Unit = (MeterInternalLumaUnits)1;
                meter.IsPointerOn = true;
                meter.UseStatusLight = true;
                // The button is unpressed until ButtonAction is set, and afterwards it reads as
                // pressed.
                Assert.False(meter.IsButtonPressed);
                meter.ButtonAction = 4;

                Assert.True(meter.LowLightHandlerEnabled);
                Assert.Equal(new[] { 2.5, 0.1, 0.5 }, new[] { meter.LowLightExposureMode, meter.LowLightTriggerLevel, meter.StandardExposure });
                Assert.Equal((MeterInternalLumaUnits)1, meter.Unit);
                Assert.True(meter.IsPointerOn && meter.HasPointer);
                Assert.True(meter.UseStatusLight && meter.HasStatusLights);
                Assert.Equal(4, meter.ButtonAction);
                Assert.True(meter.IsButtonPressed && meter.HasButton);
                // With the unit set back to 1 after SetMeterMode is not called, none of the
                // display-type flags are set.
                Assert.False(meter.IsProjector || meter.IsScreen || meter.IsCRT);
            }
        }

        [Fact]
        public void CancelMeterConnectFailsTheConnectInProgress()
        {
            // Cancel is sent every 5 ms until the background connect finishes, so at least one
            // cancel lands while it is in progress. The fresh connect afterwards shows that the
            // cancel does not stay in effect.
            Task<ICalMeter> connecting = Task.Run(() => host.Meter());
            while (!connecting.IsCompleted)
            {
                host.Factory.CancelMeterConnect();
                Thread.Sleep(5);
            }
            using (ICalMeter meter = connecting.Result)
                Assert.False(meter.IsConnected);
            using (ICalMeter meter = host.Meter())
                Assert.True(meter.IsConnected);
        }

        [Fact]
        public void DisposeReleasesTheNativeMeterOnce()
        {
            ICalMeter meter = host.Meter();
            meter.Dispose();
            meter.Dispose();
            // A second Dispose must not throw. After disposal, reading Name throws
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => meter.Name);
        }
    }
}
