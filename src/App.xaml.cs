using Gigabyte.Shell;
using Gigabyte.SystemManagement;
using System.Windows;

namespace PlatformPowerMgmt
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            new WorkingDirectory().Change2ExeDirectory(); // Move to exe directory first for some x86 modules or system environment
            WpfSingleInstance.Make();
            // Base call comes last, so Startup event handlers run after the directory change.
            base.OnStartup(e);
        }
    }
}
