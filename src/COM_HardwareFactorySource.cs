/*
 * Builds the COM-backed meter, source, display and infrared-remote wrappers for the platform's
 * hardware factory. It also performs one-shot cancel and inventory actions. Each of those actions
 * creates a new COM object of its own, makes one call and then tears the object down. So the
 * actions share no state with the wrappers returned by the Get methods, or with each other.
 */
using CalAppPlatform;
using CALMANV5Lib;

namespace CalWinCOM
{
    public class COM_HardwareFactorySource : IHardwareFactorySource
    {
        public ICalMeter GetMeter(int meterSerial,  IMeterDeviceInfo deviceInfo)
        {
            return new CalMeterCom(meterSerial, deviceInfo);
        }
        
        public ICalSource GetSource(ISourceHardwareInit sourceInit)
        {            
            return new CalSourceCOM(sourceInit);
        }
        public ICalDisplay GetDisplay(IDisplayInitObject displayInit)
        {
            return new CalDisplayCOM(displayInit);
        }
        public ICalUIRT GetUIRT()
        {
            return new CalUIRT_COM();
        }

        public void CancelMeterConnect()
        {
            // Cancelling goes through a freshly created meter object, not through any wrapper
            // already handed out, and that temporary object is destroyed straight afterwards.
            Meter meter = new MeterClass();
            meter.CancelConnect();
            meter.Destroy();
        }
        public void CancelSourceConnect()
        {
            Source source = new SourceClass();
            source.CancelConnect();
            source.Destroy();
        }
        public void CancelDisplayConnect()
        {
            Display display = new DisplayClass();
            display.CancelConnect();
            display.Destroy();
        }

        public string InventoryMetersUSB()
        {
            Meter scanner = new MeterClass();
            var inventory = scanner.InventoryUSB;
            // Only the COM reference is released here; unlike the serial inventory below, Destroy
            // is not called on this scanner.
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(scanner);
            return inventory;
        }

        public string InventoryMeterSerial(int manufacturerMask, int portNumber)
        {
            Meter scanner = new MeterClass();

            string returnString = string.Empty;
            try
            {
                // A port number of zero asks for inventory across the manufacturer mask without
                // naming a port. Any other value, such as 3, restricts the query to that port.
                if (portNumber == 0)
                {
                    returnString = scanner.get_InventoryManufacture(manufacturerMask);
                }
                else
                {
                    returnString = scanner.get_InventoryManufacturePort(manufacturerMask, portNumber);
                }
            }
            catch
            {
                //it's OK if this diddn't work
                AppLogger.WriteStatusMessage("Inventory On MeterType: " + manufacturerMask + " Port: " + portNumber + " Returned no Inventory");
            }
            // Reached on success and after a swallowed failure alike; a failed query returns the
            // empty string set above, and the failure is only written to the status log.
            scanner.Destroy();
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(scanner);
            return returnString;
        }
    }
}
