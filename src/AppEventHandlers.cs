/*
 * Declares delegate types for handlers that receive the new accent colour or the new application
 * theme.
 */
using Gigabyte.SkinColor;

namespace PlatformPowerMgmt
{
    public delegate void AppAccentColorChangedEventHandler(GuiAccentColors newAccentColor);
    public delegate void AppThemeChangedEventHandler(AppThemeTypes newAppTheme);
}
