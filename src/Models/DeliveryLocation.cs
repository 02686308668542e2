/*
 * Bindable view of a delivery stop that decorates stored address and note fields for display.
 * Street1, Directions, DirectionCaption, TMC and GoeLocation are rebuilt from other properties on
 * each read, and their setters either feed a private value or do nothing. Only DistanceFrom,
 * AlreadyAlerted and SingleCopyDeliveries raise change notifications through Prism's SetProperty,
 * so bindings to the computed strings do not refresh on their own when VIP, DoNotDeliver or
 * Instructions change.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Models
{
    public class DeliveryLocation : Prism.Mvvm.BindableBase
    {
        double _distanceFrom = 0;
        [SQLite.PrimaryKey]
        public string LocationID { get; set; }
        public string RouteID { get; set; }
        public string HierarchyID { get; set; }
        public string TypeID { get; set; }
        public string Active { get; set; }
        public string LocationName { get; set; }
        private string _street1 { get; set; }
        public string Street1 {
            // Any Instructions add a leading "* ", and VIP wins over DoNotDeliver. Example: with
            // _street1 "12 Main St", Street2 "Apt 4", Instructions set and both flags true, the
            // result is "* VIP 12 Main St Apt 4". With no Instructions and only DND set, it is
            // "DND 12 Main St Apt 4". A null Street2 leaves a trailing space.
            get
            {
                if (!string.IsNullOrEmpty(Instructions))
                {
                    if (VIP)
                    {
                        return string.Format("* VIP {0}", _street1 + " " + Street2);
                    }
                    if (DoNotDeliver)
                    {
                        return string.Format("* DND {0}", _street1 + " " + Street2);
                    }
                    return string.Format("* {0}", _street1 + " " + Street2);
                }
                if (VIP)
                {
                    return string.Format("VIP {0}", _street1 + " " + Street2);
                }
                if(DoNotDeliver)
                {
                    return string.Format("DND {0}", _street1 + " " + Street2);
                }
                return _street1 + " " + Street2;
            }
            set { _street1 = value; }
        } 
        public string Street2 { get; set; }
        public string Street3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public int S1 { get; set; }
        public int S2 { get; set; }
        public int S3 { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }

        public string GoeLocation {
            // Joins seven values with commas using the decorated Street1, so VIP or DND prefixes,
            // and any commas inside fields, become part of the string. Assigned values are
            // ignored.
            get { return string.Format("{0},{1},{2},{3},{4},{5},{6}", Latitude, Longitude, Street1 ,City, State ,Zip , LocationID); }
            set { }
        }
        public string ExtraInfo { get; set; }
        public string Comment { get; set; }


        public string UpdateDate { get; set; }
        public string Systime { get; set; }
        public string SyncFlag { get; set; }
        public DateTime SyncDate { get; set; }
        private string _directions { get; set; }
        public string Directions {
            get
            {
                if (!string.IsNullOrEmpty(Instructions))
                {
                    // When Instructions are present, both texts are shown under headings:
                    // "Instructions:", the instructions, a blank line, "Directions:", then the
                    // stored directions. Otherwise only the stored directions are returned.
                    return string.Format("Instructions:" + Environment.NewLine + "{0}" + Environment.NewLine + Environment.NewLine + "Directions:" + Environment.NewLine + "{1}", Instructions, _directions);

                }
                return _directions;
            }
            set { _directions = value; }
        }
        public bool VIP { get; set; }
        public bool DoNotDeliver { get; set; }
        public bool IsSingleCopy { get; set; }
        public bool IsTmc { get; set; }
        private string _tmc { get; set; }
        /// <summary>
        /// Reads as three booleans in the order VIP, DoNotDeliver, AlreadyAlerted, for example
        /// "True,False,False". The assigned value goes to _tmc, which the getter never reads.
        /// </summary>
        public string TMC { get { return VIP.ToString() + "," + DoNotDeliver.ToString() + "," + AlreadyAlerted.ToString(); } set { _tmc = value; } }
        public string Instructions { get; set; }
        public string PublicationsAbv { get; set; }
        public string Publications { get; set; }
        public List<string> PublicationIds { get; set; }
        private string _directionCaption;
        public string DirectionCaption {
            // IsSingleCopy takes precedence, so a single-copy stop with Instructions still shows
            // "Notes". The assigned value is stored but never read.
            get {
                if (IsSingleCopy)
                {
                    return "Notes";
                }
                if (!string.IsNullOrEmpty(Instructions))
                {
                    return "Inst.";
                }
                return "Directions";
            }
            set {_directionCaption = value; }
        }
        public double DistanceFrom
        {
            get { return _distanceFrom; }
            set { SetProperty(ref _distanceFrom, value); }
        }
        private bool _alreadyAlerted = false;
        public bool AlreadyAlerted {
            get { return _alreadyAlerted; }
            set { SetProperty(ref _alreadyAlerted, value); } }

        private List<SingleCopyDelivery> singleCopyDelivery;
        public List<SingleCopyDelivery> SingleCopyDeliveries {
            get => singleCopyDelivery;
            set => SetProperty(ref singleCopyDelivery, value);
        }
    }
}
