/*
 * sqlite-net row keyed by ConfigurationID. It holds the sync endpoint, route, device and login
 * details plus sync bookkeeping, and keeps RouteManager and CarrierRoute as booleans where several
 * sibling models use strings.
 */
using SQLite;

namespace ZalvoLio.Models
{
    public class Configuration
    {
        [PrimaryKey]
        public int ConfigurationID { get; set; }
        public int CorporateID { get; set; }
        public string EndPoint { get; set; }
        public string RouteName { get; set; }
        public bool RouteManager { get; set; }
        public string DeviceID { get; set; }
        public string DeleteLocation { get; set; }
        public string DeleteProduct { get; set; }
        public string UpdateDate { get; set; }
        public bool CarrierRoute { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SysTime { get; set; }
        public string SyncFlag { get; set; }
    }
}
