// Stand-in for the host application's platform assembly (namespace CalAppPlatform), which cannot be had:
// only the members that CalWinCOM calls.
using System;
using System.Threading;

namespace CalAppPlatform
{
    public static class AppLogger
    {
        public static void WriteExceptionMessage(Exception ex)
        {
            Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
        }

        public static void WriteStatusMessage(string message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>
    /// Tells the user of a device error; here one line through AppLogger.
    /// </summary>
    public static class DllMessages
    {
        public static void ReportError(object sender, int error, string message)
        {
            AppLogger.WriteStatusMessage(sender.GetType().Name + ": device error " + error + (message == "" ? "" : ", " + message));
        }

        public static void ReportErrorAsync(object sender, int error)
        {
            ReportError(sender, error, "");
        }
    }

    public static class AppUtility
    {
        public static bool EnumTryParse<T>(string value, out T result) where T : struct
        {
            return Enum.TryParse(value, out result);
        }

        /// <summary>
        /// Runs the delegate on a worker thread and waits for it, so its results can be read right after.
        /// </summary>
        public static void BackgroundVoid(Action action)
        {
            Thread worker = new Thread(() => action());
            worker.Start();
            worker.Join();
        }

        public static int BackgroundInt(Func<int> function)
        {
            int result = 0;
            BackgroundVoid(() => { result = function(); });
            return result;
        }
    }

    public enum Grayscale_ControlType { SDR_537 }

    public enum CMS_ControlPoints { SMPTE }

    public enum MeterInternalLumaUnits { }

    public enum MeterSyncModes { }
}
