// Stand-in for the Gigabyte.EasyTune.Common library, which can't be had here: plain data, with the members that PlatformPowerMgmt uses.
using System;
using System.Collections.Generic;

namespace Gigabyte.EasyTune.Common
{
    public enum TuningConfigDataType
    {
        Normal
    }

    public class TuningValueRange
    {
        public UInt32 BaseValue { get; set; }
        public UInt32 Increment { get; set; }
        public UInt32 MaximumValue { get; set; }
        public UInt32 Precision { get; set; }
    }

    public class TuningConfigData
    {
        public byte ApplicationId { get; set; }
        public TuningConfigDataType Type { get; set; }
        public string Title { get; set; }
        public string Hint { get; set; }
        public bool IsSpecialIndexBase33MHZ { get; set; }
        public bool IsEditable { get; set; }
        public UInt32 CurrentValue { get; set; }
        public UInt32 DefaultValue { get; set; }
        public UInt32 ActiveValue { get; set; }
        public List<TuningValueRange> ValueRanges { get; private set; }

        public TuningConfigData()
        {
            this.ValueRanges = new List<TuningValueRange>();
        }
    }

    public class SaveTunningConfigData
    {
        public byte ApplicationId { get; set; }
        public TuningConfigDataType Type { get; set; }
        public UInt32 CurrentValue { get; set; }
        public bool IsEditable { get; set; }
    }
}
