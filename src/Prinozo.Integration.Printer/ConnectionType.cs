/*
 * Enumerates printer transports: network, USB, classic Bluetooth and Bluetooth Low Energy.
 */
namespace Prinozo.Integration.Printer
{
    public enum ConnectionType
    {
        Network,
        USB,
        Bluetooth,
        BluetoothLE
    }
}
