using System;
using System.Collections.Generic;

namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Contract for SWLS manager to be able to call its methods.
    /// </summary>
    public interface ISWLSManager
    {
        /// <summary>
        /// Maps each available version of the named software to a string found for it in the given
        /// index text.
        /// </summary>
        Dictionary<Version, string> GetTargetSoftwareVersions(string index, string targetSoftware);
        string GetSWLSIndexString();
    }
}
