/*
 * Tests the program end to end: each test starts DeviceCMD.dll through dotnet with arguments, then
 * compares what it printed and the settings it left behind. Every test builds a temporary folder
 * holding the program, its libraries and config.ini. HOME and VHCLIENT_STATE point into that
 * folder, and Dispose deletes the folder. Most tests first set client id c1 and add a hub, because
 * list refuses to run without a client id and finds nothing without a hub. The expected text has
 * hub 1 on port 12823 with addresses 11 to 13, and hub 2 on port 12824 with address 21.
 */
using System.Diagnostics;
using Xunit;

namespace DeviceCMD.Tests
{
    /// <summary>
    /// Runs the built program as a user does, against the stand-ins that stubs/start starts (hubs
    /// in stubs/hubs.json). Each test has its own copy of the program beside the settings as
    /// shipped, its own client state file and its own home folder.
    /// </summary>
    public class CommandTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this initializer gives every test its own
        /// folder.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("devicecmd-").FullName;

        public CommandTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "home"));
            // config.ini is copied from the test output folder, so each run starts from the
            // settings as shipped; the hidden-hub test relies on its empty HiddenDevice= line.
            foreach (string name in new[] { "DeviceCMD.dll", "DeviceCMD.runtimeconfig.json", "Newtonsoft.Json.dll",
                "System.ServiceProcess.ServiceController.dll", "config.ini" })
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, name), Path.Combine(folder, name));
            }
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Run(params string[] args)
        {
            // Only standard output is captured; anything the program writes to its error stream is
            // not compared.
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(folder, "DeviceCMD.dll"));
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            // The program writes the client's .vhui file under HOME, as the clientId test shows.
            // VHCLIENT_STATE names the client state file that the list test overwrites.
            info.Environment["HOME"] = Path.Combine(folder, "home");
            info.Environment["VHCLIENT_STATE"] = Path.Combine(folder, "client.json");
            using Process p = Process.Start(info);
            // Reading starts before the wait, so a full output pipe cannot block the child while
            // the test waits for it to exit.
            Task<string> output = p.StandardOutput.ReadToEndAsync();
            // A run that hangs is ended, so its test fails instead of waiting forever.
            if (!p.WaitForExit(60000))
            {
                // Kill(true) ends the whole process tree; the output read so far is still
                // returned, and the assertions then fail.
                p.Kill(true);
            }
            return output.Result;
        }

        private string Settings()
        {
            return File.ReadAllText(Path.Combine(folder, "config.ini"));
        }

        /// <summary>
        /// Sets the client id c1 and adds hub A (device 1) or hub B (device 2).
        /// </summary>
        private void AddHub(params string[] hub)
        {
            Assert.Equal("ok\n", Run("clientId", "c1"));
            Assert.Equal("ok\n", Run(new[] { "add", "127.0.0.1" }.Concat(hub).ToArray()));
        }

        [Fact]
        public void ClientIdIsWrittenForTheClientAndKeptInTheSettings()
        {
            string vhui = Path.Combine(folder, "home", ".vhui");
            // The extra section and the blank line check that ClientId is inserted after the last
            // non-blank line of [General], with the rest of the file left as it was.
            File.WriteAllText(vhui, "[General]\nAutoFind=1\n\n[Hubs]\nHub=h1\n");

            Assert.Equal("ok\n", Run("clientId", "c1"));
            Assert.Equal("[General]\nAutoFind=1\nClientId=c1\n\n[Hubs]\nHub=h1\n", File.ReadAllText(vhui));
            Assert.Contains("ClientId=c1\n", Settings());

            // A second run replaces the existing ClientId line instead of adding another one.
            Assert.Equal("ok\n", Run("clientId", "c2"));
            Assert.Equal("[General]\nAutoFind=1\nClientId=c2\n\n[Hubs]\nHub=h1\n", File.ReadAllText(vhui));
            Assert.Equal("parameter error\n", Run("clientId"));
        }

        [Fact]
        public void AddAndDelKeepTheManualList()
        {
            Assert.Equal("ok\n", Run("add", "127.0.0.1"));
            // Adding the same address again still prints ok, but the settings keep it only once.
            Assert.Equal("ok\n", Run("add", "127.0.0.1"));
            Assert.Equal("ok\n", Run("add", "127.0.0.1", "12824", "8443"));
            // An address with no hub behind it fails and is not stored.
            Assert.Equal("fail\n", Run("add", "127.0.0.9"));
            // Entries are stored as ip#hubPort#webPort and joined with ';'. When no ports are
            // given, the defaults 12823 and 443 fill in.
            Assert.Contains("ManualDevice=127.0.0.1#12823#443;127.0.0.1#12824#8443\n", Settings());

            Assert.Equal("ok\n", Run("del", "127.0.0.1"));
            Assert.Contains("ManualDevice=127.0.0.1#12824#8443\n", Settings());
            Assert.Equal("fail\n", Run("del", "127.0.0.1"));
        }

        [Fact]
        public void ListShowsEachHubWithThePortsOfThisClient()
        {
            // list checks the client id before asking for hubs, then prints not found when none
            // are listed.
            Assert.Equal("clientId is empty.\n", Run("list"));
            Assert.Equal("ok\n", Run("clientId", "c1"));
            Assert.Equal("not found\n", Run("list"));
            Run("add", "127.0.0.1");
            Run("add", "127.0.0.1", "12824", "8443");

            // Hubs print in device order with their ports. Port 3 of hub 1 is held by client c2,
            // so it shows LinkStatus 3 and that client's user and id.
            Assert.Equal(
                "DeviceNumber: 1\nIP: 127.0.0.1\nPort: 12823\n" +
                "\n  PortNo 1\n    Address: 11\n    LinkStatus: 2\n    LinkUser: \n    LinkUserClientId: \n    AutoConnect: off\n    PowerStatus: off\n" +
                "\n  PortNo 2\n    Address: 12\n    LinkStatus: 2\n    LinkUser: \n    LinkUserClientId: \n    AutoConnect: off\n    PowerStatus: off\n" +
                "\n  PortNo 3\n    Address: 13\n    LinkStatus: 3\n    LinkUser: bench-pc\n    LinkUserClientId: c2\n    AutoConnect: off\n    PowerStatus: off\n" +
                "DeviceNumber: 2\nIP: 127.0.0.1\nPort: 12824\n" +
                "\n  PortNo 1\n    Address: 21\n    LinkStatus: 2\n    LinkUser: \n    LinkUserClientId: \n    AutoConnect: off\n    PowerStatus: off\n",
                Run("list"));

            // The client's service is not running: its reply lists no hub.
            File.WriteAllText(Path.Combine(folder, "client.json"), "{\"stopped\": true}");
            Assert.Equal("not found\n", Run("list"));
        }

        [Fact]
        public void ListLeavesOutHiddenHubs()
        {
            AddHub();
            Run("add", "127.0.0.1", "12824", "8443");
            // Hiding works by ip#hubPort, so only device 2 drops out of the list.
            File.WriteAllText(Path.Combine(folder, "config.ini"), Settings().Replace("HiddenDevice=", "HiddenDevice=127.0.0.1#12824"));

            string list = Run("list");
            Assert.StartsWith("DeviceNumber: 1\n", list);
            Assert.DoesNotContain("DeviceNumber: 2", list);
        }

        [Fact]
        public void ConnectAndDisconnectUseThePort()
        {
            AddHub();
            Assert.Equal("ok\n", Run("connect", "1", "127.0.0.1", "12823", "1"));
            // After connect, the port shows status 3 and "In-use by you" instead of another
            // client's name.
            Assert.Contains("  PortNo 1\n    Address: 11\n    LinkStatus: 3\n    LinkUser: In-use by you\n", Run("list"));
            // Port 3 is held by client c2, so connecting to it fails.
            Assert.Equal("fail\n", Run("connect", "1", "127.0.0.1", "12823", "3"));
            // A sixth argument is passed as the port's password.
            Assert.Equal("ok\n", Run("connect", "1", "127.0.0.1", "12823", "2", "secret"));

            Assert.Equal("ok\n", Run("disconnect", "1", "127.0.0.1", "12823", "1"));
            Assert.Contains("  PortNo 1\n    Address: 11\n    LinkStatus: 2\n", Run("list"));
            // Disconnecting a port that is already free fails.
            Assert.Equal("fail\n", Run("disconnect", "1", "127.0.0.1", "12823", "1"));
        }

        [Fact]
        public void ForceDisconnectFreesThePort()
        {
            AddHub("12824", "8443");
            Run("connect", "2", "127.0.0.1", "12824", "1");
            // Force disconnect frees a port, bringing it back to LinkStatus 2.
            Assert.Equal("ok\n", Run("forcedisconnect", "2", "127.0.0.1", "12824", "1"));
            Assert.Contains("  PortNo 1\n    Address: 21\n    LinkStatus: 2\n", Run("list"));
        }

        [Fact]
        public void AutoConnectTurnsOnAndOff()
        {
            AddHub();
            // Auto-connect changes only the AutoConnect field; the port stays unlinked.
            Assert.Equal("ok\n", Run("autoconnect", "1", "127.0.0.1", "12823", "2"));
            Assert.Contains("  PortNo 2\n    Address: 12\n    LinkStatus: 2\n    LinkUser: \n    LinkUserClientId: \n    AutoConnect: on\n", Run("list"));
            Assert.Equal("ok\n", Run("disautoconnect", "1", "127.0.0.1", "12823", "2"));
            Assert.Contains("  PortNo 2\n    Address: 12\n    LinkStatus: 2\n    LinkUser: \n    LinkUserClientId: \n    AutoConnect: off\n", Run("list"));
        }

        [Fact]
        public void PowerOnAndOffGoToTheHubsWebApi()
        {
            AddHub("12824", "8443");
            // Power commands take the hub as ip#hubPort#webPort in the ip argument. PowerStatus is
            // the last field printed, so EndsWith reads the state of hub 2's only port.
            Assert.Equal("ok\n", Run("poweron", "2", "127.0.0.1#12824#8443", "12824", "1"));
            Assert.EndsWith("AutoConnect: off\n    PowerStatus: on\n", Run("list"));
            Assert.Equal("ok\n", Run("poweroff", "2", "127.0.0.1#12824#8443", "12824", "1"));
            Assert.EndsWith("AutoConnect: off\n    PowerStatus: off\n", Run("list"));
        }

        [Fact]
        public void KeypressPressesThePortsButton()
        {
            AddHub();
            Assert.Equal("ok\n", Run("keypress", "1", "127.0.0.1", "12823", "2"));
        }

        [Fact]
        public void CommandsRefuseMissingArgumentsAndOtherClientsPorts()
        {
            Assert.Equal("Please enter the command.\n", Run());
            Assert.Equal("no this command\n", Run("nothing"));
            AddHub("12824", "8443");
            foreach (string command in new[] { "connect", "disconnect", "forcedisconnect", "autoconnect", "disautoconnect", "poweron", "poweroff", "keypress" })
            {
                // Four arguments are too few. Device 2 lists only port 1, so port 2 is refused by
                // every command.
                Assert.Equal("parameter error\n", Run(command, "2", "127.0.0.1", "12824"));
                Assert.Equal("no permission\n", Run(command, "2", "127.0.0.1", "12824", "2"));
            }
            // No hub lists as device 5, so the port check refuses it.
            Assert.Equal("no permission\n", Run("connect", "5", "127.0.0.1", "12824", "1"));
        }

        [Fact]
        public void AStaleCachedAddressIsFetchedAgain()
        {
            AddHub();
            // The appended [Dynamic] entry maps only port 9. Connecting to port 1 then finds no
            // address for it, so the hub's current list 1:11,2:12,3:13 is fetched and stored.
            File.AppendAllText(Path.Combine(folder, "config.ini"), "[Dynamic]\n1=9:99\n");
            Assert.Equal("ok\n", Run("connect", "1", "127.0.0.1", "12823", "1"));
            Assert.Contains("[Dynamic]\n1=1:11,2:12,3:13\n", Settings());
        }
    }
}
