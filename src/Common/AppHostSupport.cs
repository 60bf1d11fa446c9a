/*
 * Provides static support for a hosted program: a shared LogHelper, splitting a module path into
 * directory, names and config path, and reading "add" entries from a named section of an XML
 * config file directly. It also parses key=value lists and command-line switches, starts logging
 * from the LogOverWrite setting, and waits for a stop signal. CreateHostLogger must run before
 * CleanUp, which uses the logger. SplitExecPath fills ProgramDirectory as a side effect.
 * InitSupport reads its setting through the AppConfiguration singleton, so that object should be
 * initialised beforehand if the setting lives in a mapped file.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.IO;
using RALRIZA.Common.Logger;


namespace RALRIZA.Common
{
    public class AppHostSupport
    {
        /// <summary>
        /// Null until CreateHostLogger is called, and each call replaces the logger.
        /// </summary>
        static LogHelper _logHelper;
        public static LogHelper hostLogger
        {
            get { return _logHelper; }
        }
        public static void CreateHostLogger(string ClassName)
        {
            _logHelper = new LogHelper(ClassName);
        }

        private static string _programDirectory;

        /// <summary>
        /// The private setter is used only by SplitExecPath, and only when the caller asks for
        /// DirectoryName.
        /// </summary>
        public static string ProgramDirectory
        {
            get { return _programDirectory; }
            private set { _programDirectory = value; }
        }
        /// <summary>
        /// Split module path to 3 string variable;Directory, full module name (.exe, .dll) and module name w.o. extension.
        /// </summary>
        /// <param name="ThisModule">Assembly information (Typical => Assembly.GetExecutingAssembly();)</param>
        /// <param name="DirectoryName">output: Target Module path</param>
        /// <param name="ModuleName">output: Target Module Name w/o extension</param>
        /// <param name="ExecuteName">output: Target Module Name with extension</param>
        /// <param name="ConfigName">output: Settings file full path</param>
        public static void SplitExecPath(Assembly ThisModule, ref string DirectoryName, ref string ModuleName, ref string ExecuteName, ref string ConfigName)
        {
            if (null == ThisModule)
            {
                // A null assembly means the entry assembly. If that is null too, as can happen
                // when called from unmanaged hosts, the local path of the executing assembly's
                // CodeBase URI is used instead.
                ThisModule = System.Reflection.Assembly.GetEntryAssembly();
            }
            string path = "";
            if (null != ThisModule)
            {
                try
                {
                    path = ThisModule.Location;
                }
                catch (Exception ex) { throw ex; }
            }
            else
            {
                ThisModule = Assembly.GetExecutingAssembly();
                if (null != ThisModule)
                {
                    path = new Uri(ThisModule.CodeBase).LocalPath;
                }
            }
            // Splits at the last slash or backslash. For example, "C:\svc\Agent.exe" gives
            // DirectoryName "C:\svc", ExecuteName "Agent.exe", ModuleName "Agent" and ConfigName
            // "C:\svc\Agent.exe.config".
            int loc = path.LastIndexOfAny(new char[] { '\\', '/' });
            if (loc >= 0)
            {
                // A null ref argument means "skip this output". Callers must pass a non-null
                // string, such as "", to receive a value.
                if (null != DirectoryName)
                {
                    DirectoryName = path.Substring(0, loc);
                    ProgramDirectory = DirectoryName;
                }
                if (null != ExecuteName)
                {
                    ExecuteName = path.Substring(loc + 1);
                }
                if (null != ModuleName)
                {
                    ModuleName = path.Substring(loc + 1);
                    // Only the last dot is cut, so "a.b.exe" gives "a.b".
                    loc = ModuleName.LastIndexOf('.');
                    if (loc >= 0)
                        ModuleName = ModuleName.Substring(0, loc);
                }
            }
            // This runs even when no separator was found. An empty path therefore gives ".config".
            if (null != ConfigName) ConfigName = path + ".config";
        }
        /// <summary>
        /// The same local variable is passed as both Value2 and Result, so whatever the core
        /// overload writes to either is discarded.
        /// </summary>
        public static bool GetFromAppConfig(string Section,
            string Key,
            string Default,
            ref string Value,
            string ConfigName
            )
        {
            string Value2 = "";
            List<string> pair = null;
            return GetFromAppConfig(Section, Key, Default, ref Value, ref Value2, ref pair, ConfigName, ref Value2);

        }
        public static bool GetFromAppConfig(string Section,
            string Key,
            string Default,
            ref string Value,
            ref string Value2,
            string ConfigName
            )
        {
            string Value3 = "";
            List<string> pair = null;
            return GetFromAppConfig(Section, Key, Default, ref Value, ref Value2, ref pair, ConfigName, ref Value3);

        }

        /// <summary>
        /// Collects every non-empty value stored under Key into pair. If pair is null, the core
        /// method stops at the first match and collects nothing.
        /// </summary>
        public static bool GetFromAppConfig(string Section,
            string Key,
            string Default,
            ref List<string> pair,
            string ConfigName
           )
        {
            string Value1 = "";
            string Value2 = "";
            string Result = "";

            return GetFromAppConfig(Section, Key, Default, ref Value1, ref Value2, ref pair, ConfigName, ref Result);

        }

        /// <summary>
        /// Splits on the delimiter, then on '=', and keeps only the text between the first and
        /// second '='. A segment without '=' maps to "True", and a later duplicate key overwrites
        /// an earlier one. For example, "a=1;b;c=x=y" with ';' gives a="1", b="True", c="x". A null
        /// data throws.
        /// </summary>
        public static Dictionary<string, string> ParsePairs(string data, char delimiter)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            foreach (string pair in data.Split(delimiter))
            {
                string[] kv = pair.Split('=');
                if (kv.Length > 1)
                    ret[kv[0].Trim()] = kv[1].Trim();
                else
                    ret[kv[0].Trim()] = true.ToString().Trim();
            }

            return ret;
        }

        /// <summary>
        /// Reads the file directly with XmlDocument rather than through ConfigurationManager. Value
        /// starts as Default and is returned true only when it is non-empty. A Default such as "x"
        /// therefore makes the method return true even when the key is absent or the file is
        /// missing. Only FileNotFoundException is caught at the outer level, so other load errors,
        /// such as malformed XML, propagate.
        /// </summary>
        public static bool GetFromAppConfig(string Section, 
            string Key, 
            string Default, 
            ref string Value,
            ref string Value2,
            ref List<string> pair, 
            string ConfigName,
            ref string Result
            )
        {
            if (null != Result) Result = "";
            Value = Default;
            XmlDocument xml = null;
            try
            {
                xml = new XmlDocument();
                // Clearing the resolver stops the load from fetching external DTDs or entities.
                xml.XmlResolver = null;
                xml.Load(ConfigName);
                // The "//" path finds the first element with this name anywhere in the document,
                // not only under configuration.
                XmlNode node = xml.SelectSingleNode("//" + Section);
                try
                {
                    if (null != node)
                    {
                        XmlNodeList SettingNodes = node.ChildNodes;
                        if (null != SettingNodes)
                        {
                            foreach (System.Xml.XmlNode item in SettingNodes)
                            {
                                if (null != item)
                                {
                                    if (item.Name == "add")
                                    {
                                        XmlAttribute att1 = item.Attributes["key"];
                                        if (null != att1)
                                        {
                                            // The key match is exact and case-sensitive.
                                            if (Key == att1.Value)
                                            {
                                                // A match resets Value even if it had Default, so a
                                                // matched key with no value or an empty value
                                                // returns false. Value2 is only ever cleared.
                                                Value = Value2 = string.Empty;
                                                XmlAttribute att2 = item.Attributes["value"];
                                                if (null != att2)
                                                    Value = att2.Value;
                                                if (pair!= null && !string.IsNullOrEmpty(Value))
                                                {
                                                    pair.Add(Value);
                                                }
                                                // With pair null the loop stops at the first match.
                                                // Otherwise it runs on, and Value ends holding the
                                                // last match's value.
                                                if (null == pair)
                                                    break;
                                                
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Result = "appSettings section not found in config file.";
                    }
                }
                catch (Exception) { Result = "appSettings setting data exeption."; }
            }
            catch (FileNotFoundException e)
            {
                Result = "No configuration file found." + e.ToString();
            }
            return (Value.Length>0);
        }
        /// <summary>
        /// The overwrite flag is set before InitHostSupport, so it is already in place when logging
        /// is set up. Only "yes", in any case, turns it on.
        /// </summary>
        public static void InitSupport(FileDefParameters parameters, string dirDefault, Logging.RegisterSupport RegProc)
        {
         
            bool logOverWrite = SingletonT<AppConfiguration>.Instance.GetAppConfig("LogOverWrite").ToLower() == "yes";
            SingletonT<Logging>.Instance.overWrite = logOverWrite;
            SingletonT<Logging>.Instance.InitHostSupport(parameters, dirDefault, RegProc);
        }

        /// <summary>
        /// Calling this before CreateHostLogger dereferences a null logger. The loop repeats until
        /// IsStopProcess(1) reports true, calling IsStopProcess(1000) between checks, so the method
        /// does not return before then.
        /// </summary>
        public static void CleanUp()
        {
            _logHelper.PrintLine("CleanUp", Logging.LogStatus.Info, "Stop Service ?");
            SingletonT<StopProcessHandler>.Instance.SetStopProcess();
            while (!SingletonT<StopProcessHandler>.Instance.IsStopProcess(1))
                    SingletonT<StopProcessHandler>.Instance.IsStopProcess(1000);
            _logHelper.PrintLine("CleanUp", Logging.LogStatus.Info, "Stop Service !");
            Console.WriteLine();
        }
        /// <summary>
        /// Returns true whenever any argument is given, whether or not it is recognised. Switches
        /// are matched without regard to case. A null args throws.
        /// </summary>
        public static bool ArgSplit(string[] args,
            out bool debug, 
            out bool install, 
            out bool uninstall, 
            out bool setting,
            out string nativePath,
            out string customConfig
            )
        {
            bool bArged = false;
            debug = false;
            uninstall = false;
            setting = false;
            install = false;
            nativePath = "";
            customConfig = "";
            if (args.Length > 0)
            {
                bArged = true;
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i].ToLower() == "-setup")
                    {
                        setting = true;
                    }
                    else if (args[i].ToLower() == "-d")
                        debug = true;
                    else if (args[i].ToLower() == "-i" || args[i].ToLower() == "-install")
                        install = true;
                    else if (args[i].ToLower() == "-u" || args[i].ToLower() == "-uninstall")
                        uninstall = true;
                    else
                    {
                        bool servicePath = false;
                        bool costomcfg = false;
                        // The || short-circuits, so when "-servicepath=" matches, costomcfg is
                        // never evaluated and stays false. Both tests use IndexOf, so the token
                        // may appear anywhere in the argument.
                        if (
                            ((servicePath = args[i].ToLower().IndexOf("-servicepath=") > -1) ||
                            (costomcfg = args[i].ToLower().IndexOf("-debugcfg=") > -1))
                            )
                        {
                            // Only the text between the first and second '=' is kept, so a path
                            // containing '=' is cut short.
                            string[] key = args[i].Split('=');
                            if (key.Length > 1)
                            {
                                string path = key[1].Trim('"');
                                if (servicePath)
                                {
                                    // Ensures exactly one trailing backslash. For example,
                                    // -servicepath="C:\svc" gives "C:\svc\".
                                    path = path.TrimEnd('\\') + "\\";
                                    nativePath = path;
                                }
                                if (costomcfg)
                                {
                                    
                                    customConfig = path;
                                }
                            }
                        }
                    }
                }
                // A custom config survives only together with -d. The check runs after the loop,
                // so the order of switches does not matter.
                if (customConfig.Length > 0 && !debug) customConfig = "";
            }
            return bArged;
        }
    }
}
