// Stand-in for the native device library CALMANV5Lib (a COM type library that cannot be had).
// It drives no infrared device: what it sends it learns back.
using System.Runtime.InteropServices;

namespace CALMANV5Lib
{
    [ComImport, Guid("F4CED539-3342-4FEA-BCA9-C10D07EF482B"), CoClass(typeof(UIRTClass))]
    public interface UIRT
    {
        int Create();
        int Destroy();
        int Send(string prontoCode);
        int Learn();
        int LearnPercent { get; }
        int LearnSignal { get; }
        string LearnPronto { get; }
    }

    public class UIRTClass : Device, UIRT
    {
        /// <summary>
        /// The bench has one infrared device: a second Create fails until the first is destroyed.
        /// </summary>
        static UIRTClass owner;
        string sent;

        public int Create()
        {
            lock (typeof(UIRTClass))
            {
                if (owner != null)
                    return Fail(Bench.NotReady, "infrared device in use");
                owner = this;
                return 1;
            }
        }

        public int Destroy()
        {
            lock (typeof(UIRTClass))
            {
                if (owner == this)
                    owner = null;
                return 1;
            }
        }

        public int Send(string prontoCode) => Ok(() => sent = prontoCode);

        /// <summary>
        /// Learns the last code sent; the signal strength is its number of words.
        /// </summary>
        public int Learn() => sent == null ? Fail(Bench.TimedOut, "nothing to learn") : Ok(() => LearnPronto = sent);
        public int LearnPercent => LearnPronto == "" ? 0 : 100;
        public int LearnSignal => LearnPronto.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Length;
        public string LearnPronto { get; private set; } = "";
    }
}
