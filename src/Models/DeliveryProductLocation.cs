/*
 * sqlite-net row linking a location, by LocationID as primary key, to one product's ID, name and
 * abbreviation.
 */
namespace ZalvoLio.Models
{
    public class DeliveryProductLocation
    {
        [SQLite.PrimaryKey]
        public string LocationID { get; set; }
        public string ProductName { get; set; }
        public string ProductAbbv { get; set; }
        public string ProductID { get; set; }
    }
}
