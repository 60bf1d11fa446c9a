/*
 * Gives the test process one temp folder and config file. The static constructor writes empty
 * settings and points the AppConfiguration singleton at that file once. Set then rewrites the file
 * and refreshes the singleton, so tests change settings without re-initializing.
 */
using System.IO;
using RALRIZA.Common;
using Xunit;

namespace RALRIZA.Common.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running at the same time as any other test
    /// collection.
    /// </summary>
    [CollectionDefinition("Shared", DisableParallelization = true)]
    public class SharedCollection
    {
    }

    /// <summary>
    /// SingletonT&lt;AppConfiguration&gt; loads one file once per process: every test shares that
    /// file, rewrites it and refreshes the configuration.
    /// </summary>
    internal static class SharedConfig
    {
        /// <summary>
        /// A GUID folder name keeps separate test runs from sharing files.
        /// </summary>
        internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "ralriza-tests-" + System.Guid.NewGuid().ToString("N"));
        internal static readonly string FileName = Path.Combine(Folder, "app.exe.config");
        internal static readonly string DebugFileName = Path.Combine(Folder, "debug.config");

        static SharedConfig()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(DebugFileName, Xml("<add key=\"DebugKey\" value=\"1\" />", ""));
            File.WriteAllText(FileName, Xml("", ""));
            SingletonT<AppConfiguration>.Instance.InitConfiguration(FileName, true);
        }

        internal static string Xml(string appSettings, string connectionStrings)
        {
            // The entries are spliced in as raw XML, so callers pass complete add elements; an
            // empty string leaves a section empty.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" + appSettings
                + "</appSettings><connectionStrings>" + connectionStrings + "</connectionStrings></configuration>";
        }

        internal static AppConfiguration Set(string appSettings, string connectionStrings = "")
        {
            File.WriteAllText(FileName, Xml(appSettings, connectionStrings));
            // The refresh must come after the write, or the singleton keeps the old values.
            SingletonT<AppConfiguration>.Instance.RefreshConfig();
            return SingletonT<AppConfiguration>.Instance;
        }
    }
}
