/*
 * Keeps an in-memory list of Icc records and mirrors it to a persistence file through the file
 * service. GetLastState loads that file, drops records whose local profile file is gone and
 * returns the live list. UpdateState merges newly downloaded records into it, and SaveCurrentState
 * writes it back. The list field is the state these share, so GetLastState must run before
 * UpdateState for a pass to merge into what was saved rather than into the previous pass's list.
 */
using IccSyncCommon.Models;
using IccSyncCommon.Services;
using IccSyncService.Contracts;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IccSyncService.Services
{
    public class PersistanceService : IPersistanceService
    {
        private readonly IFileService m_fileService;
        private readonly AppConstants m_ConstValues;
        private readonly ILogger<IPersistanceService> m_logger;
        private List<Icc> m_CurrentIcc = new List<Icc>();

        public PersistanceService(IFileService fileservice, IOptions<AppConstants> configs, ILogger<IPersistanceService> logger)
        {
            m_ConstValues = configs.Value;
            m_fileService = fileservice;
            m_logger = logger;
        }

        public bool UpdateState(IEnumerable<Icc> updatedIccList)
        {
            bool isUploadReady = false;
            m_logger.LogInformation($"{updatedIccList.Count()} Icc to update");
            foreach (Icc updatedIcc in updatedIccList)
            {
                // A record counts as the current one for this update when its Updated check
                // against the new record holds; only the first such record is considered.
                Icc currentQueueIcc = m_CurrentIcc.Where(p => p.Updated(updatedIcc)).FirstOrDefault();
                if (currentQueueIcc is null)
                {
                    m_CurrentIcc.Add(updatedIcc);
                    isUploadReady = true;
                }
                else if (IsProfileNeedUpdate(currentQueueIcc, updatedIcc))
                {
                    // A matched record with a different MediaRevision is replaced; an equal
                    // revision leaves it as is and does not set the flag.
                    m_CurrentIcc.Remove(currentQueueIcc);
                    m_CurrentIcc.Add(updatedIcc);
                    isUploadReady = true;
                }
            }
            // True if at least one record was added or replaced; an empty input gives false, so
            // EndProcessUpdate skips the save.
            return isUploadReady;
        }

        public List<Icc> GetLastState()
        {
            try
            {
                if (!m_fileService.FileExists(m_ConstValues.PersistanceFilePath))
                {
                    // A missing file is treated as a first run: storage is prepared and the state
                    // starts empty.
                    BuildInitialRun();
                    m_CurrentIcc.Clear();
                }
                else
                {
                    // Get all icc present in persistance file
                    m_CurrentIcc = m_fileService.GetIccListFromXml(m_ConstValues.PersistanceFilePath).ToList();

                    // Removing icc that correspond to profile no long present in icc local path
                    List<Icc> profileFiles = m_fileService.GetLocalProfiles(m_ConstValues.IccPath, m_ConstValues.IccProfileExtension).ToList();
                    // Example: persisted records for A.icc and B.icc, with only A.icc present
                    // under IccPath, leave just the A record.
                    m_CurrentIcc = m_CurrentIcc.Where(r => profileFiles.Select(p => p.IccLocalPath).Contains(r.IccLocalPath)).ToList();

                    m_logger.LogInformation($"Recovered {m_CurrentIcc.Count} Color Profiles from persistance");
                }
            }
            catch (NotSupportedException nse)
            {
                // The list is left as it was when the exception hit, which may be the previous
                // state or the unfiltered file contents.
                m_logger.LogError(nse.Message);
            }
            catch (Exception)
            {
                m_CurrentIcc.Clear();
                m_logger.LogError($"Persistance file doesn't exists {m_ConstValues.PersistanceFilePath}");
            }
            // Returns the field itself, not a copy, so a caller that keeps it sees later
            // UpdateState changes.
            return m_CurrentIcc;
        }

        public bool SaveCurrentState()
        {
            try
            {
                return m_fileService.SaveIccs(m_CurrentIcc, m_ConstValues.PersistanceFilePath);
            }
            catch (Exception e)
            {
                m_logger.LogError(e.Message);
            }

            return false;
        }

        public bool IsProfileNeedUpdate(Icc a, Icc b)
        {
            // Only the media revision decides whether a matched record is replaced.
            return a.MediaRevision != b.MediaRevision;
        }

        public bool BuildInitialRun()
        {
            bool result = false;
            try
            {
                m_logger.LogInformation($"First run, creating folder structures in {m_ConstValues.PersistanceFilePath}");
                result = m_fileService.CreateDirectory(m_ConstValues.PersistanceFilePath);
            }
            catch (System.IO.IOException) { }
            return result;
        }
    }
}
