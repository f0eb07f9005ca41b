// Stand-in for the Gigabyte.Resources.EasyTune library: it takes the accent brushes from the MahApps.Metro stand-in's table.
using System.Windows;
using MahApps.Metro;

namespace Gigabyte.Resources.EasyTune
{
    public static class ResourcesManager
    {
        /// <summary>
        ///  Puts the colour's accent brush into the application's resources, in place of the one before.
        /// </summary>
        public static void ApplyResource(Application app, string colorName)
        {
            Accent accent = ThemeManager.GetAccent(colorName);
            app.Resources[ThemeManager.AccentColorBrushKey] = accent.Resources[ThemeManager.AccentColorBrushKey];
        }
    }
}
