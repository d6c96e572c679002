namespace GarleVio.Tools
{
    /// <summary>
    /// Carries the device path that GXDriver later opens.
    /// </summary>
    public delegate void DeviceEventDelegate(string devicePath);
}
