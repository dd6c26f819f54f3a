/*
 * Decides whether a printer's firmware needs updating. Each call rereads the printer list from
 * printers.json, a path resolved against the process's current directory. Only the first entry
 * whose model name matches exactly and whose culture matches or is "Global" is compared through
 * HPDesignjetVersion.IsNewVersionAvailable. With no such entry the result is false.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.IO;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;

namespace CheckFirmware
{
    public class CheckFirmware
    {
        internal class Printer
        {
            public string ModelName { get; set; }
            public string FirmwareVersion { get; set; }
            public string Culture { get; set; }
        }

        private static readonly string jsonFilePath = "printers.json";

        public static bool UpdateNeeded(string modelName, string firmwareVersion, string culture)
        {
            var printers = JsonSerializer.Deserialize<List<Printer>>(File.ReadAllText(jsonFilePath));
            bool needsUpdate = false;

            foreach (var printer in printers)
            {
                if (printer.ModelName.Equals(modelName))
                {
                    // The first qualifying entry in file order wins, so a Global entry listed
                    // before a culture-specific entry for the same model decides the answer.
                    if (printer.Culture.Equals(culture) || printer.Culture == "Global")
                    {
                        // An update is needed when the listed version is newer than the printer's.
                        needsUpdate = HPDesignjetVersion.IsNewVersionAvailable(firmwareVersion, printer.FirmwareVersion);
                        break;
                    }
                }
            }
            return needsUpdate;
        }
    }
}
