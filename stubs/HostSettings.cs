// Stand-in for the settings of the program that hosts PlatformPowerMgmt, a host that isn't here. The Gigabyte.SkinColor
// and Gigabyte.MultiLanguage stand-ins read them from HostSettings.ini in the program's folder, one "key=value" line
// each (AccentColor, AppTheme, Language), and learn of their changes through a FileSystemWatcher.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Gigabyte
{
    internal sealed class HostSettings : IDisposable
    {
        private const string SettingsFileName = "HostSettings.ini";

        private readonly FileSystemWatcher m_watcher;
        private Dictionary<string, string> m_values;

        /// <summary>
        ///  Raised with the key of each value that a change of the file has changed.
        /// </summary>
        public event Action<string> ValueChanged;

        public HostSettings()
        {
            this.m_values = this.ReadValues();
            this.m_watcher = new FileSystemWatcher(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName);
            this.m_watcher.Changed += this.HandleFileChanged;
            this.m_watcher.Created += this.HandleFileChanged;
            this.m_watcher.Deleted += this.HandleFileChanged;
            this.m_watcher.Renamed += this.HandleFileChanged;
            this.m_watcher.EnableRaisingEvents = true;
        }

        public string GetValue(string key, string defaultValue)
        {
            string value;
            return this.m_values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void Dispose()
        {
            this.m_watcher.Dispose();
        }

        private Dictionary<string, string> ReadValues()
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName);
            if (File.Exists(filePath) == false)
            {
                return values;
            }

            using (StreamReader reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int separatorIndex = line.IndexOf('=');
                    if (separatorIndex > 0)
                    {
                        values[line.Substring(0, separatorIndex).Trim()] = line.Substring(separatorIndex + 1).Trim();
                    }
                }
            }
            return values;
        }

        private void HandleFileChanged(object sender, FileSystemEventArgs e)
        {
            lock (this.m_watcher)
            {
                Dictionary<string, string> oldValues = this.m_values;
                try
                {
                    this.m_values = this.ReadValues();
                }
                catch (IOException)
                {
                    // The writer still holds the file: the change event that its closing raises reads it.
                    return;
                }

                foreach (string eachKey in oldValues.Keys.Union(this.m_values.Keys, StringComparer.OrdinalIgnoreCase))
                {
                    string oldValue;
                    string newValue;
                    oldValues.TryGetValue(eachKey, out oldValue);
                    this.m_values.TryGetValue(eachKey, out newValue);
                    if (oldValue != newValue && this.ValueChanged != null)
                    {
                        this.ValueChanged(eachKey);
                    }
                }
            }
        }
    }
}
