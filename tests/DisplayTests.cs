/*
 * Drives displays made by the bootstrapper's hardware factory through ICalDisplay and checks what
 * they report: connect and licence results, the startup value each transport leads to, control
 * ranges, 1D and 3D LUT points, colour management, held updates, saved configurations, cancelling
 * and disposal. Each test has its own Host, whose temporary folder holds the files that saves
 * write and loads read. The Display and Serial helpers build a socket display and an addressable
 * serial display from fixed init objects. Reported errors are checked by capturing standard error
 * with Host.Errors. Host.cs turns off test parallelisation for the assembly, which these tests
 * rely on because Console.SetError swaps standard error for the whole process and
 * DisplayClass.Connecting.LastPort is read through the type rather than through a display.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalAppPlatform;
using CALMANV5Lib;
using Xunit;

namespace CalWinCOM.Tests
{
    public class DisplayTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new DisplayTests for each test, so every test gets a fresh Host and
        /// folder, and Dispose deletes that folder afterwards.
        /// </summary>
        readonly Host host = new Host();
        public void Dispose() => host.Dispose();

        /// <summary>
        /// Socket display with instance number 2; the ip parameter lets a test pass text that is
        /// not an address, which makes the load fail.
        /// </summary>
        ICalDisplay Display(string ip = "127.0.0.1") => host.Factory.GetDisplay(new DisplayInitObject { DisplayID = 1, InstanceNumber = 2, Socket = true, IP = ip });
        /// <summary>
        /// Addressable serial display on port 3, group 2, id 5, with no socket; other tests set it
        /// beside the socket display because fast update and committing differ between them.
        /// </summary>
        ICalDisplay Serial() => host.Factory.GetDisplay(new DisplayInitObject { DisplayID = 1, COMM = true, CommPort = 3, Addressable = true, CommGroup = 2, CommID = 5 });

        [Fact]
        public void ADisplayConnectsButItsLicenceAndClientLicenceAreRefusedAndReported()
        {
            // Assigned inside the lambda so that the display is built while standard error is
            // captured; the error 5 report comes from the connect itself, and IsConnected is still
            // expected to be true.
            ICalDisplay display = null;
            Assert.Contains("CalDisplayCOM: device error 5", Host.Errors(() => display = Display()));
            using (display)
            {
                Assert.True(display.IsConnected);
                Assert.False(display.IsLicensed);
                Assert.Equal(2, display.InstanceNumber);
                Assert.Equal("Display 1 at 127.0.0.1", display.Name);
                // For the socket transport the startup value is expected to be 0.
                Assert.Equal(0, DisplayClass.Connecting.LastPort);
                // LicenseClient is refused as well, and it reports the same error again.
                Assert.Contains("CalDisplayCOM: device error 5", Host.Errors(() => Assert.False(display.LicenseClient())));
            }
        }

        [Fact]
        public void TheTransportDecidesWhatStartupIsSent()
        {
            // Each using disposes its display before the next connect, and each assertion reads
            // LastPort straight after its own GetDisplay; the serial init is expected to give this
            // non-zero value.
            using (Serial())
                Assert.Equal(33882115, DisplayClass.Connecting.LastPort);
            // With Socket and COMM both set, the socket wins and 0 is expected, as for a plain
            // socket display.
            using (host.Factory.GetDisplay(new DisplayInitObject { DisplayID = 1, Socket = true, IP = "127.0.0.1", COMM = true, CommPort = 3 }))
                Assert.Equal(0, DisplayClass.Connecting.LastPort);
            // With EXE set and COMM false, the Dll text is expected to be parsed as the number
            // sent, here 12.
            using (host.Factory.GetDisplay(new DisplayInitObject { DisplayID = 1, COMM = false, EXE = true, Dll = "12" }))
                Assert.Equal(12, DisplayClass.Connecting.LastPort);
            // A Dll that is not a number is expected to come out of GetDisplay as a
            // FormatException instead of being reported and leaving the display disconnected.
            Assert.Throws<FormatException>(() => host.Factory.GetDisplay(new DisplayInitObject { DisplayID = 1, EXE = true, Dll = "display.exe" }));
        }

        [Fact]
        public void AFailedLoadIsReportedAndLeavesTheDisplayDisconnected()
        {
            ICalDisplay display = null;
            // Host.Errors runs before display.LastErrorStr is read, because C# evaluates operands
            // from left to right, so display is already assigned; the phrase may appear either in
            // the captured output or in the last error text.
            Assert.Contains("not an IP address", Host.Errors(() => display = Display("not-an-ip")) + display.LastErrorStr);
            using (display)
            {
                Assert.False(display.IsConnected);
                Assert.False(display.RequiresActivation);
                // A failed load still keeps the instance number from the init object, and it
                // records Bench.BadArgument as the last error.
                Assert.Equal(2, display.InstanceNumber);
                Assert.Equal(Bench.BadArgument, display.LastError);
            }
        }

        [Fact]
        public void DeviceStateReadsBackAndUnparsableTypesFallBack()
        {
            using (ICalDisplay display = Display())
            using (ICalDisplay serial = Serial())
            {
                display.IsVideoRange = true;
                display.CalibrationMode = true;
                // MemoryID is set to 3 and then to 1: the current memory is the last one set,
                // while GetActiveMemories lists both as "1,3".
                display.MemoryID = 3;
                display.MemoryID = 1;
                Assert.True(display.IsVideoRange && display.CalibrationMode && display.IsCalibrationModeDevice);
                Assert.Equal(1, display.MemoryID);
                Assert.Equal("1,3", display.GetActiveMemories);
                // Fast update is expected to be off for the socket display and on for the serial
                // one.
                Assert.False(display.IsFastUpdate);
                Assert.True(serial.IsFastUpdate);
                Assert.Equal("connected on port 0", display.Status1);
                Assert.Equal("D1-0", display.SerialNumber);
                // The licence refused at connect is still the last error text.
                Assert.Equal("licence refused", display.LastErrorStr);

                // Before any control string is set, RGB and Gamut read as the first member of
                // their enums.
                Assert.Equal(Grayscale_ControlType.SDR_537, display.RGB);
                Assert.Equal(CMS_ControlPoints.SMPTE, display.Gamut);
                // The numeric strings are expected to become the enum values 4 and 6, which
                // neither enum names as members; Luminance keeps the text it was given.
                display.SetControlString("RGB", "4", true);
                display.SetControlString("Gamut", "6", true);
                display.SetControlString("Luminance", "120", true);
                Assert.Equal((Grayscale_ControlType)4, display.RGB);
                Assert.Equal((CMS_ControlPoints)6, display.Gamut);
                Assert.Equal("120", display.Luminance);
            }
        }

        [Fact]
        public void OneDLutAcceptsAllButMinusOneAndUnityGrayscaleFillsTheActivePoints()
        {
            using (ICalDisplay display = Display())
            {
                // Before any channels are set, the active point list holds a single empty string.
                Assert.Equal(new[] { "" }, display.ActiveDataPoints);
                // Three channels give the mask "111"; in "101" the characters at 0 and 2 are 1, so
                // the active points become "0" and "2".
                display.SetChannels(3);
                Assert.Equal("111", display.GrayscaleBitmask);
                display.GrayscaleBitmask = "101";
                Assert.Equal(new[] { "0", "2" }, display.ActiveDataPoints);

                // The single-channel setters at point 1 and SetRGB at point 0 must report nothing,
                // whichever commit flag they get.
                string errors = Host.Errors(() =>
                {
                    display.SetRed(1, 40, true);
                    display.SetGreen(1, 41, false);
                    display.SetBlue(1, 42, true);
                    display.SetGamma(1, 43, false);
                    display.SetRGB(0, 1, 2, 3, false);
                });
                Assert.Equal("", errors);
                Assert.Equal(new double[] { 40, 41, 42, 43, 1, 2, 3 }, new[] { display.GetRed(1), display.GetGreen(1), display.GetBlue(1), display.GetGamma(1), display.GetRed(0), display.GetGreen(0), display.GetBlue(0) });
                // Index -1 is reported; a mask holding a character other than 0 or 1 is reported
                // too, and the old mask "101" is kept.
                Assert.NotEqual("", Host.Errors(() => display.SetRed(-1, 40, true)));
                Assert.NotEqual("", Host.Errors(() => display.GrayscaleBitmask = "12"));
                Assert.Equal("101", display.GrayscaleBitmask);

                // UnityGrayscale is expected to set active point 2 to 100 on each channel, with
                // 120, the last argument, as its gamma.
                Assert.True(display.UnityGrayscale(0, 2.2, 0.64, 0.33, 0.3, 0.6, 0.15, 0.06, 0.3127, 0.329, 120));
                Assert.Equal(new double[] { 100, 100, 100, 120 }, new[] { display.GetRed(2), display.GetGreen(2), display.GetBlue(2), display.GetGamma(2) });
                // Grayscale measurements are stored as the text given and read back through
                // GetControlString.
                display.SetGrayscaleMeasurements("0,0.1;100,120");
                Assert.Equal("0,0.1;100,120", display.GetControlString("GrayscaleMeasurements"));
            }
        }

        [Fact]
        public void ThreeDLutPointsSaveAndLoadIntoAnotherDisplay()
        {
            using (ICalDisplay display = Display())
            using (ICalDisplay other = Display())
            {
                // Writing the cube before its bit depth and points are set fails and is reported.
                Assert.False(Host.Errors(() => Assert.False(display.WriteThreeDLut())) == "");
                display.SetThreeDBitDepth(10);
                // In "10111" the 1s sit at 0, 2, 3 and 4, and these become the active cube points
                // after SetLUTThreeD(0).
                display.SetThreeDPoints("10111");
                display.SetLUTThreeD(0);
                Assert.Equal(new[] { "0", "2", "3", "4" }, display.ActiveCubeDataPoints);
                Assert.True(display.SetThreeDLutPoint(1, 2, 4, 0.1, 0.2, 0.3));
                // A point at index 5 is refused and returns false.
                Assert.False(display.SetThreeDLutPoint(5, 0, 0, 1, 1, 1));
                Assert.True(display.WriteThreeDLut());
                Assert.True(display.SetEnableIdentityGrayscale3DL(true));
                // A bit depth of 17 is reported as an error.
                Assert.NotEqual("", Host.Errors(() => display.SetThreeDBitDepth(17)));

                // cube.txt is written into the host folder and the second display loads it, so the
                // point at (1, 2, 4) reads back 0.1, 0.2 and 0.3 there.
                Assert.True(display.SaveThreeDLut(host.Folder, "cube.txt", 0));
                Assert.True(other.LoadThreeDLut(host.Folder, "cube.txt", 0));
                Assert.Equal(new[] { 0.1, 0.2, 0.3 }, new[] { other.GetThreeDLutPointRed(1, 2, 4), other.GetThreeDLutPointGreen(1, 2, 4), other.GetThreeDLutPointBlue(1, 2, 4) });
                // A missing file fails the load, and a folder that does not exist fails the save.
                Assert.False(other.LoadThreeDLut(host.Folder, "missing.txt", 0));
                Assert.False(other.SaveThreeDLut(host.InFolder("missing"), "cube.txt", 0));
            }
        }

        [Fact]
        public void ColourManagementTakesZeroAsSuccessForEveryColour()
        {
            using (ICalDisplay display = Display())
            {
                // Names are built as "Set" + colour + part and colour + part; a name that
                // ICalDisplay lacks makes GetMethod or GetProperty return null, and the test then
                // fails with a NullReferenceException. Seven colours times three parts give 21
                // setter checks, plus the 7 RGB setters.
                Type type = typeof(ICalDisplay);
                foreach (string colour in new[] { "Red", "Green", "Blue", "Cyan", "Magenta", "Yellow", "White" })
                {
                    foreach (string part in new[] { "Luminance", "Hue", "Saturation" })
                    {
                        // Each setter must return true, and the matching property must read 12.5
                        // back as a boxed double.
                        Assert.True((bool)type.GetMethod("Set" + colour + part).Invoke(display, new object[] { 12.5, true }));
                        Assert.Equal(12.5, type.GetProperty(colour + part).GetValue(display));
                    }
                    // SetXRGB with 1, 2 and 3 must leave the colour's Red, Green and Blue
                    // properties at those values; the boxed doubles are compared with an object
                    // array.
                    Assert.True((bool)type.GetMethod("Set" + colour + "RGB").Invoke(display, new object[] { 1.0, 2.0, 3.0, false }));
                    Assert.Equal(new object[] { 1.0, 2.0, 3.0 }, Array.ConvertAll(new[] { "Red", "Green", "Blue" }, channel => type.GetProperty(colour + channel).GetValue(display)));
                }
                // A hue of 500 is expected to be refused and reported.
                Assert.NotEqual("", Host.Errors(() => Assert.False(display.SetRedHue(500, true))));
                display.SetGamutMeasurements("R,0.64,0.33");
                Assert.Equal("R,0.64,0.33", display.GetControlString("GamutMeasurements"));
            }
        }

        [Fact]
        public void ControlsKeepToTheirNativeRange()
        {
            using (ICalDisplay display = Display())
            {
                // Brightness is expected to have minimum 0, maximum 100, increment 1 and default
                // 50.
                Assert.Equal(new double[] { 0, 100, 1, 50 }, new[] { display.GetNativeMinimum("Brightness"), display.GetNativeMaximum("Brightness"), display.GetNativeIncrement("Brightness"), display.GetNativeDefault("Brightness") });
                Assert.True(display.SetControl("Brightness", 40, true));
                // Contrast 101 lies above its range and is refused and reported; further down, an
                // empty control name is refused in the same way.
                Assert.NotEqual("", Host.Errors(() => Assert.False(display.SetControl("Contrast", 101, true))));
                Assert.True(display.SetControlString("Picture", "Movie", true));
                Assert.NotEqual("", Host.Errors(() => Assert.False(display.SetControlString("", "Movie", true))));
                Assert.Equal(40, display.GetControlValue("Brightness"));
                Assert.Equal("Movie", display.GetControlString("Picture"));
                // Capability names only Brightness, while the control list for an empty filter
                // names Brightness and Picture.
                Assert.Equal("Brightness", display.Capability());
                Assert.Equal("Brightness,Picture", display.GetControlList(""));
            }
        }

        [Fact]
        public void UpdatesCommitOnlyWhenHeldAndConfigsRestoreIntoAnotherDisplay()
        {
            using (ICalDisplay display = Display())
            using (ICalDisplay other = Display())
            using (ICalDisplay serial = Serial())
            {
                // Nothing is held yet, so there is nothing to commit.
                Assert.False(display.CommitUpdates());
                // commit=false holds these changes; the next CommitUpdates sends them and returns
                // true, and a second call has nothing left to send.
                display.SetControl("Brightness", 40, false);
                display.SetWhiteHue(5, false);
                Assert.True(display.CommitUpdates());
                Assert.False(display.CommitUpdates());
                // The serial display is expected to return false even though it holds a change.
                serial.SetControl("Brightness", 40, false);
                Assert.False(serial.CommitUpdates());
                Assert.True(display.WriteToPersistentStorage());

                // display.cfg goes into the host folder; restoring it into the other display
                // carries Brightness 40 and WhiteHue 5 across, while a missing file fails the
                // restore.
                Assert.True(display.SaveConfig(host.InFolder("display.cfg")));
                Assert.True(other.RestoreConfig(host.InFolder("display.cfg")));
                Assert.Equal(40, other.GetControlValue("Brightness"));
                Assert.Equal(5, other.WhiteHue);
                Assert.False(other.RestoreConfig(host.InFolder("missing.cfg")));

                // Each of the three bytes is expected back as the char with the same code.
                display.SetICCBuffer(new byte[] { 0, 200, 255 }, 4);
                Assert.Equal("\u0000\u00c8\u00ff", display.GetControlString("ICCBuffer"));
                Assert.Empty(display.GetArrayOrder());
                display.SetControlString("ArrayDimension", "2x2", true);
                // In "1,x,3" the x is not a number and is left out, so the order reads 1, 3.
                display.SetControlString("ArrayOrder", "1,x,3", true);
                Assert.Equal("2x2", display.GetArrayDimensions());
                Assert.Equal(new double[] { 1, 3 }, display.GetArrayOrder());

                // All six resets must succeed; afterwards the array order and ICC buffer are
                // empty, and Brightness and WhiteHue are back at 50 and 0.
                Assert.True(display.ResetWall() && display.ResetICC() && display.ResetDDC() && display.ResetCMS() && display.Reset1DLUT() && display.Reset3DLUT());
                Assert.Empty(display.GetArrayOrder());
                Assert.Equal("", display.GetControlString("ICCBuffer"));
                Assert.Equal(50, display.GetControlValue("Brightness"));
                Assert.Equal(0, display.WhiteHue);
                // ResetAll on its own is expected to bring the restored display back to the
                // default Brightness of 50.
                Assert.True(other.ResetAll());
                Assert.Equal(50, other.GetControlValue("Brightness"));
            }
        }

        [Fact]
        public void CancelDisplayConnectFailsTheConnectInProgress()
        {
            // The connect runs on a worker so that this thread can cancel it; cancelling every 5
            // ms until the task ends keeps the test from depending on when the connect starts.
            Task<ICalDisplay> connecting = Task.Run(() => Display());
            while (!connecting.IsCompleted)
            {
                host.Factory.CancelDisplayConnect();
                Thread.Sleep(5);
            }
            // Result is read only after the task has completed; a cancelled connect still gives a
            // display, disconnected and with Bench.Cancelled as its last error.
            using (ICalDisplay display = connecting.Result)
            {
                Assert.False(display.IsConnected);
                Assert.Equal(Bench.Cancelled, display.LastError);
            }
        }

        [Fact]
        public void DisposeShutsTheDisplayDownOnce()
        {
            ICalDisplay display = Display();
            // After Dispose the display is expected to answer with defaults: not a
            // calibration-mode device, and the name "Display -1".
            display.Dispose();
            Assert.False(display.IsCalibrationModeDevice);
            Assert.Equal("Display -1", display.Name);
            // A second Dispose must not throw.
            display.Dispose();
        }
    }
}
