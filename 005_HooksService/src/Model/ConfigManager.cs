/*
 * Reads an XML config file and answers key lookups through the XML manager. It also maps log-level
 * names to LogLevel. The file path is the folder and file name joined with no separator added, so
 * the folder must end with one. A failed read or parse is swallowed: loaded stays false, and every
 * lookup returns null until a later LoadConfig succeeds.
 */
using HooksService.Model.Interfaces;
using System;
using System.Xml;

namespace HooksService.Model
{
    public class ConfigManager : IConfigManager
    {
        private readonly IFileManager fileManager;
        private readonly IXmlManager xmlManager;
        private readonly string configFolder;
        private readonly string configFile;
        private XmlDocument configValues;
        private bool loaded;

        public ConfigManager(IFileManager fileMan, IXmlManager xmlMan, string configFolderPath, string configFileName)
        {
            this.fileManager = fileMan;
            this.xmlManager = xmlMan;
            this.configFolder = configFolderPath;

            this.configFile = configFolderPath + configFileName;
            this.configValues = null;
            this.loaded = false;
        }

        public string GetConfigFolder()
        {
            return this.configFolder;
        }

        /// <summary>
        /// Any exception from reading or parsing returns false and leaves the previous state
        /// unchanged.
        /// </summary>
        public bool LoadConfig()
        {
            string raw;
            try
            {
                raw = this.fileManager.GetAllText(this.configFile);
                this.configValues = this.xmlManager.LoadFrom(raw);
            }
            catch(Exception)
            {
                return false;
            }
            this.loaded = true;
            return true;
        }



        /// <summary>
        /// Returns null while no config has loaded, instead of querying a null document.
        /// </summary>
        public string GetConfigValue(string key)
        {
            if (!this.loaded)
            {
                return null;
            }
            return this.xmlManager.GetXmlValue(this.configValues, key);
        }
        /// <summary>
        /// Matching is exact and case-sensitive: "Info" maps to Info, while "info", null or any
        /// unknown text maps to None.
        /// </summary>
        public LogLevel ParseLevel(string level)
        {
            switch (level)
            {
                case "Error":
                    return LogLevel.Error;
                case "Exception":
                    return LogLevel.Exception;
                case "Warning":
                    return LogLevel.Warning;
                case "Info":
                    return LogLevel.Info;
                default:
                    return LogLevel.None;
            }
        }

       
    }
}
