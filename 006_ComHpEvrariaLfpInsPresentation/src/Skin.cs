/*
 * Describes one WPF skin read from an XML config file and loads its resources on demand.
 * Construction deserialises a SkinConfig from the given path, copies its fields, and builds a Skin
 * for each dependency path, recursively. Load first loads the dependencies, then the assembly
 * named in the config from the config's folder, and then the entry-point XAML as a
 * ResourceDictionary. It marks the skin loaded, so repeated calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation
{
    public class Skin : ISkin
    {
        private readonly string m_currentDirectory;

        #region Public Properties

        public string AssemblyFileName { get; set; }

        public IList<ISkin> Dependencies { get; set; }

        public string Description { get; set; }

        public string EntryPoint { get; set; }

        public bool IsLoaded { get; private set; }

        public string Name { get; set; }

        public ResourceDictionary Resources { get; set; }

        public Version VersionNumber { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Rejects a null or malformed Uri. The file path comes from LocalPath, and its folder
        /// becomes the base for the assembly path and the dependency paths.
        /// </summary>
        public Skin(Uri assemblyFilePath)
        {
            if (assemblyFilePath == null)
            {
                throw new ArgumentNullException("assemblyFilePath");
            }

            if (!assemblyFilePath.IsWellFormedOriginalString())
            {
                throw new ArgumentException("assemblyFilePath references a malformed Uri");
            }

            m_currentDirectory = Path.GetDirectoryName(assemblyFilePath.LocalPath);
            ReadSkinConfigFile(assemblyFilePath.LocalPath);
        }

        /// <summary>
        /// Used for dependencies, whose paths are already combined with the parent skin's folder.
        /// </summary>
        private Skin(string assemblyFilePath)
        {
            m_currentDirectory = Path.GetDirectoryName(assemblyFilePath);
            ReadSkinConfigFile(assemblyFilePath);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom", Justification = "Use Application.LoadComponent method is the unique way to load an external assembly and access to his XAML file")]
        public void Load()
        {
            if (!IsLoaded)
            {
                LoadSkinDependencies();
                // The assembly is loaded before LoadComponent so that the assembly name in the
                // component URI can be resolved.
                Assembly.LoadFrom(Path.Combine(m_currentDirectory, AssemblyFileName));
                // The as cast yields null when the XAML root is not a ResourceDictionary.
                Resources = Application.LoadComponent(CompoundSkinEntryPointUri()) as ResourceDictionary;
                IsLoaded = true;
            }
        }

        #endregion Public Methods

        #region Private methods

        private Uri CompoundSkinEntryPointUri()
        {
            // Builds a relative component URI: Name Blue and EntryPoint Skin.xaml give
            // /Blue;component/Skin.xaml. For this to resolve, Name has to be the short name of the
            // loaded assembly.
            return new (string.Concat('/', Name, ";component/", EntryPoint), UriKind.Relative);
        }

        private void LoadSkinDependencies()
        {
            foreach (ISkin skinDependecy in Dependencies)
            {
                skinDependecy.Load();
            }
        }

        private void ParseSkingConfig(SkinConfig skinConfig)
        {
            AssemblyFileName = skinConfig.AssemblyFileName;
            Description = skinConfig.Description;
            EntryPoint = skinConfig.EntryPoint;
            Name = skinConfig.Name;
            // new Version throws on a missing or malformed VersionNumber, which aborts
            // construction.
            VersionNumber = new Version(skinConfig.VersionNumber);
            ReadDependenciesConfig(skinConfig);
            IsLoaded = false;
        }

        private void ReadDependenciesConfig(SkinConfig skinConfig)
        {
            Dependencies = new List<ISkin>();
            foreach (string dependency in skinConfig.Dependencies)
            {
                // Each dependency is parsed immediately from a path relative to this skin's
                // folder, so a missing dependency file throws FileNotFoundException from this
                // skin's constructor.
                Dependencies.Add(new Skin(Path.Combine(m_currentDirectory, dependency)));
            }
        }

        private void ReadSkinConfigFile(string assemblyFilePath)
        {
            XmlSerializer deserializer = new (typeof(SkinConfig));

            if (File.Exists(assemblyFilePath))
            {
                var uri = new Uri(assemblyFilePath);

                // The path goes through a file Uri and is unescaped before the file is opened.
                using (StreamReader reader = new (Uri.UnescapeDataString(uri.AbsolutePath)))
                {
                    SkinConfig skinConfig = (SkinConfig)deserializer.Deserialize(reader);
                    ParseSkingConfig(skinConfig);
                }
            }
            else
            {
                throw new FileNotFoundException("skin config file not found.", assemblyFilePath);
            }
        }

        #endregion Private methods
    }
}
