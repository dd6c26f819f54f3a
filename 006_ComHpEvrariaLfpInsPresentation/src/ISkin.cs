/*
 * Contract for a loadable skin: assembly file and entry point, name, description and version,
 * dependent skins, and a WPF ResourceDictionary, plus Load and an IsLoaded flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation
{
    public interface ISkin
    {
        string AssemblyFileName { get; }

        IList<ISkin> Dependencies { get; }

        string Description { get; }

        string EntryPoint { get; }

        bool IsLoaded { get; }

        string Name { get; }

        ResourceDictionary Resources { get; }

        Version VersionNumber { get; }

        void Load();
    }
}
