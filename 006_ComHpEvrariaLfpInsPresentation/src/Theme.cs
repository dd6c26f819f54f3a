/*
 * Represents a WPF theme read from a ThemeConfig XML file and merges its resources into resource
 * dictionaries. The constructor deserialises the config and keeps its fields. Load loads the theme
 * assembly from the config file's folder and two XAML dictionaries from it: Resources from
 * EntryPoint and Interface from InterfaceFileName. Apply loads on demand and merges Resources,
 * optionally applying the dependency skins first. Those skins are looked up by name in the theme's
 * own SkinManager, which scans the executing assembly's folder when the theme is created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;

using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation
{
    public class Theme
    {
        private readonly string m_currentDirectory;

        /// <summary>
        /// The field initialiser runs before the constructor body, so skin discovery happens even
        /// when the config file checks below then throw.
        /// </summary>
        private readonly SkinManager m_skinManager = new();

        #region Public properties

        public bool IsLoaded { get; private set; }

        public string AssemblyFileName { get; set; }

        public string Description { get; set; }

        public string EntryPoint { get; set; }

        public string InterfaceFileName { get; set; }

        public ResourceDictionary Interface { get; set; }

        public string Name { get; set; }

        public Version VersionNumber { get; set; }

        public IList<string> Dependencies { get; set; }

        public ResourceDictionary Resources { get; set; }

        public SkinManager Skins { get { return m_skinManager; } }

        #endregion Public properties

        #region Public methods

        public Theme(string configFilePath)
        {
            if (configFilePath == null)
            {
                throw new ArgumentNullException("configFilePath");
            }

            if (!File.Exists(configFilePath))
            {
                throw new ArgumentException("The file does not exist");
            }

            try
            {
                // An error here is logged and construction continues, leaving m_currentDirectory
                // null.
                m_currentDirectory = Path.GetDirectoryName(configFilePath);
            }
            catch (Exception exc)
            {
                HPDIntegratedInstallerLogger.Logger.Error("Theme --> ERROR: " + exc.Message);
            }
            ReadThemeConfigFile(configFilePath);
            IsLoaded = false;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom", Justification = "Use Application.LoadComponent method is the unique way to load an external assembly and access to his XAML file")]
        public void Load()
        {
            if (IsLoaded)
            {
                return;
            }

            // The assembly is loaded first so the component URIs below can name it.
            Assembly.LoadFrom(Path.Combine(m_currentDirectory, AssemblyFileName));
            Resources = Application.LoadComponent(CompoundThemeEntryPointUri()) as ResourceDictionary;
            // Interface is loaded here, but Apply merges only Resources.
            Interface = Application.LoadComponent(CompoundThemeInterfaceUri()) as ResourceDictionary;
            IsLoaded = true;
        }

        public void ApplyToApplication()
        {
            Apply(Application.Current.Resources);
        }

        public void ApplyToApplicationWithDependencies()
        {
            Apply(Application.Current.Resources, false);
        }

        /// <summary>
        /// ignoreDependencies defaults to true, so only ApplyToApplicationWithDependencies, or a
        /// caller passing false, merges dependency skins. They go in before the theme, so the
        /// theme's keys take precedence. An unknown dependency name makes ApplySkinByName throw.
        /// </summary>
        public void Apply(ResourceDictionary dictionary, bool ignoreDependencies = true)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (dictionary.MergedDictionaries.Contains(Resources))
            {
                throw new ArgumentException("skin was previously loaded on dictionary.");
            }

            if (!ignoreDependencies && Dependencies != null && Dependencies.Any())
            {
                ApplyThemeDependencies(dictionary);
            }

            Load();
            dictionary.MergedDictionaries.Add(Resources);
        }

        public void ReleaseFromApplication()
        {
            Release(Application.Current.Resources);
        }

        /// <summary>
        /// Removes only Resources; dependency skins merged by Apply stay in the dictionary.
        /// </summary>
        public void Release(ResourceDictionary dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (!dictionary.MergedDictionaries.Contains(Resources))
            {
                throw new ArgumentException("Theme was not previously loaded on dictionary.");
            }

            dictionary.MergedDictionaries.Remove(Resources);
        }

        #endregion Public methods

        #region Private methods

        private Uri CompoundThemeEntryPointUri()
        {
            // Name Dark and EntryPoint Theme.xaml give /Dark;component/Theme.xaml; the interface
            // URI below is built the same way.
            return new (string.Concat('/', Name, ";component/", EntryPoint), UriKind.Relative);
        }

        private Uri CompoundThemeInterfaceUri()
        {
            return new (string.Concat('/', Name, ";component/", InterfaceFileName), UriKind.Relative);
        }

        private void ReadThemeConfigFile(string configFilePath)
        {
            XmlSerializer deserializer = new (typeof(ThemeConfig));

            using (StreamReader reader = new (configFilePath))
            {
                ThemeConfig themeConfig = (ThemeConfig)deserializer.Deserialize(reader);
                ParseThemeConfig(themeConfig);
            }
        }

        private void ParseThemeConfig(ThemeConfig themeConfig)
        {
            AssemblyFileName = themeConfig.AssemblyFileName;
            Description = themeConfig.Description;
            EntryPoint = themeConfig.EntryPoint;
            Name = themeConfig.Name;
            // new Version throws on a missing or malformed VersionNumber, which aborts
            // construction.
            VersionNumber = new Version(themeConfig.VersionNumber);
            InterfaceFileName = themeConfig.InterfaceFileName;

            ReadDependenciesConfig(themeConfig);
        }

        private void ReadDependenciesConfig(ThemeConfig themeConfig)
        {
            Dependencies = new List<string>();
            // Names are kept as strings and resolved to skins only when dependencies are applied.
            foreach (string dependency in themeConfig.Dependencies)
            {
                Dependencies.Add(dependency);
            }
        }

        private void ApplyThemeDependencies(ResourceDictionary dictionary)
        {
            foreach (string dependency in Dependencies)
            {
                m_skinManager.ApplySkinByName(dependency, dictionary);
            }
        }

        #endregion Private methods
    }
}
