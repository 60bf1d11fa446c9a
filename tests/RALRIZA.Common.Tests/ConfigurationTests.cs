/*
 * Checks AppConfiguration against a config file that the tests rewrite. It covers lookups of keys
 * and connection strings, defaults for absent or empty values, saving keys back, and a debug
 * config kept beside the main file. Values stay cached until a refresh. Each test starts with
 * SharedConfig.Set and works with the instance it returns.
 */
using System;
using System.IO;
using Xunit;

namespace RALRIZA.Common.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so the shared singleton and its files
    /// are never rewritten in the middle of another test.
    /// </summary>
    [Collection("Shared")]
    public class ConfigurationTests
    {
        [Fact]
        public void KeysAndConnectionStringsComeFromTheFile()
        {
            AppConfiguration config = SharedConfig.Set("<add key=\"Mode\" value=\"fast\" /><add key=\"Empty\" value=\"\" />",
                "<add name=\"Db\" connectionString=\"Server=db\" />");
            Assert.Equal("fast", config.GetAppConfig("Mode"));
            Assert.Equal("Server=db", config.GetConnectConfig("Db"));
            Assert.Equal("", config.GetAppConfig("Missing"));
            Assert.Equal("", config.GetConnectConfig("Missing"));
            Assert.Equal("slow", config.GetAppConfig("Missing", "slow"));
            // An empty value counts as missing, so the default is returned.
            Assert.Equal("slow", config.GetAppConfig("Empty", "slow"));

            File.WriteAllText(SharedConfig.FileName, SharedConfig.Xml("<add key=\"Mode\" value=\"safe\" />", ""));
            // The file now says safe but fast is still read: lookups come from a cache that only
            // RefreshConfig reloads.
            Assert.Equal("fast", config.GetAppConfig("Mode"));
            config.RefreshConfig();
            Assert.Equal("safe", config.GetAppConfig("Mode"));
        }

        [Fact]
        public void WriteAppStringSavesToTheFile()
        {
            AppConfiguration config = SharedConfig.Set("<add key=\"Mode\" value=\"fast\" />");
            Assert.True(config.WriteAppString("Mode", "safe"));
            Assert.True(config.WriteAppString("Added", "1"));
            config.RefreshConfig();
            Assert.Equal("safe", config.GetAppConfig("Mode"));
            Assert.Equal("1", config.GetAppConfig("Added"));
        }

        [Fact]
        public void ASecondInitThrows()
        {
            AppConfiguration config = SharedConfig.Set("");
            // The instance from Set is already initialised, so a second InitConfiguration must
            // throw with exactly this message.
            Exception ex = Assert.Throws<Exception>(() => config.InitConfiguration(SharedConfig.FileName));
            Assert.Equal("ReInitialize App Configuration not supported", ex.Message);
        }

        [Fact]
        public void DebugConfigBesideTheFileIsReadWrittenAndReread()
        {
            AppConfiguration config = SharedConfig.Set("");
            Assert.Equal("1", config.GetDebugAppConfig("DebugKey"));
            Assert.Equal("", config.GetDebugAppConfig("Mode"));

            Assert.True(config.WriteDebugAppString("DebugKey", "2"));
            Assert.Contains("value=\"2\"", File.ReadAllText(SharedConfig.DebugFileName));

            File.WriteAllText(SharedConfig.DebugFileName, SharedConfig.Xml("<add key=\"DebugKey\" value=\"3\" />", ""));
            // The file now holds 3 but 2 is still read until RefreshDebugConfig reloads the debug
            // file.
            Assert.Equal("2", config.GetDebugAppConfig("DebugKey"));
            config.RefreshDebugConfig();
            Assert.Equal("3", config.GetDebugAppConfig("DebugKey"));
        }

        [Fact]
        public void InitWebConfigurationOutsideAWebHostIsFalse()
        {
            Assert.True(SharedConfig.Set("").InitWebConfiguration());
            AppConfiguration fresh = (AppConfiguration)Activator.CreateInstance(typeof(AppConfiguration), true);
            // An instance made by reflection, with a non-public constructor allowed, is never
            // initialised and is expected to return false, while the one from Set returns true.
            Assert.False(fresh.InitWebConfiguration());
        }
    }
}
