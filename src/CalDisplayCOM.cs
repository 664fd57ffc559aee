/*
 * Wraps a COM display object behind the ICalDisplay interface so the application can connect to a
 * display, read and set its calibration controls, and manage its 1D and 3D lookup tables. The
 * constructor takes the object through Create, Load, Startup and License in that order and records
 * the outcome in IsConnected, IsLicensed and RequiresActivation. Every other member delegates to
 * that same oDisplay instance. Most setters turn the COM integer result into a bool and pass
 * failures to DllMessages with the object's LastError instead of throwing. Dispose reverses the
 * startup chain with Shutdown, Unload and Destroy, then releases the COM reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CALMANV5Lib;
using System.ComponentModel;
using CalAppPlatform;

namespace CalWinCOM
{
    /// <summary>
    /// Each instance owns one COM display object for its whole lifetime, so callers should dispose
    /// it to shut the device down and release the COM reference. Success codes differ by group:
    /// most calls succeed on 1, the basic colour setters fail only on -1, and SaveThreeDLut plus
    /// the luminance, hue, saturation and per-colour RGB setters succeed on 0.
    /// </summary>
    public class CalDisplayCOM : ICalDisplay, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Set to true in the constructor before loading, and set back to false when Load or
        /// Startup fails. A failed License call leaves it true.
        /// </summary>
        public bool IsConnected { get; private set; }
        /// <summary>
        /// True only when Load, Startup and License all returned 1 during construction.
        /// </summary>
        public bool IsLicensed { get; private set; }
        /// <summary>
        /// Set only on the path where Load fails and LastError is 65. That path also clears
        /// IsConnected and reports no error.
        /// </summary>
        public bool RequiresActivation { get; private set; }
        /// <summary>
        /// Copied unchanged from the init object. Nothing else in this class reads it.
        /// </summary>
        public int InstanceNumber { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;      
       
        /// <summary>
        /// The single COM object behind every property and method. The constructor creates it and
        /// Dispose tears it down, so it must not be used after disposal.
        /// </summary>
        private CALMANV5Lib.Display oDisplay;

        //constructor
        public CalDisplayCOM(IDisplayInitObject displayInit)
        {
            // Any exception from the COM calls or from the number conversion below is logged and
            // then rethrown, so the caller never receives a half-built object.
            try
            {
                oDisplay = new CALMANV5Lib.Display();
                // A Create result other than 1 is reported, but construction still goes on to Load
                // and Startup.
                if (oDisplay.Create(displayInit.DisplayID) != 1)
                {
                    DllMessages.ReportError(this, LastError, "");
                }
                // ip goes to Load and deviceInfoString goes to Startup. The branches below fill
                // them from the first transport flag that is set, checked in the order Socket,
                // COMM, EXE.
                string ip = "";
                string deviceInfoString = "";

                this.InstanceNumber = displayInit.InstanceNumber;

                if (displayInit.Socket)
                {
                    // Over a socket, the address is what Load receives, and the device number
                    // passed to Startup is 0.
                    ip = displayInit.IP;
                    deviceInfoString = "0";
                }
                else if (displayInit.COMM)
                {
                    ip = "";
                    // The COM port number fills the low 16 bits of the value handed to Startup.
                    int intComPort = displayInit.CommPort;
                    if (displayInit.Addressable)
                    {
                        // Packs the group into bits 24 and up and the ID into bits 16 to 23. For
                        // example, port 3, group 2 and ID 5 give 3 + 33554432 + 327680 = 33882115.
                        intComPort += displayInit.CommGroup << 24;
                        intComPort += displayInit.CommID << 16;
                    }
                    deviceInfoString = intComPort.ToString();
                }
                else if (displayInit.EXE)
                {
                    ip = "";
                    // This string is later passed through Convert.ToInt32, so it has to be numeric
                    // text. Anything else throws FormatException, which the catch below logs and
                    // rethrows.
                    deviceInfoString = displayInit.Dll;
                }
                else
                {
                    ip = "";
                    // When no transport flag is set, Load gets an empty address and Startup gets
                    // 0, the same as the socket device number.
                    deviceInfoString = "0";
                }
                // The flag starts as true and the failure branches below clear it, so the end
                // state depends on which step in the chain fails.
                this.IsConnected = true;
                // Load, Startup and License run as a chain. Each step is attempted only if the
                // previous one returned 1.
                if (oDisplay.Load(ip) == 1)
                {
                    // Convert.ToInt32 turns deviceInfoString into the number Startup expects, for
                    // example "33882115" from the addressable COMM case above.
                    if (oDisplay.Startup(Convert.ToInt32(deviceInfoString)) == 1)
                    {
                        if (oDisplay.License("U3") == 1)
                        {
                            this.IsLicensed = true;
                        }
                        else
                        {
                            // A licensing failure is reported and clears IsLicensed, but
                            // IsConnected stays true because Load and Startup succeeded.
                            DllMessages.ReportError(this, LastError, "");
                            this.IsLicensed = false;
                        }
                    }
                    else
                    {
                        // Only the Startup failure passes the error text from LastErrorStr along
                        // with the code.
                        DllMessages.ReportError(this, LastError, LastErrorStr);
                        this.IsConnected = false;
                    }
                }
                else
                {
                    // Error code 65 from Load is the one case treated as needing activation rather
                    // than reported as an error.
                    if (LastError == 65)
                    {
                        this.IsConnected = false;
                        this.RequiresActivation = true;
                    }
                    else
                    {
                        DllMessages.ReportError(this, LastError, "");
                        this.IsConnected = false;
                    }
                }
            }
            catch(Exception ex)
            {
                // The bare throw rethrows the original exception with its stack trace intact after
                // logging.
                AppLogger.WriteExceptionMessage(ex);
                throw;
            }
        }

        public string Name => oDisplay.Name;
        /// <summary>
        /// Reads true when Range is 1. The setter writes 1 or 0 as a short.
        /// </summary>
        public bool IsVideoRange { get=> oDisplay.Range == 1; set=> oDisplay.SetRange((short)(value == true ? 1 : 0)); }
        public bool IsCalibrationModeDevice => oDisplay.IsCalibrationMode == 1;
        /// <summary>
        /// Same 1 and 0 mapping as IsVideoRange, applied to the calibration-mode flag.
        /// IsCalibrationModeDevice above is read-only and reads a separate property.
        /// </summary>
        public bool CalibrationMode { get => oDisplay.CalibrationMode == 1; set=> oDisplay.SetCalibrationMode((short)(value == true ? 1 : 0)); }      
        /// <summary>
        /// The mapping is inverted: the property is true whenever IsUpdate is anything other than
        /// 1, including 0.
        /// </summary>
        public bool IsFastUpdate => oDisplay.IsUpdate != 1;
        /// <summary>
        /// Reading and writing go to the COM LUT property and SetLUT. The setter does not check the
        /// result.
        /// </summary>
        public int MemoryID { get=> oDisplay.LUT; set=> oDisplay.SetLUT(value); }
        public string GetActiveMemories => oDisplay.Heads;
        public string Status1 => oDisplay.Version;
        /// <summary>
        /// Both error properties read live from the COM object, so they reflect the most recent
        /// call, whichever member made it.
        /// </summary>
        public int LastError => oDisplay.LastError;
        public string LastErrorStr => oDisplay.LastErrorString;
        /// <summary>
        /// If the COM string does not parse as a Grayscale_ControlType, SDR_537 is returned in its
        /// place. Gamut below falls back to SMPTE in the same way.
        /// </summary>
        public Grayscale_ControlType RGB => AppUtility.EnumTryParse(oDisplay.RGB, out Grayscale_ControlType rgb) ? rgb : Grayscale_ControlType.SDR_537; 
        public CMS_ControlPoints Gamut => AppUtility.EnumTryParse(oDisplay.Gamut, out CMS_ControlPoints gamut) ? gamut : CMS_ControlPoints.SMPTE; 
        public string Luminance => oDisplay.Luminance;
        public string SerialNumber => oDisplay.serialNumber;
        /// <summary>
        /// Sends the display's own serial number to the COM licensing call. On failure it reports
        /// asynchronously and returns false instead of throwing.
        /// </summary>
        public bool LicenseClient()
        {
            string sn = this.SerialNumber;
            if (oDisplay.LicenseClient(sn) == 1)
                return true;
            else
            {
                DllMessages.ReportErrorAsync(this, oDisplay.LastError);
                return false;
            }
        }

        /// <summary>
        /// Each reset returns true only when the COM call returns 1. Unlike the setters, these
        /// report no error on failure.
        /// </summary>
        public bool ResetAll() => oDisplay.ResetALL() == 1;


        public bool Reset1DLUT() => oDisplay.Reset1DLUT() == 1;
        

        public bool Reset3DLUT() => oDisplay.Reset3DLUT() == 1;
        

        public bool ResetCMS() => oDisplay.ResetCMS() == 1;
        

        public bool ResetDDC() => oDisplay.ResetDDC() == 1;
        

        public bool ResetICC() => oDisplay.ResetICC() == 1;
        

        public bool ResetWall() => oDisplay.ResetWall() == 1;
        

        /// <summary>
        /// Any nonzero result other than DSP_UNSUPPORTED counts as success. For example, 1 or -1
        /// gives true, while 0 or 202 gives false. No error is reported either way.
        /// </summary>
        public bool CommitUpdates()
        {
            int ret = oDisplay.update();
            return (ret != 0 && ret != DSP_UNSUPPORTED);
        }

        /// <summary>
        /// True only for a return of 1, with no error reporting.
        /// </summary>
        public bool WriteToPersistentStorage() => oDisplay.WritePersistent() == 1;
        

        public string GrayscaleBitmask
        {
            get => oDisplay.Bitmask;
            set
            {
                // A failed SetBitmask is reported asynchronously and otherwise ignored, so callers
                // cannot tell from the setter whether it took effect.
                if (oDisplay.SetBitmask(value) != 1)
                    DllMessages.ReportErrorAsync(this, LastError);
            }
        }

        /// <summary>
        /// Splits the comma-separated list without trimming or parsing. An empty string yields one
        /// empty element, and a null string throws NullReferenceException, unlike GetArrayOrder.
        /// </summary>
        public string[] ActiveDataPoints => oDisplay.dataPoints.Split(',');

        public void SetChannels(int pointCount)
        {
            // Only a return of 1 is accepted. Any other value is reported asynchronously.
            if (oDisplay.SetChannels(pointCount) != 1)
                DllMessages.ReportErrorAsync(this, LastError);
        }

        /// <summary>
        /// Each getter reads one channel value at the given bit level straight from the COM object.
        /// </summary>
        public double GetRed(int bitLevel) => oDisplay.get_red(bitLevel);

        public double GetGreen(int bitLevel) => oDisplay.get_green(bitLevel);

        public double GetBlue(int bitLevel) => oDisplay.get_blue(bitLevel);

        public double GetGamma(int bitLevel) => oDisplay.get_Gamma(bitLevel);

        public void SetRed(int bitLevel, double value, bool doNow)
        {
            // Only -1 counts as a failure here, so a 0 or any other return is not reported. doNow
            // is sent as 1 or 0.
            if (oDisplay.SetRedUpdate(bitLevel, value, (short)(doNow == true ? 1 : 0)) == -1)
                DllMessages.ReportErrorAsync(this, LastError);
        }

        public void SetGreen(int bitLevel, double value, bool doNow)
        {
            // Same -1 failure rule and 1 or 0 flag as SetRed, for the green channel.
            if (oDisplay.SetGreenUpdate(bitLevel, value, (short)(doNow == true ? 1 : 0)) == -1)
                DllMessages.ReportErrorAsync(this, LastError);
        }

        public void SetBlue(int bitLevel, double value, bool doNow)
        {
            // Same -1 failure rule and 1 or 0 flag as SetRed, for the blue channel.
            if(oDisplay.SetBlueUpdate(bitLevel, value, (short)(doNow == true ? 1 : 0)) == -1)
                DllMessages.ReportErrorAsync(this, LastError);
        }

        public void SetGamma(int bitLevel, double value, bool doNow)
        {
            // Same -1 failure rule as the channel setters, applied to the gamma value at this bit
            // level.
            if (oDisplay.SetGammaUpdate(bitLevel, value, (short)(doNow == true ? 1 : 0)) == -1)
                DllMessages.ReportErrorAsync(this, LastError);
        }

        public void SetRGB(int bitLevel, double redValue, double greenValue, double blueValue, bool doNow)
        {
            // Sets all three channels at one bit level in a single COM call. It uses the same -1
            // failure rule as the single-channel setters.
            if(oDisplay.SetRGBUpdate(bitLevel, redValue, greenValue, blueValue, doNow == true ? (short)1 : (short)0) == -1)
                DllMessages.ReportErrorAsync(this, LastError);
        }

        /// <summary>
        /// Same plain comma split as ActiveDataPoints, with the same empty-string and null
        /// behaviour.
        /// </summary>
        public string[] ActiveCubeDataPoints => oDisplay.CubeDatapoints.Split(',');
        

        public void SetLUTThreeD(int cubeIndex)
        {
            // The COM call and its error check run inside AppUtility.BackgroundVoid. The method
            // returns nothing, so callers get no status for the change.
            AppUtility.BackgroundVoid(() =>
            {
                if (oDisplay.SetLUTThreeD(cubeIndex) != 1)
                    DllMessages.ReportErrorAsync(this, LastError);
            });
        }

        public void SetThreeDPoints(string datapointMask)
        {
            // Only a return of 1 is accepted. Any other value is reported asynchronously.
            if (oDisplay.SetThreeDPoints(datapointMask) != 1)
                DllMessages.ReportErrorAsync(this, LastError);
        }

        public void SetThreeDBitDepth(int bitDepth)
        {
            // Only a return of 1 is accepted. Any other value is reported asynchronously.
            if (oDisplay.SetThreeDBitDepth(bitDepth) != 1)
                DllMessages.ReportErrorAsync(this, LastError);
        }

        /// <summary>
        /// Lattice points are addressed by three ushort indices, one per input axis. Each getter
        /// returns one output channel at that point.
        /// </summary>
        public double GetThreeDLutPointRed(ushort redIndex, ushort greenIndex, ushort blueIndex) 
            => oDisplay.get_ThreeDLutPointRed(redIndex, greenIndex, blueIndex);

        public double GetThreeDLutPointGreen(ushort redIndex, ushort greenIndex, ushort blueIndex) 
            => oDisplay.get_ThreeDLutPointGreen(redIndex, greenIndex, blueIndex);

        public double GetThreeDLutPointBlue(ushort redIndex, ushort greenIndex, ushort blueIndex) 
            => oDisplay.get_ThreeDLutPointBlue(redIndex, greenIndex, blueIndex);

        public bool SetThreeDLutPoint(ushort redIndex, ushort greenIndex, ushort blueIndex, double redValue, double greenValue, double blueValue)
        {
            //set some points
            int ret = oDisplay.SetThreeDLutPoint(redIndex, greenIndex, blueIndex, redValue, greenValue, blueValue);
            // Any result other than 1 is reported, and the same test gives the return value.
            if (ret != 1)
                DllMessages.ReportErrorAsync(this, LastError);
            return ret == 1;
        }

        public bool SaveConfig(string path) => oDisplay.SaveConfig(path) == 1;
        

        public bool RestoreConfig(string path) => oDisplay.RestoreConfig(path) == 1;
        

        public bool WriteThreeDLut()
        {
            //commit updated LUT to unit
            bool crashed = true;
            // result starts at 0, so it stays a failure value unless the COM call completes and
            // writes 1.
            int result = 0;
            // The lambda catches and logs its own exceptions, so nothing thrown by the COM write
            // reaches the caller.
            AppUtility.BackgroundVoid(() => {
                try
                {
                    result = oDisplay.WriteThreeDLut();
                    crashed = false;
                }
                catch (Exception ex)
                {
                    AppLogger.WriteExceptionMessage(ex);
                    crashed = true;
                }
            });

            // Either a non-1 result or a caught exception triggers a report with LastError. The
            // return value depends on result alone.
            if (result != 1 || crashed)
                DllMessages.ReportErrorAsync(this, LastError);
            return result == 1;
        }

        //save 3D LUT
        public bool SaveThreeDLut(string path, string fileName, int format)
        {            
            // This call uses the opposite convention from LoadThreeDLut: 0 means success and any
            // other value is reported.
            int ret = oDisplay.SaveThreeDLut(path, fileName, format);
            if (ret != 0)
                DllMessages.ReportErrorAsync(this, LastError);
            return ret == 0;
        }

        //load 3D LUT
        public bool LoadThreeDLut(string directoryName, string fileName, int format)
        {
            int result = 0;
            // result again starts at 0, so an exception in the lambda leaves it at 0 and the
            // method returns false.
            bool crashed = false;
            AppUtility.BackgroundVoid(() => {
                try
                {
                    result = oDisplay.LoadThreeDLut(directoryName, fileName, format);
                    crashed = false;
                }
                catch(Exception ex)
                {
                    AppLogger.WriteExceptionMessage(ex);
                    crashed = true;
                }

            });

            // Reports when the load returned anything but 1 or threw. The return value is true
            // only for a result of 1.
            if (result != 1 || crashed)
                DllMessages.ReportErrorAsync(this, LastError);
            return result == 1;
        }

        public bool SetEnableIdentityGrayscale3DL(bool Enable)
        {
            // Converts the flag to an int of 1 or 0, not the short used by the other setters.
            int EnableInt = 0;
            if (Enable == true) { EnableInt = 1; }
            this.oDisplay.SetEnableIdentityGrayscale3DL(EnableInt);
            return true;
        }
        /// <summary>
        /// Passes every argument through unchanged and returns true only when the COM call returns
        /// 1.
        /// </summary>
        public bool UnityGrayscale(int gamma_formula, double gamma, double Rx, double Ry, double Gx, double Gy, double Bx, double By, double Wx, double Wy, double WY) => oDisplay.UnityGrayscale(gamma_formula, gamma, Rx, Ry, Gx, Gy, Bx, By, Wx, Wy, WY) == 1;
        
        public string Capability() => this.oDisplay.Capability("");
        /// <summary>
        /// These key-based accessors forward the key string unchanged and return whatever the COM
        /// object gives back for it.
        /// </summary>
        public double GetNativeMinimum(string key) => oDisplay.get_NativeMinimum(key);
        public double GetNativeMaximum(string key) => oDisplay.get_NativeMaximum(key);
        public double GetNativeIncrement(string key) => oDisplay.get_NativeIncrement(key);
        public double GetNativeDefault(string key) => oDisplay.get_NativeDefault(key);
        public double GetControlValue(string key) => oDisplay.get_Control(key);
        public string GetControlList(string key) => oDisplay.get_ControlList(key);
        public string GetControlString(string key) => oDisplay.get_String(key);
        public bool SetControl(string key, double value, bool update)
        {
            // Sends update as 1 or 0, reports any result other than 1, and returns whether the
            // result was 1.
            int ret = oDisplay.SetControl(key, value, (short)(update == true ? 1 : 0));
            if (ret != 1)
            {
                DllMessages.ReportErrorAsync(this, LastError);
            }
            return ret == 1;
        }
        public bool SetControlString(string key, string value, bool update)
        {
            // String counterpart of SetControl, using the same 1 or 0 update flag and success
            // rule.
            int ret = oDisplay.SetString(key, value, (short)(update == true ? 1 : 0));
            if (ret != 1)
            {
                DllMessages.ReportErrorAsync(this, LastError);
            }
            return ret == 1;
        }
       
        public void SetICCBuffer(byte[] iccBytes, int ver)
        {
            //convert to char[]
            List<char> vals = new List<char>();
            // Widens each byte to a char one-to-one, so the string has as many chars as the array
            // has bytes. For example, byte 255 becomes U+00FF. No text encoding is applied.
            foreach (byte b in iccBytes) { vals.Add((char)b); }
            string val = new string(vals.ToArray());
            oDisplay.SetICCBuffer(val, ver);
        }

        public void SetGrayscaleMeasurements(string data)
        {
            // Always passes 1 as the flag argument. The data string is forwarded unchanged.
            this.oDisplay.SetGrayscale(data, (short)1);
        }

        public void SetGamutMeasurements(string data)
        {
            // Same as SetGrayscaleMeasurements, for gamut data, again with the flag fixed at 1.
            this.oDisplay.SetGamut(data, (short)1);
        }

        public string GetArrayDimensions()
        {
            return oDisplay.ArrayDimension;
        }

        public double[] GetArrayOrder()
        {
            // The null-conditional makes a null ArrayOrder produce an empty array instead of an
            // exception.
            string[] items = oDisplay.ArrayOrder?.Split(',');
            List<double> result = new List<double>();
            if (items != null)
            {
                foreach (string item in items)
                {
                    // Items that fail to parse are dropped silently. For example, "1.5,x,2" yields
                    // {1.5, 2}.
                    if (double.TryParse(item, out double res))
                    {
                        result.Add(res);
                    }
                }
            }
            return result.ToArray();
        }


        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }


        #region IDisposable Support
        /// <summary>
        /// Set after the first Dispose call so that later calls skip the COM teardown.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls
        protected virtual void Dispose(bool disposing)
        {
            // The teardown runs whether disposing is true or false, so the finalizer path also
            // calls into the COM object.
            if (!disposedValue)
            {
                try
                {
                    // Shutdown, Unload and Destroy undo Startup, Load and Create in reverse order
                    // before the runtime wrapper is released.
                    oDisplay.Shutdown();
                    oDisplay.Unload();
                    oDisplay.Destroy();
                    Marshal.ReleaseComObject(this.oDisplay);
                }
                catch { }
            }
            // Set even when teardown threw, because the empty catch swallows every exception, so a
            // failed teardown is never retried.
            disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running the teardown a second time after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        ~CalDisplayCOM()
        {
            // Runs the same COM teardown when the object was never disposed explicitly.
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// The luminance, hue, saturation and per-colour RGB setters below compare against this, so
        /// for them 0 means success, unlike the 1 checked by most methods above.
        /// </summary>
        private const int SUCCESS = 0;
        //advanced settings
        //set methods are asynchronous error reporting
        public bool SetRedLuminance(double value, bool updateNow)
        {
            // updateNow is sent as 1 or 0. Any result other than 0 is reported through the COM
            // object's LastError, and the same test gives the return value.
            bool ret = (this.oDisplay.SetRedLuminanceUpdate(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetGreenLuminance(double value, bool updateNow)
        {
            // Same 0-means-success rule as SetRedLuminance, for green.
            bool ret = (this.oDisplay.SetGreenLuminanceUpdate(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetBlueLuminance(double value, bool updateNow)
        {
            // Same 0-means-success rule as SetRedLuminance, for blue.
            bool ret = (this.oDisplay.SetBlueLuminanceUpdate(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetCyanLuminance(double value, bool updateNow)
        {
            // Same 0-means-success rule as SetRedLuminance, for cyan.
            bool ret = (this.oDisplay.SetCyanLuminanceUpdate(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetMagentaLuminance(double value, bool updateNow)
        {
            // Same 0-means-success rule as SetRedLuminance, for magenta.
            bool ret = (this.oDisplay.SetMagentaLuminanceUpdate(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetYellowLuminance(double value, bool updateNow)
        {
            // Same 0-means-success rule as SetRedLuminance, for yellow.
            bool ret = (this.oDisplay.SetYellowLuminanceUpdate(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetWhiteLuminance(double value, bool updateNow)
        {
            // Same 0-means-success rule as SetRedLuminance, for white.
            bool ret = (this.oDisplay.SetWhiteLuminanceUpdate(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }
        /// <summary>
        /// These luminance getters read the COM value live each time, so a read right after a set
        /// shows whatever the COM object holds then.
        /// </summary>
        public double RedLuminance
        {
            get
            {
                return this.oDisplay.RedLuminance;
            }
        }
        public double GreenLuminance
        {
            get
            {
                return this.oDisplay.GreenLuminance;
            }
        }
        public double BlueLuminance
        {
            get
            {
                return this.oDisplay.BlueLuminance;
            }
        }
        public double CyanLuminance
        {
            get
            {
                return this.oDisplay.CyanLuminance;
            }
        }
        public double MagentaLuminance
        {
            get
            {
                return this.oDisplay.MagentaLuminance;
            }
        }
        public double YellowLuminance
        {
            get
            {
                return this.oDisplay.YellowLuminance;
            }
        }
        public double WhiteLuminance
        {
            get
            {
                return this.oDisplay.WhiteLuminance;
            }
        }

        //hue
        public bool SetRedHue(double value, bool updateNow)
        {
            // The hue setters follow the luminance pattern: flag as 1 or 0, 0 means success, and
            // failures are reported asynchronously.
            bool ret = (this.oDisplay.SetRedHue(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetGreenHue(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetGreenHue(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetBlueHue(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetBlueHue(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetCyanHue(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetCyanHue(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetMagentaHue(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetMagentaHue(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetYellowHue(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetYellowHue(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetWhiteHue(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetWhiteHue(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }
        /// <summary>
        /// The hue getters read live from the COM object, like the luminance getters.
        /// </summary>
        public double RedHue
        {
            get
            {
                return this.oDisplay.RedHue;
            }
        }
        public double GreenHue
        {
            get
            {
                return this.oDisplay.GreenHue;
            }
        }
        public double BlueHue
        {
            get
            {
                return this.oDisplay.BlueHue;
            }
        }
        public double CyanHue
        {
            get
            {
                return this.oDisplay.CyanHue;
            }
        }
        public double MagentaHue
        {
            get
            {
                return this.oDisplay.MagentaHue;
            }
        }
        public double YellowHue
        {
            get
            {
                return this.oDisplay.YellowHue;
            }
        }
        public double WhiteHue
        {
            get
            {
                return this.oDisplay.WhiteHue;
            }
        }

        //saturation
        public bool SetRedSaturation(double value, bool updateNow)
        {
            // The saturation setters use the same 0-means-success rule and asynchronous reporting
            // as the hue and luminance setters.
            bool ret = (this.oDisplay.SetRedSaturation(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetGreenSaturation(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetGreenSaturation(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetBlueSaturation(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetBlueSaturation(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetCyanSaturation(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetCyanSaturation(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetMagentaSaturation(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetMagentaSaturation(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetYellowSaturation(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetYellowSaturation(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetWhiteSaturation(double value, bool updateNow)
        {
            bool ret = (this.oDisplay.SetWhiteSaturation(value, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }
        /// <summary>
        /// The saturation getters read live from the COM object.
        /// </summary>
        public double RedSaturation
        {
            get
            {
                return this.oDisplay.RedSaturation;
            }
        }
        public double GreenSaturation
        {
            get
            {
                return this.oDisplay.GreenSaturation;
            }
        }
        public double BlueSaturation
        {
            get
            {
                return this.oDisplay.BlueSaturation;
            }
        }
        public double CyanSaturation
        {
            get
            {
                return this.oDisplay.CyanSaturation;
            }
        }
        public double MagentaSaturation
        {
            get
            {
                return this.oDisplay.MagentaSaturation;
            }
        }
        public double YellowSaturation
        {
            get
            {
                return this.oDisplay.YellowSaturation;
            }
        }
        public double WhiteSaturation
        {
            get
            {
                return this.oDisplay.WhiteSaturation;
            }
        }

        //RGB points
        public double RedRed
        {
            // Each property in this group names a target colour and then a component. This one
            // reads the red component stored for the red point.
            get
            {
                return this.oDisplay.RedRed;
            }
        }

        public double RedGreen
        {
            get
            {
                return this.oDisplay.RedGreen;
            }
        }

        public double RedBlue
        {
            get
            {
                return this.oDisplay.RedBlue;
            }
        }

        /// <summary>
        /// Red, green and blue components of the green point, read live from the COM object.
        /// </summary>
        public double GreenRed
        {
            get
            {
                return this.oDisplay.GreenRed;
            }
        }

        public double GreenGreen
        {
            get
            {
                return this.oDisplay.GreenGreen;
            }
        }

        public double GreenBlue
        {
            get
            {
                return this.oDisplay.GreenBlue;
            }
        }

        public double BlueRed
        {
            get
            {
                return this.oDisplay.BlueRed;
            }
        }

        public double BlueGreen
        {
            get
            {
                return this.oDisplay.BlueGreen;
            }
        }

        public double BlueBlue
        {
            get
            {
                return this.oDisplay.BlueBlue;
            }
        }

        /// <summary>
        /// Components of the secondary colours and white follow the same colour-then-component
        /// naming.
        /// </summary>
        public double CyanRed
        {
            get
            {
                return this.oDisplay.CyanRed;
            }
        }

        public double CyanGreen
        {
            get
            {
                return this.oDisplay.CyanGreen;
            }
        }

        public double CyanBlue
        {
            get
            {
                return this.oDisplay.CyanBlue;
            }
        }

        public double MagentaRed
        {
            get
            {
                return this.oDisplay.MagentaRed;
            }
        }

        public double MagentaGreen
        {
            get
            {
                return this.oDisplay.MagentaGreen;
            }
        }

        public double MagentaBlue
        {
            get
            {
                return this.oDisplay.MagentaBlue;
            }
        }

        public double YellowRed
        {
            get
            {
                return this.oDisplay.YellowRed;
            }
        }

        public double YellowGreen
        {
            get
            {
                return this.oDisplay.YellowGreen;
            }
        }

        public double YellowBlue
        {
            get
            {
                return this.oDisplay.YellowBlue;
            }
        }

        public double WhiteRed
        {
            get
            {
                return this.oDisplay.WhiteRed;
            }
        }

        public double WhiteGreen
        {
            get
            {
                return this.oDisplay.WhiteGreen;
            }
        }

        public double WhiteBlue
        {
            get
            {
                return this.oDisplay.WhiteBlue;
            }
        }
        //set RGB
        public bool SetRedRGB(double red, double green, double blue, bool updateNow)
        {
            // Sets all three components of one colour point in a single call. 0 means success, and
            // failures are reported asynchronously.
            bool ret = (this.oDisplay.SetRedRGB(red, green, blue, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetGreenRGB(double red, double green, double blue, bool updateNow)
        {
            bool ret = (this.oDisplay.SetGreenRGB(red, green, blue, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetBlueRGB(double red, double green, double blue, bool updateNow)
        {
            bool ret = (this.oDisplay.SetBlueRGB(red, green, blue, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetCyanRGB(double red, double green, double blue, bool updateNow)
        {
            bool ret = (this.oDisplay.SetCyanRGB(red, green, blue, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetMagentaRGB(double red, double green, double blue, bool updateNow)
        {
            bool ret = (this.oDisplay.SetMagentaRGB(red, green, blue, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetYellowRGB(double red, double green, double blue, bool updateNow)
        {
            bool ret = (this.oDisplay.SetYellowRGB(red, green, blue, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        public bool SetWhiteRGB(double red, double green, double blue, bool updateNow)
        {
            // Same 0-means-success rule as the other per-colour RGB setters, applied to the white
            // point.
            bool ret = (this.oDisplay.SetWhiteRGB(red, green, blue, (short)(updateNow == true ? 1 : 0)) == SUCCESS);
            if (!ret)
            {
                DllMessages.ReportErrorAsync(this, this.oDisplay.LastError);
            }
            return ret;
        }

        /// <summary>
        /// CommitUpdates treats this return code as a failure even though it is nonzero.
        /// </summary>
        static int DSP_UNSUPPORTED = 202;
    }
}
