/*
 * Wraps the native infrared-remote COM object so it can learn a code, report learning progress and
 * send Pronto-format codes. The object is created on a dedicated MTA thread while the constructor
 * blocks until that thread signals. All later calls go through the object created there. Dispose
 * destroys the native object and swallows any error.
 */
using CALMANV5Lib;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace CalWinCOM
{
    public class CalUIRT_COM : CalAppPlatform.ICalUIRT, INotifyPropertyChanged, IDisposable
    {
        UIRT myUIRT;
    
        bool connected;

        public event PropertyChangedEventHandler PropertyChanged;

        internal CalUIRT_COM()
        {
            using (AutoResetEvent asyncWaitingFlag = new AutoResetEvent(false))
            {
                // IsBackground false makes this a foreground thread; it ends once CreateUIRT
                // returns.
                Thread mythread = new Thread(CreateUIRT) { IsBackground = false }; 
                mythread.SetApartmentState(ApartmentState.MTA);
                // The event is passed as the thread argument. WaitOne returns only after
                // CreateUIRT calls Set, which it does whether or not Create succeeded.
                mythread.Start(asyncWaitingFlag);
                //wait on event until the UIRT is created
                asyncWaitingFlag.WaitOne();
            }
        }

        void CreateUIRT(object objWaitHandle)
        {
            myUIRT = new UIRTClass();

            int x = myUIRT.Create();
            if (x == 1) //success
            {
                // Connected reports only this result of Create and is not updated later.
                connected = true;
            }
            ((AutoResetEvent)objWaitHandle).Set();
          
        }

        public bool Connected
        {
            get
            {
                return connected;
            }
        }

        public bool Learn()
        {
            int x = myUIRT.Learn();
            return x == 1;
        }
        public int LearnPercent
        {
            get
            {
                return myUIRT.LearnPercent;
            }
        }
        public int LearnSignalStrength
        {
            get
            {
                return myUIRT.LearnSignal;
            }
        }
        public string LearnPronto
        {
            get
            {
                return myUIRT.LearnPronto;
            }
        }
        public void SendPronto(string prontoCode)
        {
            myUIRT.Send(prontoCode);
        }





        #region IDisposable Members

        private bool disposedValue = false;

        // This code added to correctly implement the disposable pattern.

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                try
                {
                    if (myUIRT != null)
                        myUIRT.Destroy();
                    myUIRT = null;
                }
                catch
                {
                }
            }
            // Set even when Destroy throws, so a failed teardown is not retried.
            disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        ~CalUIRT_COM()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }
    }
}
