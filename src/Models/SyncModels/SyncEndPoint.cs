/*
 * A stored sync endpoint row keyed by the integer EndPointId, holding its credentials, group and
 * company. Active is kept as a string, not a bool.
 */
using SQLite;

namespace ZalvoLio.Models.SyncModels
{
    public class SyncEndPoint
    {
        [PrimaryKey]
        public int EndPointId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string GroupID { get; set; }
        public string EndPoint { get; set; }
        public string Active { get; set; }
        public int CompanyId { get; set; }
    }
}
