namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;

    /// <summary>
    /// See description in this regard
    /// </summary>
    [XmlRoot("IntegratedInstallerConfiguration", Namespace = "", IsNullable = false)]
    public class ConfigData
    {
        /// <summary>
        /// Gets or sets the Installer Version
        /// </summary>
        [XmlElement("Installer_Version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the Installer Title
        /// </summary>
        [XmlElement("Installer_Title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the Installer Product
        /// </summary>
        [XmlElement("Installer_Product")]
        public string Product { get; set; }

        /// <summary>
        /// Gets or sets the Family Type of the Installer
        /// </summary>
        [XmlElement("Installer_FamilyType")]
        public string FamilyType { get; set; }

        /// <summary>
        /// Gets or sets the Supported Languages
        /// </summary>
        [XmlElement("Languages")]
        public Languages Languages { get; set; }

        /// <summary>
        /// Gets or sets the Supported SKU List
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("SupportedSKUsList")]
        [XmlArrayItem("SKU_Name", typeof(string))]
        public List<string> SupportedSKUsList { get; set; }

        /// <summary>
        /// Gets or sets the SKU Configuration List
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("SKUConfigurationList")]
        [XmlArrayItem("SKU_ID", typeof(SKUConfigurationData))]
        public List<SKUConfigurationData> SKUConfigurationList { get; set; }

        /// <summary>
        /// Gets or sets the Drivers List
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("DriverConfigurationList")]
        [XmlArrayItem("Driver_ID", typeof(Driver))]
        public List<Driver> DriverList { get; set; }

        /// <summary>
        /// Gets or sets the Apps List
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("AppConfigurationList")]
        [XmlArrayItem("App_ID", typeof(App))]
        public List<App> AppList { get; set; }

        /// <summary>
        /// Gets or sets the Promotion List
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("PromotionConfigurationList")]
        [XmlArrayItem("Promotion_ID", typeof(Promotion))]
        public List<Promotion> PromotionList { get; set; }
    }

    /// <summary>
    /// See description in this regard
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// The configuration data
        /// </summary>
        private static ConfigData configData;

        /// <summary>
        /// Gets or sets Data from the configuration file
        /// </summary>
        public static ConfigData ConfigData
        {
            get { return configData; }
            set { configData = value; }
        }

        /// <summary>
        /// To Deserialize the configuration XML File
        /// </summary>
        /// <typeparam name="T">generic parameter</typeparam>
        /// <param name="filePath">file path</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "FxCop doesn't resolve generic method parameter when they are not using return generic type.")]
        public static void Deserialize<T>(string filePath) where T : class
        {
            // Only ConfigData, or a type it can be assigned to, is read here; any other T is
            // logged and skipped, and ConfigData keeps its earlier value.
            if (typeof(ConfigData).IsAssignableFrom(typeof(T)))
            {
                HPDIntegratedInstallerLogger.Logger.Debug("ConfigManager: Deserialize<T> - ->Deserialize Config File: " + filePath);
                // The file is always read as ConfigData whatever T is, so a failed read sets
                // ConfigData to null rather than leaving the old data in place.
                ConfigData = DeserializeXML<ConfigData>(filePath);
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error("The type is not selected correclty");
            }
        }

        /// <summary>
        /// To Deserialize the XML File
        /// </summary>
        /// <typeparam name="T">Input Type</typeparam>
        /// <param name="filePath">File path</param>
        /// <returns>Return the T type</returns>
        public static T DeserializeXML<T>(string filePath) where T : class
        {
            // Stays null when any exception is caught below, so callers get null, not an
            // exception, for a missing, locked or malformed file.
            T oRet = default(T);
            FileStream fs = null;
            try
            {
                HPDIntegratedInstallerLogger.Logger.Debug("ConfigurationManager:DeserializeXML<T>() - BEGIN.file path:[" + filePath + "]");
                // This namespace map is built but never passed to the serializer, so it has no
                // effect on reading.
                XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
                xns.Add(string.Empty, string.Empty);
                HPDIntegratedInstallerLogger.Logger.Debug("ConfigurationManager:DeserializeXML<T>() - Create a new XmlSerializer.");
                // The XmlRoot attribute on ConfigData, with an empty namespace, decides which root
                // element name this serializer accepts.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                HPDIntegratedInstallerLogger.Logger.Debug("ConfigurationManager:DeserializeXML<T>() - Create a new file stream." + filePath);
                // FileMode.Open throws FileNotFoundException when the file is absent; a relative
                // path such as the configuration file path is resolved against the current working
                // directory. The file is only read, so it may lie where the user cannot write.
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                HPDIntegratedInstallerLogger.Logger.Debug("ConfigurationManager:DeserializeXML<T>() - Create a new file XmlTextReader.");
                // A null XmlResolver stops the reader from fetching external entities or DTDs
                // named in the file.
                XmlReader reader = new XmlTextReader(fs) { XmlResolver = null };

                HPDIntegratedInstallerLogger.Logger.Debug("ConfigurationManager:DeserializeXML<T>() - Use the Deserialize method.");
                // A root element of the wrong name, or a value that cannot be converted, such as
                // text in an int or bool element, surfaces here as InvalidOperationException.
                oRet = (T)xmlSerializer.Deserialize(reader);

                HPDIntegratedInstallerLogger.Logger.Debug("ConfigurationManager:DeserializeXML<T>() - Cleanup.");
                fs.Close();
                // Setting fs to null tells the finally block the stream was already closed on the
                // success path.
                fs = null;
            }
            catch (FileNotFoundException)
            {
                HPDIntegratedInstallerLogger.Logger.Error("ConfigurationManager:DeserializeXML<T>() - EXCEPTION: File Not Found Exception.");
            }
            catch (InvalidOperationException)
            {
                // This catch must come before the general Exception catch, or the compiler rejects
                // it as unreachable.
                HPDIntegratedInstallerLogger.Logger.Error("ConfigurationManager:DeserializeXML<T>() - EXCEPTION: Invalid Operation Exception.");
            }
            catch (Exception ex)
            {
                // Every other failure is logged and swallowed here, including access denied and
                // path errors.
                HPDIntegratedInstallerLogger.Logger.Error("ConfigurationManager:DeserializeXML<T>() - EXCEPTION:" + ex.Message);
            }
            finally
            {
                if (fs != null)
                {
                    // Disposes the stream only when an exception left it open.
                    fs.Dispose();
                }
            }

            HPDIntegratedInstallerLogger.Logger.Debug("ConfigurationManager:DeserializeXML<T>() - END.");

            return oRet;
        }
    }
}
