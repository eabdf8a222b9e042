namespace DeviceCMD.common
{
    public class CMDSimpleFactory
    {
        /// <summary>
        /// The driver for the device type that the settings name, or null for an unknown type.
        /// </summary>
        public static AbstractCMD Create(string deviceType)
        {
            switch (deviceType)
            {
                case "VH":
                    return new VHCMD();
                default:
                    return null;
            }
        }
    }
}
