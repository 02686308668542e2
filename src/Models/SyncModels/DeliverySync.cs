/*
 * Pairs a Login with a list of Delivery records for a sync exchange.
 */
using System.Collections.Generic;

namespace ZalvoLio.Models.SyncModels
{
    public class DeliverySync
    {
        public Login Login { get; set; }
        public List<Delivery> Deliveries { get; set; }
    }
}
