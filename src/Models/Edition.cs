/*
 * sqlite-net row for a product edition keyed by EditionID. It has one boolean per weekday from
 * defMon to defSunday, plus defEarlySun, defResidual, defDoubleDeal and defDoubleDealResidual
 * flags and the usual update, system time and sync flag strings.
 */
using SQLite;

namespace ZalvoLio.Models
{
    public class Edition
    {
        [PrimaryKey]
        public string EditionID { get; set; }
        public int CorporateID { get; set; }
        public string ProductID { get; set; }
        public bool defMon { get; set; }
        public bool defTues { get; set; }
        public bool defWed { get; set; }
        public bool defThurs { get; set; }
        public bool defFri { get; set; }
        public bool defSat { get; set; }
        public bool defSunday { get; set; }
        public bool defEarlySun { get; set; }
        public bool defResidual { get; set; }
        public bool defDoubleDeal { get; set; }
        public bool defDoubleDealResidual { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
    }
}
