// Stand-in for the Gigabyte.SystemManagement library, which can't be had here: only what PlatformPowerMgmt calls.
using System.IO;
using System.Reflection;

namespace Gigabyte.SystemManagement
{
    public class WorkingDirectory
    {
        /// <summary>
        ///  Makes the folder of the running exe the current directory.
        /// </summary>
        public void Change2ExeDirectory()
        {
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
        }
    }
}
