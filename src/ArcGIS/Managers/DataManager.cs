/*
 * Downloads each offline data item that a map page lists, from the portal's sharing REST path into
 * a fixed OfflineData folder, and skips items whose file already exists. Each file is written
 * under a ".part" name and renamed only once the copy finishes. An interrupted download therefore
 * never leaves a file that the existence check would take as complete. Readers use GetDataFolder
 * to find the stored file later.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ZalvoLio.ArcGIS.Models;
using ZalvoLio.Helpers;

namespace ZalvoLio.ArcGIS.Managers
{
    /// <summary>
    /// Downloads a map page's offline data items from the offline map portal (the "OfflineMapPortal"
    /// preference) into the data folder. Items already on the phone are not fetched again.
    /// </summary>
    public static class DataManager
    {
        /// <summary>
        /// One client is shared by all downloads, so connections are reused.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public static Task EnsureSampleDataPresent(SampleInfo sample, CancellationToken token)
        {
            return EnsureSampleDataPresentURI(sample, token);
        }

        public static async Task EnsureSampleDataPresentURI(SampleInfo sample, CancellationToken token)
        {
            // Items are fetched one at a time; a failed item throws, and the items after it are
            // not tried.
            foreach (string item in sample.OfflineDataItems)
            {
                string path = GetDataFolder(item);
                if (File.Exists(path))
                {
                    continue;
                }
                Uri address = new Uri(new Uri(GetPortal()), "sharing/rest/content/items/" + item + "/data");
                // ResponseHeadersRead lets the body stream to disk instead of being buffered in
                // memory first.
                using (HttpResponseMessage response = await client.GetAsync(address, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    response.EnsureSuccessStatusCode();
                    string partial = path + ".part";
                    using (Stream source = await response.Content.ReadAsStreamAsync())
                    using (FileStream target = File.Create(partial))
                    {
                        await source.CopyToAsync(target, 81920, token);
                    }
                    File.Move(partial, path);
                }
            }
        }

        /// <summary>
        /// Where an offline data item is kept on the phone.
        /// </summary>
        public static string GetDataFolder(string item)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "OfflineData");
            // CreateDirectory does nothing when the folder exists, so it can run on every lookup.
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, item);
        }

        private static string GetPortal()
        {
            string portal = Settings.GetPreference("OfflineMapPortal");
            // The trailing slash is trimmed and then added back, so "x/" and "x" both become "x/".
            return (portal == "!!!xxx!!!" ? "https://www.arcgis.com" : portal).TrimEnd('/') + "/";
        }
    }
}
