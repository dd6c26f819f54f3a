/*
 * Finds the newest published build of an installer component on a software update service and
 * downloads it to disk. DownloadLatestComponent queries the service through the injected IHttpGet,
 * extracts the matching entries from the response text with a regular expression, and picks the
 * highest version. Download then opens a WebRequest/WebResponse pair through ConfigureWebServices,
 * and StartDownload copies the response stream to a file while reporting a percentage to the
 * component on the WPF dispatcher. The request and response fields are shared state: IsInProgress
 * is true only while both are set, and ResetConfiguration releases them after each attempt.
 * CurrentStatus and CurrentSizeDownloaded carry the outcome of the last attempt.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces.Wrappers;

namespace PelriRix.Model
{
    public class ClickDownloader : IDownloader
    {
        /// <summary>
        /// Downloads a updated file from the web
        /// url is the path of the file to be downloaded and filepath is where it should be downloaded to
        /// </summary>
        #region Fields
        private Uri url;
        /// <summary>
        /// Set by DownloadLatestComponent to "&lt;Id&gt;-Setup-&lt;version&gt;.exe" and returned by
        /// GetDownloadedFileName.
        /// </summary>
        private string downloadedFileName;
        /// <summary>
        /// Byte size of the newest entry seen; it is the denominator of the progress percentage.
        /// </summary>
        private int swClickSize;
        private readonly string swlsBase = @"https://software-updates.example/ediags/solutions/software/v4";
        private readonly string client = "LFP-INST";
        private readonly IHttpGet httpWrapper;
        private readonly HttpClient httpClient;
        #endregion
        #region Constructors
        public ClickDownloader(IHttpGet getWrapper)
        {
            // One HttpClient lives as long as this downloader and is passed to the wrapper on
            // every query.
            this.httpClient = new HttpClient();
            this.httpWrapper = getWrapper;
        }
        #endregion
        #region Properties
        private WebRequest webRequest;
        private WebResponse webResponse;

        /// <summary>
        /// Error status to be displayed on any download error
        /// </summary>
        public string CurrentStatus { get; private set; } = string.Empty;

        /// <summary>
        /// Size downloaded so far in the download process
        /// </summary>
        public double CurrentSizeDownloaded;

        /// <summary>
        /// Check if download is in progress based on existance of the valid web response and web resqueste object
        /// </summary>
        public bool IsInProgress
        {
            get
            {
                return (webRequest != null && webResponse != null);
            }
        }   

        /// <summary>
        /// Starting download path
        /// </summary>

        public string DownloadFolderPath { get; set; } = Path.GetTempPath();

        /// <summary>
        /// Final downloaded path
        /// </summary>
        public string FileDownloadedPath { get; private set; } = string.Empty;

        /// <summary>
        /// Aborts the request and closes the response, then nulls both. This makes IsInProgress
        /// false and ends any running copy loop in StartDownload. A field that is already null is
        /// left alone.
        /// </summary>
        private void ResetConfiguration()
        {
            if (webRequest != null)
            {
                webRequest.Abort();
                webRequest = null;
            }

            if (webResponse != null)
            {
                webResponse.Close();
                webResponse = null;
            }
        }
        #endregion

        /// <summary>
        /// Get IXVEVO click version
        /// </summary>
        /// <param name="printerModel">printer model / hardware version</param>

        public string GetClickLatestVersion(string printerModel)
        {
            return "";
        }


        /// <summary>
        /// Download latest version of click software
        /// </summary>
        /// <param name="downloadPath">download file path</param>
        /// <param name="component">click installation configuration</param>
        /// <returns>Download process status</returns>
        public bool DownloadLatestComponent(string downloadPath, InstallConfigurationBase component)
        {
            bool isDownloadSucceed = false;

            // The model is appended to the query string as it stands, giving
            // ...?Client=LFP-INST&modelname=<Model>.
            string url = swlsBase + "?Client=" + client + "&modelname=" + component.Model;

            // Get Http Result
            byte[] httpResult = Task.Run(async ()=> await this.httpWrapper.GetAsync(this.httpClient, url)).Result;

            //Convert byte array to string
            string result = GetStringFromUTF8ByteArray(httpResult);

            Dictionary<Version, string> componentsDictionary = new Dictionary<Version, string>();
            // Matches each flat {...} object in the response. Group 1 collects every key, and
            // group 2 collects the value at the same position; a value is either a bracketed array
            // or the text up to the next comma or brace.
            Regex regexComponent = new Regex("{(?:\"([^\"]+)\":(\\[[^\\]]+\\],?|[^,}]+),?)+}");
            MatchCollection resultMatches = regexComponent.Matches(result);

            string componentId = component.Id.ToString();

            // Two component ids are mapped to the identifier the service uses; any other id is
            // compared by its own text.
            switch (componentId)
            {
                case "Machan":
                    componentId = "IXVEVO Click";
                    break;
                case "IccService":
                    componentId = "IXVEVO Icc Sync Service";
                    break;
            }

            // A missing Version or FileSize makes Version.Parse or int.Parse throw. Any such
            // failure ends the whole lookup with false rather than skipping that entry.
            try
            {
                foreach (Match m in resultMatches)
                {
                    if (GetValueFromMatch(m, "Identifier") == componentId)
                    {
                        string version = GetValueFromMatch(m, "Version");
                        string httpURL = GetValueFromMatch(m, "HttpURL");
                        int fileSize = int.Parse(GetValueFromMatch(m, "FileSize"));
                        // All over an empty key set is true, so the first match always sets
                        // swClickSize. A later match replaces it only when its version is at least
                        // every version seen so far: 2.1 after 2.0 updates the size, but 1.9 after
                        // it does not. Version compares its parts numerically, so 2.10 ranks above
                        // 2.9.
                        if (componentsDictionary.Keys.All(v => v <= System.Version.Parse(version)))
                        {
                            swClickSize = fileSize;
                        }
                        // Indexer assignment lets a repeated version overwrite its URL instead of
                        // throwing.
                        componentsDictionary[System.Version.Parse(version)] = httpURL;
                    }
                }
            }
            catch
            {
                // Stop if it can't read the site
                return false;
            }

            if (componentsDictionary.Count > 0)
            {
                Version maxVersion = componentsDictionary.Max(x => x.Key) ?? componentsDictionary.Keys.First();
                // Stored in the field because Download and ConfigureWebServices read the URL from
                // there.
                this.url = new Uri(componentsDictionary[maxVersion]);

                downloadedFileName = string.Format("{0}-Setup-{1}.exe", component.Id, maxVersion);
                // The folder and file name are joined with a backslash. When no entry matched,
                // nothing is downloaded and the method returns false.
                isDownloadSucceed = this.Download(downloadPath + "\\" + this.downloadedFileName , component);
               
            }
            return isDownloadSucceed;
            
        }
        /// <summary>
        /// Here downloadPath is the full file path, and it is stored in both DownloadFolderPath and
        /// FileDownloadedPath. An existing file at that path is deleted first, and a null url
        /// throws before any network call.
        /// </summary>
        private bool Download(string downloadPath,InstallConfigurationBase component)
        {
            bool isSucceeded = false;

            if (url != null)
            {
                this.DownloadFolderPath = downloadPath;

                // Overwrite existing file.
                if (File.Exists(this.DownloadFolderPath))
                {
                    File.Delete(this.DownloadFolderPath);
                }

                try
                {
                    this.FileDownloadedPath = this.DownloadFolderPath;
                    // ConfigureWebServices catches its own errors and leaves the request and
                    // response null. StartDownload's guard then fails, so the method returns false
                    // with the connection error in CurrentStatus.
                    this.ConfigureWebServices();
                    isSucceeded = this.StartDownload(component);
                    this.ResetConfiguration();
                }
                catch (Exception ex)
                {
                    this.CurrentStatus = "Download progress fails: " + ex.Message;
                    this.ResetConfiguration();
                }
            }
            else
            {
                throw new ArgumentNullException("url");
            }

            return isSucceeded;
        }

        private bool StartDownload(InstallConfigurationBase component)
        {
            bool isSucceeded = false;
            // Needs an open request and response, a URL and a target path; otherwise it returns
            // false without touching the disk.
            if (webRequest != null && webResponse != null && url != null && !string.IsNullOrEmpty(this.FileDownloadedPath))
            {
                this.CurrentStatus = "Downloading file.";
                try
                {
                    using (Stream rs = webResponse.GetResponseStream())
                    {
                        using (Stream ws = File.Create(this.FileDownloadedPath))
                        {
                            byte[] buffer = new byte[10240];

                            int bytesSize = 0;
                            // Stops at the end of the stream, or once IsInProgress turns false
                            // after ResetConfiguration has nulled the request or response.
                            while (this.IsInProgress && (bytesSize = rs.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                ws.Write(buffer, 0, bytesSize);
                                // Megabytes rounded to two decimals. With swClickSize of 20971520
                                // bytes (20 MB), 5 MB written gives 5 * 100 / 20 = 25 percent on
                                // the next line.
                                this.CurrentSizeDownloaded = Math.Round((ws.Position / 1024.0 / 1024.0), 2);
                                int progressPercentage = Convert.ToInt32((CurrentSizeDownloaded * 100) / (swClickSize / 1024.0 / 1024.0));
                                // Dispatcher.Invoke runs UpdateSize synchronously on the UI thread
                                // once per 10240-byte chunk, so the copy waits for each progress
                                // update.
                                Application.Current.Dispatcher?.Invoke(new InstallConfigurationBase.UpdateSizeDownloadedCallback(component.UpdateSize), progressPercentage);
                                ws.Flush();
                            }
                            ws.Close();
                        }
                    }
                    isSucceeded = true;
                    this.CurrentStatus = "Download complete.";
                }
                catch (WebException ex)
                {  
                    this.CurrentStatus = "Download failed. " + ex.Status.ToString() + " (" + ex.Message + ").";
                    // -1 marks a failed download for readers of CurrentSizeDownloaded.
                    this.CurrentSizeDownloaded = -1;
                    this.ResetConfiguration();
                }
            }

            return isSucceeded;
        }

        private string GetValueFromMatch(Match m, string key)
        {
            // Keys and values are captured in the same order, so the index of the first capture
            // equal to key selects its value from group 2. Quotes are stripped from the value, and
            // null is returned when the key is absent.
            IEnumerable<Capture> keys = m.Groups[1].Captures.OfType<Capture>();
            Capture value = keys.FirstOrDefault(c => c.Value == key);

            int idx = Array.IndexOf(keys.ToArray(), value);
            if (idx != -1) return m.Groups[2].Captures[idx].Value.Replace("\"", "");
            return null;
        }

        private string GetStringFromUTF8ByteArray(byte[] byteArray)
        {
            return System.Text.Encoding.UTF8.GetString(byteArray);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The process must work in silent mode, all exceptions must be catched.")]
        protected void ConfigureWebServices()
        {
            try
            {
                this.webRequest = WebRequest.Create(this.url);
                this.webResponse = this.webRequest.GetResponse();
            }
            catch (Exception ex)
            {
                // Errors are recorded rather than thrown; callers detect the failure through the
                // request and response still being null.
                this.CurrentStatus = "Connection failure. " + ex.Message + ".";
                this.CurrentSizeDownloaded = -1;
                this.ResetConfiguration();
            }
        }

        public string GetDownloadedFileName()
        {
            return this.downloadedFileName;
        }
    }   
}
