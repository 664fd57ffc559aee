/*
 * Wraps one native meter COM object behind the platform's meter interface, turning its integer
 * flags into bools and enums and forwarding reads, settings and measurement triggers. The
 * constructor drives the device through Create, Load, Startup and License in that order. It stops
 * at the first failure and records the outcome in IsConnected and IsLicensed instead of throwing.
 * A measurement takes two steps: a Read or Trigger call reports success, and the results are then
 * read through the X, Y, Z, IR and spectrum members. Dispose undoes the setup in reverse order and
 * clears the wrapped object, so members that touch the device fail after it.
 */
using CALMANV5Lib;
using System;
using System.ComponentModel;

namespace CalWinCOM
{
    internal class CalMeterCom : CalAppPlatform.ICalMeter, IDisposable, INotifyPropertyChanged
    {
        //Events
        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsLicensed { get; private set; }
        /// <summary>
        /// Reflects only how setup went in the constructor; it is never re-read from the device
        /// later.
        /// </summary>
        public bool IsConnected { get; private set; }

        Meter oMeter;
        bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Holds the last value written through ButtonAction. The device is never asked for it, so
        /// it reads 0 until first set.
        /// </summary>
        int buttonVal;

        internal CalMeterCom(int meterSerial, CalAppPlatform.IMeterDeviceInfo deviceInfo)
        {
            oMeter = new MeterClass();
            // Starts true and is cleared by whichever setup step fails, so only a full Create,
            // Load and Startup run leaves it set. A licence failure after a successful Startup
            // leaves IsConnected true while IsLicensed stays false.
            IsConnected = true;
            // Each native call here reports success as 1; any other value is treated as failure.
            int x = oMeter.Create(deviceInfo.MeterTypeID);
            if (x == 1) //success
            {
               //load the driver
                int y = oMeter.Load(deviceInfo.Dll);
                if (y == 1) //success
                {
                    //asynchronous connection attempt
                    int z = oMeter.Startup(meterSerial);
                    if (z == 1) //success
                    {
                        int l = oMeter.License(string.Empty);
                        if (l == 1) //success
                        {
                            IsLicensed = true;
                        }
                    }
                    else//could not start
                    {
                        IsConnected = false;
                    }
                }
                else//could not load driver
                {
                    IsConnected = false;
                }

                // These two calls run whenever Create succeeded, even if Load or Startup failed
                // above. The IsUserSync value is discarded; only the call to the device takes
                // effect.
                oMeter.EnableSound(1);
                _ = oMeter.IsUserSync;
            }
            else //could not create
            {
                IsConnected = false;
            }
        }
        /// <summary>
        /// Reverses the setup order: Shutdown, then Unload, then Destroy. disposedValue turns any
        /// later call into a no-op. The disposing flag is not consulted, so the finalizer path
        /// makes the same native calls.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // shut down the device
                // unload the dll
                // free all resources used by the device

                oMeter.Shutdown();

                oMeter.Unload();

                oMeter.Destroy();

                oMeter = null;

                disposedValue = true;
            }
        }

        ~CalMeterCom()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization stops the finalizer from repeating the teardown after an
            // explicit Dispose.
            GC.SuppressFinalize(this);
        }

        //properties
        public int LastError
        {
            get
            {
                return oMeter.LastError;
            }
        }
        public string Name
        {
            get
            {
                return oMeter.Name;
            }
        }
        public string SerialNumber
        {
            get
            {
                return oMeter.serialNumber;
            }
        }
        public string DeviceSerialNumber
        {
            get
            {
                return oMeter.DeviceSerialNumber;
            }
        }
        public bool IsTristimulus
        {
            get
            {
                // The native flags are compared with 1, so any value other than 1 reads as false.
                return oMeter.IsTristimulus == 1;
            }
        }
        public bool IsSpectrometer
        {
            get
            {
                return oMeter.IsSpectrometer == 1;
            }
        }

        //actions
        //spectrometers only
        public int SpectrumIncrement
        {
            get
            {
                return oMeter.SpectrumIncrement;
            }
        }
        public int SpectrumBase
        {
            get
            {
                return oMeter.SpectrumBase;
            }
        }
        public int SpectrumSamples
        {
            get
            {
                // Exposed under a different name from the native Spectrums member that supplies
                // it.
                return oMeter.Spectrums;
            }
        }


        //Functions
        public double GetSpectrumIntensity(int spectrumSampleIndex)
        {
            return oMeter.get_Spectrum(spectrumSampleIndex);
        }

        public bool LowLightHandlerEnabled
        {
            get
            {
                return oMeter.LowLightHandler == 1;
            }
            set
            {
                // Booleans go to the device as short 1 or 0, matching the == 1 test in the getter.
                oMeter.SetLowLightHandler(value ? (short)1 : (short)0);
            }
        }
        public double LowLightExposureMode
        {
            get
            {
                return oMeter.LowExposure;
            }
            set
            {
                oMeter.SetLowExposure(value);
            }
        }
        public double LowLightTriggerLevel
        {
            get
            {
                return oMeter.LowTrigger;
            }
            set
            {
                oMeter.SetLowTrigger(value);
            }
        }
        public double StandardExposure
        {
            get
            {
                // StandardExposure is stored on the device as its HighExposure value, paired with
                // the LowExposure used by LowLightExposureMode.
                return oMeter.HighExposure;
            }
            set
            {
                oMeter.SetHighExposure(value);
            }
        }

        //units
        public CalAppPlatform.MeterInternalLumaUnits Unit
        {
            get
            {
                // The native int is cast straight to the enum, so a code with no matching member
                // still yields an enum value rather than an error.
                return (CalAppPlatform.MeterInternalLumaUnits)oMeter.unit;
            }
            set
            {
               oMeter.SetUnit((int)value);
            }
        }

        //button
        public bool HasButton
        {
            get
            {
                return oMeter.HasButton == 1;
            }
        }
        public int ButtonAction
        {
            get
            {
                return buttonVal;
            }
            set
            {
                buttonVal = value;
                // The cached copy is updated before the device call, so it changes even if
                // SetButton throws.
                oMeter.SetButton(value);
            }
        }
        public bool IsButtonPressed
        {
            get
            {
                return oMeter.get_IsButtonPressed(0) == 1;
            }
        }

        //pointer
        public bool HasPointer
        {
            get
            {
                return oMeter.IsPointer == 1;
            }
        }
        public bool IsPointerOn
        {
            get
            {
                return oMeter.Pointer == 1;
            }
            set
            {
                oMeter.SetPointer(value ? (short)1 : (short)0);
            }
        }

        //status lights
        public bool HasStatusLights
        {
            get
            {
                return oMeter.IsIndicator == 1;
            }
        }
        public bool UseStatusLight
        {
            get
            {
                return oMeter.Indicator == 1;
            }
            set
            {
                oMeter.SetIndicator(value ? (short)1 : (short)0);
            }
        }

        //will know what the meter should be doing
        public bool IsProjector
        {
            get
            {
                return oMeter.IsProjector == 1;
            }
        }
        public bool IsScreen
        {
            get
            {
                return oMeter.IsScreen == 1;
            }
        }
        public bool IsCRT
        {
            get
            {
                return oMeter.IsCRT == 1;
            }
        }

        //version
        public string Version
        {
            get
            {
                return oMeter.Version;
            }
        }
        public string Version2
        {
            get
            {
                return oMeter.Version2;
            }
        }
        public string Version3
        {
            get
            {
                return oMeter.Version3;
            }
        }

        //Black Init
        public bool DoInit(bool now)
        {
            // The now flag is passed as 1 or 0, and the result is true only when Calibrate returns
            // 1.
            int x = (oMeter.Calibrate(now ? (short)1 : (short)0));
            return (x == 1);
        }
        public bool RequiresInit
        {
            get
            {
                return oMeter.IsInit == 1;
            }
        }
        public int BlackInitInteval
        {
            get
            {
                // Unlike the neighbouring properties, MaxCalibration is read inside a delegate
                // handed to AppUtility.BackgroundInt, and the int that helper returns is passed
                // through.
                return CalAppPlatform.AppUtility.BackgroundInt(() => 
                {
                    return oMeter.MaxCalibration;
                });
            }
        }
        public int RemainingBlackInit
        {
            get
            {
                // Mapped from the native NextCalibration member.
                return oMeter.NextCalibration;
            }
        }
        public bool IsCalibrated
        {
            get
            {
                return oMeter.IsCalibrated == 1;
            }
        }
        public string InitMessage
        {
            get
            {
                return oMeter.Message;
            }
        }

        //Refresh Rate
        public bool DoSync(bool now)
        {
            return (oMeter.Sync(now ? (short)1 : (short)0) == 1);
        }
        public bool CanSync
        {
            get
            {
                return (oMeter.IsSync == 1);
            }
        }
        public bool IsSynced
        {
            get
            {
                return oMeter.IsSynced == 1;
            }
        }
        public bool IsUserSync
        {
            get
            {
                return oMeter.IsUserSync == 1;
            }
        }

        public double RefreshRate
        {
            get
            {
                return oMeter.RefreshRate;
            }
            set
            {
                oMeter.SetRefreshRate(value);
            }
        }
        public string SyncMessage
        {
            get
            {
                return oMeter.SyncMessage;
            }
        }

        //measurement mode
        public bool SetMeterMode(int meterMode)
        {
            // The mode id goes straight to the device. GetModeName looks up the name for an id
            // through the native CalibrationName accessor.
            return oMeter.Mode(meterMode) == 1;
        }
        public string GetModeName(int modeId)
        {
            return oMeter.get_CalibrationName(modeId);
        }

        //matrix
        public void SetMatrix(double[] XArray, double[] YArray, double[] ZArray, int type)
        {
            // The three arrays and the type code pass unchanged to the device; no length checks
            // are made here.
            oMeter.SetMatrix(XArray, YArray, ZArray, type);
        }

        //calib
        public bool UpdateCalibrationTableXYZIR(double[] RefWhite, double[] RefRed, double[] RefGreen, double[] RefBlue, double[] TargetWhite, double[] TargetRed, double[] TargetGreen, double[] TargetBlue, int num, string desc)
        {
            // num and desc pass through with the eight reference and target arrays. The result is
            // true only when the device returns 1.
            return oMeter.UpdateCalibrationTableXYZIR(RefWhite, RefRed, RefGreen, RefBlue, TargetWhite, TargetRed, TargetGreen, TargetBlue, num, desc) == 1;
        }
        public bool UpdateCalibrationTableXYZ(double[] RefWhite, double[] RefRed, double[] RefGreen, double[] RefBlue, double[] TargetWhite, double[] TargetRed, double[] TargetGreen, double[] TargetBlue, int num, string desc)
        {
            return oMeter.UpdateCalibrationTableXYZ(RefWhite, RefRed, RefGreen, RefBlue, TargetWhite, TargetRed, TargetGreen, TargetBlue, num, desc) == 1;
        }

        //sync
        public CalAppPlatform.MeterSyncModes MeterSyncMode
        {
            get
            {
                // Cast directly from the native int, as with Unit, so an unmatched code still
                // yields an enum value.
                return (CalAppPlatform.MeterSyncModes)oMeter.SyncType;
            }
            set
            {
                oMeter.SetSyncType((int)value);
            }
        }

        //measurements
        public bool ReadSpectrum(int exposureTime)
        {
            // Only success is reported here; the spectral data are read afterwards through the
            // spectrum members.
            int x = oMeter.ReadSpectrum(exposureTime);
            return x == 1;
        }

        public bool ReadXYZ(int exposureTime)
        {
            // As with ReadSpectrum, only success is returned, and X, Y, Z, IR1 and IR2 are read
            // separately.
            int x = oMeter.ReadXYZ(exposureTime);
            return x == 1;
        }

        public bool TriggerXYZ(int exposureTime,int timeOutSeconds,double lastY)
        {
            // Passes the exposure, a timeout in seconds and the last Y reading to the device's
            // triggered read. The result is true only when it returns 1.
            int x = oMeter.TriggerXYZ(exposureTime, timeOutSeconds, lastY);
            return x == 1;
        }

        public double YMin
        {
            get 
            {
                return oMeter.Ymin;
            }
        }
        public double YMax
        {
            get
            {
                return oMeter.Ymax;
            }
        }
        public double X
        {
            get
            {
                // Each component is fetched from the device on access; none is cached in this
                // wrapper.
                return oMeter.X;
            }
        }
        public double Y
        {
            get
            {
                return oMeter.Y;
            }
        }
        public double Z
        {
            get
            {
                return oMeter.Z;
            }
        }
        public double IR1
        {
            get
            {
                return oMeter.IR1;
            }
        }
        public double IR2
        {
            get
            {
                return oMeter.IR2;
            }
        }

        /// <summary>
        /// Notifies clients that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify 
        /// listeners.</param>
        public void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null test and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
