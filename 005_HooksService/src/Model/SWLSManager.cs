/*
 * Fetches a software index over HTTP and extracts the download links for one named piece of
 * software, keyed by version. GetSWLSIndexString makes a blocking GET built from the fixed base,
 * client and model fields and decodes the body as UTF-8. GetTargetSoftwareVersions scans that text
 * with IJsonHelper and maps each matching entry's Version to its HttpURL.
 */
namespace HooksService.Model
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Text;
    using System.Text.RegularExpressions;

    using Interfaces;
    using Wrappers.Interfaces;

    public class SWLSManager : ISWLSManager
    {
        private readonly IJsonHelper jsonHelper;
        private readonly IHttpGet httpWrapper;
        /// <summary>
        /// These fixed parts are combined into the request URL in GetSWLSIndexString.
        /// </summary>
        private readonly string swlsBase = @"https://swls.example/ediags/solutions/software/v4";
        private readonly string model = @"IXVEVO DesignJet T850";
        private readonly string client = @"LFP-INST";

        public SWLSManager(IHttpGet getWrapper, IJsonHelper jsonHelper)
        {
            this.httpWrapper = getWrapper;
            this.jsonHelper = jsonHelper;
        }

        public string GetSWLSIndexString()
        {
            string url = swlsBase + "?Client=" + client + "&modelname=" + model;
            // The request runs on a thread-pool task and the caller blocks on Result. Failures,
            // such as a non-success status, therefore surface wrapped in AggregateException.
            var task = Task.Run(async () => {
                using (HttpClient httpClient = new HttpClient())
                {
                    return await this.httpWrapper.GetAsync(httpClient, url);
                }
            });
            byte[] response = task.Result;
            return GetStringFromUTF8ByteArray(response);
        }

        public Dictionary<Version, string> GetTargetSoftwareVersions(string index, string targetSoftware)
        {
            Dictionary<Version, string> ret = new Dictionary<Version, string>();

            MatchCollection collection = this.jsonHelper.GetJsonMatchCollection(index);

            foreach (Match m in collection)
            {
                // Entries with a different or missing Identifier are skipped; the comparison is
                // exact.
                if (jsonHelper.GetValueFromMatch(m, "Identifier") != targetSoftware)
                {
                    continue;
                }

                string version = jsonHelper.GetValueFromMatch(m, "Version");
                string httpURL = jsonHelper.GetValueFromMatch(m, "HttpURL");

                // A repeated version keeps the last URL seen. A missing or malformed Version makes
                // Version.Parse throw out of this method.
                ret[Version.Parse(version)] = httpURL;
            }

            return ret;
        }


        private string GetStringFromUTF8ByteArray(byte[] byteArray)
        {
            return Encoding.UTF8.GetString(byteArray);
        }
    }
}
