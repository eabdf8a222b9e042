/*
 * Declares the operations that a driver must supply: adding and removing hubs, listing their
 * ports, linking, unlinking, auto-connect, power and press of a port, and installing its service.
 * Each operation returns a bool for success, except the port list. The two protected helpers hand
 * a command line to CMDHelper's cmd.exe or bash runner, so a subclass can run its client tool and
 * parse what it printed.
 */
namespace DeviceCMD.common
{
    /// <summary>
    /// What a USB-over-IP client's driver does. CMDSimpleFactory picks the one for the device
    /// type in the settings.
    /// </summary>
    public abstract class AbstractCMD
    {
        public abstract bool AddHub(string ip);

        public abstract bool DelHub(string ip);

        public abstract bool AutoFindHub();

        public abstract List<DeviceEntity> GetPortList(string isWlan);

        public abstract bool PortBreakUnlink(string deviceNumber, string ip, string portNo);

        public abstract bool PortLink(string portNo, string deviceNumber, string ip, string pwd = "");

        public abstract bool PortUnlink(string portNo, string deviceNumber, string ip);

        public abstract bool PortUnlinkAll();

        public abstract bool PortPowerOff(string deviceNumber, string ip, string portNo);

        public abstract bool PortPowerOn(string deviceNumber, string ip, string portNo);

        public abstract bool PortPowerReset(string deviceNumber, string ip, string portNo, string address);

        public abstract bool PortAutoConnect(string portNo, string deviceNumber, string ip);

        public abstract bool PortClearAutoConnect(string portNo, string deviceNumber, string ip);

        public abstract bool PortClearAutoConnectAll();

        public abstract bool installService();

        public abstract bool PortPress(string ip, string portNo, string deviceNumber);

        /// <summary>
        /// output holds only the shell's standard output; its error stream is not returned.
        /// </summary>
        protected void RunCmd(string cmd, out string output)
        {
            CMDHelper.RunCmd(cmd, out output);
        }

        protected void RunCmdLinux(string cmd, out string output)
        {
            CMDHelper.RunCmdLinux(cmd, out output);
        }
    }
}
