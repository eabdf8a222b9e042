/*
 * Controls hubs and their USB ports by sending text commands to an external client program and
 * parsing its text replies. Most operations branch on Program.isWindows. On Windows, the client
 * executable runs through the inherited RunCmd with a -t command and a -r reply file in the
 * application directory, and checkIsSuccess then scans that file. Elsewhere, the client runs
 * through RunCmdLinux and its whole output is compared with ok. GetPortList reads the LIST reply
 * line by line and calls getDeviceIp or getDeviceIpLinux for each server header to fill in the
 * address. Power and press actions skip the client and call WebApiService by hub ip and port
 * number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using DeviceCMD.service;

namespace DeviceCMD.common
{
    /// <summary>
    /// Implements the AbstractCMD operations. Every caller value placed into a command line passes
    /// through EscapeArg before it goes inside a quoted argument.
    /// </summary>
    public class VHCMD : AbstractCMD
    {
        /// <summary>
        /// Application base directory with a trailing backslash. The Windows commands write
        /// usbout.txt here, and checkIsSuccess reads it back from the same path.
        /// </summary>
        private readonly string appPath;

        public VHCMD()
        {
            appPath = AppDomain.CurrentDomain.BaseDirectory + "\\";
        }

        /// <summary>
        ///     Escapes a value that is placed inside a quoted command argument.
        /// </summary>
        private static string EscapeArg(string value)
        {
            // Null and empty values come back unchanged, so a null value reaches string.Format,
            // which prints it as empty text.
            if (string.IsNullOrEmpty(value))
                return value;
            // On Windows every value sits inside double quotes on the command line, so quotes are
            // removed rather than escaped; for example, a"b becomes ab.
            if (Program.isWindows)
                return value.Replace("\"", "");
            // For bash, the backslash is escaped first so that the backslashes added before quote,
            // dollar and backtick are not doubled again. Inside double quotes these are the
            // characters bash still treats specially; for example, a"b$ becomes a\"b\$.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("$", "\\$").Replace("`", "\\`");
        }

        /// <summary>
        ///     <ip>=the ip of the device to connect to – multiple connections allowed.
        /// </summary>
        public override bool AddHub(string ip)
        {
            // On Windows, success means any line of the reply file contains ok in any case. On
            // Linux, the whole trimmed output must equal ok, ignoring case.
            if (Program.isWindows)
            {
                var cmd = string.Format("vhui64.exe -t \"MANUAL HUB ADD,{0}\" -r \"{1}usbout.txt\"", EscapeArg(ip),
                    appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            // Program.osArch is appended directly to the client's path name, with no separator.
            var cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"MANUAL HUB ADD,{1}\"", Program.osArch,
                EscapeArg(ip));
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        /// <summary>
        ///     delete hub
        /// </summary>
        public override bool DelHub(string ip)
        {
            // Same reply handling as AddHub, with MANUAL HUB REMOVE instead of ADD.
            if (Program.isWindows)
            {
                var cmd = string.Format("vhui64.exe -t \"MANUAL HUB REMOVE,{0}\" -r \"{1}usbout.txt\"", EscapeArg(ip),
                    appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            var cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"MANUAL HUB REMOVE,{1}\"",
                Program.osArch, EscapeArg(ip));
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        /// <summary>
        ///     Auto Find
        /// </summary>
        public override bool AutoFindHub()
        {
            // Takes no argument, so nothing goes through EscapeArg; AUTOFIND is sent as fixed
            // text.
            if (Program.isWindows)
            {
                var cmd = string.Format("vhui64.exe -t \"AUTOFIND\" -r \"{0}usbout.txt\"", appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            var cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"AUTOFIND\"", Program.osArch);
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        /// <summary>
        ///     get port list
        /// </summary>
        public override List<DeviceEntity> GetPortList(string isWlan)
        {
            // On Windows the list comes from the local named pipe vhclient rather than a command
            // line. Connect waits up to 3000 ms, and a timeout throws into the catch below, which
            // logs it and returns an empty list.
            if (Program.isWindows)
            {
                NamedPipeClientStream pipeStream = null;
                StreamWriter pipeWriter = null;
                StreamReader pipeReader = null;

                // Created before the try so that the catch can return whatever devices were parsed
                // before a failure.
                var deviceList = new List<DeviceEntity>();
                try
                {
                    pipeStream = new NamedPipeClientStream(".", "vhclient", PipeDirection.InOut);
                    pipeStream.Connect(3000);
                    pipeWriter = new StreamWriter(pipeStream);
                    // AutoFlush sends the command as soon as Write is called. The command is
                    // written as a char array, so no line terminator follows LIST.
                    pipeWriter.AutoFlush = true;

                    var cmd = "LIST".ToCharArray();

                    pipeReader = new StreamReader(pipeStream);

                    //write command
                    pipeWriter.Write(cmd);

                    // Parser state carried from a server header to the port lines after it: dno
                    // counts the headers seen so far, and dip, deviceNum and port hold the latest
                    // header's values.
                    var dno = 0;
                    var dip = "";
                    var deviceNum = "";
                    var port = "";
                    string s;
                    // This first list belongs to no device, so port lines that come before any
                    // server header are parsed but never returned.
                    List<PortEntity> list = new List<PortEntity>();
                    while ((s = pipeReader.ReadLine()) != null)
                    {
                        // This line ends the listing, and nothing after it is parsed.
                        if (s.Contains("Auto-Find currently"))
                            break;

                        // For a server header, deviceNum is the text between the first ( and the
                        // last colon, port is the text between that colon and the last ), and the
                        // device code is everything before the first (. For a header ending in
                        // Name (abc:7000), that gives abc, 7000 and Name.
                        if (s.Contains("DRARIZO USB Server"))
                        {
                            dno++;
                            int pos1 = s.IndexOf("(");
                            // pos2 points one past the last colon, so the length pos2 - pos1 - 2
                            // stops just before the colon.
                            int pos2 = s.LastIndexOf(":") + 1;
                            deviceNum = s.Substring(pos1 + 1, pos2 - pos1 - 2).Trim();
                            port = s.Substring(pos2, s.LastIndexOf(")") - pos2);

                            //get device code
                            string deviceCode = s.Substring(0, pos1).Trim();

                            //get device ip
                            dip = getDeviceIp(deviceCode);

                            DeviceEntity device = new DeviceEntity();
                            device.ip = dip;
                            device.port = port;
                            device.deviceNumber = deviceNum;
                            // A fresh list is attached to the device and kept in list, so the
                            // following port lines join this device until the next header.
                            list = new List<PortEntity>();
                            device.portList = list;

                            deviceList.Add(device);
                        }
                        else if (s.Contains("-->"))
                        {
                            PortEntity port_ = new PortEntity();
                            port_.deviceNo = dno;
                            // A line with *--> sets autoConnect to on; for other lines autoConnect
                            // is not set here.
                            if (s.Contains("*-->"))
                                port_.autoConnect = "on";

                            // In-use lines get linkStatus 3 and free lines get 2. When the port is
                            // used by this client, linked and linkClientId both hold the literal
                            // In-use by you.
                            if (s.Contains("In-use by"))
                            {
                                port_.linkStatus = "3";
                                if (s.Contains("In-use by you"))
                                {
                                    port_.linked = "In-use by you";
                                    port_.linkClientId = "In-use by you";
                                }
                                else
                                {
                                    int lpos1 = s.IndexOf("In-use by:");
                                    int lpos2 = s.IndexOf(" at ", lpos1) + 1;
                                    // The 11 skips "In-use by: ". For "In-use by: c1 at host)" this
                                    // yields "c1", dropping the space before "at". linked becomes
                                    // "host".
                                    string linkClientId = s.Substring(lpos1 + 11, lpos2 - lpos1 - 12);
                                    port_.linkClientId = linkClientId;

                                    string linked = s.Substring(lpos2 + 2);
                                    linked = linked.Remove(linked.IndexOf(")"));
                                    port_.linked = linked.Trim();
                                }
                            }
                            else
                                port_.linkStatus = "2";
                            // Searching for ( plus deviceNum plus a dot ties the address to the
                            // current header's device number rather than to any earlier
                            // parenthesis on the line.
                            int pos1 = s.IndexOf("(" + deviceNum + ".") + 1;
                            // The address is the text between "(" plus deviceNum plus one
                            // separator and the next ")". For "--> Dev (h.12)" with deviceNum
                            // "h", that gives "12".
                            string address = s.Substring(pos1 + deviceNum.Length + 1,
                                s.IndexOf(")", pos1) - pos1 - deviceNum.Length - 1);
                            port_.address = address;

                            // pid repeats deviceNo, and ip, deviceNumber and port are copied from
                            // the current header so that each port carries its hub's details.
                            port_.pid = dno;
                            port_.ip = dip;
                            port_.deviceNumber = deviceNum;
                            port_.port = port;

                            //add device port
                            list.Add(port_);
                        }
                    }
                    return deviceList;
                }
                catch (Exception ex)
                {
                    // Any failure, such as a pipe timeout or a line whose shape makes Substring go
                    // out of range, is logged, and the devices parsed so far are returned.
                    LogHelper.Error(ex, "LogError");
                    return deviceList;
                }
                finally
                {
                    // Each object is checked before closing because a failure can occur before it
                    // is created.
                    if (pipeWriter != null) pipeWriter.Close();
                    if (pipeReader != null) pipeReader.Close();
                    if (pipeStream != null) pipeStream.Close();
                }
            }
            else
            {
                var deviceList = new List<DeviceEntity>();
                // Elsewhere, the same LIST command runs through bash and its standard output is
                // the reply. The parsing below matches the Windows branch, except that
                // getDeviceIpLinux resolves the addresses.
                var cmd = string.Format("/usr/sbin/vhclient{0} -t LIST", Program.osArch);

                using (Process p = new Process())
                {
                    // bash reads the command from standard input rather than from arguments, so
                    // the text is written to it after Start.
                    p.StartInfo.FileName = "bash";
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardInput = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.CreateNoWindow = true;

                    p.Start();
                    p.StandardInput.WriteLine(cmd);
                    // Closing standard input ends bash once the command is done, so reading ends
                    // even where the reply has no "Auto-Find currently" line.
                    p.StandardInput.Close();

                    string s = null;
                    int dno = 0;
                    string dip = "";
                    var deviceNum = "";
                    var port = "";
                    List<PortEntity> list = new List<PortEntity>();
                    // Reading stops at the Auto-Find line or when bash closes its output.
                    while ((s = p.StandardOutput.ReadLine()) != null)
                    {
                        if (s.Contains("Auto-Find currently"))
                            break;

                        if (s.Contains("DRARIZO USB Server"))
                        {
                            dno++;
                            int pos1 = s.IndexOf("(");
                            int pos2 = s.LastIndexOf(":") + 1;
                            deviceNum = s.Substring(pos1 + 1, pos2 - pos1 - 2).Trim();
                            port = s.Substring(pos2, s.LastIndexOf(")") - pos2);

                            //get device code
                            string deviceCode = s.Substring(0, pos1).Trim();

                            //get device ip
                            dip = getDeviceIpLinux(deviceCode);

                            DeviceEntity device = new DeviceEntity();
                            device.ip = dip;
                            device.port = port;
                            device.deviceNumber = deviceNum;
                            list = new List<PortEntity>();
                            device.portList = list;

                            deviceList.Add(device);
                        }
                        else if (s.Contains("-->"))
                        {
                            PortEntity port_ = new PortEntity();
                            port_.deviceNo = dno;
                            if (s.Contains("*-->"))
                                port_.autoConnect = "on";

                            if (s.Contains("In-use by"))
                            {
                                port_.linkStatus = "3";
                                if (s.Contains("In-use by you"))
                                {
                                    port_.linked = "In-use by you";
                                    port_.linkClientId = "In-use by you";
                                }
                                else
                                {
                                    int lpos1 = s.IndexOf("In-use by:");
                                    int lpos2 = s.IndexOf(" at ", lpos1) + 1;
                                    // Same arithmetic as the Windows branch: the 11 and 12 skip
                                    // In-use by: with its space and drop the space before at.
                                    string linkClientId = s.Substring(lpos1 + 11, lpos2 - lpos1 - 12);
                                    port_.linkClientId = linkClientId;

                                    string linked = s.Substring(lpos2 + 2);
                                    linked = linked.Remove(linked.IndexOf(")"));
                                    port_.linked = linked.Trim();
                                }
                            }
                            else
                                port_.linkStatus = "2";
                            int pos1 = s.IndexOf("(" + deviceNum + ".") + 1;
                            string address = s.Substring(pos1 + deviceNum.Length + 1,
                                s.IndexOf(")", pos1) - pos1 - deviceNum.Length - 1);
                            port_.address = address;

                            port_.pid = dno;
                            port_.ip = dip;
                            port_.deviceNumber = deviceNum;
                            port_.port = port;

                            //add device port
                            list.Add(port_);
                        }
                    }

                    // WaitForExit(0) returns at once rather than waiting for bash to end.
                    p.WaitForExit(0);
                    p.Close();
                }

                return deviceList;
            }
        }

        /// <summary>
        ///     get device ip
        /// </summary>
        private string getDeviceIp(string serverName)
        {
            // Opens its own pipe connection on each call, separate from the one GetPortList still
            // holds open while it parses.
            NamedPipeClientStream pipeStream = null;
            StreamWriter pipeWriter = null;
            StreamReader pipeReader = null;

            string s;
            var ip = "";
            try
            {
                pipeStream = new NamedPipeClientStream(".", "vhclient", PipeDirection.InOut);
                pipeStream.Connect(3000);
                pipeWriter = new StreamWriter(pipeStream);
                pipeWriter.AutoFlush = true;

                // Asks about one server by the device code taken from its header. No command line
                // is involved here, so serverName goes onto the pipe without EscapeArg.
                var cmd = string.Format("SERVER INFO,{0}", serverName).ToCharArray();

                pipeReader = new StreamReader(pipeStream);

                //write command
                pipeWriter.Write(cmd);

                while ((s = pipeReader.ReadLine()) != null)
                {
                    if (s.Contains("ADDRESS:"))
                    {
                        int pos = s.IndexOf(":");
                        ip = s.Substring(pos + 1, s.LastIndexOf("(") - pos - 1).Trim();
                        break;
                    }
                }
                // Returns empty text when the pipe ends before any ADDRESS line arrives.
                return ip;
            }
            catch (Exception ex)
            {
                // ip is assigned only after the Substring succeeds, so a timeout or parse error is
                // logged and gives empty text.
                LogHelper.Error(ex, "LogError");
                return ip;
            }
            finally
            {
                if (pipeWriter != null) pipeWriter.Close();
                if (pipeReader != null) pipeReader.Close();
                if (pipeStream != null) pipeStream.Close();
            }
        }

        private string getDeviceIpLinux(string serverName)
        {
            // serverName goes through EscapeArg here because it becomes part of a bash command
            // line.
            var cmd = string.Format("/usr/sbin/vhclient{0} -t \"SERVER INFO,{1}\"", Program.osArch, EscapeArg(serverName));
            var ip = "";
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "bash";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;

                p.Start();
                p.StandardInput.WriteLine(cmd);
                // Closing standard input ends bash once the command is done, so reading ends
                // even where the reply has no ADDRESS line.
                p.StandardInput.Close();

                string s = null;
                while ((s = p.StandardOutput.ReadLine()) != null)
                {
                    if (s.Contains("ADDRESS:"))
                    {
                        int pos = s.IndexOf(":");
                        ip = s.Substring(pos + 1, s.LastIndexOf("(") - pos - 1).Trim();
                        break;
                    }
                }

                p.WaitForExit(0);
                p.Close();
            }
            return ip;
        }

        /// <summary>
        ///     Stop Using Local Device
        /// </summary>
        public override bool PortBreakUnlink(string deviceNumber, string ip, string portNo)
        {
            // Only deviceNumber is used; ip and portNo are ignored, and STOP USING is sent for
            // that device.
            if (Program.isWindows)
            {
                var cmd = string.Format("vhui64.exe -t \"STOP USING,{0}\" -r \"{1}usbout.txt\"", EscapeArg(deviceNumber),
                    appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            var cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"STOP USING,{1}\"", Program.osArch,
                EscapeArg(deviceNumber));
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        public override bool PortLink(string portNo, string deviceNumber, string ip, string pwd = "")
        {
            if (Program.isWindows)
            {
                // With a password the command becomes USE,device,password; without one the
                // password field is left out. portNo and ip are not used.
                var cmd = "";
                if (string.IsNullOrEmpty(pwd))
                    cmd = string.Format("vhui64.exe -t \"USE,{0}\" -r \"{1}usbout.txt\"", EscapeArg(deviceNumber), appPath);
                else
                    cmd = string.Format("vhui64.exe -t \"USE,{0},{1}\" -r \"{2}usbout.txt\"", EscapeArg(deviceNumber), EscapeArg(pwd),
                        appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            var cmdLinux = "";
            if (string.IsNullOrEmpty(pwd))
                cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"USE,{1}\"", Program.osArch, EscapeArg(deviceNumber));
            else
                cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"USE,{1},{2}\"", Program.osArch, EscapeArg(deviceNumber),
                    EscapeArg(pwd));
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        /// <summary>
        /// Sends STOP USING for deviceNumber alone, as PortBreakUnlink does.
        /// </summary>
        public override bool PortUnlink(string portNo, string deviceNumber, string ip)
        {
            if (Program.isWindows)
            {
                var cmd = string.Format("vhui64.exe -t \"STOP USING,{0}\" -r \"{1}usbout.txt\"", EscapeArg(deviceNumber),
                    appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            var cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"STOP USING,{1}\"", Program.osArch,
                EscapeArg(deviceNumber));
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        /// <summary>
        ///     Stop Using All
        /// </summary>
        public override bool PortUnlinkAll()
        {
            // STOP USING ALL LOCAL takes no argument, so nothing is escaped.
            if (Program.isWindows)
            {
                var cmd = string.Format("vhui64.exe -t \"STOP USING ALL LOCAL\" -r \"{0}usbout.txt\"", appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            var cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"STOP USING ALL LOCAL\"", Program.osArch);
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        /// <summary>
        ///     power off
        /// </summary>
        public override bool PortPowerOff(string deviceNumber, string ip, string portNo)
        {
            // Calls WebApiService with the hub ip and portNo; deviceNumber is unused. A true
            // result needs code equal to success in any case and data exactly equal to the text
            // true; msg is logged only when the code differs.
            var service = new WebApiService();
            var res = service.PowerOff(ip, portNo);
            if (res.code.ToLower() == "success")
            {
                // A successful call whose data is anything other than true, such as false or True,
                // returns false without logging.
                if (res.data == "true")
                    return true;
                return false;
            }
            else
            {
                LogHelper.Error(res.msg, "LogError");
                return false;
            }
        }

        /// <summary>
        ///     power on
        /// </summary>
        public override bool PortPowerOn(string deviceNumber, string ip, string portNo)
        {
            // Same result rules as PortPowerOff, with PowerOn instead.
            var service = new WebApiService();
            var res = service.PowerOn(ip, portNo);
            if (res.code.ToLower() == "success")
            {
                if (res.data == "true")
                    return true;
                return false;
            }
            else
            {
                LogHelper.Error(res.msg, "LogError");
                return false;
            }
        }

        public override bool PortPowerReset(string deviceNumber, string ip, string portNo, string address)
        {
            // Reports failure on every call and sends no command.
            return false;
        }

        /// <summary>
        ///     Set auto connect.
        /// </summary>
        public override bool PortAutoConnect(string portNo, string deviceNumber, string ip)
        {
            // Sends AUTO USE PORT with deviceNumber; portNo and ip are unused.
            if (Program.isWindows)
            {
                var cmd = string.Format("vhui64.exe -t \"AUTO USE PORT,{0}\" -r \"{1}usbout.txt\"", EscapeArg(deviceNumber),
                    appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            var cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"AUTO USE PORT,{1}\"", Program.osArch,
                EscapeArg(deviceNumber));
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        public override bool PortClearAutoConnect(string portNo, string deviceNumber, string ip)
        {
            if (Program.isWindows)
            {
                var cmd = string.Format("vhui64.exe -t \"AUTO USE PORT,{0}\" -r \"{1}usbout.txt\"", EscapeArg(deviceNumber),
                    appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            var cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"AUTO USE PORT,{1}\"", Program.osArch,
                EscapeArg(deviceNumber));
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        /// <summary>
        ///     Clear Auto Connect All
        /// </summary>
        public override bool PortClearAutoConnectAll()
        {
            // AUTO USE CLEAR ALL takes no argument.
            if (Program.isWindows)
            {
                var cmd = string.Format("vhui64.exe -t \"AUTO USE CLEAR ALL\" -r \"{0}usbout.txt\"", appPath);
                RunCmd(cmd, out _);
                return checkIsSuccess("ok");
            }

            var cmdLinux = string.Format("/usr/sbin/vhclient{0} -t \"AUTO USE CLEAR ALL\"", Program.osArch);
            RunCmdLinux(cmdLinux, out var outputLinux);
            return outputLinux.Trim().ToLower() == "ok";
        }

        /// <summary>
        ///     install service
        /// </summary>
        public override bool installService()
        {
            // Takes no platform branch. The ini path in the roaming application data folder is
            // joined into the format text, and both {0} and {1} receive appPath, for the log file
            // and the reply file.
            string ini = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "vhui.ini");
            var cmd = string.Format("vhui64.exe -i -c \"" + ini + "\" -l \"{0}usblog.log\" -r \"{1}usbout.txt\"",
                appPath, appPath);
            RunCmd(cmd, out _);
            // Here success means a reply line containing successfully rather than ok.
            return checkIsSuccess("successfully");
        }

        /// <summary>
        /// Reads usbout.txt from appPath as UTF-8. The file must exist, because the StreamReader
        /// constructor throws otherwise and the exception reaches the caller.
        /// </summary>
        private bool checkIsSuccess(string checkStr)
        {
            var file = appPath + "usbout.txt";
            var flg = false;
            using (var fr = new StreamReader(file, Encoding.UTF8))
            {
                string s;
                var msg = new StringBuilder();
                while ((s = fr.ReadLine()) != null)
                {
                    // Matching is case-insensitive and by substring, and it stops at the first
                    // matching line.
                    if (s.ToLower().Contains(checkStr.ToLower()))
                    {
                        flg = true;
                        break;
                    }
                    // Non-matching lines are joined with no separator, so a two-line reply of a
                    // and b is logged as ab.
                    msg.Append(s);
                }

                // The log entry is written only when no line matched.
                if (!flg)
                    LogHelper.Error(msg.ToString(), "LogError");
            }
            return flg;
        }

        /// <summary>
        ///     快捷按鈕
        /// </summary>
        public override bool PortPress(string ip, string portNo, string deviceNumber)
        {
            // Sends Press through WebApiService with ip and portNo, using the same result rules as
            // the power methods; deviceNumber is unused.
            var service = new WebApiService();
            var res = service.Press(ip, portNo);
            if (res.code.ToLower() == "success")
            {
                if (res.data == "true")
                    return true;
                return false;
            }
            else
            {
                LogHelper.Error(res.msg, "LogError");
                return false;
            }
        }
    }
}
