namespace DeviceCMD.common
{
    /// <summary>
    /// A port of a hub as the client lists it.
    /// </summary>
    public class PortEntity
    {
        public int deviceNo { get; set; }
        public int pid { get; set; }
        public string ip { get; set; }
        public string port { get; set; }
        public string deviceNumber { get; set; }
        public string address { get; set; }
        public string linkStatus { get; set; }
        public string linked { get; set; }
        public string linkClientId { get; set; }
        public string autoConnect { get; set; }
    }
}
