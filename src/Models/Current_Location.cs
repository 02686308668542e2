/*
 * sqlite-net row keyed by CurrentLocationID that pairs one LocationID with a delivery date string.
 */
using SQLite;

namespace ZalvoLio.Models
{
    public class Current_Location
    {
        [PrimaryKey]
        public int CurrentLocationID { get; set; }
        public string LocationID { get; set; }
        public string DeliveryDate { get; set; }
    }
}
