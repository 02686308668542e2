/*
 * Wraps one SQLite connection holding route, location, product, edition, vacation and delivery
 * rows, and answers which stops are still to be served for the current edition. Most reads build
 * SQL that joins Location with RouteLocationProduct or ProductLocation, left-joins Delivery for
 * the edition in App.EditionID and the date in App.EditionInDate, and drops locations with an
 * active vacation that day. Writes go through Save methods that either insert directly during an
 * initial load or count rows by key and then update or insert. Delivery rows are keyed by a string
 * built from date, company, product, edition and location. Each is stamped with an optional GPS
 * fix and given SyncFlag '1' so the push queries pick it up.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ZalvoLio.Models;
using Xamarin.Forms;
using ZalvoLio.Helpers;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Microsoft.AppCenter.Crashes;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ZalvoLio.Data
{
    /// <summary>
    /// Every member works through the single connection below. Many helpers block on Wait or
    /// Result, so the synchronous ones return only after their database work has finished.
    /// </summary>
    public class RouteDatabase
    {
        /// <summary>
        /// Public and shared by every method here. It is assigned only in the constructor.
        /// </summary>
        public readonly SQLiteAsyncConnection database;

        public RouteDatabase(string dbPath)
        {
            // sqlite-net opens the file at dbPath and, with its default flags, creates it when it
            // is missing.
            database = new SQLiteAsyncConnection(dbPath);
            // Runs synchronously, so the constructor returns only after table creation has
            // finished or failed.
            CreateTables();
        }

        /// <summary>
        /// Each CreateTableAsync creates the table for a model class, or adds missing columns to an
        /// existing one. Calling Wait after each makes them run one at a time in this order.
        /// </summary>
        public void CreateTables()
        {
            // One try covers all twelve calls. If one fails, the error is logged and the tables
            // after it in this list are not created.
            try
            {
                database.CreateTableAsync<Configuration>().Wait();
                database.CreateTableAsync<Current_Location>().Wait();
                database.CreateTableAsync<Delivery>().Wait();
                database.CreateTableAsync<District>().Wait();
                database.CreateTableAsync<DeviceConfiguration>().Wait();
                database.CreateTableAsync<Models.Route>().Wait();
                database.CreateTableAsync<Models.Location>().Wait();
                database.CreateTableAsync<Product>().Wait();
                database.CreateTableAsync<Vacation>().Wait();
                database.CreateTableAsync<Models.Version>().Wait();
                database.CreateTableAsync<RouteLocationProduct>().Wait();
                database.CreateTableAsync<Edition>().Wait();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Drops the same twelve tables that CreateTables creates. With no try block, a failure
        /// surfaces from Wait as an AggregateException and the remaining drops are skipped;
        /// otherwise it returns true.
        /// </summary>
        public bool DeleteTables()
        {
            database.DropTableAsync<Configuration>().Wait();
            database.DropTableAsync<Current_Location>().Wait();
            database.DropTableAsync<Delivery>().Wait();
            database.DropTableAsync<District>().Wait();
            database.DropTableAsync<Models.Route>().Wait();
            database.DropTableAsync<Models.Location>().Wait();
            database.DropTableAsync<DeviceConfiguration>().Wait();
            database.DropTableAsync<Product>().Wait();
            database.DropTableAsync<Vacation>().Wait();
            database.DropTableAsync<Models.Version>().Wait();
            database.DropTableAsync<RouteLocationProduct>().Wait();
            database.DropTableAsync<Edition>().Wait();
            return true;
        }

        /// <summary>
        /// Keeps Delivery rows dated today or tomorrow, compared as yyyyMMdd strings, and any row
        /// with SyncFlag '1', which GetDeliveryForPush still selects. Deletes everything else and
        /// returns the number of rows removed. A row whose DeliveryDate or SyncFlag is NULL makes
        /// the SQL condition NULL, so it is kept too.
        /// </summary>
        public async Task<int> DeleteDeliveryNotUsedAsync()
        {
            // DateTime.Today is the device's local date, so "today" follows the phone's clock and
            // time zone.
            DateTime currentDateIn = DateTime.Today;
            string editionInDate = currentDateIn.ToString("yyyyMMdd");
            currentDateIn = DateTime.Today.AddDays(1);
            string nextEditionInDate = currentDateIn.ToString("yyyyMMdd");
            return await database.ExecuteAsync("Delete from Delivery where DeliveryDate not in (?, ?) and SyncFlag <> '1'", editionInDate, nextEditionInDate).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists stops not yet delivered for the current edition across all routes. It reads
        /// ProductLocation.DeliveryDays instead of RouteLocationProduct.
        /// </summary>
        public Task<List<Location>> GetDeliveryLocationsAsync()
        {
            // SQLite substr counts from 1, so EditionID 0 reads the first character of the pattern
            // and EditionID 3 reads the fourth.
            int daysPosition = App.EditionID + 1;
            // A location qualifies when it meets three conditions. Some active product has a
            // character other than '_' at that position. It has no Delivery row for the edition,
            // or only one with Active '0'. It has no active Vacation row for the date. The
            // Delivery join matches on edition only, not date. The returned Active column comes
            // from Delivery, so it is null when no row matched.
            string query = "SELECT Distinct L.[LocationID], L.[Directions], [RouteID], [HierarchyID], [TypeID], D.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join ProductLocation PLE on PLE.LocationID = L.LocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + "  Where substr(PLE.DeliveryDays, " + daysPosition + ", 1) <> '_' and PLE.Active = 1 and L.Active = '1' and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.LocationID not in (Select LocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?)  Order By RouteID, S1";

            // The only placeholder is the vacation date.
            return database.QueryAsync<Location>(query, App.EditionInDate);
        }

        /// <summary>
        /// Chooses one of four queries. One choice is route-limited versus every route (when
        /// App.IsCarrierRoute is the string "true"). The other is day-pattern filtered versus, with
        /// specialInstructionsOnly, limited to VIP or DoNotDeliver locations. All four return
        /// active, undelivered, non-vacationing locations ordered by S1.
        /// </summary>
        public Task<List<Location>> GetDeliveryLocationsByRouteIDAsync(string routeId, bool specialInstructionsOnly)
        {
            // Placeholders in order: delivery date for the join, route ID, vacation date. A
            // location counts as still to deliver when it has no Delivery row for this edition and
            // date, or only one whose Active is '0', as ResetDeliveryRecord leaves it. Distinct
            // collapses the repeated rows produced when a location has several matching products.
            string query = "SELECT Distinct L.LocationID, L.CorporateID, L.CorporateLocationID, L.RouteID, HierarchyID, TypeID, L.Active, LocationName, Street1, Street2, Street3, City, State, Zip, S1, S2, S3, Latitude, Longitude, ExtraInfo, Comment, L.UpdateDate, L.Systime, L.SyncFlag, L.SyncDate, Directions, VIP, DoNotDeliver, Instructions, AddressGeocodeType, IsSingleCopy, IsTmc FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + " and D.DeliveryDate = ? Where L.Active = '1' and substr(rlp.DeliveryDayPattern, " + (App.EditionID + 1).ToString() + ", 1) = '1'  and rlp.RouteID = ? and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) Order By S1";
            object[] args = new object[] { App.EditionInDate, routeId, App.EditionInDate };
            // The comparison is to the exact string "true", so any other value, including other
            // casing, keeps the route filter.
            if (App.IsCarrierRoute == "true")
            {
                // Same query without the rlp.RouteID condition. The route argument is removed as
                // well, which keeps the two remaining dates lined up with their placeholders.
                query = "SELECT Distinct L.LocationID, L.CorporateID, L.CorporateLocationID, L.RouteID, HierarchyID, TypeID, L.Active, LocationName, Street1, Street2, Street3, City, State, Zip, S1, S2, S3, Latitude, Longitude, ExtraInfo, Comment, L.UpdateDate, L.Systime, L.SyncFlag, L.SyncDate, Directions, VIP, DoNotDeliver, Instructions, AddressGeocodeType, IsSingleCopy, IsTmc FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + " and D.DeliveryDate = ? Where L.Active = '1' and substr(rlp.DeliveryDayPattern, " + (App.EditionID + 1).ToString() + ", 1) = '1' and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) Order By S1";
                args = new object[] { App.EditionInDate, App.EditionInDate };
            }
            // This branch replaces whichever query was chosen above. The day-pattern condition is
            // absent here, so flagged locations are returned whatever their delivery days.
            if (specialInstructionsOnly)
            {
                query = "SELECT Distinct L.LocationID, L.CorporateID, L.CorporateLocationID, L.RouteID, HierarchyID, TypeID, L.Active, LocationName, Street1, Street2, Street3, City, State, Zip, S1, S2, S3, Latitude, Longitude, ExtraInfo, Comment, L.UpdateDate, L.Systime, L.SyncFlag, L.SyncDate, Directions, VIP, DoNotDeliver, Instructions, AddressGeocodeType, IsSingleCopy, IsTmc FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + " and D.DeliveryDate = ? Where L.Active = '1' and rlp.RouteID = ? and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) and ([VIP] = 1 or [DoNotDeliver] = 1) Order By S1";
                args = new object[] { App.EditionInDate, routeId, App.EditionInDate };
                // Carrier-route form of the flagged query. It also drops the route argument.
                if (App.IsCarrierRoute == "true")
                {
                    query = "SELECT Distinct L.LocationID, L.CorporateID, L.CorporateLocationID, L.RouteID, HierarchyID, TypeID, L.Active, LocationName, Street1, Street2, Street3, City, State, Zip, S1, S2, S3, Latitude, Longitude, ExtraInfo, Comment, L.UpdateDate, L.Systime, L.SyncFlag, L.SyncDate, Directions, VIP, DoNotDeliver, Instructions, AddressGeocodeType, IsSingleCopy, IsTmc FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + " and D.DeliveryDate = ? Where L.Active = '1' and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) and ([VIP] = 1 or [DoNotDeliver] = 1) Order By S1";
                    args = new object[] { App.EditionInDate, App.EditionInDate };
                }
            }
            // The length of args must match the number of ? in the chosen query: three with a
            // route filter, two without.
            return database.QueryAsync<Location>(query, args);
        }

        /// <summary>
        /// Reads every Location row but decides from the first one alone; an empty table gives
        /// false. Without ORDER BY, the first row is whichever one SQLite returns first.
        /// </summary>
        public async Task<bool> IsSingleCopy()
        {
            List<Location> locationlist = await database.QueryAsync<Location>("SELECT * From Location");
            if (locationlist.Count > 0)
            {
                if (locationlist[0].IsSingleCopy)
                {
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Same filters as the route query, but for one LocationID. It has no day-pattern test and
        /// no carrier-route branch, so the arguments are always date, location ID, date.
        /// </summary>
        public Task<List<Location>> GetDeliveryLocationsByLocationIDAsync(string locationId, bool specialInstructionsOnly)
        {
            string query = "SELECT Distinct L.LocationID, L.CorporateID, L.CorporateLocationID, L.RouteID, HierarchyID, TypeID, L.Active, LocationName, Street1, Street2, Street3, City, State, Zip, S1, S2, S3, Latitude, Longitude, ExtraInfo, Comment, L.UpdateDate, L.Systime, L.SyncFlag, L.SyncDate, Directions, VIP, DoNotDeliver, Instructions, AddressGeocodeType, IsSingleCopy, IsTmc FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + " and D.DeliveryDate = ? Where L.Active = '1' and l.LocationID = ? and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) Order By S1";
            // Adds only the VIP or DoNotDeliver condition at the end. The placeholder order is
            // unchanged, so one argument list serves both queries.
            if (specialInstructionsOnly)
            {
                query = "SELECT Distinct L.LocationID, L.CorporateID, L.CorporateLocationID, L.RouteID, HierarchyID, TypeID, L.Active, LocationName, Street1, Street2, Street3, City, State, Zip, S1, S2, S3, Latitude, Longitude, ExtraInfo, Comment, L.UpdateDate, L.Systime, L.SyncFlag, L.SyncDate, Directions, VIP, DoNotDeliver, Instructions, AddressGeocodeType, IsSingleCopy, IsTmc FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + " and D.DeliveryDate = ? Where L.Active = '1' and l.LocationID = ? and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) and ([VIP] = 1 or [DoNotDeliver] = 1) Order By S1";
            }
            return database.QueryAsync<Location>(query, App.EditionInDate, locationId, App.EditionInDate);
        }

        /// <summary>
        /// Unlike GetDeliveryLocationsByRouteIDAsync, these queries do not exclude delivered stops.
        /// Every active, non-vacationing location on the route is returned. The Delivery row's
        /// Active value appears in the Active column, and it is null when no Delivery row exists
        /// for the edition and date. Branch selection and argument counts follow the same four-way
        /// pattern.
        /// </summary>
        public Task<List<Location>> GetTotalDeliveryLocationsByRouteIDAsync(string routeId, bool specialInstructionsOnly)
        {
            int daysPosition = App.EditionID + 1;
            // RouteID is read from RouteLocationProduct here, not from Location.
            string query = "SELECT Distinct L.[LocationID], L.[Directions], rlp.[RouteID], [HierarchyID], [TypeID], D.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID.ToString() + " and D.DeliveryDate = ? Where L.Active = '1' and substr(rlp.DeliveryDayPattern, " + daysPosition + ", 1) = '1'  and rlp.RouteID = ? and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) Order By S1";
            object[] args = new object[] { App.EditionInDate, routeId, App.EditionInDate };
            if (App.IsCarrierRoute == "true")
            {
                query = "SELECT Distinct L.[LocationID], L.[Directions], rlp.[RouteID], [HierarchyID], [TypeID], D.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID.ToString() + " and D.DeliveryDate = ? Where L.Active = '1' and substr(rlp.DeliveryDayPattern, " + daysPosition + ", 1) = '1' and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) Order By S1";
                args = new object[] { App.EditionInDate, App.EditionInDate };
            }
            // As in the undelivered route query, the flagged variant drops the day-pattern test.
            if (specialInstructionsOnly)
            {
                query = "SELECT Distinct L.[LocationID], L.[Directions], rlp.[RouteID], [HierarchyID], [TypeID], D.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID.ToString() + " and D.DeliveryDate = ? Where L.Active = '1' and rlp.RouteID = ? and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) and ([VIP] = 1 or [DoNotDeliver] = 1) Order By S1";
                args = new object[] { App.EditionInDate, routeId, App.EditionInDate };
                if (App.IsCarrierRoute == "true")
                {
                    query = "SELECT Distinct L.[LocationID], L.[Directions], rlp.[RouteID], [HierarchyID], [TypeID], D.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID.ToString() + " and D.DeliveryDate = ? Where L.Active = '1' and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) and ([VIP] = 1 or [DoNotDeliver] = 1) Order By S1";
                    args = new object[] { App.EditionInDate, App.EditionInDate };
                }
            }
            return database.QueryAsync<Location>(query, args);
        }

        /// <summary>
        /// Takes a comma-separated list of route IDs and builds one ? per ID. For example,
        /// "R1,R2,R3" yields "?,?,?" with args R1, R2, R3, followed by the vacation date.
        /// </summary>
        public Task<List<Location>> GetDeliveryLocationsByMergeRouteIDAsync(string mergeRouteIds)
        {
            string strRouteIds = string.Empty;
            List<object> args = new List<object>();
            // Split does not trim, so "R1, R2" passes " R2" with its leading space. An empty
            // string still yields one empty ID and one placeholder.
            string[] MergeRoutIdsArray = mergeRouteIds.Split(',');
            foreach (string routeId in MergeRoutIdsArray)
            {
                // args is empty only on the first pass, which decides whether a comma goes before
                // the next ?.
                if (args.Count == 0)
                {
                    strRouteIds = strRouteIds + "?";
                }
                else
                {
                    strRouteIds = strRouteIds + "," + "?";
                }
                args.Add(routeId);
            }
            int daysPosition = App.EditionID + 1;
            // Uses ProductLocation and Location.RouteID like GetDeliveryLocationsAsync, with the
            // IN list inserted. The Delivery join again matches on edition only.
            string query = "SELECT Distinct L.[LocationID], L.[Directions], [RouteID], [HierarchyID], [TypeID], D.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join ProductLocation PLE on PLE.LocationID = L.LocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + "  Where substr(PLE.DeliveryDays, " + daysPosition + ", 1) <> '_' and PLE.Active = 1 and L.Active = '1' and L.RouteID In (" + strRouteIds + ") and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.LocationID not in (Select LocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?)  Order By S1";
            // The vacation date is appended last because its ? follows the IN list in the SQL.
            args.Add(App.EditionInDate);

            return database.QueryAsync<Location>(query, args.ToArray());
        }

        /// <summary>
        /// Covers every route with no day-pattern filter. It returns all active locations with no
        /// active Delivery row for the current edition and date and no vacation that day. The flag
        /// narrows the result to VIP or DoNotDeliver locations.
        /// </summary>
        public Task<List<Location>> GetAllDeliveryLocationsLeftAsync(bool specialInstructionsOnly)
        {
            string query = "SELECT Distinct L.[LocationID], L.[Directions], rlp.[RouteID], [HierarchyID], [TypeID], D.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + " and D.DeliveryDate = ? Where L.Active = '1'  and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) Order By S1";
            if (specialInstructionsOnly)
            {
                query = "SELECT Distinct L.[LocationID], L.[Directions], rlp.[RouteID], [HierarchyID], [TypeID], D.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = " + App.EditionID + " and D.DeliveryDate = ? Where L.Active = '1'  and (D.DeliveryID is null or (d.DeliveryID Is Not Null and D.Active = '0')) and L.CorporateLocationID not in (Select CorporateLocationID from Vacation v Where v.Active = 1 and v.VacationDate = ?) and ([VIP] = 1 or [DoNotDeliver] = 1) Order By S1";
            }
            // Both queries take the same two arguments: the join date, then the vacation date.
            return database.QueryAsync<Location>(query, App.EditionInDate, App.EditionInDate);
        }

        /// <summary>
        /// The reverse of the undelivered queries: only locations with an active Delivery row for
        /// this edition and date, ordered by S1 descending. The carrier-route form drops the route
        /// filter and its argument.
        /// </summary>
        public Task<List<Location>> GetDeliveredLocationsByRouteIDAsync(string routeId)
        {
            // Active here is the Location's own column, unlike the undelivered queries, which
            // return Delivery's.
            string query = "SELECT Distinct L.[LocationID], L.[Directions], rlp.[RouteID], [HierarchyID], [TypeID], L.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = '" + App.EditionID + "' and D.DeliveryDate = ?  Where L.Active = '1' and rlp.RouteID = ? and (D.deliveryID is not null and D.Active = '1') Order By S1 desc";
            object[] args = new object[] { App.EditionInDate, routeId };
            if (App.IsCarrierRoute == "true")
            {
                query = "SELECT Distinct L.[LocationID], L.[Directions], rlp.[RouteID], [HierarchyID], [TypeID], L.[Active], [LocationName], [Street1], [Street2], [Street3], [City], [State], [Zip], [S1], [S2], [S3], [Latitude], [Longitude], [ExtraInfo], [Comment], [VIP], [DoNotDeliver], [Instructions] FROM [Location] L Inner Join RouteLocationProduct rlp on rlp.CorporateLocationID = l.CorporateLocationID Left Join Delivery D on D.LocationID = L.LocationID and D.EditionID = '" + App.EditionID + "' and D.DeliveryDate = ? Where L.Active = '1' and (D.deliveryID is not null and D.Active = '1') Order By S1 desc";
                args = new object[] { App.EditionInDate };
            }
            return database.QueryAsync<Location>(query, args);
        }

        /// <summary>
        /// Returns LocationID and ProductID pairs for Delivery rows on the route whose Active
        /// matches delivered ('1' for true, '0' for false), for the current edition and date. The
        /// route is matched on Location.RouteID, not on RouteLocationProduct.
        /// </summary>
        public Task<List<DeliveryProductLocation>> GetDeliveredForExclusion(string routeId, bool delivered)
        {
            string deliveredText = delivered == true ? "1" : "0";
            string query = "SELECT Distinct D.[LocationID], D.[ProductID] FROM [Location] L Inner Join Delivery D On D.LocationID = L.LocationID where L.RouteID = ? and D.EditionID = '" + App.EditionID + "' and D.Active = '" + deliveredText + "' and D.DeliveryDate = ? Order By D.LocationId";

            return database.QueryAsync<DeliveryProductLocation>(query, routeId, App.EditionInDate);
        }

        /// <summary>
        /// Same as GetDeliveredForExclusion, but over several routes. The IN list is built as in
        /// GetDeliveryLocationsByMergeRouteIDAsync.
        /// </summary>
        public Task<List<DeliveryProductLocation>> GetDeliveredForExclusionMerge(string mergeRouteIds, bool delivered)
        {
            string strRouteIds = string.Empty;
            List<object> args = new List<object>();
            string[] MergeRoutIdsArray = mergeRouteIds.Split(',');
            foreach (string routeId in MergeRoutIdsArray)
            {
                if (args.Count == 0)
                {
                    strRouteIds = strRouteIds + "?";
                }
                else
                {
                    strRouteIds = strRouteIds + "," + "?";
                }
                args.Add(routeId);
            }

            string deliveredText = delivered == true ? "1" : "0";
            string query = "SELECT Distinct D.[LocationID], D.[ProductID] FROM [Location] L Inner Join Delivery D On D.LocationID = L.LocationID where L.RouteID In (" + strRouteIds + ") and D.EditionID = '" + App.EditionID + "' and D.Active = '" + deliveredText + "' and D.DeliveryDate = ? Order By D.LocationId";
            // The date goes after the route IDs because its placeholder follows the IN list.
            args.Add(App.EditionInDate);

            return database.QueryAsync<DeliveryProductLocation>(query, args.ToArray());
        }

        /// <summary>
        /// Reads table names from SQLite's sqlite_master catalog.
        /// </summary>
        public async Task<List<TableName>> GetAllTablesAsync()
        {
            string query = "SELECT name FROM sqlite_master WHERE type = 'table'";
            return await database.QueryAsync<TableName>(query).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns one row per location and product scheduled on the current edition day. The
        /// location and its RouteLocationProduct link must both be active, and DeliveryDayPattern
        /// must have '1' at position EditionID + 1. Rows are sorted by location ID, then location
        /// S1, then product S1, so a caller can group products per location in order.
        /// </summary>
        public Task<List<DeliveryProductLocation>> GetProductsByLocationsAsync()
        {
            int daysPosition = App.EditionID + 1;
            string query = "SELECT l.LocationID, prod.ProductName, prod.ProductAbbv, prod.ProductID FROM Product prod Inner Join RouteLocationProduct p on p.ProductID = prod.ProductID Inner Join Location l on l.corporatelocationid = p.corporatelocationid Where l.active = '1' and p.active = '1' and substr(p.DeliveryDayPattern, " + daysPosition + ", 1) = '1' Order By l.LocationID, l.s1, prod.s1";
            return database.QueryAsync<DeliveryProductLocation>(query);
        }

        /// <summary>
        /// Same query limited to one location ID.
        /// </summary>
        public Task<List<DeliveryProductLocation>> GetProductsByLocationsAsync(string locationId)
        {
            int daysPosition = App.EditionID + 1;
            string query = "SELECT l.LocationID, prod.ProductName, prod.ProductAbbv, prod.ProductID FROM Product prod Inner Join RouteLocationProduct p on p.ProductID = prod.ProductID Inner Join Location l on l.corporatelocationid = p.corporatelocationid Where l.active = '1' and l.locationID = ? and p.active = '1' and substr(p.DeliveryDayPattern, " + daysPosition + ", 1) = '1' Order By l.LocationID, l.s1, prod.s1";
            return database.QueryAsync<DeliveryProductLocation>(query, locationId);
        }

        /// <summary>
        /// Selects the Delivery rows that the write methods below flag with SyncFlag '1'.
        /// </summary>
        public Task<List<Delivery>> GetDeliveryForPush()
        {
            return database.QueryAsync<Delivery>("SELECT * From Delivery Where SyncFlag = '1'");
        }

        /// <summary>
        /// Location rows flagged with SyncFlag '1'.
        /// </summary>
        public Task<List<Location>> GetLocationForPush()
        {
            return database.QueryAsync<Location>("SELECT * From Location Where SyncFlag = '1'");
        }

        /// <summary>
        /// Every Location row, with no active or route filter.
        /// </summary>
        public Task<List<Location>> GetLocationForOptimize()
        {
            return database.QueryAsync<Location>("SELECT * From Location");
        }

        /// <summary>
        /// During an initial load the row is inserted with no existence check. Otherwise the count
        /// by LocationID runs first and blocks until it returns. The method then returns an update
        /// or insert task for the caller to await.
        /// </summary>
        internal Task SaveVacationAsync(Vacation item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                return database.InsertAsync(item);
            }
            if (GetVacationAsync(item.LocationID).Result != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }
        /// <summary>
        /// Transaction form of SaveVacationAsync. The write goes through the caller's connection
        /// tran, while the existence check runs on the async connection and blocks on Result.
        /// </summary>
        internal void SaveVacation(SQLiteConnection tran, Vacation item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                tran.Insert(item);
            }
            else if (GetVacationAsync(item.LocationID).Result != 0)
            {
                tran.Update(item);
            }
            else
            {
                tran.Insert(item);
            }

        }


        public Task<List<Vacation>> GetVacationsAsync()
        {
            return database.Table<Vacation>().ToListAsync();
        }

        public Task<List<Models.Version>> GetVersionsAsync()
        {
            return database.Table<Models.Version>().ToListAsync();
        }

        /// <summary>
        /// FirstOrDefaultAsync yields null on an empty table, and only the first row is ever
        /// returned.
        /// </summary>
        public Task<Configuration> GetConfigurationAsync()
        {
            return database.Table<Configuration>().FirstOrDefaultAsync();
        }

        /// <summary>
        /// Null when the table is empty.
        /// </summary>
        public Task<Current_Location> GetCurrentLocationAsync()
        {
            return database.Table<Current_Location>().FirstOrDefaultAsync();
        }
        /// <summary>
        /// Counts Vacation rows for the location. SaveVacationAsync and SaveVacation use any
        /// non-zero count to choose update over insert.
        /// </summary>
        public Task<int> GetVacationAsync(string id)
        {
            return database.Table<Vacation>().Where(i => i.LocationID == id).CountAsync();
        }

        /// <summary>
        /// Same insert-or-update rule as SaveVacationAsync, keyed on RouteID.
        /// </summary>
        internal Task SaveRouteAsync(Models.Route item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                return database.InsertAsync(item);
            }
            if (GetRouteAsync(item.RouteID).Result != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }
        /// <summary>
        /// Transaction form of SaveRouteAsync, with the same split between the checking connection
        /// and the writing one.
        /// </summary>
        internal void SaveRoute(SQLiteConnection tran, Models.Route item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                tran.Insert(item);
            }
            else if (GetRouteAsync(item.RouteID).Result != 0)
            {
                tran.Update(item);
            }
            else
            {
                tran.Insert(item);
            }
        }

        /// <summary>
        /// Sorted by RouteName.
        /// </summary>
        public Task<List<Models.Route>> GetRoutesAsync()
        {
            return database.Table<Models.Route>().OrderBy(x => x.RouteName).ToListAsync();
        }
        /// <summary>
        /// Returns a count, not a route; 0 means the ID is absent.
        /// </summary>
        public Task<int> GetRouteAsync(string id)
        {
            return database.Table<Models.Route>().Where(i => i.RouteID == id).CountAsync();
        }
        /// <summary>
        /// Null when no route has that ID.
        /// </summary>
        public Task<Models.Route> GetRouteByIdAsync(string id)
        {
            return database.Table<Models.Route>().Where(i => i.RouteID == id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Has no initial-load shortcut: every product save checks ProductID first and blocks until
        /// the count returns.
        /// </summary>
        internal Task SaveProductAsync(Product item)
        {
            if (GetProductAsync(item.ProductID).Result != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }

        /// <summary>
        /// Same rule as SaveProductAsync, keyed on EditionID.
        /// </summary>
        internal Task SaveEditionAsync(Edition item)
        {
            if (GetEditionAsync(item.EditionID).Result != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }

        public Task<int> GetEditionAsync(string id)
        {
            return database.Table<Edition>().Where(i => i.EditionID == id).CountAsync();
        }

        /// <summary>
        /// Runs the read synchronously and wraps the list in an already completed task. Any
        /// exception leaves the list empty, so an empty result can mean either no rows or a failed
        /// read.
        /// </summary>
        public Task<List<Edition>> GetEditionsAsync()
        {
            List<Edition> elist = new List<Edition> { };
            try
            {
                elist = database.Table<Edition>().ToListAsync().Result;
            }
            catch (Exception)
            {

            }
            return Task.FromResult(elist);
        }

        public Task<List<Product>> GetProductsAsync()
        {
            // Sorted by product S1.
            return database.Table<Product>().OrderBy(x => x.S1).ToListAsync();
        }
        public Task<int> GetProductAsync(string id)
        {
            return database.Table<Product>().Where(i => i.ProductID == id).CountAsync();
        }

        /// <summary>
        /// Every delivery-writing method below calls this with initialLoad false. Each delivery
        /// write therefore costs a blocking count on DeliveryID before the update or insert.
        /// </summary>
        internal Task SaveDeliveryAsync(Delivery item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                return database.InsertAsync(item);
            }
            if (GetDeliveryAsync(item.DeliveryID).Result != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }
        /// <summary>
        /// Transaction form of SaveDeliveryAsync; the existence check still uses the async
        /// connection.
        /// </summary>
        internal void SaveDelivery(SQLiteConnection tran, Delivery item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                tran.Insert(item);
            }
            else if (GetDeliveryAsync(item.DeliveryID).Result != 0)
            {
                tran.Update(item);
            }
            else
            {
                tran.Insert(item);
            }

        }

        /// <summary>
        /// Records delivery of each listed product at one location. It takes a position if location
        /// services are available, then marks or creates one Delivery row per product with SyncFlag
        /// '1'. It returns false only when an exception reaches the outer handler. Failures for
        /// single products are logged inside ProcessDeliveryRecords and leave the result true.
        /// </summary>
        public async Task<bool> UpSertDeliveryRecord(string LocationId, List<string> PublicationIds, int EditionId, string editionInDate)
        {

            try
            {
                string _latitude = string.Empty;
                string _longitude = string.Empty;
                string _accuracy = string.Empty;
                if (App.IsLocationAvailable())
                {
                    // CrossGeolocator.Current is the plugin's shared instance, so the
                    // DesiredAccuracy set on it stays in effect after this call.
                    var locator = CrossGeolocator.Current;
                    locator.DesiredAccuracy = 50;
                    try
                    {
                        // Waits at most three seconds and requests heading. On timeout or error
                        // the coordinate strings stay empty and the delivery is still recorded
                        // without them.
                        var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(3), null, true);
                        // ToString uses the current culture, so the decimal separator may be a
                        // comma on some devices.
                        _latitude = position.Latitude.ToString();
                        _longitude = position.Longitude.ToString();
                        _accuracy = position.Accuracy.ToString();
                        // Also refreshes the app-wide last known coordinates used elsewhere
                        // through App.
                        App.Latitude = Convert.ToDecimal(position.Latitude);
                        App.Longitude = Convert.ToDecimal(position.Longitude);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                    // Both branches run the same processing; only whether coordinates were
                    // attempted differs.
                    ProcessDeliveryRecords(LocationId, PublicationIds, EditionId, editionInDate, _latitude, _longitude, _accuracy);
                }
                else
                {
                    ProcessDeliveryRecords(LocationId, PublicationIds, EditionId, editionInDate, _latitude, _longitude, _accuracy);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same position-then-write sequence as UpSertDeliveryRecord. It differs in
        /// that it only creates missing rows, and their Active state comes from verified.
        /// </summary>
        public async Task<bool> CreateSingleCopyDeliveryRecords(string LocationId, List<string> PublicationIds, int EditionId, string editionInDate, bool verified)
        {
            try
            {
                string _latitude = string.Empty;
                string _longitude = string.Empty;
                string _accuracy = string.Empty;
                if (App.IsLocationAvailable())
                {
                    var locator = CrossGeolocator.Current;
                    locator.DesiredAccuracy = 50;
                    try
                    {
                        var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(3), null, true);
                        _latitude = position.Latitude.ToString();
                        _longitude = position.Longitude.ToString();
                        _accuracy = position.Accuracy.ToString();
                        App.Latitude = Convert.ToDecimal(position.Latitude);
                        App.Longitude = Convert.ToDecimal(position.Longitude);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                    ProcessCreateSingleCopyDeliveryRecords(LocationId, PublicationIds, EditionId, editionInDate, _latitude, _longitude, _accuracy, verified);
                }
                else
                {
                    ProcessCreateSingleCopyDeliveryRecords(LocationId, PublicationIds, EditionId, editionInDate, _latitude, _longitude, _accuracy, verified);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Undoes a delivery. For each product it rebuilds the Delivery ID, and if that row exists
        /// it sets Active '0' and SyncFlag '1'. The change is then pushed, and the undelivered
        /// queries list the location again. Missing rows are skipped, errors are logged per
        /// product, and the method always returns true.
        /// </summary>
        public bool ResetDeliveryRecord(string LocationId, List<string> PublicationIds, int EditionId, string editionInDate)
        {

            foreach (string Id in PublicationIds)
            {
                // The ID is plain concatenation with no separators: yyyyMMdd date, App.CompanyId,
                // product ID, edition number, location ID. For edition 3, product P1 and location
                // L9 it ends in P13L9. Every method here builds it in this same order so that all
                // of them find the same row.
                string deliveryId = editionInDate + App.CompanyId + Id + EditionId.ToString() + LocationId;
                try
                {
                    string query = "SELECT * From Delivery Where DeliveryID = ?";
                    List<Delivery> Del = database.QueryAsync<Delivery>(query, deliveryId).Result;
                    if (Del.Count > 0)
                    {
                        Delivery del = Del[0];
                        del.Active = "0";
                        del.Systime = DateTime.Now.ToString();
                        del.UpdateDate = DateTime.Now.ToString();
                        del.SyncFlag = "1";
                        SaveDeliveryAsync(del, false).Wait();
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }

            return true;
        }

        /// <summary>
        /// Marks each product delivered. An existing row is reactivated with QuantityIn 1, the new
        /// position and fresh timestamps. A missing row is created with the same values plus its
        /// keys, DeliveryDate and PaperDate. Each product has its own try, so one failure does not
        /// stop the rest.
        /// </summary>
        private void ProcessDeliveryRecords(string LocationId, List<string> PublicationIds, int EditionId, string editionInDate, string _latitude, string _longitude, string _accuracy)
        {
            foreach (string Id in PublicationIds)
            {
                string deliveryId = editionInDate + App.CompanyId + Id + EditionId.ToString() + LocationId;
                try
                {
                    string query = "SELECT * From Delivery Where DeliveryID = ?";
                    // Blocks on Result for the lookup; the save below also blocks through Wait.
                    List<Delivery> Del = database.QueryAsync<Delivery>(query, deliveryId).Result;
                    if (Del.Count > 0)
                    {
                        Delivery del = Del[0];
                        del.QuantityIn = 1;
                        // Convert.ToInt32 throws if App.CompanyId is not numeric. The catch below
                        // logs the error and this product is skipped.
                        del.CorporateID = Convert.ToInt32(App.CompanyId);
                        del.Active = "1";
                        del.SyncFlag = "1";
                        del.GeoLatitude = _latitude;
                        del.GeoLongitude = _longitude;
                        del.GeoAccuracy = _accuracy;
                        del.Systime = DateTime.Now.ToString();
                        del.UpdateDate = DateTime.Now.ToString();
                        SaveDeliveryAsync(del, false).Wait();
                    }
                    else
                    {
                        Delivery del = new Delivery();
                        del.DeliveryID = deliveryId;
                        del.CorporateID = Convert.ToInt32(App.CompanyId);
                        del.ProductID = Id;
                        del.LocationID = LocationId;
                        del.EditionID = EditionId;
                        del.DeliveryDate = editionInDate;
                        del.PaperDate = editionInDate;
                        del.QuantityIn = 1;
                        del.Active = "1";
                        del.Systime = DateTime.Now.ToString();
                        del.UpdateDate = DateTime.Now.ToString();
                        del.SyncFlag = "1";
                        del.GeoLatitude = _latitude;
                        del.GeoLongitude = _longitude;
                        del.GeoAccuracy = _accuracy;
                        SaveDeliveryAsync(del, false).Wait();
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Creates a Delivery row per product only when none exists for the ID. Existing rows are
        /// left untouched, including their Active state and quantity.
        /// </summary>
        private void ProcessCreateSingleCopyDeliveryRecords(string LocationId, List<string> PublicationIds, int EditionId, string editionInDate, string _latitude, string _longitude, string _accuracy, bool verified)
        {

            foreach (string Id in PublicationIds)
            {
                string deliveryId = editionInDate + App.CompanyId + Id + EditionId.ToString() + LocationId;

                try
                {
                    string query = "SELECT * From Delivery Where DeliveryID = ?";

                    List<Delivery> Del = database.QueryAsync<Delivery>(query, deliveryId).Result;

                    if (Del.Count == 0)
                    {
                        Delivery del = new Delivery();
                        del.DeliveryID = deliveryId;
                        del.CorporateID = Convert.ToInt32(App.CompanyId);
                        del.ProductID = Id;
                        del.LocationID = LocationId;
                        del.EditionID = EditionId;
                        del.DeliveryDate = editionInDate;
                        del.PaperDate = editionInDate;
                        // Carries over the quantity recorded for the same product a week earlier.
                        del.QuantityIn = CreateQuantityInSingleCopy(LocationId, Id, EditionId, editionInDate);
                        // verified sets Active to '1' or '0'. An unverified row is still created
                        // and synced but keeps showing as not delivered.
                        if (verified == true)
                        {
                            del.Active = "1";
                        }
                        else
                            del.Active = "0";
                        del.Systime = DateTime.Now.ToString();
                        del.UpdateDate = DateTime.Now.ToString();
                        del.SyncFlag = "1";
                        del.GeoLatitude = _latitude;
                        del.GeoLongitude = _longitude;
                        del.GeoAccuracy = _accuracy;
                        // Waited for, so the caller reads the new rows straight after.
                        SaveDeliveryAsync(del, false).Wait();
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Looks up the same product, edition and location seven days earlier by rebuilding the
        /// Delivery ID with that date, and returns its QuantityIn. Falls back to 1 when no such row
        /// exists or the lookup throws.
        /// </summary>
        private int CreateQuantityInSingleCopy(string locationId, string pubId, int editionId, string editionInDate)
        {
            // ParseExact runs before the try, so a date not in yyyyMMdd form throws to the caller.
            // There the per-product catch logs it and no row is created for that product.
            DateTime dt = DateTime.ParseExact(editionInDate, "yyyyMMdd", CultureInfo.InvariantCulture);
            // AddDays crosses month and year boundaries, so the first of a month maps back into
            // the previous month.
            string previousEditionInDate = dt.AddDays(-7).ToString("yyyyMMdd");
            string deliveryId = previousEditionInDate + App.CompanyId + pubId + editionId.ToString() + locationId;

            try
            {
                string query = "SELECT * From Delivery Where DeliveryID = ?";

                List<Delivery> Del = database.QueryAsync<Delivery>(query, deliveryId).Result;
                if (Del.Count > 0)
                {
                    return Del[0].QuantityIn;
                }
                else
                    return 1;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return 1;
        }

        /// <summary>
        /// Updates an existing Delivery row in place by stamping position, sync flag and
        /// timestamps, then saving it. Unlike the create paths, the coordinates default to "0"
        /// rather than empty when no fix is obtained.
        /// </summary>
        public async Task ProcessUpdateSingleCopyDeliveryRecords(Delivery delivery, bool verified, bool thisWeeksDeliveries)
        {
            string _latitude = "0";
            string _longitude = "0";
            string _accuracy = "0";
            if (App.IsLocationAvailable())
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;
                try
                {
                    var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(3), null, true);
                    _latitude = position.Latitude.ToString();
                    _longitude = position.Longitude.ToString();
                    _accuracy = position.Accuracy.ToString();
                    App.Latitude = Convert.ToDecimal(position.Latitude);
                    App.Longitude = Convert.ToDecimal(position.Longitude);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            try
            {
                // Can only raise Active to '1'. When verified is false the row keeps whatever
                // Active it already had.
                if (verified == true)
                {
                    delivery.Active = "1";
                }

                delivery.SyncFlag = "1";
                delivery.GeoLatitude = _latitude;
                delivery.GeoLongitude = _longitude;
                delivery.GeoAccuracy = _accuracy;
                delivery.Systime = DateTime.Now.ToString();

                // thisWeeksDeliveries decides whether UpdateDateIn or UpdateDateOut records this
                // change; UpdateDate is set either way.
                if (thisWeeksDeliveries)
                {
                    delivery.UpdateDateIn = DateTime.Now.ToString();
                }
                else
                {
                    delivery.UpdateDateOut = DateTime.Now.ToString();
                }
                delivery.UpdateDate = DateTime.Now.ToString();
                // SaveDeliveryAsync still blocks on its existence count before returning the write
                // task awaited here.
                await SaveDeliveryAsync(delivery, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Every Delivery row, unfiltered.
        /// </summary>
        public Task<List<Delivery>> GetDeliveryAsync()
        {
            return database.Table<Delivery>().ToListAsync();
        }

        /// <summary>
        /// All product rows for one location on the given edition and date.
        /// </summary>
        public Task<List<Delivery>> GetDeliveryForSingleCopyAsync(string locationID, int editionID, string editionInDate)
        {

            string query = "SELECT * From  Delivery D where D.LocationId = ? and D.EditionID = " + editionID + " and D.DeliveryDate = ?";

            return database.QueryAsync<Delivery>(query, locationID, editionInDate);

        }

        /// <summary>
        /// Every Delivery row for the location, across all dates and editions.
        /// </summary>
        public Task<List<Delivery>> GetAllDeliveryForSingleCopyAsync(string locationID)
        {

            string query = "SELECT * From  Delivery D where D.LocationId = ?";

            return database.QueryAsync<Delivery>(query, locationID);

        }

        public Task<List<District>> GetDistrictAsync()
        {
            return database.Table<District>().ToListAsync();
        }

        /// <summary>
        /// Counts rows by DeliveryID; SaveDeliveryAsync and SaveDelivery use it to choose update or
        /// insert.
        /// </summary>
        public Task<int> GetDeliveryAsync(string id)
        {
            return database.Table<Delivery>().Where(i => i.DeliveryID == id).CountAsync();
        }

        /// <summary>
        /// Same insert-or-update rule, keyed on the integer RouteLocationProductID.
        /// </summary>
        internal Task SaveRouteLocationProductAsync(RouteLocationProduct item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                return database.InsertAsync(item);
            }
            if (GetRouteLocationProductAsync(item.RouteLocationProductID).Result != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }
        /// <summary>
        /// Transaction form of SaveRouteLocationProductAsync.
        /// </summary>
        internal void SaveRouteLocationProduct(SQLiteConnection tran, RouteLocationProduct item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                tran.Insert(item);
            }
            else if (GetRouteLocationProductAsync(item.RouteLocationProductID).Result != 0)
            {
                tran.Update(item);
            }
            else
            {
                tran.Insert(item);
            }

        }
        /// <summary>
        /// This overload returns a count, where 0 means absent; the parameterless one returns all
        /// rows.
        /// </summary>
        public Task<int> GetRouteLocationProductAsync(int id)
        {
            return database.Table<RouteLocationProduct>().Where(i => i.RouteLocationProductID == id).CountAsync();
        }
        public Task<List<RouteLocationProduct>> GetRouteLocationProductAsync()
        {
            return database.Table<RouteLocationProduct>().ToListAsync();
        }

        /// <summary>
        /// Has no initial-load shortcut; every save checks DeviceConfigurationID first.
        /// </summary>
        internal Task SaveDeviceConfigurationAsync(DeviceConfiguration item)
        {

            if (GetDeviceConfigurationAsync(item.DeviceConfigurationID).Result != 0)
            {
                return database.UpdateAsync(item);
            }
            else
            {
                return database.InsertAsync(item);
            }
        }

        public Task<List<DeviceConfiguration>> GetDeviceConfigurationAsync()
        {
            return database.Table<DeviceConfiguration>().ToListAsync();
        }

        /// <summary>
        /// Count by ID, used by SaveDeviceConfigurationAsync.
        /// </summary>
        public Task<int> GetDeviceConfigurationAsync(int id)
        {
            return database.Table<DeviceConfiguration>().Where(i => i.DeviceConfigurationID == id).CountAsync();
        }

        /// <summary>
        /// Unlike the other Save methods, this returns Task&lt;int&gt;, the count of rows that
        /// InsertAsync or UpdateAsync reports.
        /// </summary>
        public Task<int> SaveLocationAsync(Models.Location item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                return database.InsertAsync(item);
            }
            if (GetLocationAsync(item.LocationID).Result != 0)
            {
                return database.UpdateAsync(item);
            }

            return database.InsertAsync(item);
        }
        /// <summary>
        /// Transaction form of SaveLocationAsync; the existence check runs on the async connection.
        /// </summary>
        internal void SaveLocation(SQLiteConnection tran, Models.Location item, bool initialLoad)
        {
            if (initialLoad == true)
            {
                tran.Insert(item);
            }
            else if (GetLocationAsync(item.LocationID).Result != 0)
            {
                tran.Update(item);
            }
            else
            {
                tran.Insert(item);
            }
        }

        public Task<List<Models.Location>> GetLocationsAsync()
        {
            return database.Table<Models.Location>().ToListAsync();
        }
        /// <summary>
        /// Counts rows by LocationID; SaveLocationAsync and SaveLocation use it to choose update or
        /// insert.
        /// </summary>
        public Task<int> GetLocationAsync(string id)
        {
            return database.Table<Models.Location>().Where(i => i.LocationID == id).CountAsync();
        }


    }
}
