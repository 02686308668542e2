/*
 * Plain data holder for a user account that pairs flat ID and text fields with nested District and
 * Route objects. Unlike the table-mapped models beside it, it has no SQLite key attribute.
 */
namespace ZalvoLio.Models
{
    public class Account
    {
        public District DistrictName { get; set; }
        public Route Route { get; set; }
        public string RouteName { get; set; }

        public int AccountId { get; set; }
        public int CorporateID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string DistrictID { get; set; }
        public string RouteID { get; set; }
        public string RouteManager { get; set; }
        public string Active { get; set; }
        public string AddedOn { get; set; }
        public int CarrierID { get; set; }
    }
}
