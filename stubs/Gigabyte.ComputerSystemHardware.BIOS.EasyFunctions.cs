// Stand-in for the Gigabyte.ComputerSystemHardware.BIOS.EasyFunctions library, which talks to the BIOS, a device
// that isn't here. It keeps the BIOS settings in BiosSettings.txt in the program's folder, one "id=value" line each.
using System;
using System.Collections.Generic;
using System.IO;

namespace Gigabyte.ComputerSystemHardware.BIOS.EasyFunctions
{
    public class EasySetupDeviceAttribute
    {
        public byte cApplicationId { get; set; }
        public bool bIndexBaseValue { get; set; }
        public bool bAutoOption { get; set; }
        public bool bNormalOptionExistence { get; set; }
        public bool bSpecialIndexBase33MHZ { get; set; }
    }

    public class EasyValueRange
    {
        public ulong BaseValue { get; set; }
        public ulong Increment { get; set; }
        public ulong MaximumValue { get; set; }
        public ulong Precision { get; set; }
    }

    public class EasySetupDeviceDescription
    {
        public EasySetupDeviceAttribute Attribute { get; set; }
        public ulong CurrentValue { get; set; }
        public ulong DefaultValue { get; set; }
        public List<EasyValueRange> ValueRanges { get; set; }
    }

    public class EasyCurrentValue
    {
        public UInt64 DeviceIndex { get; set; }
        public ulong CurrentValue { get; set; }
    }

    public class EasySetupComWrapper
    {
        private const string SettingsFileName = "BiosSettings.txt";
        private const ulong DefaultSettingValue = 0;    // Every setting is off (0) or on (1), off by default

        private static readonly Dictionary<UInt16, string> m_titles = new Dictionary<UInt16, string>()
        {
            { 33, "Platform Power Management" },
            { 34, "PEG ASPM" },
            { 35, "PCH ASPM" },
            { 36, "DMI Link ASPM Control" },
        };

        public void GetCurrentValue(ref List<EasySetupDeviceDescription> deviceDescriptions)
        {
            deviceDescriptions.Clear();
            foreach (KeyValuePair<byte, ulong> eachSetting in this.ReadSettings())
            {
                EasySetupDeviceDescription description = new EasySetupDeviceDescription();
                description.Attribute = new EasySetupDeviceAttribute() { cApplicationId = eachSetting.Key };
                description.CurrentValue = eachSetting.Value;
                description.DefaultValue = DefaultSettingValue;
                description.ValueRanges = new List<EasyValueRange>() { new EasyValueRange() { BaseValue = 0, Increment = 1, MaximumValue = 1, Precision = 1 } };
                deviceDescriptions.Add(description);
            }
        }

        public void SetCurrentValue(List<EasyCurrentValue> currentValues)
        {
            List<KeyValuePair<byte, ulong>> settings = this.ReadSettings();
            foreach (EasyCurrentValue eachValue in currentValues)
            {
                int index = Convert.ToInt32(eachValue.DeviceIndex);
                settings[index] = new KeyValuePair<byte, ulong>(settings[index].Key, eachValue.CurrentValue);
            }
            this.WriteSettings(settings);
        }

        public void GetTitle(UInt16 applicationId, out string title)
        {
            if (m_titles.TryGetValue(applicationId, out title) == false)
            {
                title = string.Empty;
            }
        }

        private string SettingsFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName); }
        }

        private List<KeyValuePair<byte, ulong>> ReadSettings()
        {
            List<KeyValuePair<byte, ulong>> settings = new List<KeyValuePair<byte, ulong>>();
            if (File.Exists(this.SettingsFilePath) == false)
            {
                foreach (UInt16 eachId in m_titles.Keys)
                {
                    settings.Add(new KeyValuePair<byte, ulong>((byte)eachId, DefaultSettingValue));
                }
                this.WriteSettings(settings);
                return settings;
            }

            foreach (string eachLine in File.ReadAllLines(this.SettingsFilePath))
            {
                if (String.IsNullOrWhiteSpace(eachLine))
                {
                    continue;
                }
                string[] parts = eachLine.Split('=');
                settings.Add(new KeyValuePair<byte, ulong>(byte.Parse(parts[0].Trim()), ulong.Parse(parts[1].Trim())));
            }
            return settings;
        }

        private void WriteSettings(List<KeyValuePair<byte, ulong>> settings)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<byte, ulong> eachSetting in settings)
            {
                lines.Add(string.Format("{0}={1}", eachSetting.Key, eachSetting.Value));
            }
            File.WriteAllLines(this.SettingsFilePath, lines);
        }
    }
}
