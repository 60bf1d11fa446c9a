/*
 * Checks AppHostSupport start-up helpers: path splitting, direct config-file reads, pair and
 * switch parsing, log-folder placement, and the stop signal CleanUp sets and logs.
 * StopProcessHandlerTests covers set, reset, poll and forced stop. Both classes share process-wide
 * singletons, hence the Shared collection, and they reset the stop signal in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RALRIZA.Common.Logger;
using Xunit;

namespace RALRIZA.Common.Tests
{
    [Collection("Shared")]
    public class HostSupportTests
    {
        private static string ConfigFile(string content)
        {
            string file = Path.Combine(SharedConfig.Folder, Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(file, content);
            return file;
        }

        [Fact]
        public void SplitExecPathSplitsTheModulePath()
        {
            string directory = "", module = "", execute = "", config = "";
            AppHostSupport.SplitExecPath(typeof(AppHostSupport).Assembly, ref directory, ref module, ref execute, ref config);
            string location = typeof(AppHostSupport).Assembly.Location;
            Assert.Equal(Path.GetDirectoryName(location), directory);
            Assert.Equal(directory, AppHostSupport.ProgramDirectory);
            Assert.Equal("RALRIZA.Common", module);
            Assert.Equal("RALRIZA.Common.dll", execute);
            // For a library, module is the file name without its extension, execute is the file
            // name, and config is the full path plus .config.
            Assert.Equal(location + ".config", config);
        }

        [Fact]
        public void GetFromAppConfigReadsTheFileStraight()
        {
            string file = ConfigFile("<configuration><appSettings><add key=\"Port\" value=\"8080\" /><add key=\"Peer\" value=\"a\" />"
                + "<add key=\"Peer\" value=\"\" /><add key=\"Peer\" value=\"b\" /><add key=\"Bare\" /></appSettings></configuration>");
            string value = "";
            Assert.True(AppHostSupport.GetFromAppConfig("appSettings", "Port", "80", ref value, file));
            Assert.Equal("8080", value);
            // A missing key still returns true and gives the default; only a key with no value
            // attribute returns false.
            Assert.True(AppHostSupport.GetFromAppConfig("appSettings", "Missing", "80", ref value, file));
            Assert.Equal("80", value);
            Assert.False(AppHostSupport.GetFromAppConfig("appSettings", "Bare", "80", ref value, file));

            List<string> peers = new List<string>();
            Assert.True(AppHostSupport.GetFromAppConfig("appSettings", "Peer", "", ref peers, file));
            // The list overload collects each non-empty value of a repeated key in file order.
            Assert.Equal(new[] { "a", "b" }, peers);

            string value2 = "", result = "";
            List<string> none = null;
            // A section other than appSettings is expected to return true with this notice. A
            // missing file puts its own notice in result, and value still reads 80 afterwards.
            Assert.True(AppHostSupport.GetFromAppConfig("userSettings", "Port", "80", ref value, ref value2, ref none, file, ref result));
            Assert.Equal("appSettings section not found in config file.", result);
            AppHostSupport.GetFromAppConfig("appSettings", "Port", "80", ref value, ref value2, ref none, file + ".missing", ref result);
            Assert.StartsWith("No configuration file found.", result);
            Assert.Equal("80", value);
        }

        [Fact]
        public void ParsePairsAndArgSplitReadSwitches()
        {
            // A later duplicate key wins, so a is 2. A key without = maps to True, and from k=x=y
            // only x, the part after the first =, is kept.
            Dictionary<string, string> pairs = AppHostSupport.ParsePairs(" a = 1;flag;k=x=y;a=2", ';');
            Assert.Equal("2", pairs["a"]);
            Assert.Equal("True", pairs["flag"]);
            Assert.Equal("x", pairs["k"]);

            bool debug, install, uninstall, setting;
            string nativePath, customConfig;
            // All four flags end up true from this mix of long, upper-case and short switches. The
            // quotes around the path are removed, the doubled trailing backslash becomes one, and
            // -other is ignored.
            Assert.True(AppHostSupport.ArgSplit(new[] { "-debugcfg=my.config", "-SETUP", "-install", "-U", "-servicepath=\"C:\\svc\\\\\"", "-d", "-other" },
                out debug, out install, out uninstall, out setting, out nativePath, out customConfig));
            Assert.True(debug && install && uninstall && setting);
            Assert.Equal("C:\\svc\\", nativePath);
            Assert.Equal("my.config", customConfig);

            AppHostSupport.ArgSplit(new[] { "-debugcfg=my.config", "-i" }, out debug, out install, out uninstall, out setting, out nativePath, out customConfig);
            // The same -debugcfg value comes back empty when paired with -i, and an empty argument
            // array returns false.
            Assert.Equal("", customConfig);
            Assert.False(AppHostSupport.ArgSplit(new string[0], out debug, out install, out uninstall, out setting, out nativePath, out customConfig));
        }

        [Fact]
        public void InitHostSupportPlacesARelativeFolderUnderTheDefault()
        {
            string folder = null;
            FileDefParameters parameters = new FileDefParameters("trace\\", "t", "log");
            // The callback receives the resolved parameters. A relative folder is joined under the
            // default directory with a backslash and created, while a null folder resolves to the
            // default itself.
            SingletonT<Logging>.Instance.InitHostSupport(parameters, SharedConfig.Folder, p => folder = p.directory);
            Assert.Equal(SharedConfig.Folder + "\\trace", folder);
            Assert.True(Directory.Exists(Path.Combine(SharedConfig.Folder, "trace")));

            SingletonT<Logging>.Instance.InitHostSupport(new FileDefParameters(null, "t", "log"), SharedConfig.Folder, p => folder = p.directory);
            Assert.Equal(SharedConfig.Folder, folder);
        }

        [Fact]
        public void CleanUpSetsTheStopSignalAndLogs()
        {
            SharedLog.Open();
            Assert.True(File.Exists(SharedLog.FileName));
            StopProcessHandler stop = SingletonT<StopProcessHandler>.Instance;
            stop.ResetStopProcess();
            AppHostSupport.CreateHostLogger("ServiceHost");
            try
            {
                AppHostSupport.CleanUp();
                Assert.True(stop.IsStopProcess(0));
                // Lines are tab-separated: logger::method, an empty bracket field, the level tag,
                // two empty fields, then the message.
                Assert.Contains("\tServiceHost::CleanUp\t[]\t[** INFO **]\t\t\tStop Service ?", SharedLog.WaitFor("Stop Service ?"));
                Assert.NotNull(SharedLog.WaitFor("Stop Service !"));
            }
            finally
            {
                stop.ResetStopProcess();
            }
        }
    }

    [Collection("Shared")]
    public class StopProcessHandlerTests
    {
        [Fact]
        public void SetResetAndPoll()
        {
            StopProcessHandler stop = SingletonT<StopProcessHandler>.Instance;
            stop.ResetStopProcess();
            Assert.False(stop.IsStopProcess(0));
            Assert.False(stop.WaitStopProcess());
            stop.SetStopProcess();
            Assert.True(stop.IsStopProcess(0));
            Assert.True(stop.WaitStopProcess());
            stop.ResetStopProcess();
            // Even with a wait of 10, a reset signal polls as false.
            Assert.False(stop.IsStopProcess(10));
        }

        [Fact]
        public void ForceStopProcessRunsTheStopRoutine()
        {
            StopProcessHandler stop = SingletonT<StopProcessHandler>.Instance;
            stop.ResetStopProcess();
            bool stoppedWhenCalled = false;
            // The routine records whether the signal was already set when it ran, which proves
            // that ForceStopProcess sets the signal before calling it.
            stop.OnStopRoutine = () => stoppedWhenCalled = stop.IsStopProcess(0);
            try
            {
                stop.ForceStopProcess();
                Assert.True(stoppedWhenCalled);
            }
            finally
            {
                stop.ResetStopProcess();
            }
        }
    }
}
