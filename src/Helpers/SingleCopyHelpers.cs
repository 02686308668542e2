/*
 * Works out which weekday's issue to deliver for every edition read from the local database, using
 * each edition's per-weekday flags. Both methods walk backward through the week from a starting
 * day until they meet a day the edition is flagged for. Each returns one PubEdition per edition,
 * holding that weekday number (0 Sunday to 6 Saturday) and the edition's ProductID. The
 * single-copy variant starts the day before the given date, can wrap into earlier weeks and also
 * returns the calendar date of that issue. The other variant starts on the given day and does not
 * wrap.
 */
using ZalvoLio.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Helpers
{
    public class SingleCopyHelpers
    {
        /// <summary>
        /// Counts every day it inspects, including the matching one, so subtracting that count from
        /// dt lands on the issue date. Example: dt is a Wednesday and the edition is flagged only
        /// for Monday. The walk starts at Tuesday (count 1, no match), then Monday (count 2,
        /// match), so Edition is 1 and EditionDate is dt minus 2 days.
        /// </summary>
        public static async Task<List<PubEdition>> GetClosestEditionToDeliverFromSingleCopyAsync(DateTime dt)
        {
            DayOfWeek dayOfWeek = dt.DayOfWeek;
            List<PubEdition> returnValue = new List<PubEdition>();
            // Editions are loaded once per call, and an empty list yields an empty result.
            var pubs = await App.Database.GetEditionsAsync();
            foreach (Edition pub in pubs)
            {
                // The day before dt, with Sunday wrapping back to Saturday (6).
                int testDay = 0;
                if (((int)dayOfWeek - 1) == -1)
                {
                    testDay = 6;
                }
                else
                {
                    testDay = (int)dayOfWeek - 1;
                }
                int deliverDayOfWeek = 0;
                bool found = false;
                int weekcount = 0;
                int daysCounted = 0;

                while (!found)
                {
                    // Gives up after three passes. An edition with no weekday flags set then gets
                    // Edition 0 and a date as many days back as were counted.
                    if (weekcount > 2)
                    {
                        break;
                    }

                    for (int x = testDay; x >= 0; x--)
                    {
                        daysCounted++;
                        if (x == 6 && !found)
                        {
                            if (!pub.defSat)
                            {
                                continue;
                            }
                            else
                            {
                                found = true;
                                deliverDayOfWeek = 6;
                                break;
                            }
                        }
                        else if (x == 5 && !found)
                        {
                            if (!pub.defFri)
                            {
                                continue;
                            }
                            else
                            {
                                found = true;
                                deliverDayOfWeek = 5;
                                break;
                            }
                        }
                        else if (x == 4 && !found)
                        {
                            if (!pub.defThurs)
                            {
                                continue;
                            }
                            else
                            {
                                found = true;
                                deliverDayOfWeek = 4;
                                break;
                            }
                        }
                        else if (x == 3 && !found)
                        {
                            if (!pub.defWed)
                            {
                                continue;
                            }
                            else
                            {
                                found = true;
                                deliverDayOfWeek = 3;
                                break;
                            }
                        }
                        else if (x == 2 && !found)
                        {
                            if (!pub.defTues)
                            {
                                continue;
                            }
                            else
                            {
                                found = true;
                                deliverDayOfWeek = 2;
                                break;
                            }
                        }
                        else if (x == 1 && !found)
                        {
                            if (!pub.defMon)
                            {
                                continue;
                            }
                            else
                            {
                                found = true;
                                deliverDayOfWeek = 1;
                                break;
                            }
                        }
                        else if (x == 0 && !found)
                        {
                            if (pub.defSunday)
                            {
                                found = true;
                                deliverDayOfWeek = 0;
                                break;
                            }
                            else
                            {
                                // A miss on Sunday restarts the walk at Saturday of the week
                                // before and counts one more week. daysCounted keeps growing
                                // across passes, so later dates stay correct.
                                testDay = 6;
                                weekcount++;
                                break;
                            }
                        }
                    }
                }
                // The time of day in dt carries into the subtraction but is dropped by the
                // yyyyMMdd format.
                returnValue.Add(new PubEdition() { Edition = deliverDayOfWeek, Publication = pub.ProductID, EditionDate = dt.AddDays(-daysCounted).ToString("yyyyMMdd") });
            }

            
            return returnValue;
        }

        /// <summary>
        /// Starts on dayOfWeek itself, so a day the edition is flagged for maps to itself. Sunday
        /// is mapped to 7, so a Sunday start is tested as Sunday first and can then fall back
        /// through Saturday to Monday and finally Sunday again at 0. Example: a Thursday start with
        /// an edition flagged Monday and Saturday checks 4, 3 and 2, then matches 1.
        /// </summary>
        public static async Task<List<PubEdition>> GetClosestEditionToDeliverAsync(DayOfWeek dayOfWeek, int corporateId)
        {
            List<PubEdition> returnValue = new List<PubEdition>();
            var pubs = await App.Database.GetEditionsAsync();
            foreach (Edition pub in pubs)
            {
                // If the walk reaches 0 without a match, the given day is returned unchanged. For
                // example, a Tuesday start for a Saturday-only edition tests 2, 1 and 0 and yields
                // 2.
                int deliverDayOfWeek = (int)dayOfWeek;

                int countUp = (int)dayOfWeek;
                if (countUp == 0)
                {
                    countUp = 7;
                }
                for (int x = countUp; x >= 0; x--)
                {
                    if (x == 6)
                    {
                        if (!pub.defSat)
                        {
                            continue;
                        }
                        else
                        {
                            deliverDayOfWeek = 6;
                            break;
                        }
                    }
                    else if (x == 5)
                    {
                        if (!pub.defFri)
                        {
                            continue;
                        }
                        else
                        {
                            deliverDayOfWeek = 5;
                            break;
                        }
                    }
                    else if (x == 4)
                    {
                        if (!pub.defThurs)
                        {
                            continue;
                        }
                        else
                        {
                            deliverDayOfWeek = 4;
                            break;
                        }
                    }
                    else if (x == 3)
                    {
                        if (!pub.defWed)
                        {
                            continue;
                        }
                        else
                        {
                            deliverDayOfWeek = 3;
                            break;
                        }
                    }
                    else if (x == 2)
                    {
                        if (!pub.defTues)
                        {
                            continue;
                        }
                        else
                        {
                            deliverDayOfWeek = 2;
                            break;
                        }
                    }
                    else if (x == 1)
                    {
                        if (!pub.defMon)
                        {
                            continue;
                        }
                        else
                        {
                            deliverDayOfWeek = 1;
                            break;
                        }
                    }
                    else if (x == 0 || x == 7)
                    {
                        // Both 7 and 0 stand for Sunday, and 7 only occurs when the start day was
                        // Sunday.
                        if (!pub.defSunday)
                        {
                            continue;
                        }
                        else
                        {
                            deliverDayOfWeek = 0;
                            break;
                        }
                    }
                }
                // No EditionDate is set here, unlike the single-copy variant.
                returnValue.Add(new PubEdition() { Edition = deliverDayOfWeek, Publication = pub.ProductID });
            }
            return returnValue;
        }
    }
}
