/*
 * sqlite-net row for a delivery location as exchanged with the sync service. LocationRepository
 * deserializes lists of it from service JSON, saves them locally and posts pending ones back.
 * Address, coordinates, notes and the VIP and do-not-deliver flags are stored raw, without the
 * display decoration that DeliveryLocation adds.
 */
using SQLite;

namespace ZalvoLio.Models
{
    public class Location
    {
        [PrimaryKey]
        public string LocationID { get; set; }
        public int CorporateID { get; set; }
        public string CorporateLocationID { get; set; }
        public string RouteID { get; set; }
        public string HierarchyID { get; set; }
        public string TypeID { get; set; }
        public string Active { get; set; }
        public string LocationName { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string Street3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public int S1 { get; set; }
        public int S2 { get; set; }
        public int S3 { get; set; }
        /// <summary>
        /// Coordinates are kept as text. OptimizeRoutes fills them from decimal values with
        /// ToString, so their format follows the current culture.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string ExtraInfo { get; set; }
        public string Comment { get; set; }
        private string _updatedate { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
        private string _syncDate { get; set; }
        public string SyncDate { get; set; }
        public string Directions { get; set; }
        public bool VIP { get; set; }
        public bool DoNotDeliver { get; set; }
        public string Instructions { get; set; }
        public string AddressGeocodeType { get; set; }
        public bool IsSingleCopy { get; set; }
        public bool IsTmc { get; set; }
    }
}
