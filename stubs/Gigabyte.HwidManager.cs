// Stand-in for the Gigabyte.HwidManager library, which can't be had here: only what PlatformPowerMgmt uses.
namespace Gigabyte.HwidManager
{
    public enum MotherboardProductTypes
    {
        Unknown
    }
}
