/*
 * A polling interval timer on Environment.TickCount: the constructor or Reset records a start
 * tick, and each IsElapsed read reports whether the interval in milliseconds has passed.
 */
using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace MacroNavigator
{
    public class Timer
    {
        int startTime;
        int intervalTime;

        public Timer(int interval)
        {
            this.startTime = Environment.TickCount;
            intervalTime = interval;
        }
        #region Methods

        public void Reset()
        {
            startTime = Environment.TickCount;
        }
        #endregion
        #region Properties

        public bool IsElapsed
        {
            get
            {
                int t = Environment.TickCount;
                // With start 1000 and interval 500, tick 1600 gives 600, so this returns true.
                if (t - (int)startTime >= (int)intervalTime)
                {
                    // Reading the property restarts the interval, so an immediate second read
                    // returns false.
                    startTime = t;
                    return true;
                }
                return false;
            }
        }
        #endregion
    }


}
