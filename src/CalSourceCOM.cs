/*
 * Wraps one native pattern-source COM object behind the platform's source interface. It forwards
 * pattern commands, settings and named control values, and turns the 1-means-success returns into
 * bools. The constructor chooses what to load from the init object and packs the port and
 * addressing into one start-up integer. It then starts and licenses the source, and any failure
 * leaves IsLicensed false without throwing. Two capability flags are cached on first read and
 * IsFullscreen is tracked locally, while the other members query the device each time. Dispose
 * shuts down, unloads and destroys the native object, and logs an error instead of throwing it.
 */
using CalAppPlatform;
using CALMANV5Lib;
using System;
using System.ComponentModel;
using System.IO;

namespace CalWinCOM
{
    internal class CalSourceCOM : ICalSource, IDisposable, INotifyPropertyChanged
    {
        public bool IsLocal { get; private set; }
        public bool IsLicensed { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Kept so that a teardown failure can be logged with the hardware id.
        /// </summary>
        ISourceHardwareInit SourceInit;
        Source oSource;


        public CalSourceCOM(ISourceHardwareInit sourceInit)
        {
            SourceInit = sourceInit;

            oSource = new SourceClass();

            // Nothing below runs unless Create returns 1; if it does not, IsLocal and IsLicensed
            // stay false.
            int x = oSource.Create(sourceInit.HadwareID);

            if (x == 1) //success
            {
                string toLoad = "";
                // The first matching flag decides what is loaded: EXE loads the Dll name, Socket
                // loads the IP, and anything else loads the Path. Only the Socket case leaves
                // IsLocal false.
                if (sourceInit.EXE)
                {
                    toLoad = sourceInit.Dll;
                    IsLocal = true;
                }
                else if (sourceInit.Socket)
                {
                    toLoad = sourceInit.IP;
                }
                else
                {
                    toLoad = sourceInit.Path;
                    IsLocal = true;
                }

                int y = oSource.Load(toLoad);
                if (y == 1) //success
                {
                    // Stays 0 unless COMM is set. For an addressable source the group goes in the
                    // top byte and the ID in the byte above the 16-bit port. Port 3, group 2 and
                    // ID 5 give 3 + (2 << 24) + (5 << 16) = 33882115, or 0x02050003. A port above
                    // 16 bits or an ID above 8 bits runs into the neighbouring field.
                    int portOrExeType = 0;
                    if (sourceInit.COMM)
                    {
                        portOrExeType = sourceInit.CommPort;

                        if (sourceInit.Addressable)
                        {
                            portOrExeType = portOrExeType + (sourceInit.CommGroup << 24);
                            portOrExeType = portOrExeType + (sourceInit.CommID << 16);
                        }

                    }

                    int z = oSource.Startup(portOrExeType);

                    if (z == 1) //success
                    {
                        // Licensing is tried only after a successful Startup. A failed Load or
                        // Startup shows up here only as IsLicensed staying false.
                        int l = oSource.License("U3"); //if we don't license, we don't use
                        if (l == 1) //success
                        {
                            IsLicensed = true;
                        }
                    }

                }

            }

        }
        public string Version
        {
            get
            {
                //so called "Twelve character version string".
                return oSource.Version;
            }
        }
       
        //pattern command methods
        public bool CommandV4(string command, int level, bool isTenBit)
        {
            int x = oSource.CommandV4(command, level, isTenBit? (short)1 : (short)0);
            return (x == 1);
        }
        public bool ANSI_Command(int cols, int rows, bool isInverse)
        {
            // The native call takes rows before cols, the reverse of this method's parameter
            // order, and takes the inverse flag as an int rather than a short.
            int x = oSource.CommandANSI("ANSI", (short)rows, (short)cols, isInverse ? 1 : 0);
            return (x == 1);
        }
        public bool CommandRGB(int redLevel, int greenLevel, int blueLevel, bool isTenBit, int windowSize)
        {
            int x = oSource.CommandRGB(redLevel, greenLevel, blueLevel, isTenBit ? (short)1 : (short)0, windowSize);
       
            return (x == 1);
        }
        public string Name { get { return oSource.Name; } }
        public int Error
        {
            get
            {
                return oSource.Error;
            }
        }
        public int Bits
        {
            get
            {
                return oSource.Bits;
            }
        }
        public bool IsRGB
        {
            get
            {
                return oSource.IsRGB == 1;
            }
        }
        public bool IsPercent
        {
            get
            {
                return oSource.IsPercent == 1;
            }
        }

        //sourceType is IR or DVD player 
        bool? _IsIR;
        public bool IsIR
        {
            get
            {
                // Read once from the device and then cached for the life of the object, so a later
                // change on the device is not seen; IsDVD below works the same way.
                if (!_IsIR.HasValue)
                {
                    _IsIR = oSource.IsIR == 1;
                }
                return _IsIR.Value;
            }
        }

        bool? _IsDVD;   
        public bool IsDVD
        {
            get
            {
                if (!_IsDVD.HasValue)
                {
                    _IsDVD = oSource.IsDVD==1;
                }
                return _IsDVD.Value;
            }
        }



        public bool IsConnected
        {
            get
            {
                return oSource.IsConnected == 1;
            }
        }
        public bool IsAutomated
        {
            get
            {
                // Unlike the other flags, any non-zero value counts as true here.
                return oSource.IsAutomated != 0;
            }
        }


        /// <summary>
        /// Starts false and is set only by EnableFullScreen after the device accepts the change; it
        /// is never read back from the device.
        /// </summary>
        public bool IsFullscreen { get; private set; }

        public bool IsEXE
        {
            get
            {
                return oSource.IsEXE == 1;
            }
        }

        public bool IsSerial
        {
            get
            {
                return oSource.IsSerial == 1;
            }
        }
        public bool IsSocket
        {
            get
            {
                return oSource.IsSocket == 1;
            }
        }
        public bool IsMessage
        {
            get
            {
                return oSource.IsMessage == 1;
            }
        }
        public string Message
        {
            get
            {
                return oSource.Message;
            }
        }
        public void SetDelay(double delay)
        {
            oSource.SetDelay(delay);
        }
        public void SetRange(bool isVideo)
        {
            oSource.SetRange(isVideo ? (short)1 : (short)0);

        }
        public void EnableFullScreen(bool mode)
        {
            int x = oSource.EnableFullScreen(mode ? (short)1 : (short)0);
            if (x == 1)
            {
                IsFullscreen = mode;
            }
        }

        public bool ReSync()
        {
            int x = oSource.ReSync();
            return (x == 1);
        }

        public bool SetDVDPlayer(int playerID)
        {
            int x = oSource.DVD(playerID);
            return (x == 1);
        }

        public bool SetControl(string key, double value)
        {
            int x = oSource.SetControl(key, value);
            return (x == 1);
        }

        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private bool SetColorspace(string bytesAsString, string name)
        {
            int x = oSource.SetColorspace(bytesAsString, name);
            return x == 1;
        }



        bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // shut down the source
                // unload the dll
                // free all resources used by the source

                try
                {
                    // The null check covers a call made after the field was cleared. An error from
                    // any of the three steps is logged with the hardware id and not rethrown.
                    if (oSource != null)
                    {
                        oSource.Shutdown();
                        oSource.Unload();
                        oSource.Destroy();
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.WriteExceptionMessage(new Exception("Could not release source ID: " + SourceInit.HadwareID, ex));
                }
            }
                // These run outside the disposedValue check, so the field is cleared and the flag
                // set even after a failed teardown, and later calls skip the native steps.
                oSource = null;
                disposedValue = true;
        }



        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

   

        ~CalSourceCOM()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }


        #region ICalSource Members


        public int SourceID
        {
            get
            {
               return oSource.Source;
            }           
        }

        /// <summary>
        /// Callers that go through the ICalSource interface reach this explicit implementation.
        /// </summary>
        bool ICalSource.SetColorspace(string bytesAsString, string name)
        {
            var val = oSource.SetColorspace(bytesAsString, name);
            return val == 1;
        }

        public bool SetControlValue(string key, double value)
        {
            var val = oSource.SetControl(key, value);
            return val == 1;
        }



        public bool SetControlString(string key, string value, bool updateNow)
        {
            var result = oSource.SetString(key,value);
            return result == 1;
        }

        public double GetControlValue(string key)
        {
            // Unlike the Set calls, the reads are not checked for success; the device's value for
            // the key is returned as it is.
            return oSource.get_Control(key);
        }

        public string GetControlString(string key)
        {
            return oSource.get_String(key);
        }
        public string GetControlList(string key)
        {
            return oSource.get_ControlList(key);
        }

        #endregion
    }
}
