using System.Collections.Generic;

namespace ZalvoLio.ArcGIS.Models
{
    /// <summary>
    /// A map page of the app (FormalName is its page name) and the offline data items it needs.
    /// </summary>
    public class SampleInfo
    {
        public string FormalName { get; set; }

        public string SampleName { get; set; }

        public IEnumerable<string> OfflineDataItems { get; set; }
    }
}
