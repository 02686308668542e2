/*
 * sqlite-net row keyed by HandheldConfigurationID that holds the DeleteProducts and
 * DeleteLocations settings as strings, plus update, system time and sync flag values.
 */
using SQLite;

namespace ZalvoLio.Models
{
    public class xMobileConfiguration
    {
        [PrimaryKey]
        public int HandheldConfigurationID { get; set; }
        public string DeleteProducts { get; set; }
        public string DeleteLocations { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
    }
}
