// Stand-in for the Gigabyte.SkinColor library, which asks the hosting program for its skin: it reads the host's
// AccentColor and AppTheme from HostSettings.ini (see HostSettings.cs), Blue and Light where they are missing.
using System;
using Gigabyte.HwidManager;

namespace Gigabyte.SkinColor
{
    public enum GuiAccentColors
    {
        Blue,
        Green,
        Orange,
        Red
    }

    public enum AppThemeTypes
    {
        Light,
        Dark
    }

    public class GuiAccentColorChangedEventArgs : EventArgs
    {
        public GuiAccentColors AccentColor { get; private set; }

        public GuiAccentColorChangedEventArgs(GuiAccentColors accentColor)
        {
            this.AccentColor = accentColor;
        }
    }

    public class GuiAppThemeChangedEventArgs : EventArgs
    {
        public AppThemeTypes AppTheme { get; private set; }

        public GuiAppThemeChangedEventArgs(AppThemeTypes appTheme)
        {
            this.AppTheme = appTheme;
        }
    }

    public class GuiSkinInfo : IDisposable
    {
        private readonly HostSettings m_hostSettings = new HostSettings();

        public event EventHandler<GuiAccentColorChangedEventArgs> GuiAccentColorChanged;
        public event EventHandler<GuiAppThemeChangedEventArgs> GuiAppThemeChanged;

        public GuiSkinInfo()
        {
            this.m_hostSettings.ValueChanged += this.HandleHostSettingChanged;
        }

        public void GetColor(out GuiAccentColors accentColor)
        {
            accentColor = this.GetSetting("AccentColor", GuiAccentColors.Blue);
        }

        public void GetAppTheme(out AppThemeTypes appTheme)
        {
            appTheme = this.GetSetting("AppTheme", AppThemeTypes.Light);
        }

        public void GetMotherboardType(out MotherboardProductTypes motherboardProductType)
        {
            motherboardProductType = MotherboardProductTypes.Unknown;
        }

        public void Dispose()
        {
            this.m_hostSettings.Dispose();
        }

        private T GetSetting<T>(string key, T defaultValue) where T : struct
        {
            T value;
            return Enum.TryParse(this.m_hostSettings.GetValue(key, string.Empty), true, out value) ? value : defaultValue;
        }

        private void HandleHostSettingChanged(string key)
        {
            if (key.Equals("AccentColor", StringComparison.OrdinalIgnoreCase) && this.GuiAccentColorChanged != null)
            {
                GuiAccentColors accentColor;
                this.GetColor(out accentColor);
                this.GuiAccentColorChanged(this, new GuiAccentColorChangedEventArgs(accentColor));
            }
            else if (key.Equals("AppTheme", StringComparison.OrdinalIgnoreCase) && this.GuiAppThemeChanged != null)
            {
                AppThemeTypes appTheme;
                this.GetAppTheme(out appTheme);
                this.GuiAppThemeChanged(this, new GuiAppThemeChangedEventArgs(appTheme));
            }
        }
    }
}
