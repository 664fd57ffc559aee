// Stand-in for the host application's platform assembly (namespace CalAppPlatform), which cannot be had:
// only the members that CalWinCOM calls.
using System;

namespace CalAppPlatform
{
    public interface ICalMeter : IDisposable
    {
        bool IsLicensed { get; }
        bool IsConnected { get; }
        int LastError { get; }
        string Name { get; }
        string SerialNumber { get; }
        string DeviceSerialNumber { get; }
        bool IsTristimulus { get; }
        bool IsSpectrometer { get; }
        int SpectrumIncrement { get; }
        int SpectrumBase { get; }
        int SpectrumSamples { get; }
        double GetSpectrumIntensity(int spectrumSampleIndex);
        bool LowLightHandlerEnabled { get; set; }
        double LowLightExposureMode { get; set; }
        double LowLightTriggerLevel { get; set; }
        double StandardExposure { get; set; }
        MeterInternalLumaUnits Unit { get; set; }
        bool HasButton { get; }
        int ButtonAction { get; set; }
        bool IsButtonPressed { get; }
        bool HasPointer { get; }
        bool IsPointerOn { get; set; }
        bool HasStatusLights { get; }
        bool UseStatusLight { get; set; }
        bool IsProjector { get; }
        bool IsScreen { get; }
        bool IsCRT { get; }
        string Version { get; }
        string Version2 { get; }
        string Version3 { get; }
        bool DoInit(bool now);
        bool RequiresInit { get; }
        int BlackInitInteval { get; }
        int RemainingBlackInit { get; }
        bool IsCalibrated { get; }
        string InitMessage { get; }
        bool DoSync(bool now);
        bool CanSync { get; }
        bool IsSynced { get; }
        bool IsUserSync { get; }
        double RefreshRate { get; set; }
        string SyncMessage { get; }
        bool SetMeterMode(int meterMode);
        string GetModeName(int modeId);
        void SetMatrix(double[] XArray, double[] YArray, double[] ZArray, int type);
        bool UpdateCalibrationTableXYZIR(double[] RefWhite, double[] RefRed, double[] RefGreen, double[] RefBlue, double[] TargetWhite, double[] TargetRed, double[] TargetGreen, double[] TargetBlue, int num, string desc);
        bool UpdateCalibrationTableXYZ(double[] RefWhite, double[] RefRed, double[] RefGreen, double[] RefBlue, double[] TargetWhite, double[] TargetRed, double[] TargetGreen, double[] TargetBlue, int num, string desc);
        MeterSyncModes MeterSyncMode { get; set; }
        bool ReadSpectrum(int exposureTime);
        bool ReadXYZ(int exposureTime);
        bool TriggerXYZ(int exposureTime, int timeOutSeconds,double lastY);
        double YMin { get; }
        double YMax { get; }
        double X { get; }
        double Y { get; }
        double Z { get; }
        double IR1 { get; }
        double IR2 { get; }
    }

    public interface ICalSource : IDisposable
    {
        bool IsLocal { get; }
        bool IsLicensed { get; }
        string Version { get; }
        bool CommandV4(string command, int level, bool isTenBit);
        bool ANSI_Command(int cols, int rows, bool isInverse);
        bool CommandRGB(int redLevel, int greenLevel, int blueLevel, bool isTenBit, int windowSize);
        string Name { get; }
        int Error { get; }
        int Bits { get; }
        bool IsRGB { get; }
        bool IsPercent { get; }
        bool IsIR { get; }
        bool IsDVD { get; }
        bool IsConnected { get; }
        bool IsAutomated { get; }
        bool IsFullscreen { get; }
        bool IsEXE { get; }
        bool IsSerial { get; }
        bool IsSocket { get; }
        bool IsMessage { get; }
        string Message { get; }
        void SetDelay(double delay);
        void SetRange(bool isVideo);
        void EnableFullScreen(bool mode);
        bool ReSync();
        bool SetDVDPlayer(int playerID);
        bool SetControl(string key, double value);
        int SourceID { get; }
        bool SetControlValue(string key, double value);
        bool SetControlString(string key, string value, bool updateNow);
        double GetControlValue(string key);
        string GetControlString(string key);
        string GetControlList(string key);
        bool SetColorspace(string bytesAsString, string name);
    }

    public interface ICalUIRT : IDisposable
    {
        bool Connected { get; }
        bool Learn();
        int LearnPercent { get; }
        int LearnSignalStrength { get; }
        string LearnPronto { get; }
        void SendPronto(string prontoCode);
    }

    public interface ICalDisplay : IDisposable
    {
        bool IsConnected { get; }
        bool IsLicensed { get; }
        bool RequiresActivation { get; }
        int InstanceNumber { get; }
        string Name { get; }
        bool IsVideoRange { get; set; }
        bool IsCalibrationModeDevice { get; }
        bool CalibrationMode { get; set; }
        bool IsFastUpdate { get; }
        int MemoryID { get; set; }
        string GetActiveMemories { get; }
        string Status1 { get; }
        int LastError { get; }
        string LastErrorStr { get; }
        Grayscale_ControlType RGB { get; }
        CMS_ControlPoints Gamut { get; }
        string Luminance { get; }
        string SerialNumber { get; }
        bool LicenseClient();
        bool ResetAll();
        bool Reset1DLUT();
        bool Reset3DLUT();
        bool ResetCMS();
        bool ResetDDC();
        bool ResetICC();
        bool ResetWall();
        bool CommitUpdates();
        bool WriteToPersistentStorage();
        string GrayscaleBitmask { get; set; }
        string[] ActiveDataPoints { get; }
        void SetChannels(int pointCount);
        double GetRed(int bitLevel);
        double GetGreen(int bitLevel);
        double GetBlue(int bitLevel);
        double GetGamma(int bitLevel);
        void SetRed(int bitLevel, double value, bool doNow);
        void SetGreen(int bitLevel, double value, bool doNow);
        void SetBlue(int bitLevel, double value, bool doNow);
        void SetGamma(int bitLevel, double value, bool doNow);
        void SetRGB(int bitLevel, double redValue, double greenValue, double blueValue, bool doNow);
        string[] ActiveCubeDataPoints { get; }
        void SetLUTThreeD(int cubeIndex);
        void SetThreeDPoints(string datapointMask);
        void SetThreeDBitDepth(int bitDepth);
        double GetThreeDLutPointRed(ushort redIndex, ushort greenIndex, ushort blueIndex);
        double GetThreeDLutPointGreen(ushort redIndex, ushort greenIndex, ushort blueIndex);
        double GetThreeDLutPointBlue(ushort redIndex, ushort greenIndex, ushort blueIndex);
        bool SetThreeDLutPoint(ushort redIndex, ushort greenIndex, ushort blueIndex, double redValue, double greenValue, double blueValue);
        bool SaveConfig(string path);
        bool RestoreConfig(string path);
        bool WriteThreeDLut();
        bool SaveThreeDLut(string path, string fileName, int format);
        bool LoadThreeDLut(string directoryName, string fileName, int format);
        bool SetEnableIdentityGrayscale3DL(bool Enable);
        bool UnityGrayscale(int gamma_formula, double gamma, double Rx, double Ry, double Gx, double Gy, double Bx, double By, double Wx, double Wy, double WY);
        string Capability();
        double GetNativeMinimum(string key);
        double GetNativeMaximum(string key);
        double GetNativeIncrement(string key);
        double GetNativeDefault(string key);
        double GetControlValue(string key);
        string GetControlList(string key);
        string GetControlString(string key);
        bool SetControl(string key, double value, bool update);
        bool SetControlString(string key, string value, bool update);
        void SetICCBuffer(byte[] iccBytes, int ver);
        void SetGrayscaleMeasurements(string data);
        void SetGamutMeasurements(string data);
        string GetArrayDimensions();
        double[] GetArrayOrder();
        bool SetRedLuminance(double value, bool updateNow);
        bool SetGreenLuminance(double value, bool updateNow);
        bool SetBlueLuminance(double value, bool updateNow);
        bool SetCyanLuminance(double value, bool updateNow);
        bool SetMagentaLuminance(double value, bool updateNow);
        bool SetYellowLuminance(double value, bool updateNow);
        bool SetWhiteLuminance(double value, bool updateNow);
        double RedLuminance { get; }
        double GreenLuminance { get; }
        double BlueLuminance { get; }
        double CyanLuminance { get; }
        double MagentaLuminance { get; }
        double YellowLuminance { get; }
        double WhiteLuminance { get; }
        bool SetRedHue(double value, bool updateNow);
        bool SetGreenHue(double value, bool updateNow);
        bool SetBlueHue(double value, bool updateNow);
        bool SetCyanHue(double value, bool updateNow);
        bool SetMagentaHue(double value, bool updateNow);
        bool SetYellowHue(double value, bool updateNow);
        bool SetWhiteHue(double value, bool updateNow);
        double RedHue { get; }
        double GreenHue { get; }
        double BlueHue { get; }
        double CyanHue { get; }
        double MagentaHue { get; }
        double YellowHue { get; }
        double WhiteHue { get; }
        bool SetRedSaturation(double value, bool updateNow);
        bool SetGreenSaturation(double value, bool updateNow);
        bool SetBlueSaturation(double value, bool updateNow);
        bool SetCyanSaturation(double value, bool updateNow);
        bool SetMagentaSaturation(double value, bool updateNow);
        bool SetYellowSaturation(double value, bool updateNow);
        bool SetWhiteSaturation(double value, bool updateNow);
        double RedSaturation { get; }
        double GreenSaturation { get; }
        double BlueSaturation { get; }
        double CyanSaturation { get; }
        double MagentaSaturation { get; }
        double YellowSaturation { get; }
        double WhiteSaturation { get; }
        double RedRed { get; }
        double RedGreen { get; }
        double RedBlue { get; }
        double GreenRed { get; }
        double GreenGreen { get; }
        double GreenBlue { get; }
        double BlueRed { get; }
        double BlueGreen { get; }
        double BlueBlue { get; }
        double CyanRed { get; }
        double CyanGreen { get; }
        double CyanBlue { get; }
        double MagentaRed { get; }
        double MagentaGreen { get; }
        double MagentaBlue { get; }
        double YellowRed { get; }
        double YellowGreen { get; }
        double YellowBlue { get; }
        double WhiteRed { get; }
        double WhiteGreen { get; }
        double WhiteBlue { get; }
        bool SetRedRGB(double red, double green, double blue, bool updateNow);
        bool SetGreenRGB(double red, double green, double blue, bool updateNow);
        bool SetBlueRGB(double red, double green, double blue, bool updateNow);
        bool SetCyanRGB(double red, double green, double blue, bool updateNow);
        bool SetMagentaRGB(double red, double green, double blue, bool updateNow);
        bool SetYellowRGB(double red, double green, double blue, bool updateNow);
        bool SetWhiteRGB(double red, double green, double blue, bool updateNow);
    }
}
