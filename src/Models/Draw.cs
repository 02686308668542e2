/*
 * Quantity record for one route, product and edition on a delivery date and paper date, counting
 * DrawIn, Adjust, Held and ReturnsOut. It marks no primary key, and its SyncDate is a plain stored
 * string.
 */
using SQLite;

namespace ZalvoLio.Models
{
    public class Draw
    {
        public string DrawID { get; set; }
        public string RouteID { get; set; }
        public string ProductID { get; set; }
        public int EditionID { get; set; }
        public string DeliveryDate { get; set; }
        public string PaperDate { get; set; }
        public int DrawIn { get; set; }
        public int Adjust { get; set; }
        public int Held { get; set; }
        public int ReturnsOut { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
        public string SyncDate { get; set; }
    }
}
