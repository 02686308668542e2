/*
 * sqlite-net row for a district keyed by the string DistrictID. It carries the company and carrier
 * numbers, the paper, region, department and zone IDs, and the name, comment and sync fields.
 */
using SQLite;

namespace ZalvoLio.Models
{
    public class District
    {
        [PrimaryKey]
        public string DistrictID { get; set; }
        public int CorporateID { get; set; }
        public int CarrierID { get; set; }
        public string PaperID { get; set; }
        public string RegionID { get; set; }
        public string DepartmentID { get; set; }
        public string ZoneID { get; set; }
        public string DistrictName { get; set; }
        public string Comment { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }

    }
}
