/*
 * Picks the row template for a DeliveryLocation. Single-copy locations are split by how many
 * publication IDs they carry, then TMC locations are matched, and every other location falls back
 * to the home-delivery template. The four template properties must be assigned before the selector
 * is used.
 */
using System;
using ZalvoLio.Models;
using Xamarin.Forms;

namespace ZalvoLio.Helpers
{
    public class DeliveryTemplateSelector: DataTemplateSelector
    {
        public DataTemplate SingleCopySinglePubTemplate { get; set; }

        public DataTemplate SingleCopyMultiPubTemplate { get; set; }

        public DataTemplate HomeDeliveryTemplate { get; set; }

        public DataTemplate TmcDeliveryTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var tempDeliveryLocation = item as DeliveryLocation;
            // Single-copy is tested before TMC, so a location flagged both ways gets a single-copy
            // template. Zero or one publication ID counts as single-pub.
            if (tempDeliveryLocation.IsSingleCopy == true && tempDeliveryLocation.PublicationIds.Count <= 1)
            {
                return SingleCopySinglePubTemplate;
            }

            if (tempDeliveryLocation.IsSingleCopy == true && tempDeliveryLocation.PublicationIds.Count > 1)
            {
                return SingleCopyMultiPubTemplate;
            }

            if (tempDeliveryLocation.IsTmc)
            {
                return TmcDeliveryTemplate;
            }

            return HomeDeliveryTemplate;
        }
    }
}
