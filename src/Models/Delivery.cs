/*
 * sqlite-net row for one product delivery at a location, keyed by the string DeliveryID. It
 * records quantities in and out, signatures, price, invoice number and GPS readings, most of them
 * as text.
 */
using SQLite;
using System;

namespace ZalvoLio.Models
{
    public class Delivery
    {
        [PrimaryKey]
        public string DeliveryID { get; set; }
        public int CorporateID { get; set; }
        public string ProductID { get; set; }
        public string LocationID { get; set; }
        public int EditionID { get; set; }
        public string DeliveryDate { get; set; }
        public string PaperDate { get; set; }
        public int QuantityIn { get; set; }
        public double PubPrice { get; set; }
        public string SignIn { get; set; }
        public int QuantityOut { get; set; }
        public string SignOut { get; set; }
        public string UpdateDateIn { get; set; }
        public string UpdateDateOut { get; set; }
        public string InvoiceNumber { get; set; }
        public string Active { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
        /// <summary>
        /// Computed on every read as the current UTC date in the culture's long date form, with no
        /// time of day. Any assigned value, including one loaded back from storage, is dropped.
        /// </summary>
        public string SyncDate { get { return DateTime.UtcNow.ToLongDateString(); } set { } }

        public string GeoLatitude { get; set; }
        public string GeoLongitude { get; set; }
        public string GeoAccuracy { get; set; }

        public bool GPSDateUpdated { get; set; }


    }
}
