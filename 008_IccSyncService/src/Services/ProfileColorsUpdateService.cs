/*
 * Runs one profile synchronization pass for a single printer described by a parameter string.
 * InitProcessUpdate copies the persisted state into m_savedIcc and empties m_tempUpdatedIcc.
 * ExecuteProcessUpdate resolves a printer proxy and, for Dune printers, compares and records the
 * media list version in a JSON file. It then downloads each profile that neither list already
 * holds and writes it to disk. EndProcessUpdate merges the downloaded records into the persistence
 * service and saves them if anything changed. The two lists and deviceConfigurations are instance
 * state shared across these steps, so the three must run in that order within a pass.
 */
using DevicesManager.Contracts;
using IccSyncCommon.Contracts;
using IccSyncCommon.Models;
using IccSyncCommon.Services;
using IccSyncCommonModels.Models;
using IccSyncService.Contracts;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace IccSyncService.Services
{
    public class ProfileColorsUpdateService : IProfileColorsUpdateService
    {
        private readonly IPersistanceService m_persistanceService;
        private readonly ILogger<IProfileColorsUpdateService> m_logger;
        private readonly AppConstants m_constValues;
        private readonly IFileService m_fileService;
        private readonly IWebServicesStore m_webServicesStore;
        private readonly IPrinterProxyFactory m_printerProxyFactory;
        private readonly INamingService m_namingService;

        /// <summary>
        /// Snapshot of the persisted state taken at the start of a pass; used only to decide which
        /// profiles are already present.
        /// </summary>
        private readonly List<Icc> m_savedIcc = new List<Icc>();
        /// <summary>
        /// Records downloaded during the current pass, handed to the persistence service at the
        /// end.
        /// </summary>
        private readonly List<Icc> m_tempUpdatedIcc = new List<Icc>();

        /// <summary>
        /// Public and kept between calls: a failed version request leaves the value from the
        /// previous call, or empty on the first.
        /// </summary>
        public string MediaListVersion = string.Empty;
        private string separator = "||||";
        /// <summary>
        /// Reloaded from the version file on each ExecuteProcessUpdate; UpdateWindowsProfiles adds
        /// or removes the current printer by download outcome, and the whole list is written back
        /// for Dune printers.
        /// </summary>
        private List<PrinterProxy> deviceConfigurations = new List<PrinterProxy>();

        public ProfileColorsUpdateService(ILogger<IProfileColorsUpdateService> logger, IOptions<AppConstants> configs,
            IPersistanceService persistanceService, IWebServicesStore webServicesStore, IPrinterProxyFactory printerProxyFactory,
            IFileService fileService, INamingService namingService)
        {
            m_logger = logger;
            m_constValues = configs.Value;
            m_persistanceService = persistanceService;
            m_fileService = fileService;
            m_webServicesStore = webServicesStore;
            m_printerProxyFactory = printerProxyFactory;
            m_namingService = namingService;
        }

        public async Task<bool> UpdateProcessAsync(CancellationToken cancelationToken, string param)
        {
            // The parameter holds name, URL and model joined by "||||"; without the separator only
            // the URL is given, and no model, so the printer is skipped.
            string[] paramArray = UnfoldParams(param);

            // Runs before the URL is parsed, so a URL that throws below leaves the pass without
            // EndProcessUpdate and the exception reaches the caller.
            bool initSuccessful = InitProcessUpdate();
            string printerName = paramArray[0];
            
            int indiceUltimaDosPuntos = paramArray[1].LastIndexOf(':');
            string printerUrl = paramArray[1].Replace("ipps","http").Substring(0, indiceUltimaDosPuntos);
            
            // A model is present only when the parameter had a third part.
            string printerModel = paramArray.Length > 2 ? paramArray[2] : string.Empty;

            // Its result is not part of the returned value; only the init and end steps decide
            // that.
            ExecuteProcessUpdate(printerName, printerUrl, printerModel);

            bool endSuccessful = EndProcessUpdate();
            // Task.FromResult is already complete, so the whole method runs synchronously on the
            // caller's thread, blocking sleeps included.
            return await Task.FromResult(initSuccessful & endSuccessful);
        }

        private string[] UnfoldParams(string input)
        {
            if (!input.Contains(separator))
            {
                return new string[] {string.Empty, input};
            }
            else
            {
                // Empty parts are kept, so "Q||||url||||" gives three elements with an empty
                // model.
                return input.Split(new string[] { separator }, StringSplitOptions.None);
            }
        }
        
        public bool InitProcessUpdate()
        {            
            try
            {
                // GetLastState returns its own live list, so it is copied here; later merges in
                // EndProcessUpdate then leave this snapshot unchanged.
                var lastState = m_persistanceService.GetLastState();
                m_savedIcc.Clear();
                m_savedIcc.AddRange(lastState);

                m_tempUpdatedIcc.Clear();
            }
            catch (Exception)
            {
                // Any exception makes the pass report failure, but the caller still goes on with
                // the other steps.
                return false;
            }

            return true;
        }

        public bool ExecuteProcessUpdate(string printerName, string printerUrl, string printerModel)
        {
            PrinterProxy proxyClient;
            bool isSucceeded;
            try
            {
                proxyClient = m_printerProxyFactory.GetProxyPrinter(printerName, printerUrl, printerModel);
            }
            catch (Exception e)
            {
                m_logger.LogError(e, $"Error found when getting the proxy client: {e.Message}");
                return false;
            }

            // A null proxy means the printer is skipped, and nothing else is done for it in this
            // pass.
            if (proxyClient is null)
            {
                m_logger.LogInformation($"Skipped printer {printerName} as it doesn't have an URI or is not compatible");
                return false;
            }
            m_logger.LogInformation($"Compatible printers found, starting sync of profiles for them");
            isSucceeded = true;
            
            // Rebuilt on every call, so entries from an earlier pass survive only through the
            // file.
            deviceConfigurations = new List<PrinterProxy>();

            if (File.Exists(m_constValues.PersistanceMediaListVersionFilePath))
            {
                // The pattern takes each text from an opening brace to the next closing brace,
                // which picks the objects out of the indented array written at the end of this
                // method.
                foreach (Match match in Regex.Matches(File.ReadAllText(m_constValues.PersistanceMediaListVersionFilePath), @"\{[^}]+\}"))
                {
                    string objectString = match.Value;
                    try
                    {
                        PrinterProxy storeData = JsonSerializer.Deserialize<PrinterProxy>(objectString);
                        if (storeData != null)
                        {
                            deviceConfigurations.Add(storeData);
                        }
                    }
                    catch (JsonException ex)
                    {
                        // A malformed object is reported on the console and skipped, while the
                        // others are still loaded.
                        Console.WriteLine("Error when deserialize JSON: " + ex.Message);
                    }
                }
            }

            // Only Dune printers track a media list version; others go straight to the profile
            // list request.
            if (proxyClient.DeviceModel == DeviceModel.Dune)
            {
                try
                {
                    Task<string> mediaListVersionRequest = m_webServicesStore.GetWebService(proxyClient.DeviceModel).GetProfileListVersionRequest(proxyClient.ProxyUri);
                    // Blocks until the request finishes; a failure is logged below, and
                    // MediaListVersion keeps its earlier value.
                    mediaListVersionRequest.GetAwaiter().GetResult();
                    MediaListVersion = mediaListVersionRequest.Result.ToString();
                }
                catch (Exception e)
                {
                    m_logger.LogError(e, e.Message);
                    isSucceeded = false;
                }

                // A stored entry matches on both queue name and proxy URI.
                PrinterProxy storedConfiguration = deviceConfigurations.FirstOrDefault(config => config.QueueName == proxyClient.QueueName && config.ProxyUri == proxyClient.ProxyUri);
                if (storedConfiguration != null)
                {
                    // "Unknown error" is the version text that marks a failed request; with it,
                    // the stored version is left unchanged.
                    if (!MediaListVersion.Equals("Unknown error"))
                    {
                        // Equal versions only log. The profile list is still requested below, and
                        // IsUpdateNeeded skips profiles already held, one by one.
                        if (storedConfiguration.MediaListVersion.Equals(MediaListVersion))
                        {
                            m_logger.LogInformation($"{storedConfiguration.MediaListVersion} <-- Match from remote printer {proxyClient.QueueName} at {DateTime.Now}");
                            m_logger.LogInformation("No icc update needed from remote printer " + proxyClient.QueueName);
                        }
                        else
                        {
                            m_logger.LogInformation($"{storedConfiguration.MediaListVersion} <-- New version from remote printer {proxyClient.QueueName} at {DateTime.Now}");
                            m_logger.LogInformation("Icc update needed from remote printer " + proxyClient.QueueName);

                            // Both the live proxy and the stored entry take the new version, so
                            // the file written below records it.
                            proxyClient.MediaListVersion = MediaListVersion;
                            storedConfiguration.MediaListVersion = MediaListVersion;
                        }
                    }
                    else
                    {
                        m_logger.LogInformation($"Error getting MediaListVersion <-- from remote printer {proxyClient.QueueName} at {DateTime.Now}");
                    }                    
                }
                else
                {
                    // An unseen printer is only logged here; it joins deviceConfigurations once
                    // one of its profiles is written.
                    if (!MediaListVersion.Equals("Unknown error"))
                    {
                        m_logger.LogInformation($"{MediaListVersion} <-- New version from remote printer {proxyClient.QueueName} at {DateTime.Now}");
                        m_logger.LogInformation("Icc update needed from remote printer " + proxyClient.QueueName);
                    }
                    else
                    {
                        m_logger.LogInformation($"Error getting MediaListVersion <-- from remote printer {proxyClient.QueueName} at {DateTime.Now}");
                    }                        
                }

                // Whatever the version outcome, the profile list is requested, and its result
                // becomes the return value.
                isSucceeded = ExecuteProfileListRequest(proxyClient);
                // Set after the request yet still saved, because a proxy added to
                // deviceConfigurations during the download is this same object, serialized next.
                proxyClient.MediaListVersion = MediaListVersion;

                string jsonStringVersion = JsonSerializer.Serialize(deviceConfigurations, new JsonSerializerOptions { WriteIndented = true });
                // The file is overwritten with every entry, including those for other printers
                // loaded at the start.
                File.WriteAllText(m_constValues.PersistanceMediaListVersionFilePath, jsonStringVersion);
            }
            else
            {
                isSucceeded = ExecuteProfileListRequest(proxyClient);
            }

            return isSucceeded;
        }

        public bool ExecuteProfileListRequest(PrinterProxy printerProxy)
        {
            bool isSucceeded = true;
            try
            {
                // Blocks on the task; an exception from it arrives wrapped and is caught below,
                // making the result false.
                CommonProfile[] response = m_webServicesStore.GetWebService(printerProxy.DeviceModel).GetProfileListRequest(printerProxy.ProxyUri).Result;
                System.Threading.Thread.Sleep(5000);
                // A null or empty list counts as success with nothing downloaded.
                if (response is null || !response.Any())
                {
                    return true;
                }

                m_logger.LogInformation($"Getting {response.Length} icc from remote printer {printerProxy.QueueName}");
                System.Threading.Thread.Sleep(15000);
                // UpdateWindowsProfiles is an iterator, so its downloads and file writes run only
                // when AddRange enumerates it, inside this try.
                IEnumerable<Icc> receivedIccList = UpdateWindowsProfiles(printerProxy, response);
                m_tempUpdatedIcc.AddRange(receivedIccList);
            }
            catch (Exception e)
            {
                m_logger.LogError(e, e.Message);
                isSucceeded = false;
            }
            return isSucceeded;
        }

        public bool EndProcessUpdate()
        {
            // Saves only when the merge changed something; otherwise the pass ends successfully
            // without writing.
            if (m_persistanceService.UpdateState(m_tempUpdatedIcc))
            {
                return m_persistanceService.SaveCurrentState();
            }
            return true;
        }

        /// <summary>
        /// Yields a record for each profile that is downloaded and written to disk. Profiles
        /// already known, empty downloads and failed writes yield nothing.
        /// </summary>
        public IEnumerable<Icc> UpdateWindowsProfiles(PrinterProxy printerProxy, IEnumerable<CommonProfile> profiles)
        {
            bool firstLoop = true;
            foreach (CommonProfile profile in profiles)
            {
                Icc icc = GetIcc(printerProxy.QueueName, profile);

                if (IsUpdateNeeded(icc))
                {
                    // For Dune, the first profile that needs downloading gets an extra request
                    // whose bytes are dropped, followed by a wait, before the real download.
                    if (printerProxy.DeviceModel == DeviceModel.Dune & firstLoop == true) // Primera vuelta para que el dispositivo Dune actualice la lista
                    {
                        m_logger.LogInformation("First get of profile list from: " + printerProxy.ProxyUri.Host);
                        byte[] firstDummyResult = m_webServicesStore.GetWebService(printerProxy.DeviceModel).GetProfileAsync(printerProxy.ProxyUri, profile).Result;
                        m_logger.LogInformation("Waiting list from: " + printerProxy.ProxyUri.Host);
                        System.Threading.Thread.Sleep(30000); // 30 segundos para que el Dune actualice la lista
                        firstLoop = false;
                    }

                    byte[] result = m_webServicesStore.GetWebService(printerProxy.DeviceModel).GetProfileAsync(printerProxy.ProxyUri, profile).Result;
                    if (result.Any())
                    {
                        if (m_fileService.ByteArrayToFile(result, icc.IccLocalPath))
                        {
                            // The checksum is taken from the downloaded bytes, not read back from
                            // the file.
                            icc.LocalCheckSum = m_fileService.ByteArrayChecksum(result);
                            m_logger.LogInformation(icc.FileName + " LOCAL_BYTE[]_CHKSUM " + icc.LocalCheckSum);

                            // A successful write registers the printer for the version file, once.
                            if (!deviceConfigurations.Contains(printerProxy))
                            {
                                deviceConfigurations.Add(printerProxy);
                            }

                            yield return icc;
                        }
                    }
                    else
                    {
                        m_logger.LogInformation("Profile download request error! Printer Connection lost?");
                        m_logger.LogError("Profile download request error! Printer Connection lost?");

                        // An empty download drops the printer from the version file, so the next
                        // pass treats it as unseen, unless a later profile in this pass succeeds.
                        if (deviceConfigurations.Contains(printerProxy))
                        {
                            deviceConfigurations.Remove(printerProxy);
                        }
                    }
                }
            }
        }

        private bool IsUpdateNeeded(Icc icc)
        {
            // A profile needs downloading only when no record equal to it by Icc.Equals is in the
            // saved snapshot or among this pass's downloads.
            return m_savedIcc.FirstOrDefault(profile => profile.Equals(icc)) is null
                && m_tempUpdatedIcc.FirstOrDefault(prof => prof.Equals(icc)) is null;
        }

        public Icc GetIcc(string queueName, CommonProfile profile)
        {
            string fileName = m_namingService.GetFileName(queueName, profile);
            string iccName = m_namingService.GetIccName(profile);
            // Example: IccPath "C:\icc", file name "Q1_Glossy" and extension ".icc" give
            // "C:\icc\Q1_Glossy.icc".
            string updatedFilePath = Path.Combine(m_constValues.IccPath, (fileName + m_constValues.IccProfileExtension));
            return new Icc(iccName, queueName, profile, updatedFilePath);
        }
    }
}
