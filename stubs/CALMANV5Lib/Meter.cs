// Stand-in for the native device library CALMANV5Lib (a COM type library that cannot be had).
// It drives no meter: it measures the simulated screen of Bench. Every licence is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CALMANV5Lib
{
    [ComImport, Guid("8FB60C70-CE81-4316-B9E6-C706DD7A11B9"), CoClass(typeof(MeterClass))]
    public interface Meter
    {
        int Create(int meterTypeID);
        int Load(string driver);
        int Startup(int port);
        int License(string key);
        int Shutdown();
        int Unload();
        int Destroy();
        void CancelConnect();
        void EnableSound(int enable);
        int LastError { get; }
        string Name { get; }
        string serialNumber { get; }
        string DeviceSerialNumber { get; }
        string Version { get; }
        string Version2 { get; }
        string Version3 { get; }
        int IsTristimulus { get; }
        int IsSpectrometer { get; }
        int HasButton { get; }
        int IsPointer { get; }
        int IsIndicator { get; }
        string InventoryUSB { get; }
        string get_InventoryManufacture(int manufacturerMask);
        string get_InventoryManufacturePort(int manufacturerMask, int port);
        int ReadXYZ(int exposureTime);
        int TriggerXYZ(int exposureTime, int timeOutSeconds, double lastY);
        int ReadSpectrum(int exposureTime);
        double X { get; }
        double Y { get; }
        double Z { get; }
        double Ymin { get; }
        double Ymax { get; }
        double IR1 { get; }
        double IR2 { get; }
        int Spectrums { get; }
        int SpectrumBase { get; }
        int SpectrumIncrement { get; }
        double get_Spectrum(int index);
        int LowLightHandler { get; }
        void SetLowLightHandler(short enable);
        double LowExposure { get; }
        void SetLowExposure(double exposure);
        double LowTrigger { get; }
        void SetLowTrigger(double level);
        double HighExposure { get; }
        void SetHighExposure(double exposure);
        int unit { get; }
        void SetUnit(int unit);
        void SetButton(int action);
        int get_IsButtonPressed(int button);
        int Pointer { get; }
        void SetPointer(short on);
        int Indicator { get; }
        void SetIndicator(short on);
        int IsProjector { get; }
        int IsScreen { get; }
        int IsCRT { get; }
        int Calibrate(short now);
        int IsInit { get; }
        int IsCalibrated { get; }
        int MaxCalibration { get; }
        int NextCalibration { get; }
        string Message { get; }
        int Sync(short now);
        int IsSync { get; }
        int IsSynced { get; }
        int IsUserSync { get; }
        double RefreshRate { get; }
        void SetRefreshRate(double rate);
        string SyncMessage { get; }
        int SyncType { get; }
        void SetSyncType(int type);
        int Mode(int mode);
        string get_CalibrationName(int mode);
        void SetMatrix(double[] XArray, double[] YArray, double[] ZArray, int type);
        int UpdateCalibrationTableXYZ(double[] RefWhite, double[] RefRed, double[] RefGreen, double[] RefBlue, double[] TargetWhite, double[] TargetRed, double[] TargetGreen, double[] TargetBlue, int num, string desc);
        int UpdateCalibrationTableXYZIR(double[] RefWhite, double[] RefRed, double[] RefGreen, double[] RefBlue, double[] TargetWhite, double[] TargetRed, double[] TargetGreen, double[] TargetBlue, int num, string desc);
    }

    public class MeterClass : Device, Meter
    {
        public static readonly Connector Connecting = new Connector();
        const int BlackInitSeconds = 3600;
        const int FirstWavelength = 380, Step = 5;

        int type = -1;
        string driver;
        int port;
        bool started;
        int sound;
        double[] reading = new double[3];
        double[] spectrum = new double[0];
        double[][] matrix;
        int button;
        DateTime? blackInit;
        bool synced, userRate;
        int mode;
        readonly Dictionary<int, string> modes = new Dictionary<int, string> { { 0, "LCD" }, { 1, "CRT" }, { 2, "Projector" }, { 3, "Screen" } };

        int NotStarted() => Fail(Bench.NotReady, "meter not started");

        public int Create(int meterTypeID) => meterTypeID < 0 ? Fail(Bench.BadArgument, "no meter type " + meterTypeID) : Ok(() => type = meterTypeID);
        public int Load(string driver) => type < 0 || string.IsNullOrEmpty(driver) ? Fail(Bench.BadArgument, "no driver") : Ok(() => this.driver = driver);

        public int Startup(int port) => Start(Connecting, driver != null, port, () => { this.port = port; started = true; });
        public int Shutdown() => Ok(() => started = false);
        public int Unload() => Ok(() => driver = null);
        public int Destroy() => Ok(() => type = -1);
        public void CancelConnect() => Connecting.Cancel();
        public void EnableSound(int enable) => sound = enable;

        public string Name => "Meter " + type + " (" + driver + ")";
        public string serialNumber => started ? port.ToString() : "";
        public string DeviceSerialNumber => started ? driver + "-" + port : "";
        public string Version => driver;
        public string Version2 => "type " + type;
        public string Version3 => "sound " + sound;
        public int IsTristimulus => Is(started);
        public int IsSpectrometer => Is(started);
        public int HasButton => Is(started);
        public int IsPointer => Is(started);
        public int IsIndicator => Is(started);

        /// <summary>
        /// No meter is plugged into the simulated bench, so every scan finds nothing.
        /// </summary>
        public string InventoryUSB => "";
        public string get_InventoryManufacture(int manufacturerMask) => "";
        public string get_InventoryManufacturePort(int manufacturerMask, int port) => "";

        /// <summary>
        /// Measures the screen and applies the matrix that SetMatrix set.
        /// </summary>
        public int ReadXYZ(int exposureTime)
        {
            if (!started)
                return NotStarted();
            double[] xyz = Bench.XYZ();
            reading = matrix == null ? xyz : matrix.Select(row => row.Zip(xyz, (a, b) => a * b).Sum()).ToArray();
            Ymin = Ymin == 0 ? Y : Math.Min(Ymin, Y);
            Ymax = Math.Max(Ymax, Y);
            IR1 = Bench.Spectrum(700);
            IR2 = Bench.Spectrum(750);
            return 1;
        }

        /// <summary>
        /// Fires once the reading differs from lastY, that is when the screen has changed.
        /// </summary>
        public int TriggerXYZ(int exposureTime, int timeOutSeconds, double lastY)
        {
            int result = ReadXYZ(exposureTime);
            return result == 1 && Y == lastY ? Fail(Bench.TimedOut, "no change to trigger on") : result;
        }

        public int ReadSpectrum(int exposureTime)
        {
            if (!started)
                return NotStarted();
            spectrum = Enumerable.Range(0, 81).Select(i => Bench.Spectrum(FirstWavelength + i * Step)).ToArray();
            return 1;
        }

        public double X => reading[0];
        public double Y => reading[1];
        public double Z => reading[2];
        public double Ymin { get; private set; }
        public double Ymax { get; private set; }
        public double IR1 { get; private set; }
        public double IR2 { get; private set; }
        public int Spectrums => spectrum.Length;
        public int SpectrumBase => FirstWavelength;
        public int SpectrumIncrement => Step;
        public double get_Spectrum(int index) => spectrum[index];

        public int LowLightHandler { get; private set; }
        public void SetLowLightHandler(short enable) => LowLightHandler = enable;
        public double LowExposure { get; private set; }
        public void SetLowExposure(double exposure) => LowExposure = exposure;
        public double LowTrigger { get; private set; }
        public void SetLowTrigger(double level) => LowTrigger = level;
        public double HighExposure { get; private set; }
        public void SetHighExposure(double exposure) => HighExposure = exposure;
        public int unit { get; private set; }
        public void SetUnit(int unit) => this.unit = unit;
        public void SetButton(int action) => button = action;

        /// <summary>
        /// The simulated button reads pressed while it has an action.
        /// </summary>
        public int get_IsButtonPressed(int button) => Is(button == 0 && this.button != 0);
        public int Pointer { get; private set; }
        public void SetPointer(short on) => Pointer = on;
        public int Indicator { get; private set; }
        public void SetIndicator(short on) => Indicator = on;
        public int IsProjector => Is(modes[mode] == "Projector");
        public int IsScreen => Is(modes[mode] == "Screen");
        public int IsCRT => Is(modes[mode] == "CRT");

        /// <summary>
        /// Black init: now forces it, otherwise it runs only when one is due.
        /// </summary>
        public int Calibrate(short now)
        {
            if (!started)
                return NotStarted();
            if (now == 1 || IsInit == 1)
                blackInit = DateTime.Now;
            return 1;
        }

        public int IsInit => Is(NextCalibration == 0);
        public int IsCalibrated => Is(blackInit.HasValue);
        public int MaxCalibration => BlackInitSeconds;
        public int NextCalibration => blackInit.HasValue ? Math.Max(0, BlackInitSeconds - (int)(DateTime.Now - blackInit.Value).TotalSeconds) : 0;
        public string Message => blackInit.HasValue ? "Black init done at " + blackInit.Value.ToLongTimeString() : "Black init required";

        /// <summary>
        /// Syncs to the rate the user set, or else to the screen's.
        /// </summary>
        public int Sync(short now)
        {
            if (!started)
                return NotStarted();
            if (!userRate)
                RefreshRate = Bench.RefreshRate;
            return Ok(() => synced = true);
        }

        public int IsSync => Is(started);
        public int IsSynced => Is(synced);
        public int IsUserSync => Is(userRate);
        public double RefreshRate { get; private set; }
        public void SetRefreshRate(double rate)
        {
            RefreshRate = rate;
            userRate = true;
        }
        public string SyncMessage => synced ? "Synced to " + RefreshRate + " Hz" : "Not synced";
        public int SyncType { get; private set; }
        public void SetSyncType(int type) => SyncType = type;

        public int Mode(int mode) => modes.ContainsKey(mode) ? Ok(() => this.mode = mode) : Fail(Bench.BadArgument, "no mode " + mode);
        public string get_CalibrationName(int mode) => modes.TryGetValue(mode, out string name) ? name : "";
        public void SetMatrix(double[] XArray, double[] YArray, double[] ZArray, int type) => matrix = new[] { XArray, YArray, ZArray };

        /// <summary>
        /// Stores a calibration table as mode num, named desc.
        /// </summary>
        public int UpdateCalibrationTableXYZ(double[] RefWhite, double[] RefRed, double[] RefGreen, double[] RefBlue, double[] TargetWhite, double[] TargetRed, double[] TargetGreen, double[] TargetBlue, int num, string desc)
        {
            if (new[] { RefWhite, RefRed, RefGreen, RefBlue, TargetWhite, TargetRed, TargetGreen, TargetBlue }.Any(xyz => xyz == null || xyz.Length < 3))
                return Fail(Bench.BadArgument, "a table needs X, Y and Z for each colour");
            return Ok(() => modes[num] = desc);
        }

        public int UpdateCalibrationTableXYZIR(double[] RefWhite, double[] RefRed, double[] RefGreen, double[] RefBlue, double[] TargetWhite, double[] TargetRed, double[] TargetGreen, double[] TargetBlue, int num, string desc)
            => UpdateCalibrationTableXYZ(RefWhite, RefRed, RefGreen, RefBlue, TargetWhite, TargetRed, TargetGreen, TargetBlue, num, desc);
    }
}
