#nullable disable warnings
namespace TalroVia.Models
{
    /// <summary>
    /// Device data sent with a login request. Nullable warnings are off here, so any string may be
    /// null.
    /// </summary>
    public class DeviceInfo
    {
        public string Brand { get; set; }//The brand or manufacturer of the device

        public string DeviceType { get; set; }//The form-factor or type of the device

        public string DeviceName { get; set; }//The operating environment friendly device name e.g. "iPhone 11"

        public string Manufacturer { get; set; }//The manufacturer of the device

        public string Model { get; set; }//The model of the device

        public string Version { get; set; }//The major operating system version

        public string SystemName { get; set; }//The name of the operating system.

        public string OSVersion { get; set; }//The full operating system version number e.g. "13.1.1".

        public string DeviceUniqueId { get; set; }//An system-specific device unique ID for this device.

        public bool IsEmulator { get; set; }//Indicates if the app is running on an emulator.

        public bool IsTablet { get; set; }//Indicates if the app is running on a tablet.
    }
}
