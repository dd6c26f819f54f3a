/*
 * Keeps one shared installer configuration object and moves it between memory and an XML file
 * under the roaming application-data folder. The first read of Instance builds the object under a
 * lock. The constructor works out the file path, creating the folder if needed, and deletes any
 * file already there. LoadFromDisk then fills InstallationInfo from that path, and falls back to
 * an empty configuration when the file is missing or cannot be read. SaveToDisk writes the current
 * InstallationInfo back to the same path.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using log4net;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
    public class ConfigurationManager
    {
        #region Private properties
        /// <summary>
        /// Read once, by the constructor, to build the file path, so a new name set through
        /// InstallerInfoFileName after the instance exists does not change where the file goes.
        /// </summary>
        private static string installerInfoFileName = "hplfi.xml";
        private static ILog logger = LogManager.GetLogger(typeof(HPDIntegratedInstallerLogger));
        private InstallationConfiguration installationInfo = new InstallationConfiguration();
        /// <summary>
        /// Volatile so that the unlocked null check in Instance sees an instance that another
        /// thread has published; sync guards the creation itself.
        /// </summary>
        private static volatile ConfigurationManager instance;
        private static object sync = new Object();
        #endregion

        #region public properties
        private string installerInfoFilePath;

        public string InstallerInfoFilePath
        {
            get { return installerInfoFilePath; }
            set { installerInfoFilePath = value; }
        }

        public static string InstallerInfoFileName
        {
            get { return installerInfoFileName; }
            set { installerInfoFileName = value; }
        }

        public static Version CurrentVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        public static ConfigurationManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner one stops a
                // thread that waited on the lock from building a second instance.
                if (instance == null)
                {
                    lock (sync)
                    {
                        if (instance == null)
                        {
                            instance = new ConfigurationManager();
                            if (instance != null)
                            {
                                instance.LoadFromDisk();
                            }
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// A non-null value stored here by a derived class is what Instance returns from then on,
        /// with no further LoadFromDisk.
        /// </summary>
        protected static ConfigurationManager GetInstance
        {
            get { return instance; }
            set { instance = value; }
        }

        public InstallationConfiguration InstallationInfo
        {
            get { return installationInfo; }
        }

        #endregion

        #region Private constructors

        /// <summary>
        /// Initializes a new instance of the ConfigurationManager class.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "appdata has been reviewed. It is OK")]
        protected ConfigurationManager()
        {
            string appDataFolder = MakeApplicationDataPath("HP", "HP Large Format Installer");

            CreateFolderIfNotExist(appDataFolder);

            // The folder path ends in a separator, so concatenation gives e.g.
            // "<AppData>\<company>\<name>\hplfi.xml"; if no such folder exists after the create
            // step, the bare name is used, which resolves against the current working directory.
            installerInfoFilePath = Directory.Exists(appDataFolder) ? appDataFolder + installerInfoFileName : installerInfoFileName;

            // Remove settings file in case of existing with an old settings format.
            if (System.IO.File.Exists(installerInfoFilePath))
            {
                // Any file left at the path is removed, so the LoadFromDisk that Instance runs
                // next finds nothing and starts from an empty configuration.
                System.IO.File.Delete(installerInfoFilePath);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// save settings to disk.
        /// </summary>
        public void SaveToDisk()
        {
            logger.Info("Saving application settings to disk.");
            // SerializeXmlFormat logs its failures and does not rethrow them, so callers get no
            // sign that the save did not happen.
            this.SerializeXmlFormat();
        }

        /// <summary>
        /// Load installer configuration from disk.
        /// </summary>
        public void LoadFromDisk()
        {
            logger.Info("Loading application settings from disk.");
            // Replaces the whole configuration object, so references taken earlier from
            // InstallationInfo keep pointing at the old one.
            this.installationInfo = DeserializeXmlFormat(this.installerInfoFilePath);
        }

        protected static InstallationConfiguration DeserializeXmlFormat(string configFilePath)
        {
            InstallationConfiguration settings = null;

            FileStream fs = null;
            try
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add(string.Empty, string.Empty);
                XmlSerializer serializer = new
                XmlSerializer(typeof(InstallationConfiguration));
                fs = new FileStream(configFilePath, FileMode.Open);
                // A null XmlResolver keeps the reader from fetching external DTDs or entities
                // named in the file.
                XmlReader reader = new XmlTextReader(fs) { XmlResolver = null };

                // XmlSerializer reports malformed or mismatched XML as InvalidOperationException,
                // which the second catch turns into an empty configuration; other IO errors, such
                // as a missing folder, reach the caller.
                settings = (InstallationConfiguration)serializer.Deserialize(reader);

                fs.Close();
                // Clearing the reference after Close means the finally block disposes the stream
                // only when an exception left it open.
                fs = null;
            }
            catch (FileNotFoundException)
            {
                settings = new InstallationConfiguration();
                logger.Error("ConfigurationManager:DeserializeXmlFormat() - File Not Found Exception.");
            }
            catch (InvalidOperationException)
            {
                settings = new InstallationConfiguration();
                logger.Error("ConfigurationManager:DeserializeXmlFormat() - Invalid Operation Exception.");
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }

            return settings;
        }

        protected void SerializeXmlFormat()
        {
            FileStream fs = null;
            try
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // the default xsi and xsd declarations to the root element.
                ns.Add(string.Empty, string.Empty);
                XmlSerializer serializer = new
                 XmlSerializer(typeof(InstallationConfiguration));
                // FileMode.Create truncates an existing file or creates a new one; the folder must
                // already exist.
                fs = new FileStream(installerInfoFilePath, FileMode.Create);
                serializer.Serialize(fs, installationInfo, ns);
                fs.Close();
                fs = null;
            }
            catch (Exception e)
            {
                logger.Error("ConfigurationManager:SerializeXmlFormat() - " + e.Message);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "appdata has been reviewed. It is OK")]
        protected static string MakeApplicationDataPath(string companyName, string name)
        {
            var folderAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            // The trailing separator lets callers append a file name directly, e.g.
            // "<AppData>\<companyName>\<name>\".
            var newPath = companyName + "\\" + name + "\\";
            var path = System.IO.Path.Combine(folderAppData, newPath);

            logger.Info("XML configuration path: '" + path + "'");

            return path;
        }

        public static void CreateFolderIfNotExist(string filePath)
        {
            // A file with the same name blocks folder creation; for an existing folder
            // CreateDirectory returns without change.
            if ((!string.IsNullOrEmpty(filePath)) && (!File.Exists(filePath)))
            {
                Directory.CreateDirectory(filePath);
            }
        }

        #endregion
    }
}
