/*
 * Finds the newest build of one software package in a version list fetched over HTTP and streams
 * that build's installer to a local file. DownloadLatestClick fetches the list synchronously,
 * pulls flat key/value objects out of the text with a regex, and keeps the URL of each version
 * whose identifier matches. It then records the newest version's URL, file name and byte size in
 * fields. Download opens the request and response into shared fields, StartDownload copies the
 * response stream to disk while pushing a percentage to the main window view model, and
 * ResetConfiguration closes and clears both fields. Failures are reported through CurrentStatus
 * and the boolean results, except when no URL was found, which throws.
 */
using PelriRix.Model.Interfaces;
using PelriRix.Model.Interfaces.Wrappers;
using PelriRix.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PelriRix.Model
{
    public class ClickDownloader : IDownloader
    {
        private readonly IHttpGet httpWrapper;
        private readonly IMainWindowViewModel mainWindowViewModel;
        /// <summary>
        /// One client is created per instance and reused for the version-list request.
        /// </summary>
        private readonly HttpClient httpClient;

        /// <summary>
        /// Assigned only when DownloadLatestClick finds a matching version; otherwise it keeps any
        /// value from an earlier call, and Download throws while it is null.
        /// </summary>
        private Uri? url = null;
        private string downloadedFileName = null;
        /// <summary>
        /// Byte size of the newest matching version; 0 turns off percentage reporting in
        /// StartDownload.
        /// </summary>
        private int swClickSize = 0;

        private readonly string swlsBase = "https://swls.example/ediags/solutions/software/v4";
        private readonly string model = "IXVEVO DesignJet T850";
        private readonly string client = "LFP-INST";
        private readonly string targetSoftware = "IXVEVO Click";

        /// <summary>
        /// Both are non-null only between ConfigureWebServices and ResetConfiguration, which is
        /// what IsInProgress reports.
        /// </summary>
        private WebRequest? webRequest = null;
        private WebResponse? webResponse = null;

        public string CurrentStatus { get; private set; } = string.Empty;
        public string DownloadFolderPath { get; set; } = System.IO.Path.GetTempPath(); // by default, temp path is set
        public string FileDownloadedPath { get; private set; } = string.Empty;

        public bool IsInProgress { get { return webRequest != null && webResponse != null; } }
        /// <summary>
        /// Megabytes written so far, rounded to two decimals; set to -1 when connecting or reading
        /// fails.
        /// </summary>
        public double CurrentSizeDownloaded = 0;

        public ClickDownloader( IHttpGet getWrapper, IMainWindowViewModel mwvm )
        {
            httpClient = new HttpClient();
            httpWrapper = getWrapper;
            mainWindowViewModel = mwvm;
        }

        public bool DownloadLatestClick( string downloadPath )
        {
            bool isSuccess = false;

            // This local string shadows the url field, which is assigned later through this.url.
            string url = $"{swlsBase}?Client={client}&modelname={model}";
            // Blocks the calling thread until the whole response body has arrived as bytes.
            var response = Task.Run(async () => await httpWrapper.GetAsync(httpClient, url)).Result;

            string string_response = GetStringFromUTF8ByteArray(response);

            Dictionary<Version, string> versions = new();

            // Matches a brace-delimited run of "key":value pairs. Group 1 captures every key and
            // group 2 every value in the same order. A value is either a bracketed list or text up
            // to the next comma or closing brace, with its quotes included.
            const string pattern = "{(?:\"([^\"]+)\":(\\[[^\\]]+\\],?|[^,}]+),?)+}";

            Regex rx = new(pattern);
            MatchCollection matches = rx.Matches(string_response);

            foreach ( Match match in matches )
            {
                string identifier = GetValueFromMatch(match, "Identifier");

                // Entries whose Identifier differs are skipped before any other field is read.
                if ( identifier != targetSoftware ) continue;

                string version = GetValueFromMatch(match, "Version");
                string httpURL = GetValueFromMatch(match, "HttpURL");
                // FileSize must parse as an int or int.Parse throws, and nothing here catches it.
                int newFileSize = int.Parse(GetValueFromMatch(match, "FileSize"));
                // Checked before the entry is inserted, so the size follows the highest version
                // seen: sizes for 1.0, then 2.0, then 1.5 leave the 2.0 size.
                if ( versions.Keys.All( v => v <= Version.Parse( version ) ) )
                {
                    swClickSize = newFileSize;
                }
                // A repeated version overwrites the earlier URL.
                versions[Version.Parse(version)] = httpURL;
            }

            // Pick the latest version
            if ( versions.Count > 0 )
            {
                // The ?? fallback applies only if Max yields null.
                Version latestVersion = versions.Max( x => x.Key ) ?? versions.Keys.First();
                this.url = new Uri( versions[latestVersion] );
                downloadedFileName = $"HPClick-Setup-{latestVersion}.exe";
            }

            // Download file
            isSuccess = Download(downloadPath + @"\" + downloadedFileName);

            return isSuccess;
        }

        private bool Download( string downloadPath )
        {
            bool isSuccess = false;

            if ( url != null )
            {
                // Set download path
                string fileDownloadPath = downloadPath;
                // DownloadFolderPath receives the full file path passed in, not only its folder.
                DownloadFolderPath = fileDownloadPath;

                // Delete file if exists
                if ( System.IO.File.Exists( fileDownloadPath ) )
                {
                    System.IO.File.Delete( fileDownloadPath );
                }

                // ConfigureWebServices handles its own errors and clears the fields, so a failed
                // connection shows up here as StartDownload returning false; exceptions other than
                // WebException raised during the copy reach the catch below.
                try
                {
                    // Set before connecting because StartDownload does nothing while this path is
                    // empty.
                    this.FileDownloadedPath = fileDownloadPath;

                    // Init webRequest and webResponse
                    this.ConfigureWebServices();

                    // Start download
                    isSuccess = this.StartDownload();

                    // Clean
                    this.ResetConfiguration();
                }
                catch ( Exception ex )
                {
                    // Replaces whatever status the inner steps had set.
                    this.CurrentStatus = "Download progress fails: " + ex.Message;
                    this.ResetConfiguration();
                }
            }
            else
            {
                throw new ArgumentNullException( "url" );
            }

            return isSuccess;
        }

        private bool StartDownload()
        {
            bool fSuccess = false;

            // After a failed ConfigureWebServices both web fields are null, so the method returns
            // false without creating the file.
            if ( webRequest != null && webResponse != null && url != null && !string.IsNullOrEmpty( this.FileDownloadedPath ) )
            {
                this.CurrentStatus = "Downloading file.";
                try
                {
                    // Download
                    using ( System.IO.Stream strResponse = webResponse.GetResponseStream() )
                    {
                        using ( System.IO.Stream localStream = System.IO.File.Create( this.FileDownloadedPath ) )
                        {
                            byte[] bytesBuffer = new byte[10240]; // 10kB buffer
                            // The loop ends at end of stream, or once ResetConfiguration has
                            // cleared the web fields, because IsInProgress is rechecked before
                            // every read.
                            int bytesRead = 0;

                            // Write downloaded data to local file
                            while ( this.IsInProgress && (bytesRead = strResponse.Read( bytesBuffer, 0, bytesBuffer.Length )) > 0 )
                            {
                                localStream.Write( bytesBuffer, 0, bytesRead );
                                this.CurrentSizeDownloaded = Math.Round( localStream.Position / 1024.0 / 1024.0, 2 );
                                if ( swClickSize > 0 )
                                {
                                    // Both sides are in megabytes: with swClickSize 52,428,800
                                    // bytes (50 MB) and 25 MB written, 25 × 100 / 50 gives 50
                                    // percent.
                                    mainWindowViewModel.CurrentPercentageDownloaded = Convert.ToInt32( (this.CurrentSizeDownloaded * 100) / (swClickSize / 1024.0 / 1024.0) );
                                }
                                // Each chunk is flushed to the file before the next read.
                                localStream.Flush();
                            }

                            localStream.Close();
                        }
                    }
                    // Success here means the stream copy finished without a WebException.
                    fSuccess = true;
                    this.CurrentStatus = "Download complete.";
                }
                catch ( WebException wex )
                {
                    this.CurrentStatus = "Download failed. " + wex.Status.ToString() + " (" + wex.Message + ").";
                    // -1 marks failure for readers of CurrentSizeDownloaded.
                    this.CurrentSizeDownloaded = -1;
                    this.ResetConfiguration();
                }
            }

            return fSuccess;
        }

        private string GetValueFromMatch( Match m, string key )
        {
            // Group 1 holds one capture per key of this object, at the same position as that key's
            // value in group 2.
            var caps = m.Groups[1].Captures.OfType<Capture>();
            var valueCapture = caps.FirstOrDefault( c => c.Value == key );
            // A missing key gives an index of -1, and the Captures lookup then throws.
            int Index = Array.IndexOf( caps.ToArray(), valueCapture );
            string value = m.Groups[2].Captures[Index].Value;
            // Strips every quote, so a captured "2.1.0" becomes 2.1.0.
            return value.Replace( "\"", "" );
        }

        private string GetStringFromUTF8ByteArray( byte[] byteArray )
        {
            return Encoding.UTF8.GetString( byteArray );
        }

        private void ResetConfiguration()
        {
            // Nulling both fields makes IsInProgress false, and a second call does nothing.
            if ( webRequest != null )
            {
                webRequest.Abort();
                webRequest = null;
            }

            if ( webResponse != null )
            {
                webResponse.Close();
                webResponse = null;
            }
        }

        protected void ConfigureWebServices()
        {
            try
            {
                // Any failure here is caught, and both fields are left null.
                webRequest = WebRequest.Create( url );
                webResponse = webRequest.GetResponse();
            }
            catch ( Exception ex )
            {
                this.CurrentStatus = "Connection failure. " + ex.Message + ".";
                this.CurrentSizeDownloaded = -1;
                this.ResetConfiguration();
            }
        }

        public string GetDownloadedFileName()
        {
            // Null until DownloadLatestClick finds a matching version.
            return downloadedFileName;
        }
    }
}
