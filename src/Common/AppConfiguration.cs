/*
 * Loads one configuration file and answers app-setting and connection-string lookups from it,
 * falling back to the process's default ConfigurationManager when the file lacks a value or none
 * was loaded. The file can be a mapped exe config or the web root config. The instance is reached
 * through SingletonT<AppConfiguration>.Instance, since the constructor is private.
 * InitConfiguration or InitWebConfiguration must run first, and RefreshConfig later reopens the
 * same source. An optional "debug.config" beside the main file is held in a second Configuration
 * object with its own get, write and refresh methods. Refreshes replace a whole Configuration
 * object with Interlocked.Exchange, so a reader sees either the old object or the new one.
 */
using System;
using System.IO;
using System.Configuration;
using System.Web.Configuration;
using System.Web;

namespace RALRIZA.Common
{
    public class AppConfiguration
    {
        #region Member variable
       /// <summary>
       /// This flag is true until an Init call loads a file, then false. Overloads that pass true
       /// fall back to ConfigurationManager anyway, so the flag only matters for calls that pass
       /// false.
       /// </summary>
       private bool _useSystemDefaultCall;
        #endregion
        
        #region Attribute
        public bool useSystemDefaultCall
        {
            get { return _useSystemDefaultCall; }
            set { _useSystemDefaultCall = value; }
        }
        #endregion

        private System.Configuration.Configuration _appDebugConfig;
        private System.Configuration.Configuration _appConfig;
        private string _appConfigPath;
        private string _appDebugConfigPath;
        private bool _isWeb;
        #region Constructor and Single ton support
        /// <summary>
        /// Private, so outside code cannot use new; AppHostSupport reaches the shared instance
        /// through SingletonT&lt;AppConfiguration&gt;.Instance.
        /// </summary>
        private AppConfiguration()
        {
           _appConfig = null;
           _appDebugConfig = null;
           _useSystemDefaultCall = true;
           _appDebugConfigPath = _appConfigPath = "";
           _isWeb = false;
        }
        #endregion

        #region Main method
        /// <summary>
        /// Def replaces both a missing key and a key whose value is empty. For example, a key set
        /// to "" returns Def.
        /// </summary>
        public string GetAppConfig(string key, string Def)
        {
            string ret = string.Empty;
            ret = GetAppConfig(key, true);
            if (string.IsNullOrEmpty(ret)) ret = Def;
            return ret;
        }
        public string GetAppConfig(string key)
        {
            return GetAppConfig(key, true);
        }
        /// <summary>
        /// Looks in the loaded file first, and any exception there leaves the value empty. Only
        /// then is ConfigurationManager.AppSettings tried, if either the argument or the field
        /// allows it. The result is never null.
        /// </summary>
        public string GetAppConfig(string key, bool useSystemDefaultCall)
        {
            string value = "";
            try
            {
                if (null != _appConfig)
                {
                    if (null != _appConfig.AppSettings.Settings[key])
                        value = _appConfig.AppSettings.Settings[key].Value;
                }
            }
            catch (Exception)
            {
            }
            if (string.IsNullOrEmpty(value))
            {
                value = "";
                if (useSystemDefaultCall || _useSystemDefaultCall)
                    value = ConfigurationManager.AppSettings[key];
            }
            // ConfigurationManager.AppSettings returns null for a missing key, and this line turns
            // that into an empty string.
            if (string.IsNullOrEmpty(value)) value = string.Empty;
            return value;
        }
        public string GetConnectConfig(string key)
        {
            return GetConnectConfig(key, true);
        }
        /// <summary>
        /// Same lookup order as GetAppConfig, but for connection strings.
        /// ConnectionStringSettings.ToString returns the connection string itself, and exceptions
        /// from both sources are swallowed.
        /// </summary>
        public string GetConnectConfig(string key, bool useSystemDefaultCall)
        {
            string value = "";
            try
            {
                if (null != _appConfig)
                {
                    if (null != _appConfig.ConnectionStrings.ConnectionStrings[key])
                        value = _appConfig.ConnectionStrings.ConnectionStrings[key].ToString();
                }
            }
            catch (Exception) { }
            if (string.IsNullOrEmpty(value))
            {
                value = "";
                if (useSystemDefaultCall || _useSystemDefaultCall)
                {
                    try
                    {
                        if (null != ConfigurationManager.ConnectionStrings[key])
                            value = ConfigurationManager.ConnectionStrings[key].ToString();
                    }
                    catch (Exception) { }
                }
            }
            if (string.IsNullOrEmpty(value)) value = string.Empty;
            return value;
        }
        /// <summary>
        /// Reopens the source chosen by Init, meaning the stored exe path or the web root. Nothing
        /// here catches exceptions, so a bad file throws to the caller, unlike the getters.
        /// </summary>
        public void RefreshConfig()
        {
            Configuration newCfg = null;
            if (!_isWeb)
            {
                newCfg = ConfigurationManager.OpenMappedExeConfiguration(
                    new ExeConfigurationFileMap { ExeConfigFilename = _appConfigPath }
                    , ConfigurationUserLevel.None);
            }
            else
            {
                newCfg = WebConfigurationManager.OpenWebConfiguration("~");
            }
            if (null != newCfg)
            {
                System.Threading.Interlocked.Exchange<Configuration>(
                    ref _appConfig, newCfg
                    );
            }
            else
                ConfigurationManager.RefreshSection("appSettings");
        }
        public bool InitConfiguration(string app)
        {
            return InitConfiguration(app, false);
        }
        /// <summary>
        /// Runs only once per instance. A call after a successful load throws, even if the earlier
        /// load came from InitWebConfiguration. A failed load leaves _appConfig null, so a later
        /// retry is allowed.
        /// </summary>
        public bool InitConfiguration(string app, bool isDebug)
        {
            if (null == _appConfig)
            {
                // The path is stored only here, so a second call that throws keeps the path used
                // by RefreshConfig.
                _appConfigPath = app;
                ExeConfigurationFileMap config = null;
                // For a null or empty app the map stays null, and the outcome depends on
                // OpenMappedExeConfiguration. A throw is caught below and leaves the system
                // fallback on.
                if (!string.IsNullOrEmpty(app))
                {
                    config = new ExeConfigurationFileMap();
                    config.ExeConfigFilename = app;
                }

                try
                {
                    _appConfig = ConfigurationManager.OpenMappedExeConfiguration(
                        config, ConfigurationUserLevel.None);

                    _isWeb = false;
                }
                catch
                {
                    // The failure is not reported except through the false return value. Lookups
                    // then come only from ConfigurationManager.
                    _useSystemDefaultCall = true;
                }

                if (null != _appConfig)
                    _useSystemDefaultCall = false;

                // The debug file sits in the main file's directory. For example,
                // "C:\svc\app.exe.config" has its last separator at "C:\svc\", which gives
                // "C:\svc\debug.config". Opening this file is outside the try, so its errors
                // propagate.
                if (isDebug && null != _appConfigPath)
                {
                    int loc = _appConfigPath.LastIndexOfAny(new char[] { '\\', '/' });
                    if (loc >= 0)
                    {
                        _appDebugConfigPath = _appConfigPath.Substring(0, loc + 1) + "debug.config";
                    }
                    // With no separator in the path, _appDebugConfigPath keeps its earlier value,
                    // "" at first, so no debug file is loaded. A null path loads none either.
                    if (File.Exists(_appDebugConfigPath))
                    {
                        ExeConfigurationFileMap debugMap = new ExeConfigurationFileMap();
                        debugMap.ExeConfigFilename = _appDebugConfigPath;
                        _appDebugConfig = ConfigurationManager.OpenMappedExeConfiguration(
                            debugMap, ConfigurationUserLevel.None);
                    }
                }
            }
            else
                throw new Exception("ReInitialize App Configuration not supported");
            return (null != _appConfig);
        }
        /// <summary>
        /// Unlike InitConfiguration, a repeat call does not throw; it returns true when a file is
        /// already held. Setting _isWeb makes RefreshConfig reopen the web config.
        /// </summary>
        public bool InitWebConfiguration()
        {
            if (null == _appConfig)
            {
                try
                {
                    _appConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");
                    _isWeb = true;
                }
                catch
                {
                    _useSystemDefaultCall = true;
                }

                if (null != _appConfig)
                    _useSystemDefaultCall = false;

            }
            return (null != _appConfig);

        }
        #endregion

        #region External call

        /// <summary>
        /// Adds the key or updates it in place, then Save writes the file to disk. Returns false
        /// when no file is loaded or any step throws. Values already cached by ConfigurationManager
        /// are not touched.
        /// </summary>
        public bool WriteAppString(string key, string val)
        {
            bool ret = false;
            try
            {
                if (null != _appConfig)
                {
                    if (null == _appConfig.AppSettings.Settings[key])
                    {
                        _appConfig.AppSettings.Settings.Add(key, val);
                    }
                    else
                        _appConfig.AppSettings.Settings[key].Value = val;
                    _appConfig.Save();
                    ret = true;
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }
        /// <summary>
        /// Has no fallback to the main file or to ConfigurationManager. Returns "" when no debug
        /// file was loaded or the key is absent.
        /// </summary>
        public string GetDebugAppConfig(string key)
        {
            string value = "";
            if (null !=_appDebugConfig)
            {
                try
                {
                    if (null != _appDebugConfig.AppSettings.Settings[key])
                        value = _appDebugConfig.AppSettings.Settings[key].Value;
                }
                catch (Exception)
                {
                }
            }
            return value;
        }
        public void RefreshDebugConfig()
        {
            Configuration newCfg = null;
            // This rereads the "debug.config" chosen by InitConfiguration, and it runs even when
            // no debug file was loaded.
            newCfg = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = _appDebugConfigPath }
                , ConfigurationUserLevel.None);
            // Like RefreshConfig, this method has no try, so an exception from opening the file
            // reaches the caller.
            if (null != newCfg)
            {
                System.Threading.Interlocked.Exchange<Configuration>(
                    ref _appDebugConfig, newCfg
                    );
            }
        }
        /// <summary>
        /// Writes only when a debug file was loaded at Init or by RefreshDebugConfig, and returns
        /// false otherwise.
        /// </summary>
        public bool WriteDebugAppString(string key, string val)
        {
            bool ret = false;
            if (null != _appDebugConfig)
            {
                try
                {
                    if (null == _appDebugConfig.AppSettings.Settings[key])
                    {
                        _appDebugConfig.AppSettings.Settings.Add(key, val);
                    }
                    else
                        _appDebugConfig.AppSettings.Settings[key].Value = val;
                    _appDebugConfig.Save();
                    ret = true;
                }
                catch (Exception)
                {
                }
            }
            return ret;
        }
        #endregion
    }
}
