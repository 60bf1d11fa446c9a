using System;
using RALRIZA.Common;
using RALRIZA.Common.Logger;

namespace RALRIZA.Common.Example
{
    /// <summary>
    /// What a service host built on the library does at start: read its switches and its config,
    /// open its daily log, write to it and stop.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            bool debug, install, uninstall, setting;
            string nativePath, customConfig;
            AppHostSupport.ArgSplit(args, out debug, out install, out uninstall, out setting, out nativePath, out customConfig);

            string directory = "", module = "", execute = "", config = "";
            AppHostSupport.SplitExecPath(null, ref directory, ref module, ref execute, ref config);
            SingletonT<AppConfiguration>.Instance.InitConfiguration(config, debug);

            AppConfiguration appConfig = SingletonT<AppConfiguration>.Instance;
            FileDefParameters logParameters = new FileDefParameters(appConfig.GetAppConfig("LogDirectory"), appConfig.GetAppConfig("LogName", module), "log");
            AppHostSupport.InitSupport(logParameters, directory, Logging.RegLog);

            AppHostSupport.CreateHostLogger("Program");
            AppHostSupport.hostLogger.PrintLine("Main", "Started " + execute + " with " + config);
            AppHostSupport.CleanUp();
            AppHostSupport.hostLogger.StopLogger();

            Console.WriteLine("Log written to " + SingletonT<Logging>.Instance.LogFile);
        }
    }
}
