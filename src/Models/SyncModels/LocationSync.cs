/*
 * Pairs a Login with a list of Location records for a sync exchange.
 */
using System.Collections.Generic;

namespace ZalvoLio.Models.SyncModels
{
    public class LocationSync
    {
        public Login Login { get; set; }
        public List<Location> Locations { get; set; }
    }
}
