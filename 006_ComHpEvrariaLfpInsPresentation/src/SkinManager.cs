/*
 * Discovers skins in folders and merges their resource dictionaries into WPF resource
 * dictionaries. Discovery builds a Skin from every *.skin.cfg file in a folder and stores it in a
 * catalog keyed by "Name@Version", listing the same key in AvailableSkins. The constructor runs
 * discovery for the folder of the executing assembly. Skins are looked up by key or by name.
 * ApplySkin and ReleaseSkin add or remove a skin's Resources in a dictionary's MergedDictionaries,
 * handling dependencies first in both directions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation
{
    public class SkinManager
    {
        private const string SkinIdSeparator = "@";

        /// <summary>
        /// Holds the catalog keys in discovery order and is exposed as it stands through
        /// AvailableSkins.
        /// </summary>
        private readonly Collection<string> m_availableSkins = new ();

        private readonly Dictionary<string, ISkin> m_skinsCatalog = new ();

        #region Public Properties

        public ICollection<string> AvailableSkins
        {
            get { return m_availableSkins; }
        }

        #endregion Public Properties

        #region Public members

        public SkinManager()
        {
            // CodeBase is a file URI string. The current directory is used when no folder can be
            // taken from it.
            var actualDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase) ?? Environment.CurrentDirectory;
            this.AddSkinsFolder(new Uri(new Uri(actualDir, UriKind.RelativeOrAbsolute).AbsoluteUri));
        }

        public static void ApplySkinToApplication(ISkin skin)
        {
            ApplySkin(skin, Application.Current.Resources);
        }

        public static void ApplySkin(ISkin skin, ResourceDictionary dictionary)
        {
            if (skin == null)
            {
                throw new ArgumentNullException("skin");
            }

            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (dictionary.MergedDictionaries.Contains(skin.Resources))
            {
                throw new ArgumentException("skin was previously loaded on dictionary.");
            }

            // Dependencies are merged before the skin itself. Because WPF lets later merged
            // dictionaries win, the skin's own keys override those of its dependencies.
            ApplySkinDependencies(skin, dictionary);

            if (!skin.IsLoaded)
            {
                skin.Load();
            }

            dictionary.MergedDictionaries.Add(skin.Resources);
        }

        public static void ReleaseSkinFromApplication(ISkin skin)
        {
            ReleaseSkin(skin, Application.Current.Resources);
        }

        public static void ReleaseSkin(ISkin skin, ResourceDictionary dictionary)
        {
            if (skin == null)
            {
                throw new ArgumentNullException("skin");
            }

            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (!dictionary.MergedDictionaries.Contains(skin.Resources))
            {
                throw new ArgumentException("skin was not previously loaded on dictionary.");
            }

            // Dependencies are released before the skin, and each must be present. A missing one
            // throws partway through, and the removals already made stay done.
            ReleaseSkinDependencies(skin, dictionary);

            dictionary.MergedDictionaries.Remove(skin.Resources);
        }

        public void AddSkinsFolder(Uri skinsPath)
        {
            if (skinsPath == null)
            {
                throw new ArgumentNullException("skinsPath");
            }

            if (!skinsPath.IsWellFormedOriginalString())
            {
                throw new ArgumentException("skinsPath references a malformed Uri");
            }

            Discovery(Uri.UnescapeDataString(skinsPath.LocalPath));
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        public ISkin RetrieveSkinByKey(string skinKey)
        {
            if (string.IsNullOrEmpty(skinKey))
            {
                throw new ArgumentNullException("skinKey");
            }

            ISkin skin = null;
            if (m_skinsCatalog.ContainsKey(skinKey))
            {
                skin = m_skinsCatalog[skinKey];
            }

            return skin;
        }

        public ISkin RetrieveSkinByName(string skinName)
        {
            if (string.IsNullOrEmpty(skinName))
            {
                throw new ArgumentNullException("skinName");
            }

            // Scans the whole catalog. When several versions share a name, the result is the first
            // one the dictionary enumerates. No match gives null, which makes the ByName apply
            // methods throw ArgumentNullException from ApplySkin.
            return (
                from skin in
                    (from entry in m_skinsCatalog
                     where entry.Value.Name == skinName
                     select entry)
                select skin.Value).FirstOrDefault();
        }

        public void ApplySkinToApplicationByName(string skinName)
        {
            ApplySkin(RetrieveSkinByName(skinName), Application.Current.Resources);
        }

        public void ApplySkinByName(string skinName, ResourceDictionary dictionary)
        {
            ApplySkin(RetrieveSkinByName(skinName), dictionary);
        }

        public void ApplySkinToApplicationByKey(string skinKey)
        {
            ApplySkin(RetrieveSkinByKey(skinKey), Application.Current.Resources);
        }

        #endregion Public members

        #region Private methods

        private static void ApplySkinDependencies(ISkin skin, ResourceDictionary dictionary)
        {
            foreach (var dependency in skin.Dependencies)
            {
                ApplySkin(dependency, dictionary);
            }
        }

        private static void ReleaseSkinDependencies(ISkin skin, ResourceDictionary dictionary)
        {
            foreach (var dependency in skin.Dependencies)
            {
                ReleaseSkin(dependency, dictionary);
            }
        }

        private static string CompoundSkinIdentifier(ISkin skin)
        {
            return skin.Name + SkinIdSeparator + skin.VersionNumber;
        }

        private void Discovery(string skinsPath)
        {
            // Searches only the top folder; a missing folder makes GetFiles throw.
            string[] configFiles = Directory.GetFiles(skinsPath, "*.skin.cfg");

            foreach (string configFile in configFiles)
            {
                var skinInstance = new Skin(new Uri(new Uri(configFile).AbsoluteUri));
                string skinKey = CompoundSkinIdentifier(skinInstance);

                // The first file found for a key wins. Later files with the same name and version
                // are skipped, though each one is still parsed.
                if (!IsTheSkinAddedPreviously(skinKey))
                {
                    AddSkinToCatalog(skinKey, skinInstance);
                }
            }
        }

        private void AddSkinToCatalog(string skinKey, ISkin skin)
        {
            m_skinsCatalog.Add(skinKey, skin);
            AvailableSkins.Add(skinKey);
        }

        private bool IsTheSkinAddedPreviously(string skinKey)
        {
            return RetrieveSkinByKey(skinKey) != null;
        }

        #endregion Private methods
    }
}
