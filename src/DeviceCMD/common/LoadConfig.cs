namespace DeviceCMD.common
{
    /// <summary>
    /// The program's settings, kept in config.ini beside the program. A value that is not set
    /// reads as "".
    /// </summary>
    public class LoadConfig
    {
        private static IniHelper iniHelper = new IniHelper(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini"));

        /// <summary>
        /// The device type, which CMDSimpleFactory turns into a driver.
        /// </summary>
        public static string GetDevice()
        {
            return iniHelper.ReadValue("Config", "Device");
        }

        /// <summary>
        /// The client id that the hubs' web API is asked with.
        /// </summary>
        public static string GetAccount()
        {
            return iniHelper.ReadValue("Config", "ClientId");
        }

        public static void SetAccount(string clientId)
        {
            iniHelper.WriteValue("Config", "ClientId", clientId);
        }

        /// <summary>
        /// Hubs that list leaves out, as "ip#port;ip#port".
        /// </summary>
        public static string GetHiddenDevice()
        {
            return iniHelper.ReadValue("Config", "HiddenDevice");
        }

        /// <summary>
        /// Hubs added by hand, as "ip#hubPort#webPort;…".
        /// </summary>
        public static string GetManualDevice()
        {
            return iniHelper.ReadValue("Config", "ManualDevice");
        }

        public static void SetManualDevice(string manualDevice)
        {
            iniHelper.WriteValue("Config", "ManualDevice", manualDevice);
        }

        /// <summary>
        /// The addresses of a hub's ports that this client may use, as "portId:address,…".
        /// </summary>
        public static string GetDynamicStr(string deviceNumber)
        {
            return iniHelper.ReadValue("Dynamic", deviceNumber);
        }

        public static void SetDynamicStr(string deviceNumber, string value)
        {
            iniHelper.WriteValue("Dynamic", deviceNumber, value);
        }
    }
}
