/*
 * sqlite-net row of per-company device settings keyed by DeviceConfigurationID. Options such as
 * DeleteProducts, EditDraw, LockDelivery and SwitchRoute are held as strings, while IsSingleCopy
 * and IsTmc are booleans; a printer name and sync fields complete it.
 */
using SQLite;

namespace ZalvoLio.Models
{
    public class DeviceConfiguration
    {
        [PrimaryKey]
        public int DeviceConfigurationID { get; set; }
        public int CorporateID { get; set; }
        public string DeleteProducts { get; set; }
        public string DeleteLocations { get; set; }
        public string EditDraw { get; set; }
        public string LockDelivery { get; set; }
        public string EditLocation { get; set; }
        public string InvoiceActive { get; set; }
        public string InvoicePeriod { get; set; }
        public string SwitchRoute { get; set; }
        public string PrinterName { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
        public bool IsSingleCopy { get; set; }
        public bool IsTmc { get; set; }



    }
}
