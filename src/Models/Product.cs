/*
 * sqlite-net row for a product keyed by ProductID, scoped to a company and district, with name,
 * abbreviation, active flag, an S1 number and sync fields. ProductRepository saves each fetched
 * one.
 */
using SQLite;

namespace ZalvoLio.Models
{
    public class Product
    {
        [PrimaryKey]
        public string ProductID { get; set; }
        public int CorporateID { get; set; }
        public string DistrictID { get; set; }
        public string ProductName { get; set; }
        public string ProductAbbv { get; set; }
        public string Active { get; set; }
        public int S1 { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
    }
}
