/*
 * Append-only file logger with a level filter. The log file sits in the config manager's folder.
 * The level starts at None. SetLogLevel with any other level first makes sure the folder and an
 * empty log file exist, and failures there are silently ignored. Each entry is one line with a
 * local timestamp and a three-letter level tag.
 */
using HooksService.Model.Interfaces;
using System;


namespace HooksService.Model
{
    public class FileLogger : IServiceLogger
    {
        private readonly IFileManager fileMan;
        private readonly string targetPath;
        private readonly string configFolder;
        private readonly string timeStampFormat;
        private LogLevel currentLevel;

        
        public FileLogger(IFileManager fileman, IConfigManager configMan, string logFileName) 
        {
            this.fileMan = fileman;
            this.configFolder = configMan.GetConfigFolder();
            // Plain concatenation, so the config folder must already end with a separator.
            this.targetPath =  configFolder + logFileName;
                
            this.timeStampFormat = "yyyy-MM-dd HH:mm:ss";
            this.currentLevel = LogLevel.None;
        }

        /// <summary>
        /// For None, no folder or file is created.
        /// </summary>
        public void SetLogLevel(LogLevel level)
        {
            this.currentLevel = level;
            if(this.currentLevel == LogLevel.None)
            {
                return;
            }
            this.InitializeFolderStructure();           
        }

        public void LogError(string message)
        {
            this.log(LogLevel.Error, message);
        }

        /// <summary>
        /// A null prefix concatenates as an empty string, so only the exception message is written.
        /// </summary>
        public void LogException(Exception ex, string prefix = null)
        {
            this.log(LogLevel.Exception, prefix + ex.Message);
        }

        public void LogWarning(string message)
        {
            this.log(LogLevel.Warning, message);
        }

        public void LogInfo(string message)
        {
            this.log(LogLevel.Info, message);
        }




        /// <summary>
        /// Messages whose level compares below currentLevel are dropped. Which levels pass depends
        /// on the numeric order of the LogLevel values.
        /// </summary>
        private void log(LogLevel level, string message)
        {
            if(level < currentLevel)
            {
                return;
            }
            // Produces lines of the form "[yyyy-MM-dd HH:mm:ss][INF]: message", using local time.
            string head = "[" + DateTime.Now.ToString(this.timeStampFormat) + "][" + this.getLogLevel(level) + "]: ";
            string fullmsg = head + message;
            this.fileMan.AppendLine(this.targetPath, fullmsg);
        }

        private string getLogLevel(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Info:
                    return "INF";
                case LogLevel.Warning:
                    return "WRN";
                case LogLevel.Exception:
                    return "EXC";
                case LogLevel.Error:
                    return "ERR";
                default:
                    return "UNK";
            }
        }

        /// <summary>
        /// The folder is derived from configFolder through GetDirectoryFromPath. The file is
        /// created empty only if it is missing. Any exception is swallowed, so logging setup never
        /// stops the caller.
        /// </summary>
        private void InitializeFolderStructure()
        {
            try
            {               
               
                string folder = fileMan.GetDirectoryFromPath(this.configFolder);
                if (!fileMan.TestDirectoryExists(folder))
                {
                    fileMan.CreateFolderTree(folder);
                }
                if (!fileMan.TestFileExists(this.targetPath))
                {
                    fileMan.WriteTo(this.targetPath, string.Empty);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
