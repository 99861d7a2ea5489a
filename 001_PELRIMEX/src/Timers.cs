using System.Windows.Forms;

namespace PELRIMEX
{
    /// <summary>
    /// Extensions for Timer class
    /// </summary>
    public static class Timers
    {
        /// <summary>
        /// Stops the timer then starts it again.
        /// </summary>
        /// <param name="t">Timer to reset</param>
        /// <returns>Returns True if timer was already enabled, else False</returns>
        public static bool Reset(Timer t)
        {
            // Turning an enabled timer off then on restarts its interval count from zero.
            bool wasEnabled = false;
            if (t.Enabled)
            {
                t.Enabled = false;
                wasEnabled = true;
            }
            // The timer always ends enabled, even if it was stopped before.
            t.Enabled = true;
            return wasEnabled;
        }
    }//Class end
}
