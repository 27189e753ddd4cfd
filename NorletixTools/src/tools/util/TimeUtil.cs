/*
 * Paces a loop at a fixed frame rate: waitNextFrame yields in 1 ms sleeps until the frame's
 * deadline counted from Init, and first use of the type raises the system timer resolution to 1 ms
 * so those sleeps stay short.
 */
using System;
using System.Runtime.InteropServices;

namespace Norletix.Tools.tools.util
{
    public class TimeUtil
    {
        [DllImport("Winmm.dll")]
        public static extern UInt32 timeBeginPeriod(UInt32 uuPeriod);

        static TimeUtil()
        {
            timeBeginPeriod(1);
        }

        public static async System.Threading.Tasks.Task Delay(int delay)
        {
            if (delay < 0) return;
            await System.Threading.Tasks.Task.Run(() => System.Threading.Thread.Sleep(delay));
        }

        int frameCount;
        double frameInterval;
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

        public TimeUtil(double fps = 60)
        {
            Init();
            frameInterval = 1000 / fps;
        }
        public void Init()
        {
            frameCount = 0;
            sw.Restart();
        }

        public async System.Threading.Tasks.Task<bool> waitNextFrame()
        {
            var wait = false;
            frameCount++;
            // Deadlines are absolute: at 60 fps frame 3 waits until 50 ms after Init, and a late
            // call returns false at once; fps 0 makes the interval infinite.
            while (sw.ElapsedMilliseconds < frameCount * frameInterval)
            {
                wait = true;
                await Delay(1);
            }
            return wait;
        }
    }
}
