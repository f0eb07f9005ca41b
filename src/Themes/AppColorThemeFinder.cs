using System.Windows;
using System.Windows.Media;
using Gigabyte.HwidManager;

namespace PlatformPowerMgmt.Themes
{
    public static class AppColorThemeFinder
    {
        private const string AccentColorBrushKey = "AccentColorBrush";

        /// <summary>
        ///  Finds the brush that the window of a motherboard product type glows in: the accent brush
        ///  of the resources that the element sees, or none when bUseAccentColor is false.
        /// </summary>
        public static Brush FindWindowGlowBrush(FrameworkElement element, MotherboardProductTypes motherboardProductType, bool bUseAccentColor)
        {
            if (bUseAccentColor == false)
            {
                return null;
            }

            // Every product type that is known here glows in the accent colour
            return element.TryFindResource(AccentColorBrushKey) as Brush;
        }
    }
}
