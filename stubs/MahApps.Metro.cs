// Stand-in for MahApps.Metro, which NuGet doesn't serve here: a plain window, window commands, a toggle switch and the
// theme manager, with only what PlatformPowerMgmt uses. Its accent table also serves the Gigabyte.Resources stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro
{
    public class Accent
    {
        public string Name { get; private set; }
        internal ResourceDictionary Resources { get; private set; }

        internal Accent(string name, Color accentColor)
        {
            this.Name = name;
            this.Resources = new ResourceDictionary();
            this.Resources[ThemeManager.AccentColorBrushKey] = ThemeManager.CreateBrush(accentColor);
        }
    }

    public class AppTheme
    {
        public string Name { get; private set; }
        internal ResourceDictionary Resources { get; private set; }

        internal AppTheme(string name, Color backgroundColor, Color textColor)
        {
            this.Name = name;
            this.Resources = new ResourceDictionary();
            this.Resources[ThemeManager.BackgroundBrushKey] = ThemeManager.CreateBrush(backgroundColor);
            this.Resources[ThemeManager.TextBrushKey] = ThemeManager.CreateBrush(textColor);
        }
    }

    public static class ThemeManager
    {
        internal const string AccentColorBrushKey = "AccentColorBrush";
        internal const string BackgroundBrushKey = "WindowBackgroundBrush";
        internal const string TextBrushKey = "TextBrush";

        private static readonly List<Accent> m_accents = new List<Accent>()
        {
            new Accent("Blue", Color.FromRgb(0x00, 0x78, 0xD7)),
            new Accent("Green", Color.FromRgb(0x3C, 0x9A, 0x3C)),
            new Accent("Orange", Color.FromRgb(0xF0, 0x8C, 0x00)),
            new Accent("Red", Color.FromRgb(0xD8, 0x1E, 0x1E)),
        };
        private static readonly List<AppTheme> m_appThemes = new List<AppTheme>()
        {
            new AppTheme("Light", Colors.White, Colors.Black),
            new AppTheme("Dark", Color.FromRgb(0x25, 0x25, 0x25), Colors.White),
        };

        public static IEnumerable<Accent> Accents
        {
            get { return m_accents; }
        }

        public static Accent GetAccent(string name)
        {
            return m_accents.FirstOrDefault(accent => String.Compare(accent.Name, name, true) == 0);
        }

        public static AppTheme GetAppTheme(string name)
        {
            return m_appThemes.FirstOrDefault(appTheme => String.Compare(appTheme.Name, name, true) == 0);
        }

        /// <summary>
        ///  Puts the brushes of the accent and the theme into the application's resources, in place of the pair before.
        /// </summary>
        public static void ChangeAppStyle(Application app, Accent newAccent, AppTheme newAppTheme)
        {
            Tuple<AppTheme, Accent> oldAppStyle = DetectAppStyle(app);
            app.Resources.MergedDictionaries.Remove(oldAppStyle.Item1.Resources);
            app.Resources.MergedDictionaries.Remove(oldAppStyle.Item2.Resources);
            app.Resources.MergedDictionaries.Add(newAppTheme.Resources);
            app.Resources.MergedDictionaries.Add(newAccent.Resources);
        }

        /// <summary>
        ///  Gives the theme and accent last applied to the application, Light and Blue before any.
        /// </summary>
        public static Tuple<AppTheme, Accent> DetectAppStyle(Application app)
        {
            IList<ResourceDictionary> appDictionaries = app.Resources.MergedDictionaries;
            AppTheme appTheme = m_appThemes.FirstOrDefault(eachTheme => appDictionaries.Contains(eachTheme.Resources)) ?? m_appThemes[0];
            Accent accent = m_accents.FirstOrDefault(eachAccent => appDictionaries.Contains(eachAccent.Resources)) ?? m_accents[0];
            return Tuple.Create(appTheme, accent);
        }

        internal static Brush CreateBrush(Color color)
        {
            SolidColorBrush brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}

namespace MahApps.Metro.Controls
{
    /// <summary>
    ///  A window in the colours of the application's theme, whose border shows the glow brushes.
    /// </summary>
    public class MetroWindow : Window
    {
        private Brush m_glowBrush = null;
        private Brush m_nonActiveGlowBrush = null;

        public WindowCommands LeftWindowCommands { get; set; }
        public WindowCommands RightWindowCommands { get; set; }

        public Brush GlowBrush
        {
            get { return this.m_glowBrush; }
            set { this.m_glowBrush = value; this.UpdateGlow(); }
        }

        public Brush NonActiveGlowBrush
        {
            get { return this.m_nonActiveGlowBrush; }
            set { this.m_nonActiveGlowBrush = value; this.UpdateGlow(); }
        }

        public MetroWindow()
        {
            // Make sure that the theme brushes are in the application's resources
            Tuple<AppTheme, Accent> appStyle = ThemeManager.DetectAppStyle(Application.Current);
            ThemeManager.ChangeAppStyle(Application.Current, appStyle.Item2, appStyle.Item1);

            this.SetResourceReference(Window.BackgroundProperty, ThemeManager.BackgroundBrushKey);
            this.SetResourceReference(Window.ForegroundProperty, ThemeManager.TextBrushKey);
            this.BorderThickness = new Thickness(1);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            this.UpdateGlow();
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            this.UpdateGlow();
        }

        private void UpdateGlow()
        {
            this.BorderBrush = this.IsActive ? this.m_glowBrush : this.m_nonActiveGlowBrush;
        }
    }

    /// <summary>
    ///  Holds the elements of a window's title bar.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
    }

    /// <summary>
    ///  A toggle that shows its header, in the theme's text colour and the accent colour.
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
        public object Header
        {
            get { return this.Content; }
            set { this.Content = value; }
        }

        public ToggleSwitch()
        {
            this.SetResourceReference(CheckBox.ForegroundProperty, ThemeManager.TextBrushKey);
            this.SetResourceReference(CheckBox.BorderBrushProperty, ThemeManager.AccentColorBrushKey);
        }
    }
}
