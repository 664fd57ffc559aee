// Stand-in for the native device library CALMANV5Lib (a COM type library that cannot be had).
// It drives no hardware: it simulates one bench, whose screen the sources set and the meters read.
using System;
using System.Threading;

namespace CALMANV5Lib
{
    /// <summary>
    /// The simulated screen: Rec. 709 primaries, gamma 2.2 and a 100 cd/m2 white.
    /// </summary>
    public static class Bench
    {
        public const int BadArgument = 2, NotReady = 3, Cancelled = 4, Refused = 5, FileError = 6, TimedOut = 7;
        public const double RefreshRate = 60;

        static readonly double[,] Rec709 = { { 0.4124, 0.3576, 0.1805 }, { 0.2126, 0.7152, 0.0722 }, { 0.0193, 0.1192, 0.9505 } };
        static readonly double[] Peaks = { 610, 545, 450 };
        static double[] signal = new double[3];

        /// <summary>
        /// Shows a full-screen colour; each level runs from 0 to 1.
        /// </summary>
        public static void Show(double red, double green, double blue)
        {
            signal = new[] { red, green, blue };
        }

        static double Linear(int channel) => Math.Pow(Math.Max(0, Math.Min(1, signal[channel])), 2.2);

        /// <summary>
        /// X, Y and Z in cd/m2 of what the screen shows.
        /// </summary>
        public static double[] XYZ()
        {
            double[] xyz = new double[3];
            for (int row = 0; row < 3; row++)
                for (int channel = 0; channel < 3; channel++)
                    xyz[row] += 100 * Rec709[row, channel] * Linear(channel);
            return xyz;
        }

        /// <summary>
        /// The screen's radiance at one wavelength: one gaussian band per primary.
        /// </summary>
        public static double Spectrum(double nanometres)
        {
            double sum = 0;
            for (int channel = 0; channel < 3; channel++)
                sum += Linear(channel) * Math.Exp(-Math.Pow((nanometres - Peaks[channel]) / 25, 2));
            return sum;
        }
    }

    /// <summary>
    /// What every simulated device shares: the last error, and a Startup that takes a short while
    /// and that CancelConnect on any instance of the same kind makes fail.
    /// </summary>
    public abstract class Device
    {
        public int LastError { get; private set; }
        public string LastErrorString { get; private set; } = "";

        protected int Fail(int error, string text)
        {
            LastError = error;
            LastErrorString = text;
            return -1;
        }

        protected static int Is(bool value) => value ? 1 : 0;

        protected static int Ok(Action action)
        {
            action();
            return 1;
        }

        /// <summary>
        /// Every licence is refused.
        /// </summary>
        public int License(string key) => Fail(Bench.Refused, "licence refused");

        /// <summary>
        /// Startup for every kind: it needs something loaded, and fails when cancelled.
        /// </summary>
        protected int Start(Connector connecting, bool loaded, int port, Action started)
        {
            if (!loaded)
                return Fail(Bench.NotReady, "nothing loaded");
            if (!connecting.Start(port))
                return Fail(Bench.Cancelled, "connect cancelled");
            return Ok(started);
        }

        public class Connector
        {
            int starting;
            volatile bool cancelled;
            /// <summary>
            /// The port that the latest Startup of this kind was sent, for the tests.
            /// </summary>
            public int LastPort { get; private set; }

            public bool Start(int port)
            {
                lock (this) { starting++; LastPort = port; }
                try
                {
                    for (int step = 0; step < 20 && !cancelled; step++)
                        Thread.Sleep(10);
                    return !cancelled;
                }
                finally
                {
                    lock (this) { if (--starting == 0) cancelled = false; }
                }
            }

            public void Cancel()
            {
                lock (this) { if (starting > 0) cancelled = true; }
            }
        }
    }
}
