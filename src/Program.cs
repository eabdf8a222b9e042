/*
 * Command-line front end that runs one command per invocation: args[0] selects a branch, later
 * arguments are positional, and each branch prints a short result such as ok, fail, parameter
 * error or no permission. Hub and port work goes to one AbstractCMD chosen from the configured
 * device type. Access rights come from the server through WebApiService. Port addresses the user
 * may reach are cached per device number in config by GetAddressFromServer and read back through
 * GetAddress, which refreshes the cache on a miss. Any exception in a command is logged and its
 * message printed.
 */
using DeviceCMD.common;
using System.Text;
using DeviceCMD.domain.response;
using DeviceCMD.service;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.ServiceProcess;


class Program
{
    /// <summary>
    /// Static initializers run once when Program is first used, in textual order, so the device
    /// type is read before the factory uses it.
    /// </summary>
    static string deviceType = LoadConfig.GetDevice();
    /// <summary>
    /// Every hub and port command below goes through this single instance.
    /// </summary>
    static AbstractCMD cmd = CMDSimpleFactory.Create(deviceType);

    static WebApiService webApiService = new WebApiService();

    /// <summary>
    /// Read once at startup. SetClientId saves a new value to config but does not update this
    /// field, so a new id takes effect on the next run.
    /// </summary>
    private static string clientId = LoadConfig.GetAccount();

    static void Main(string[] args)
    {
        // With no arguments, only a prompt is printed.
        if (args != null && args.Length > 0)
        {
            try
            {
                // isWindows must be set before the switch, because SetClientId chooses between the
                // Windows service path and the systemctl path by it.
                if (RuntimeInformation.OSDescription.ToLower().Contains("windows"))
                {
                    isWindows = true;
                }
                // Stored in lower case, for example x64 or arm64.
                osArch = RuntimeInformation.OSArchitecture.ToString().ToLower();

                switch (args[0])
                {
                    // clientId <id>: switches the local client to a new id; arguments after the id
                    // are ignored.
                    case "clientId":
                        if (args.Length >= 2)
                        {
                            Console.WriteLine(SetClientId(args[1]));
                        }
                        else
                        {
                            Console.WriteLine("parameter error");
                        }
                        break;
                    case "list":
                        {

                        // Listing needs a client id because the server filters ports by it.
                        // CheckClientId prints the reason before this returns.
                        if (!CheckClientId())
                        {
                            return;
                        }


                        StringBuilder sb = new StringBuilder();
                        // Local view of all hubs and their ports. An empty list ends the command
                        // with not found before any server call.
                        List<DeviceEntity> portList = cmd.GetPortList("");
                        if (portList == null || portList.Count == 0)
                        {
                            Console.WriteLine("not found");
                            return;
                        }

                        // Hidden devices are ';'-separated ip#port entries; a matching hub is
                        // skipped entirely.
                        string hiddenDevice = LoadConfig.GetHiddenDevice();
                        List<string> deviceHiddenList = new List<string>();
                        if (!string.IsNullOrEmpty(hiddenDevice))
                        {
                            deviceHiddenList = hiddenDevice.Split(";").ToList();
                        }

                        List<string> manualDeviceList = new List<string>();
                        // Manual entries have the form ip#port#web, as written by the add command;
                        // web is either a full URL or a web port.
                        string manualDevice = LoadConfig.GetManualDevice();
                        if (!string.IsNullOrEmpty(manualDevice))
                        {
                            manualDeviceList = manualDevice.Split(";").ToList();
                        }

                        foreach (var deviceEntity in portList)
                        {
                            // A hub is shown unless its ip#port appears in the hidden list.
                            if (deviceHiddenList == null || deviceHiddenList.Count <= 0 || !deviceHiddenList.Contains(deviceEntity.ip + "#" + deviceEntity.port))
                            {
                                // Default server address: HTTPS on the default port of the hub's
                                // IP.
                                string serverUrl = "https://" + deviceEntity.ip;
                                if (manualDeviceList.Count > 0)
                                {
                                    // The trailing # in the prefix keeps host#12823 from matching
                                    // an entry for host#128230.
                                    var manualStr = manualDeviceList.Find(x => x.StartsWith(deviceEntity.ip + "#" + deviceEntity.port + "#"));
                                    if (manualStr != null)
                                    {
                                        var manualStrArr = manualStr.Split('#');
                                        if(manualStrArr[2].ToLower().Contains("http://") || manualStrArr[2].ToLower().Contains("https://"))
                                        {
                                            serverUrl=manualStrArr[2];
                                        }
                                        else
                                        {
                                            serverUrl = "https://" + deviceEntity.ip + ":" + manualStrArr[2];
                                        }
                                    }
                                }
                                // The server returns only the ports this clientId may use. A hub
                                // with none is left out of the output, so the printed list can be
                                // empty even though not found is not printed.
                                ResponseBase<List<UserPortResponse>> portResponse = webApiService.UserPortList(serverUrl, clientId);
                                if (portResponse != null && portResponse.data != null && portResponse.data.Count > 0)
                                {
                                    sb.AppendLine("DeviceNumber: " + deviceEntity.deviceNumber);
                                    sb.AppendLine("IP: " + deviceEntity.ip);
                                    sb.AppendLine("Port: " + deviceEntity.port);
                                    foreach (var item in portResponse.data)
                                    {
                                        // Server ports are matched to local ports by address; a
                                        // server port with no local match keeps the defaults
                                        // below.
                                        PortEntity portEntity = deviceEntity.portList.Find(x => x.address == item.portAddress);

                                        sb.AppendLine("");
                                        sb.AppendLine("  PortNo " + item.portId);
                                        sb.AppendLine("    Address: " + item.portAddress);

                                        // Defaults for a port not found locally: LinkStatus 1, no
                                        // link user, auto-connect off and power off.
                                        string status = "1";
                                        string linkUser = "";
                                        string linkUserClientId = "";
                                        string autoConnect = "off";
                                        string powerStatus = "off";

                                        // Power state comes from the server, not the local port:
                                        // powerFlag 1 means on, and any other value means off.
                                        if (item.powerFlag == 1)
                                        {
                                            powerStatus = "on";
                                        }

                                        if (portEntity != null)
                                        {
                                            status = portEntity.linkStatus;
                                            // Only the exact string on turns auto-connect on; any
                                            // other local value prints off.
                                            if (portEntity.autoConnect == "on")
                                            {
                                                autoConnect = "on";
                                            }
                                            linkUserClientId = portEntity.linkClientId;
                                            linkUser = portEntity.linked;
                                        }

                                        sb.AppendLine("    LinkStatus: " + status);
                                        sb.AppendLine("    LinkUser: " + linkUser);
                                        sb.AppendLine("    LinkUserClientId: " + linkUserClientId);
                                        sb.AppendLine("    AutoConnect: " + autoConnect);
                                        sb.AppendLine("    PowerStatus: " + powerStatus);
                                    }

                                }
                            }
                        }

                        // Output is written once at the end, so nothing of the list appears if a
                        // server call throws midway.
                        Console.Write(sb.ToString());
                        }
                        break;
                    // add <ip> [hubPort] [webPort], with defaults 12823 and 443. Example: add host
                    // calls AddHub(host:12823) and, on success, stores the manual entry
                    // host#12823#443.
                    case "add":
                        if (args.Length >= 2)
                        {
                            string ip = args[1];
                            string drarizoPort = "12823";
                            string webPort = "443";
                            if (args.Length > 2)
                            {
                                drarizoPort = args[2];
                            }
                            if (args.Length > 3)
                            {
                                webPort = args[3];
                            }
                            // The config entry is written only after the hub is accepted, so a
                            // failed add leaves config unchanged.
                            bool result = cmd.AddHub(ip + ":" + drarizoPort);
                            if (result)
                            {
                                var manualDevice = LoadConfig.GetManualDevice();
                                var ipport = ip + "#" + drarizoPort + "#" + webPort;
                                if (string.IsNullOrEmpty(manualDevice))
                                {
                                    LoadConfig.SetManualDevice(ipport);
                                }
                                else
                                {
                                    // Exact match on the whole ip#port#web entry, so re-adding
                                    // with a different web port appends a second entry for the
                                    // same hub.
                                    if (!manualDevice.Split(';').Contains(ipport))
                                    {
                                        LoadConfig.SetManualDevice(manualDevice + ";" + ipport);
                                    }
                                }
                            }
                            Console.WriteLine(result ? "ok" : "fail");
                        }
                        else
                        {
                            Console.WriteLine("parameter error");
                        }
                        break;
                    // del takes the same arguments and defaults as add. It must repeat the web
                    // port used when adding, or the config entry is not found.
                    case "del":
                        if (args.Length >= 2)
                        {
                            string ip = args[1];
                            string drarizoPort = "12823";
                            string webPort = "443";
                            if (args.Length > 2)
                            {
                                drarizoPort = args[2];
                            }
                            if (args.Length > 3)
                            {
                                webPort = args[3];
                            }
                            bool result = cmd.DelHub(ip + ":" + drarizoPort);
                            if (result)
                            {
                                var manualDevice = LoadConfig.GetManualDevice();
                                // An empty setting splits into one empty item and joins back to
                                // empty. If the entry is absent, the list is written back
                                // unchanged.
                                List<string> manualDeviceList = manualDevice.Split(';').ToList();
                                var ipport = ip + "#" + drarizoPort + "#" + webPort;
                                if (manualDeviceList.Contains(ipport))
                                {
                                    // Remove drops only the first matching entry.
                                    manualDeviceList.Remove(ipport);
                                }
                                LoadConfig.SetManualDevice(string.Join(";", manualDeviceList));
                            }
                            Console.WriteLine(result ? "ok" : "fail");

                        }
                        else
                        {
                            Console.WriteLine("parameter error");
                        }
                        break;
                    // Positions 1, 2 and 4 are read. A password at position 5 is used only when
                    // exactly six arguments are given, so a seventh argument drops it.
                    case "connect":
                        if (args.Length >= 5)
                        {

                            string deviceNumber = args[1];
                            string deviceIp = args[2];
                            string portNo = args[4];
                            string pwd = "";
                            if (args.Length == 6)
                            {
                                pwd = args[5];
                            }
                            // GetAddress maps the port number to the port's address for this
                            // device and doubles as the permission check: an empty result means
                            // the server did not grant the port.
                            string deviceNo = GetAddress(deviceNumber, portNo);
                            if(string.IsNullOrEmpty(deviceNo))
                            {
                                Console.WriteLine("no permission");
                                return;
                            }

                            // The link target is deviceNumber.address, for example D1.a for device
                            // D1 and address a.
                            bool result = cmd.PortLink(portNo, deviceNumber + "." + deviceNo, deviceIp, pwd);

                            Console.WriteLine(result ? "ok" : "fail");
                        }
                        else
                        {
                            Console.WriteLine("parameter error");
                        }
                        break;
                    // disconnect uses the same argument positions as connect, without a password.
                    case "disconnect":
                        {
                            if (args.Length < 5)
                            {
                                Console.WriteLine("parameter error");
                                return;
                            }
                            string deviceNumber = args[1];
                            string deviceIp = args[2];
                            string portNo = args[4];
                            string deviceNo = GetAddress(deviceNumber, portNo);
                            if(string.IsNullOrEmpty(deviceNo))
                            {
                                Console.WriteLine("no permission");
                                return;
                            }
                            bool result = cmd.PortUnlink(portNo, deviceNumber + "." + deviceNo, deviceIp);
                            Console.WriteLine(result ? "ok" : "fail");
                        }
                        break;
                    case "forcedisconnect":
                        {
                            if (args.Length < 5)
                            {
                                Console.WriteLine("parameter error");
                                return;
                            }
                            string deviceNumber = args[1];
                            string deviceIp = args[2];
                            string portNo = args[4];
                            string deviceNo = GetAddress(deviceNumber, portNo);
                            if(string.IsNullOrEmpty(deviceNo))
                            {
                                Console.WriteLine("no permission");
                                return;
                            }
                            // The argument order differs from the other port calls: target first,
                            // port number last.
                            bool result = cmd.PortBreakUnlink(deviceNumber + "." + deviceNo, deviceIp, portNo);
                            Console.WriteLine(result ? "ok" : "fail");
                        }
                        break;
                    // autoconnect and disautoconnect follow the disconnect pattern, calling
                    // PortAutoConnect and PortClearAutoConnect.
                    case "autoconnect":
                        {
                            if (args.Length < 5)
                            {
                                Console.WriteLine("parameter error");
                                return;
                            }
                            string deviceNumber = args[1];
                            string deviceIp = args[2];
                            string portNo = args[4];
                            string deviceNo = GetAddress(deviceNumber, portNo);
                            if(string.IsNullOrEmpty(deviceNo))
                            {
                                Console.WriteLine("no permission");
                                return;
                            }
                            bool result = cmd.PortAutoConnect(portNo, deviceNumber + "." + deviceNo, deviceIp);
                            Console.WriteLine(result ? "ok" : "fail");
                        }
                        break;
                    case "disautoconnect":
                        {
                            if (args.Length < 5)
                            {
                                Console.WriteLine("parameter error");
                                return;
                            }
                            string deviceNumber = args[1];
                            string deviceIp = args[2];
                            string portNo = args[4];
                            string deviceNo = GetAddress(deviceNumber, portNo);
                            if(string.IsNullOrEmpty(deviceNo))
                            {
                                Console.WriteLine("no permission");
                                return;
                            }
                            bool result = cmd.PortClearAutoConnect(portNo, deviceNumber + "." + deviceNo, deviceIp);
                            Console.WriteLine(result ? "ok" : "fail");
                        }
                        break;
                    case "poweron":
                        {
                            if (args.Length < 5)
                            {
                                Console.WriteLine("parameter error");
                                return;
                            }
                            string deviceNumber = args[1];
                            string deviceIp = args[2];
                            string portNo = args[4];
                            // deviceIp is either a plain IP or an ip#port#web entry. In the '#'
                            // form the third field sets the server URL as in the list branch, so
                            // that form needs at least three fields.
                            string serverUrl = "https://" + deviceIp;

                            if(deviceIp.Contains("#"))
                            {
                                var deviceIpArr=deviceIp.Split("#");
                                if (deviceIpArr[2].Contains("http://") || deviceIpArr[2].Contains("https://"))
                                {
                                    serverUrl = deviceIpArr[2];
                                }
                                else
                                {
                                    serverUrl = "https://" + deviceIpArr[0] + ":" + deviceIpArr[2];
                                }
                            }
                            // Here the address is only checked for presence; the power call itself
                            // takes the device number, server URL and port number.
                            if (string.IsNullOrEmpty(GetAddress(deviceNumber, portNo)))
                            {
                                Console.WriteLine("no permission");
                                return;
                            }

                            bool result = cmd.PortPowerOn(deviceNumber, serverUrl, portNo);
                            Console.WriteLine(result ? "ok" : "fail");
                        }
                        break;
                    case "poweroff":
                        {
                            if (args.Length < 5)
                            {
                                Console.WriteLine("parameter error");
                                return;
                            }

                            string deviceNumber = args[1];
                            string deviceIp = args[2];
                            string portNo = args[4];

                            string serverUrl = "https://" + deviceIp;

                            if(deviceIp.Contains("#"))
                            {
                                var deviceIpArr=deviceIp.Split("#");
                                if (deviceIpArr[2].Contains("http://") || deviceIpArr[2].Contains("https://"))
                                {
                                    serverUrl = deviceIpArr[2];
                                }
                                else
                                {
                                    serverUrl = "https://" + deviceIpArr[0] + ":" + deviceIpArr[2];
                                }
                            }

                            if (string.IsNullOrEmpty(GetAddress(deviceNumber, portNo)))
                            {
                                Console.WriteLine("no permission");
                                return;
                            }

                            bool result = cmd.PortPowerOff(deviceNumber, serverUrl, portNo);

                            Console.WriteLine(result ? "ok" : "fail");

                            // This break sits inside the block, which ends the case the same way.
                            break;
                        }
                    // keypress resolves the server URL and checks permission like poweron, then
                    // calls PortPress with the URL first.
                    case "keypress":
                        {
                            if (args.Length < 5)
                            {
                                Console.WriteLine("parameter error");
                                return;
                            }
                            string deviceNumber = args[1];
                            string deviceIp = args[2];
                            string portNo = args[4];
                            string serverUrl = "https://" + deviceIp;
                            if(deviceIp.Contains("#"))
                            {
                                var deviceIpArr=deviceIp.Split("#");
                                if (deviceIpArr[2].Contains("http://") || deviceIpArr[2].Contains("https://"))
                                {
                                    serverUrl = deviceIpArr[2];
                                }
                                else
                                {
                                    serverUrl = "https://" + deviceIpArr[0] + ":" + deviceIpArr[2];
                                }
                            }
                            if (string.IsNullOrEmpty(GetAddress(deviceNumber, portNo)))
                            {
                                Console.WriteLine("no permission");
                                return;
                            }
                            bool result = cmd.PortPress(serverUrl, portNo,deviceNumber);

                            Console.WriteLine(result ? "ok" : "fail");

                            break;
                        }
                    default:
                        Console.WriteLine("no this command");
                        break;
                }
            }
            catch (Exception exp)
            {
                // The full exception goes to the log; only its message reaches the console.
                LogHelper.Error(exp, "LogError");
                Console.WriteLine(exp.Message);
            }
        }
        else
        {
            Console.WriteLine("Please enter the command.");
        }
    }

    /// <summary>
    /// Returns the address of portNo on deviceNumber from the cached config string. It refreshes
    /// every device's cache from the server at most once, when the cache is empty or lacks the
    /// port. Example: with 3:a,5:b cached, portNo 5 gives b without a server call; portNo 7
    /// triggers a refresh and returns empty if the server still lists no port 7.
    /// </summary>
    private static string GetAddress(string deviceNumber, string portNo)
    {
        string address = "";
        string addressStr = LoadConfig.GetDynamicStr(deviceNumber);
        if (string.IsNullOrEmpty(addressStr))
        {
            // The refresh rewrites the cache for all visible devices, not just this one, so the
            // value is read back from config afterwards.
            GetAddressFromServer();
            address = GetAddressByPortNo(LoadConfig.GetDynamicStr(deviceNumber), portNo);
        }
        else
        {
            address = GetAddressByPortNo(addressStr, portNo);
            if (string.IsNullOrEmpty(address))
            {
                GetAddressFromServer();
                address = GetAddressByPortNo(LoadConfig.GetDynamicStr(deviceNumber), portNo);
            }
        }
        return address;
    }
    /// <summary>
    /// Parses a comma-separated list of portId:address pairs and returns the address for portNo, or
    /// empty when it is absent. Empty items from stray commas are dropped. Each remaining item is
    /// split on ':' and only its first two parts are used, so an address containing ':' is cut at
    /// that colon.
    /// </summary>
    private static string GetAddressByPortNo(string addressStr, string portNo)
    {
        var addressArr = addressStr.Split(',', StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, string> addressDic = new Dictionary<string, string>();
        foreach (var item in addressArr)
        {
            var portArr = item.Split(":");
            // A portId listed twice makes Dictionary.Add throw, which surfaces as the command's
            // error message.
            addressDic.Add(portArr[0], portArr[1]);
        }
        string address = "";
        if (addressDic.ContainsKey(portNo))
        {
            address = addressDic[portNo];
        }

        return address;
    }
    /// <summary>
    /// Rebuilds the cached portId:address list for each hub the server grants ports on, using the
    /// same hidden-device filter and server URL rules as the list command. Hubs that are hidden, or
    /// for which the server returns no ports, keep whatever was cached before.
    /// </summary>
    private static void GetAddressFromServer()
    {
        List<DeviceEntity> portList = cmd.GetPortList("");
        // With no local hubs nothing is refreshed, and callers read the old cache.
        if (portList == null || portList.Count == 0)
        {
            return;
        }

        string hiddenDevice = LoadConfig.GetHiddenDevice();
        List<string> deviceHiddenList = new List<string>();
        if (!string.IsNullOrEmpty(hiddenDevice))
        {
            deviceHiddenList = hiddenDevice.Split(";").ToList();
        }

        List<string> manualDeviceList = new List<string>();
        string manualDevice = LoadConfig.GetManualDevice();
        if (!string.IsNullOrEmpty(manualDevice))
        {
            manualDeviceList = manualDevice.Split(";").ToList();
        }

        foreach (var deviceEntity in portList)
        {
            if (deviceHiddenList == null || deviceHiddenList.Count <= 0 || !deviceHiddenList.Contains(deviceEntity.ip + "#" + deviceEntity.port))
            {
                string serverUrl = "https://" + deviceEntity.ip;
                if (manualDeviceList != null && manualDeviceList.Count > 0)
                {
                    var manualStr = manualDeviceList.Find(x => x.StartsWith(deviceEntity.ip + "#" + deviceEntity.port + "#"));
                    if (manualStr != null)
                    {
                        var manualStrArr = manualStr.Split('#');
                        if (manualStrArr[2].ToLower().Contains("http://") || manualStrArr[2].ToLower().Contains("https://"))
                        {
                            serverUrl = manualStrArr[2];
                        }
                        else
                        {
                            serverUrl = "https://" + deviceEntity.ip + ":" + manualStrArr[2];
                        }
                    }
                }
                // One server call is made per visible hub, even when only one device's address is
                // wanted.
                ResponseBase<List<UserPortResponse>> portResponse = webApiService.UserPortList(serverUrl, clientId);
                if (portResponse != null && portResponse.data != null && portResponse.data.Count > 0)
                {
                    StringBuilder ports = new StringBuilder();

                    foreach (var item in portResponse.data)
                    {
                        // Example: ports 3 and 5 with addresses a and b build 3:a,5:b, and the
                        // trailing comma is cut below.
                        ports.Append(item.portId + ":" + item.portAddress).Append(",");
                    }
                    string addressString = ports.ToString();
                    // The loop ran at least once because Count is above zero, so the string always
                    // ends with the comma removed here.
                    addressString = addressString.Substring(0, addressString.Length - 1);
                    LoadConfig.SetDynamicStr(deviceEntity.deviceNumber, addressString);
                }
            }
        }
    }

    /// <summary>
    /// Points the local client at newClientId and returns ok or a failure message. On Windows the
    /// id lives in vhui.ini under the user's AppData, read and written with the kernel32
    /// profile-string calls, and the vhclient service is installed or started. Elsewhere the id
    /// goes to .vhui in the home folder and the service is restarted through systemctl. SetAccount
    /// is skipped when a service install or start fails.
    /// </summary>
    private static string SetClientId(string newClientId)
    {
        if (isWindows)
        {
            string serviceName = "vhclient";
            string iniPath = Path.Combine(
                               Environment.GetFolderPath(
                                   Environment.SpecialFolder.ApplicationData),
                               "vhui.ini");
            StringBuilder value = new StringBuilder(1024);
            // Reads the current id, up to 1024 characters, with an empty default when the file or
            // key is missing.
            GetPrivateProfileString("General", "ClientId", "", value, 1024, iniPath);
            string oldClientId = value.ToString();
            // Service absent: the id is written only when it changed, and the service is then
            // installed in either case.
            if (!ServicesHelper.IsServiceExisted(serviceName))
            {
                if (oldClientId != newClientId)
                {
                    WritePrivateProfileString("General", "ClientId", newClientId, iniPath);

                    // A failed install returns before SetAccount, but the ini may already hold the
                    // new id.
                    bool installResult = cmd.installService();
                    if (!installResult)
                    {
                        return "服务安装失败";
                    }
                }
                else
                {
                    bool installResult = cmd.installService();
                    if (!installResult)
                    {
                        return "服务安装失败";
                    }
                }
            }
            else
            {
                // Service present with a new id: stop it, write the ini while it is stopped, then
                // start it, so the service reads the new id when it starts.
                if (oldClientId != newClientId)
                {
                    using ServiceController service = new ServiceController(serviceName);
                    if (service.Status != ServiceControllerStatus.Stopped && service.Status != ServiceControllerStatus.StopPending)
                    {
                        service.Stop();
                    }
                    // WaitForStatus has no timeout here, so the command blocks until the service
                    // reports Stopped; this also covers a stop already in progress.
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                    WritePrivateProfileString("General", "ClientId", newClientId, iniPath);
                    service.Start();
                }
                else
                {
                    // Same id: only make sure the service is running.
                    bool startResult = ServicesHelper.StartService(serviceName);
                    if (!startResult)
                    {
                        return "服务启动失败";
                    }
                }
            }

            LoadConfig.SetAccount(newClientId);

            return "ok";
        }
        else
        {
            // Any non-Windows OS takes this path.
            IniHelper iniHelper = new IniHelper(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/.vhui");
            iniHelper.WriteValue("General", "ClientId", newClientId);
            //重启服务 sudo systemctl restart pririria
            CMDHelper.RunCmdLinux("sudo systemctl restart pririria", out _);
            // A brief pause after the restart command. Its output and result are not checked, so
            // this branch always returns ok.
            Thread.Sleep(100);

            LoadConfig.SetAccount(newClientId);

            return "ok";

        }
    }

    /// <summary>
    /// Guards commands that need the startup clientId: prints the reason and returns false when it
    /// is null or empty.
    /// </summary>
    private static bool CheckClientId()
    {
        if (string.IsNullOrEmpty(clientId))
        {
            Console.WriteLine("clientId is empty.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Win32 INI writer from kernel32; it is called only when isWindows is true.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32")]
    private static extern long WritePrivateProfileString(
        string section, string key,
        string val, string filepath);

    /// <summary>
    /// Win32 INI reader: copies the value into retval, up to size characters, or def when the key
    /// is absent.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32")]
    private static extern long GetPrivateProfileString(
        string section,
        string key,
        string def,
        StringBuilder retval,
        int size,
        string filepath);

    /// <summary>
    /// Set in Main before any command runs; false until then.
    /// </summary>
    public static bool isWindows = false;
    public static string osArch = string.Empty;
}
