using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PELRIMEX.Interface
{
    public static class Ev
    {
        /// <summary>
        /// Names are stored without duplicates, since Get adds a name only when it is absent.
        /// </summary>
        private static readonly LinkedList<string> EVs = new LinkedList<string>();

        /// <summary>Sets a global EV (one process for all threads) flag <br/> 
        /// If flag is already set, returns true and doesn't set it again.</summary>
        /// <param name="name">Name of the EV, to check if it's set use &quot;Ev.Is&quot;.</param>
        public static bool Get(string name)
        {
            // Test and add happen under one lock, so two threads asking for the same name never
            // both get false.
            lock (EVs)
            {
                if (EVs.Contains(name)) return true;
                EVs.AddLast(name);
            }
            return false;
        }

        /// <summary>Sets a global EV (one process for all threads) flag <br/> 
        /// If flag is still set after waiting, returns true and doesn't set it again.</summary>
        /// <param name="name">Name of the EV, to check if it's set use &quot;Ev.Is&quot;.</param>
        public static bool Get(string name, int ms)
        {
            lock (EVs)
            {
                if (EVs.Contains(name))
                {
                    // The lock is let go during the wait, so Release can remove the flag
                    // meanwhile and other callers are not blocked.
                    System.Threading.Monitor.Wait(EVs, ms);
                    if (EVs.Contains(name)) return true;
                }
                EVs.AddLast(name);
            }
            return false;
        }

        /// <summary>Checks if an ev is set.</summary>
        /// <param name="name">Name of EV that will be checked.</param>
        public static bool Is(string name)
        {
            lock (EVs) return EVs.Contains(name);
        }

        /// <summary>Checks if an ev is set.</summary>
        /// <param name="name">Name of EV that will be checked.</param>
        public static bool Is(string name, int ms)
        {
            lock (EVs)
            {
                if (EVs.Contains(name))
                {
                    // The lock is let go during the wait, so the flag can be released meanwhile.
                    System.Threading.Monitor.Wait(EVs, ms);
                    return EVs.Contains(name);
                }
                return false;
            }
        }

        /// <summary>Checks if an ev is NOT set.</summary>
        /// <param name="name">Name of EV that will be checked.</param>
        public static bool IsNot(string name)
        {
            lock (EVs) return !EVs.Contains(name);
        }

        /// <summary>Removes the global EV flag.</summary>
        /// <param name="name">Name of the EV.</param>
        public static void Release(string name)
        {
            // Removing a name that is not set has no effect.
            lock (EVs) EVs.Remove(name);
        }
    }
}
