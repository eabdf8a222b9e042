namespace DeviceCMD.common
{
    /// <summary>
    /// A hub that the client lists, with its ports.
    /// </summary>
    public class DeviceEntity
    {
        public string ip { get; set; }
        public string port { get; set; }
        public string deviceNumber { get; set; }
        public List<PortEntity> portList { get; set; }
    }
}
