// Stand-in for the native device library CALMANV5Lib (a COM type library that cannot be had).
// It drives no pattern generator: its patterns set the simulated screen of Bench. Every licence is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;

namespace CALMANV5Lib
{
    public interface ISource
    {
        int Source { get; }
    }

    [ComImport, Guid("B89CB5C8-6C89-42E9-B71D-260CBF57EC51"), CoClass(typeof(SourceClass))]
    public interface Source : ISource
    {
        int Create(int hardwareID);
        int Load(string target);
        int Startup(int port);
        int License(string key);
        int Shutdown();
        int Unload();
        int Destroy();
        void CancelConnect();
        string Version { get; }
        string Name { get; }
        int Error { get; }
        int Bits { get; }
        int IsRGB { get; }
        int IsPercent { get; }
        int IsIR { get; }
        int IsDVD { get; }
        int IsConnected { get; }
        int IsAutomated { get; }
        int IsEXE { get; }
        int IsSerial { get; }
        int IsSocket { get; }
        int IsMessage { get; }
        string Message { get; }
        int CommandV4(string command, int level, short isTenBit);
        int CommandANSI(string command, short rows, short cols, int isInverse);
        int CommandRGB(int red, int green, int blue, short isTenBit, int windowSize);
        void SetDelay(double delay);
        void SetRange(short isVideo);
        int EnableFullScreen(short mode);
        int ReSync();
        int DVD(int playerID);
        int SetControl(string key, double value);
        int SetString(string key, string value);
        double get_Control(string key);
        string get_String(string key);
        string get_ControlList(string key);
        int SetColorspace(string bytesAsString, string name);
    }

    public class SourceClass : Device, Source
    {
        public static readonly Connector Connecting = new Connector();
        /// <summary>
        /// The latest ANSI command as the native side took it, for the tests.
        /// </summary>
        public static string LastANSI { get; private set; }
        static readonly Dictionary<string, double[]> Colours = new Dictionary<string, double[]>
        {
            { "White", new double[] { 1, 1, 1 } }, { "Red", new double[] { 1, 0, 0 } }, { "Green", new double[] { 0, 1, 0 } },
            { "Blue", new double[] { 0, 0, 1 } }, { "Cyan", new double[] { 0, 1, 1 } }, { "Magenta", new double[] { 1, 0, 1 } },
            { "Yellow", new double[] { 1, 1, 0 } }, { "Black", new double[] { 0, 0, 0 } }
        };

        int hardware = -1;
        string target;
        bool connected, serial, tenBit, rgb, percent;
        int player;
        readonly Dictionary<string, double> controls = new Dictionary<string, double>();
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();


        public int Create(int hardwareID) => hardwareID < 0 ? Fail(Bench.BadArgument, "no source " + hardwareID) : Ok(() => hardware = hardwareID);
        public int Load(string target) => hardware < 0 || string.IsNullOrEmpty(target) ? Fail(Bench.BadArgument, "nothing to load") : Ok(() => this.target = target);

        public int Startup(int port) => Start(Connecting, target != null, port, () => { serial = (port & 0xFFFF) != 0; connected = true; });


        /// <summary>
        /// Throws for a source that was never created, as a released native object does.
        /// </summary>
        public int Shutdown() => hardware < 0 ? throw new COMException("source not created") : Ok(() => connected = false);
        public int Unload() => Ok(() => target = null);
        public int Destroy() => Ok(() => hardware = -1);
        public void CancelConnect() => Connecting.Cancel();

        public int Source => hardware;
        public string Version => hardware.ToString("D12");
        public string Name => "Source " + hardware + " on " + target;
        public int Error => LastError;
        public int Bits => tenBit ? 10 : 8;
        public int IsRGB => Is(rgb);
        public int IsPercent => Is(percent);
        public int IsIR => Is(player != 0);
        public int IsDVD => Is(player != 0);
        public int IsConnected => Is(connected);
        public int IsAutomated => Is(connected);
        public int IsEXE => Is(target != null && (target.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || target.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)));
        public int IsSerial => Is(serial);
        public int IsSocket => Is(target != null && IPAddress.TryParse(target, out _));
        public int IsMessage => Is(LastErrorString != "");
        public string Message => LastErrorString;

        int Show(double red, double green, double blue, bool tenBit, bool rgb)
        {
            if (!connected)
                return Fail(Bench.NotReady, "source not connected");
            this.tenBit = tenBit;
            this.rgb = rgb;
            percent = !rgb;
            Bench.Show(red, green, blue);
            return 1;
        }

        /// <summary>
        /// A named colour at a level in percent.
        /// </summary>
        public int CommandV4(string command, int level, short isTenBit)
        {
            if (!Colours.TryGetValue(command, out double[] colour))
                return Fail(Bench.BadArgument, "unknown command " + command);
            return Show(colour[0] * level / 100, colour[1] * level / 100, colour[2] * level / 100, isTenBit == 1, false);
        }

        /// <summary>
        /// A checkerboard; the meter sits on its centre cell, white when the cell's row and column add up even.
        /// </summary>
        public int CommandANSI(string command, short rows, short cols, int isInverse)
        {
            if (command != "ANSI" || rows < 1 || cols < 1)
                return Fail(Bench.BadArgument, "unknown command " + command);
            LastANSI = command + " rows " + rows + " cols " + cols + " inverse " + isInverse;
            double level = ((rows / 2 + cols / 2) % 2 == 0) != (isInverse != 0) ? 1 : 0;
            return Show(level, level, level, false, false);
        }

        public int CommandRGB(int red, int green, int blue, short isTenBit, int windowSize)
        {
            double max = isTenBit == 1 ? 1023 : 255;
            return Show(red / max, green / max, blue / max, isTenBit == 1, true);
        }

        /// <summary>
        /// The simulated screen shows each pattern at once and in full range, so these change nothing.
        /// </summary>
        public void SetDelay(double delay) { }
        public void SetRange(short isVideo) { }
        public int EnableFullScreen(short mode) => connected ? 1 : Fail(Bench.NotReady, "source not connected");
        public int ReSync() => connected ? 1 : Fail(Bench.NotReady, "source not connected");
        public int DVD(int playerID) => playerID < 0 ? Fail(Bench.BadArgument, "no player " + playerID) : Ok(() => player = playerID);

        public int SetControl(string key, double value) => string.IsNullOrEmpty(key) ? Fail(Bench.BadArgument, "no control") : Ok(() => controls[key] = value);
        public int SetString(string key, string value) => string.IsNullOrEmpty(key) ? Fail(Bench.BadArgument, "no control") : Ok(() => strings[key] = value);
        public double get_Control(string key) => controls.TryGetValue(key, out double value) ? value : 0;
        public string get_String(string key) => strings.TryGetValue(key, out string value) ? value : "";
        public string get_ControlList(string key) => string.Join(",", controls.Keys.Concat(strings.Keys).Where(name => name.StartsWith(key)));

        /// <summary>
        /// Takes the colour space's data under its name; get_String("Colorspace") then reads the name.
        /// </summary>
        public int SetColorspace(string bytesAsString, string name) => string.IsNullOrEmpty(bytesAsString) ? Fail(Bench.BadArgument, "no colour space data") : SetString("Colorspace", name);
    }
}
