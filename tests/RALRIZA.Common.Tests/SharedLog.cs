using System;
using System.IO;
using System.Linq;
using System.Threading;
using RALRIZA.Common.Logger;

namespace RALRIZA.Common.Tests
{
    /// <summary>
    /// SingletonT&lt;Logging&gt; opens one daily file per process: it is opened here once, as a host
    /// opens it, in a relative folder under the shared config's folder.
    /// </summary>
    internal static class SharedLog
    {
        internal static readonly string Folder = Path.Combine(SharedConfig.Folder, "logs");

        private static bool _opened;

        internal static void Open()
        {
            if (_opened)
                return;
            _opened = true;
            AppHostSupport.InitSupport(new FileDefParameters("logs", "unit", "log"), SharedConfig.Folder, Logging.RegLog);
        }

        internal static string FileName
        {
            get { return Path.Combine(Folder, "unit" + DateTime.Now.ToString("yyyyMMdd") + ".log"); }
        }

        /// <summary>Waits for the writer thread and returns the first line holding marker, or null.</summary>
        internal static string WaitFor(string marker)
        {
            for (int i = 0; i < 100; i++)
            {
                string line = Lines().FirstOrDefault(l => l.Contains(marker));
                if (null != line)
                    return line;
                Thread.Sleep(50);
            }
            return null;
        }

        internal static string[] Lines()
        {
            if (!File.Exists(FileName))
                return new string[0];
            using (FileStream stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        }
    }
}
