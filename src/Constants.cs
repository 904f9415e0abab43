/*
 * Names of the connector custom item and of the three XML attributes that describe a required
 * default manager.
 */
namespace Zallanex.Automation.OEM.MxxxSerialLines
{
    abstract class Constants
    {
        public const string OEMcDefaultManager = "se:DefaultSerialManager";
        public const string DeviceTypeAttribute = "deviceType";
        public const string DeviceIDAttribute = "deviceId";
        public const string VersionAttribute = "version";
    }
}
