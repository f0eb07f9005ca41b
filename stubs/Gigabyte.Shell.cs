// Stand-in for the Gigabyte.Shell library, which can't be had here: only what PlatformPowerMgmt calls.
using System;
using System.Reflection;
using System.Threading;

namespace Gigabyte.Shell
{
    public static class WpfSingleInstance
    {
        private static Mutex m_instanceMutex = null;   // Held for the program's life

        /// <summary>
        ///  Ends this process at once when another instance of the same program already runs.
        /// </summary>
        public static void Make()
        {
            bool bCreatedNew;
            string mutexName = "Local\\" + Assembly.GetEntryAssembly().GetName().Name + ".SingleInstance";
            WpfSingleInstance.m_instanceMutex = new Mutex(true, mutexName, out bCreatedNew);
            if (bCreatedNew == false)
            {
                Environment.Exit(0);
            }
        }
    }
}
