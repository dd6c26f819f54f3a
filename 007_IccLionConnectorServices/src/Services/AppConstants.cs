namespace IccSyncCommon.Services
{
    /// <summary>
    /// Settings of the sync service, read from the settings file shipped with it.
    /// </summary>
    public class AppConstants
    {
        /// <summary>Absolute URI used as the default address of the Lion channel factory.</summary>
        public string PrinterLocalHost { get; set; }

        /// <summary>Timeout of the printer requests, in milliseconds.</summary>
        public int WebserviceTimeOut { get; set; }

        /// <summary>XML file holding the synchronised profiles.</summary>
        public string PersistanceFilePath { get; set; }

        /// <summary>JSON file holding the profile list version of each Dune printer.</summary>
        public string PersistanceMediaListVersionFilePath { get; set; }

        /// <summary>Folder the profiles are written to (the Windows colour folder).</summary>
        public string IccPath { get; set; }

        /// <summary>Extension given to the profile files, with its dot.</summary>
        public string IccProfileExtension { get; set; }
    }
}
