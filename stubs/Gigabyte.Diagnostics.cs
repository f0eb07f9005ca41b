// Stand-in for the Gigabyte.Diagnostics library, which can't be had here: only what PlatformPowerMgmt calls.
using System;
using System.Diagnostics;

namespace Gigabyte.Diagnostics
{
    public static class DebugConsole
    {
        public static void WriteLine(Exception ex, EventLogEntryType entryType)
        {
            Trace.WriteLine(string.Format("[{0}] {1}", entryType, ex));
        }
    }
}
