// Stand-in for the native device library CALMANV5Lib (a COM type library that cannot be had).
// It drives no display: it keeps what it is sent, and reads it back. Every licence is refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALMANV5Lib
{
    [ComImport, Guid("A7F1E355-74CC-4EA7-AADA-952AB498163F"), CoClass(typeof(DisplayClass))]
    public interface Display
    {
        int Create(int displayID);
        int Load(string ip);
        int Startup(int port);
        int License(string key);
        int LicenseClient(string serialNumber);
        int Shutdown();
        int Unload();
        int Destroy();
        void CancelConnect();
        int LastError { get; }
        string LastErrorString { get; }
        string Name { get; }
        int Range { get; }
        int SetRange(short isVideo);
        int IsCalibrationMode { get; }
        int CalibrationMode { get; }
        int SetCalibrationMode(short on);
        int IsUpdate { get; }
        int LUT { get; }
        int SetLUT(int memory);
        string Heads { get; }
        string Version { get; }
        string RGB { get; }
        string Gamut { get; }
        string Luminance { get; }
        string serialNumber { get; }
        int ResetALL();
        int Reset1DLUT();
        int Reset3DLUT();
        int ResetCMS();
        int ResetDDC();
        int ResetICC();
        int ResetWall();
        int update();
        int WritePersistent();
        string Bitmask { get; }
        int SetBitmask(string mask);
        string dataPoints { get; }
        int SetChannels(int pointCount);
        double get_red(int bitLevel);
        double get_green(int bitLevel);
        double get_blue(int bitLevel);
        double get_Gamma(int bitLevel);
        int SetRedUpdate(int bitLevel, double value, short doNow);
        int SetGreenUpdate(int bitLevel, double value, short doNow);
        int SetBlueUpdate(int bitLevel, double value, short doNow);
        int SetGammaUpdate(int bitLevel, double value, short doNow);
        int SetRGBUpdate(int bitLevel, double red, double green, double blue, short doNow);
        int UnityGrayscale(int gamma_formula, double gamma, double Rx, double Ry, double Gx, double Gy, double Bx, double By, double Wx, double Wy, double WY);
        string CubeDatapoints { get; }
        int SetLUTThreeD(int cubeIndex);
        int SetThreeDPoints(string datapointMask);
        int SetThreeDBitDepth(int bitDepth);
        double get_ThreeDLutPointRed(ushort redIndex, ushort greenIndex, ushort blueIndex);
        double get_ThreeDLutPointGreen(ushort redIndex, ushort greenIndex, ushort blueIndex);
        double get_ThreeDLutPointBlue(ushort redIndex, ushort greenIndex, ushort blueIndex);
        int SetThreeDLutPoint(ushort redIndex, ushort greenIndex, ushort blueIndex, double redValue, double greenValue, double blueValue);
        int WriteThreeDLut();
        int SaveThreeDLut(string path, string fileName, int format);
        int LoadThreeDLut(string directoryName, string fileName, int format);
        int SetEnableIdentityGrayscale3DL(int enable);
        int SaveConfig(string path);
        int RestoreConfig(string path);
        string Capability(string key);
        double get_NativeMinimum(string key);
        double get_NativeMaximum(string key);
        double get_NativeIncrement(string key);
        double get_NativeDefault(string key);
        double get_Control(string key);
        string get_String(string key);
        string get_ControlList(string key);
        int SetControl(string key, double value, short update);
        int SetString(string key, string value, short update);
        void SetICCBuffer(string buffer, int version);
        void SetGrayscale(string data, short update);
        void SetGamut(string data, short update);
        string ArrayDimension { get; }
        string ArrayOrder { get; }
        int SetRedLuminanceUpdate(double value, short update);
        int SetRedHue(double value, short update);
        int SetRedSaturation(double value, short update);
        int SetRedRGB(double red, double green, double blue, short update);
        double RedLuminance { get; }
        double RedHue { get; }
        double RedSaturation { get; }
        double RedRed { get; }
        double RedGreen { get; }
        double RedBlue { get; }
        int SetGreenLuminanceUpdate(double value, short update);
        int SetGreenHue(double value, short update);
        int SetGreenSaturation(double value, short update);
        int SetGreenRGB(double red, double green, double blue, short update);
        double GreenLuminance { get; }
        double GreenHue { get; }
        double GreenSaturation { get; }
        double GreenRed { get; }
        double GreenGreen { get; }
        double GreenBlue { get; }
        int SetBlueLuminanceUpdate(double value, short update);
        int SetBlueHue(double value, short update);
        int SetBlueSaturation(double value, short update);
        int SetBlueRGB(double red, double green, double blue, short update);
        double BlueLuminance { get; }
        double BlueHue { get; }
        double BlueSaturation { get; }
        double BlueRed { get; }
        double BlueGreen { get; }
        double BlueBlue { get; }
        int SetCyanLuminanceUpdate(double value, short update);
        int SetCyanHue(double value, short update);
        int SetCyanSaturation(double value, short update);
        int SetCyanRGB(double red, double green, double blue, short update);
        double CyanLuminance { get; }
        double CyanHue { get; }
        double CyanSaturation { get; }
        double CyanRed { get; }
        double CyanGreen { get; }
        double CyanBlue { get; }
        int SetMagentaLuminanceUpdate(double value, short update);
        int SetMagentaHue(double value, short update);
        int SetMagentaSaturation(double value, short update);
        int SetMagentaRGB(double red, double green, double blue, short update);
        double MagentaLuminance { get; }
        double MagentaHue { get; }
        double MagentaSaturation { get; }
        double MagentaRed { get; }
        double MagentaGreen { get; }
        double MagentaBlue { get; }
        int SetYellowLuminanceUpdate(double value, short update);
        int SetYellowHue(double value, short update);
        int SetYellowSaturation(double value, short update);
        int SetYellowRGB(double red, double green, double blue, short update);
        double YellowLuminance { get; }
        double YellowHue { get; }
        double YellowSaturation { get; }
        double YellowRed { get; }
        double YellowGreen { get; }
        double YellowBlue { get; }
        int SetWhiteLuminanceUpdate(double value, short update);
        int SetWhiteHue(double value, short update);
        int SetWhiteSaturation(double value, short update);
        int SetWhiteRGB(double red, double green, double blue, short update);
        double WhiteLuminance { get; }
        double WhiteHue { get; }
        double WhiteSaturation { get; }
        double WhiteRed { get; }
        double WhiteGreen { get; }
        double WhiteBlue { get; }
    }

    public class DisplayClass : Device, Display
    {
        public static readonly Connector Connecting = new Connector();
        /// <summary>
        /// Every control of the simulated display runs natively from 0 to 100 in steps of 1.
        /// </summary>
        const double NativeMinimum = 0, NativeMaximum = 100, NativeIncrement = 1, NativeDefault = 50;
        const int DSP_UNSUPPORTED = 202;
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        int id = -1;
        string ip;
        int port;
        bool connected, pending;
        string bitmask = "", cubeMask = "";
        readonly SortedSet<int> memories = new SortedSet<int>();
        readonly Dictionary<string, double> settings = new Dictionary<string, double>(), controls = new Dictionary<string, double>(),
            cms = new Dictionary<string, double>(), lut1D = new Dictionary<string, double>();
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        readonly Dictionary<string, double[]> lut3D = new Dictionary<string, double[]>();

        /// <summary>
        /// The tables that SaveConfig writes, numbered in the file by their place here.
        /// </summary>
        Dictionary<string, double>[] Config => new[] { settings, controls, cms, lut1D };

        double Setting([CallerMemberName] string key = null) => settings.TryGetValue(key, out double value) ? value : 0;
        int Set(string key, double value) => Ok(() => settings[key] = value);
        string Text([CallerMemberName] string key = null) => texts.TryGetValue(key, out string value) ? value : null;

        /// <summary>
        /// A change sent without its update flag waits for update().
        /// </summary>
        void Hold(short update)
        {
            if (update == 0)
                pending = true;
        }

        int WithFile(Action job, int success)
        {
            try
            {
                job();
                return success;
            }
            catch (Exception ex)
            {
                return Fail(Bench.FileError, ex.Message);
            }
        }

        public int Create(int displayID) => displayID < 0 ? Fail(Bench.BadArgument, "no display " + displayID) : Ok(() => id = displayID);

        /// <summary>
        /// Takes an IP address, or "" for a display that is not on the network.
        /// </summary>
        public int Load(string ip)
        {
            if (id < 0)
                return Fail(Bench.NotReady, "display not created");
            if (ip != "" && !IPAddress.TryParse(ip, out _))
                return Fail(Bench.BadArgument, "not an IP address: " + ip);
            return Ok(() => this.ip = ip);
        }

        public int Startup(int port) => Start(Connecting, ip != null, port, () => { this.port = port; connected = true; });

        public int LicenseClient(string serialNumber) => Fail(Bench.Refused, "licence refused");
        public int Shutdown() => Ok(() => connected = false);
        public int Unload() => Ok(() => ip = null);
        public int Destroy() => Ok(() => id = -1);
        public void CancelConnect() => Connecting.Cancel();

        public string Name => "Display " + id + (string.IsNullOrEmpty(ip) ? "" : " at " + ip);
        public int Range => (int)Setting();
        public int SetRange(short isVideo) => Set("Range", isVideo);
        public int IsCalibrationMode => Is(connected);
        public int CalibrationMode => (int)Setting();
        public int SetCalibrationMode(short on) => Set("CalibrationMode", on);

        /// <summary>
        /// A display on the network holds changes until update(); any other applies them at once.
        /// </summary>
        public int IsUpdate => Is(!string.IsNullOrEmpty(ip));
        public int LUT => (int)Setting();
        public int SetLUT(int memory)
        {
            memories.Add(memory);
            return Set("LUT", memory);
        }
        public string Heads => string.Join(",", memories);
        public string Version => connected ? "connected on port " + port : "not connected";
        public string RGB => Text();
        public string Gamut => Text();
        public string Luminance => Text();
        public string serialNumber => connected ? "D" + id + "-" + port : "";

        public int ResetALL() => Ok(() => { foreach (var table in Config) table.Clear(); texts.Clear(); lut3D.Clear(); });
        public int Reset1DLUT() => Ok(lut1D.Clear);
        public int Reset3DLUT() => Ok(lut3D.Clear);
        public int ResetCMS() => Ok(cms.Clear);
        public int ResetDDC() => Ok(controls.Clear);
        public int ResetICC() => Ok(() => texts.Remove("ICCBuffer"));
        public int ResetWall() => Ok(() => { texts.Remove("ArrayDimension"); texts.Remove("ArrayOrder"); });

        /// <summary>
        /// Commits the changes held: DSP_UNSUPPORTED when the display holds none by design, 0 when none are held.
        /// </summary>
        public int update()
        {
            if (IsUpdate != 1)
                return DSP_UNSUPPORTED;
            if (!pending)
                return 0;
            pending = false;
            return 1;
        }

        public int WritePersistent() => connected ? 1 : Fail(Bench.NotReady, "display not connected");

        static bool IsMask(string mask) => !string.IsNullOrEmpty(mask) && mask.All(bit => bit == '0' || bit == '1');
        static IEnumerable<int> Active(string mask) => Enumerable.Range(0, mask.Length).Where(index => mask[index] == '1');
        public string Bitmask => bitmask;
        public int SetBitmask(string mask) => IsMask(mask) ? Ok(() => bitmask = mask) : Fail(Bench.BadArgument, "not a bitmask: " + mask);
        public string dataPoints => string.Join(",", Active(bitmask));
        public int SetChannels(int pointCount) => pointCount < 1 ? Fail(Bench.BadArgument, "no points") : Ok(() => bitmask = new string('1', pointCount));

        double Lut(string channel, int bitLevel) => lut1D.TryGetValue(channel + bitLevel, out double value) ? value : 0;
        public double get_red(int bitLevel) => Lut("red", bitLevel);
        public double get_green(int bitLevel) => Lut("green", bitLevel);
        public double get_blue(int bitLevel) => Lut("blue", bitLevel);
        public double get_Gamma(int bitLevel) => Lut("gamma", bitLevel);

        /// <summary>
        /// 1 when applied at once, 0 when held for update(), -1 for a level below 0.
        /// </summary>
        int SetLut(string channel, int bitLevel, double value, short doNow)
        {
            if (bitLevel < 0)
                return Fail(Bench.BadArgument, "no level " + bitLevel);
            lut1D[channel + bitLevel] = value;
            Hold(doNow);
            return doNow == 1 ? 1 : 0;
        }
        public int SetRedUpdate(int bitLevel, double value, short doNow) => SetLut("red", bitLevel, value, doNow);
        public int SetGreenUpdate(int bitLevel, double value, short doNow) => SetLut("green", bitLevel, value, doNow);
        public int SetBlueUpdate(int bitLevel, double value, short doNow) => SetLut("blue", bitLevel, value, doNow);
        public int SetGammaUpdate(int bitLevel, double value, short doNow) => SetLut("gamma", bitLevel, value, doNow);
        public int SetRGBUpdate(int bitLevel, double red, double green, double blue, short doNow)
            => Math.Min(SetLut("red", bitLevel, red, doNow), Math.Min(SetLut("green", bitLevel, green, doNow), SetLut("blue", bitLevel, blue, doNow)));

        /// <summary>
        /// Sets each active point of the 1D LUT to unity, in percent of its level, and its gamma
        /// entry to the target luminance WY times the level to the power gamma.
        /// </summary>
        public int UnityGrayscale(int gamma_formula, double gamma, double Rx, double Ry, double Gx, double Gy, double Bx, double By, double Wx, double Wy, double WY)
        {
            if (gamma <= 0 || bitmask.Length < 2)
                return Fail(Bench.BadArgument, "needs a gamma and two points");
            foreach (int point in Active(bitmask))
            {
                double level = (double)point / (bitmask.Length - 1);
                foreach (string channel in new[] { "red", "green", "blue" })
                    lut1D[channel + point] = 100 * level;
                lut1D["gamma" + point] = WY * Math.Pow(level, gamma);
            }
            return 1;
        }

        public string CubeDatapoints => string.Join(",", Active(cubeMask));
        public int SetLUTThreeD(int cubeIndex) => cubeIndex < 0 ? Fail(Bench.BadArgument, "no cube " + cubeIndex) : Set("LUTThreeD", cubeIndex);
        public int SetThreeDPoints(string datapointMask) => IsMask(datapointMask) ? Ok(() => cubeMask = datapointMask) : Fail(Bench.BadArgument, "not a bitmask: " + datapointMask);
        public int SetThreeDBitDepth(int bitDepth) => bitDepth < 1 || bitDepth > 16 ? Fail(Bench.BadArgument, "no bit depth " + bitDepth) : Set("ThreeDBitDepth", bitDepth);

        static string Node(ushort redIndex, ushort greenIndex, ushort blueIndex) => redIndex + "," + greenIndex + "," + blueIndex;
        double[] Point(ushort redIndex, ushort greenIndex, ushort blueIndex) => lut3D.TryGetValue(Node(redIndex, greenIndex, blueIndex), out double[] values) ? values : new double[3];
        public double get_ThreeDLutPointRed(ushort redIndex, ushort greenIndex, ushort blueIndex) => Point(redIndex, greenIndex, blueIndex)[0];
        public double get_ThreeDLutPointGreen(ushort redIndex, ushort greenIndex, ushort blueIndex) => Point(redIndex, greenIndex, blueIndex)[1];
        public double get_ThreeDLutPointBlue(ushort redIndex, ushort greenIndex, ushort blueIndex) => Point(redIndex, greenIndex, blueIndex)[2];

        /// <summary>
        /// Each index must fall within the cube that SetThreeDPoints set.
        /// </summary>
        public int SetThreeDLutPoint(ushort redIndex, ushort greenIndex, ushort blueIndex, double redValue, double greenValue, double blueValue)
            => Math.Max(redIndex, Math.Max(greenIndex, blueIndex)) >= cubeMask.Length ? Fail(Bench.BadArgument, "node outside the cube")
                : Ok(() => lut3D[Node(redIndex, greenIndex, blueIndex)] = new[] { redValue, greenValue, blueValue });
        public int WriteThreeDLut() => lut3D.Count == 0 ? Fail(Bench.NotReady, "no 3D LUT points") : 1;

        /// <summary>
        /// One line per node: its indices, then its three values. 0 is success here.
        /// </summary>
        public int SaveThreeDLut(string path, string fileName, int format)
            => WithFile(() => File.WriteAllLines(Path.Combine(path, fileName), lut3D.Select(node => node.Key + "=" + string.Join(",", node.Value.Select(value => value.ToString("R", Invariant))))), 0);

        public int LoadThreeDLut(string directoryName, string fileName, int format) => WithFile(() =>
        {
            foreach (string[] node in File.ReadAllLines(Path.Combine(directoryName, fileName)).Select(line => line.Split('=')))
                lut3D[node[0]] = node[1].Split(',').Select(value => double.Parse(value, Invariant)).ToArray();
        }, 1);

        public int SetEnableIdentityGrayscale3DL(int enable) => Set("EnableIdentityGrayscale3DL", enable);

        /// <summary>
        /// One line per value: its table, name and value.
        /// </summary>
        public int SaveConfig(string path)
            => WithFile(() => File.WriteAllLines(path, Config.SelectMany((table, index) => table.Select(entry => index + "\t" + entry.Key + "\t" + entry.Value.ToString("R", Invariant)))), 1);

        public int RestoreConfig(string path) => WithFile(() =>
        {
            foreach (string[] entry in File.ReadAllLines(path).Select(line => line.Split('\t')))
                Config[int.Parse(entry[0])][entry[1]] = double.Parse(entry[2], Invariant);
        }, 1);

        public string Capability(string key) => string.Join(",", controls.Keys.Where(name => name.StartsWith(key)));
        public double get_NativeMinimum(string key) => NativeMinimum;
        public double get_NativeMaximum(string key) => NativeMaximum;
        public double get_NativeIncrement(string key) => NativeIncrement;
        public double get_NativeDefault(string key) => NativeDefault;
        public double get_Control(string key) => controls.TryGetValue(key, out double value) ? value : NativeDefault;
        public string get_String(string key) => Text(key) ?? "";
        public string get_ControlList(string key) => string.Join(",", controls.Keys.Concat(texts.Keys).Where(name => name.StartsWith(key)));

        public int SetControl(string key, double value, short update)
        {
            if (value < NativeMinimum || value > NativeMaximum)
                return Fail(Bench.BadArgument, key + " outside " + NativeMinimum + " to " + NativeMaximum);
            Hold(update);
            return Ok(() => controls[key] = value);
        }

        public int SetString(string key, string value, short update)
        {
            if (string.IsNullOrEmpty(key))
                return Fail(Bench.BadArgument, "no control");
            Hold(update);
            return Ok(() => texts[key] = value);
        }

        public void SetICCBuffer(string buffer, int version) => texts["ICCBuffer"] = buffer;
        public void SetGrayscale(string data, short update) => texts["GrayscaleMeasurements"] = data;
        public void SetGamut(string data, short update) => texts["GamutMeasurements"] = data;
        public string ArrayDimension => Text();
        public string ArrayOrder => Text();

        /// <summary>
        /// Colour-management values run from -100 to 100; 0 is success here.
        /// </summary>
        int SetCms(string key, double value, short update)
        {
            if (Math.Abs(value) > 100)
                return Fail(Bench.BadArgument, key + " outside -100 to 100");
            Hold(update);
            cms[key] = value;
            return 0;
        }
        double Cms([CallerMemberName] string key = null) => cms.TryGetValue(key, out double value) ? value : 0;
        public int SetRedLuminanceUpdate(double value, short update) => SetCms("RedLuminance", value, update);
        public int SetRedHue(double value, short update) => SetCms("RedHue", value, update);
        public int SetRedSaturation(double value, short update) => SetCms("RedSaturation", value, update);
        public int SetRedRGB(double red, double green, double blue, short update) => SetCms("RedRed", red, update) | SetCms("RedGreen", green, update) | SetCms("RedBlue", blue, update);
        public double RedLuminance => Cms();
        public double RedHue => Cms();
        public double RedSaturation => Cms();
        public double RedRed => Cms();
        public double RedGreen => Cms();
        public double RedBlue => Cms();
        public int SetGreenLuminanceUpdate(double value, short update) => SetCms("GreenLuminance", value, update);
        public int SetGreenHue(double value, short update) => SetCms("GreenHue", value, update);
        public int SetGreenSaturation(double value, short update) => SetCms("GreenSaturation", value, update);
        public int SetGreenRGB(double red, double green, double blue, short update) => SetCms("GreenRed", red, update) | SetCms("GreenGreen", green, update) | SetCms("GreenBlue", blue, update);
        public double GreenLuminance => Cms();
        public double GreenHue => Cms();
        public double GreenSaturation => Cms();
        public double GreenRed => Cms();
        public double GreenGreen => Cms();
        public double GreenBlue => Cms();
        public int SetBlueLuminanceUpdate(double value, short update) => SetCms("BlueLuminance", value, update);
        public int SetBlueHue(double value, short update) => SetCms("BlueHue", value, update);
        public int SetBlueSaturation(double value, short update) => SetCms("BlueSaturation", value, update);
        public int SetBlueRGB(double red, double green, double blue, short update) => SetCms("BlueRed", red, update) | SetCms("BlueGreen", green, update) | SetCms("BlueBlue", blue, update);
        public double BlueLuminance => Cms();
        public double BlueHue => Cms();
        public double BlueSaturation => Cms();
        public double BlueRed => Cms();
        public double BlueGreen => Cms();
        public double BlueBlue => Cms();
        public int SetCyanLuminanceUpdate(double value, short update) => SetCms("CyanLuminance", value, update);
        public int SetCyanHue(double value, short update) => SetCms("CyanHue", value, update);
        public int SetCyanSaturation(double value, short update) => SetCms("CyanSaturation", value, update);
        public int SetCyanRGB(double red, double green, double blue, short update) => SetCms("CyanRed", red, update) | SetCms("CyanGreen", green, update) | SetCms("CyanBlue", blue, update);
        public double CyanLuminance => Cms();
        public double CyanHue => Cms();
        public double CyanSaturation => Cms();
        public double CyanRed => Cms();
        public double CyanGreen => Cms();
        public double CyanBlue => Cms();
        public int SetMagentaLuminanceUpdate(double value, short update) => SetCms("MagentaLuminance", value, update);
        public int SetMagentaHue(double value, short update) => SetCms("MagentaHue", value, update);
        public int SetMagentaSaturation(double value, short update) => SetCms("MagentaSaturation", value, update);
        public int SetMagentaRGB(double red, double green, double blue, short update) => SetCms("MagentaRed", red, update) | SetCms("MagentaGreen", green, update) | SetCms("MagentaBlue", blue, update);
        public double MagentaLuminance => Cms();
        public double MagentaHue => Cms();
        public double MagentaSaturation => Cms();
        public double MagentaRed => Cms();
        public double MagentaGreen => Cms();
        public double MagentaBlue => Cms();
        public int SetYellowLuminanceUpdate(double value, short update) => SetCms("YellowLuminance", value, update);
        public int SetYellowHue(double value, short update) => SetCms("YellowHue", value, update);
        public int SetYellowSaturation(double value, short update) => SetCms("YellowSaturation", value, update);
        public int SetYellowRGB(double red, double green, double blue, short update) => SetCms("YellowRed", red, update) | SetCms("YellowGreen", green, update) | SetCms("YellowBlue", blue, update);
        public double YellowLuminance => Cms();
        public double YellowHue => Cms();
        public double YellowSaturation => Cms();
        public double YellowRed => Cms();
        public double YellowGreen => Cms();
        public double YellowBlue => Cms();
        public int SetWhiteLuminanceUpdate(double value, short update) => SetCms("WhiteLuminance", value, update);
        public int SetWhiteHue(double value, short update) => SetCms("WhiteHue", value, update);
        public int SetWhiteSaturation(double value, short update) => SetCms("WhiteSaturation", value, update);
        public int SetWhiteRGB(double red, double green, double blue, short update) => SetCms("WhiteRed", red, update) | SetCms("WhiteGreen", green, update) | SetCms("WhiteBlue", blue, update);
        public double WhiteLuminance => Cms();
        public double WhiteHue => Cms();
        public double WhiteSaturation => Cms();
        public double WhiteRed => Cms();
        public double WhiteGreen => Cms();
        public double WhiteBlue => Cms();
    }
}
