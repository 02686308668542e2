/*
 * Plain data classes for routes, route-location-product links, vacations, device versions and a
 * few helpers. Classes with a [PrimaryKey] attribute are shaped as sqlite-net table rows, and
 * dates and sync markers are held as strings.
 */
using System;
using SQLite;

namespace ZalvoLio.Models
{
    /// <summary>
    /// Keyed by the string RouteID. Flags such as UseSequence, TMCRoute and SpecialInstructionsOnly
    /// are stored per route.
    /// </summary>
    public class Route
    {
        [PrimaryKey]
        public string RouteID { get; set; }
        public int CorporateID { get; set; }
        public string CorporateRouteID { get; set; }
        public string DistrictID { get; set; }
        public string RouteName { get; set; }
        public string Comment { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
        public string DistributionCenterId { get; set; }
        public int CarrierID { get; set; }
        public bool TMCRoute { get; set; }
        public bool UseSequence { get; set; }
        public bool IsSelected { get; set; }
        public string DeviceId { get; set; }
        public bool SpecialInstructionsOnly { get; set; }
    }

    /// <summary>
    /// Links a route, a location and a product for one company under an integer key.
    /// DeliveryDayPattern is stored as text.
    /// </summary>
    public class RouteLocationProduct
    {
        [PrimaryKey]
        public int RouteLocationProductID { get; set; }
        public int CorporateID { get; set; }
        public string RouteID { get; set; }
        public string CorporateLocationID { get; set; }
        public string ProductID { get; set; }
        public string DeliveryDayPattern { get; set; }
        public bool Active { get; set; }
        public string UpdateDate { get; set; }
    }

    /// <summary>
    /// Has no key attribute. It groups one product's draw with last week's delivery and this week's
    /// in and out deliveries, keeping this week's deliveries both as an ID and as the loaded
    /// object.
    /// </summary>
    public class SingleCopyDelivery
    {
        public string ProductName { get; set; }
        public string ProductId { get; set; }
        public Delivery LastWeekDelivery { get; set; }
        public string ThisWeekDeliveryInId { get; set; }
        public Delivery ThisWeekDeliveryIn { get; set; }
        public string ThisWeekDeliveryOutId { get; set; }
        public Delivery ThisWeekDeliveryOut { get; set; }
        public int Draw { get; set; }
    }

    public class TableName
    {
        public TableName()
        {
        }

        public string name { get; set; }
    }

    /// <summary>
    /// The integer key is assigned by SQLite on insert through AutoIncrement.
    /// </summary>
    public class TodoItem
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public bool Done { get; set; }
    }

    /// <summary>
    /// One vacation day for a location, keyed by VacationID. VacationDate is a string like the
    /// other dates.
    /// </summary>
    public class Vacation
    {
        [PrimaryKey]
        public string VacationID { get; set; }
        public string CorporateLocationID { get; set; }
        public int CorporateID { get; set; }
        public string LocationID { get; set; }
        public string VacationDate { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
        public string SyncDate { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// The record Sync.GetVersionInfo fills and posts to report the device, app version, push ID,
    /// route and LocationInUse.
    /// </summary>
    public class Version
    {
        [PrimaryKey]
        public string VersionID { get; set; }
        public string RouteID { get; set; }
        public string VersionName { get; set; }
        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
        public string DevicePlatform { get; set; }
        public string DeviceUUID { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceVersion { get; set; }
        public string PushID { get; set; }
        public string DeviceID { get; set; }
        public bool LocationInUse { get; set; }
    }
}
