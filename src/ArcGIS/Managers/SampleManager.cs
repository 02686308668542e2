/*
 * Builds, on Initialize, a fixed tree of map pages under one category, each page carrying the
 * offline data items DataManager fetches for it. FullTree stays null until Initialize runs, and
 * each call replaces it with a new tree.
 */
using ZalvoLio.ArcGIS.Models;

namespace ZalvoLio.ArcGIS.Managers
{
    /// <summary>
    /// The tree of the app's map pages by category, with their offline data items.
    /// </summary>
    public class SampleManager
    {
        /// <summary>
        /// One shared instance, which callers reach through Current.
        /// </summary>
        public static SampleManager Current { get; } = new SampleManager();

        public SearchableTreeNode FullTree { get; private set; }

        public void Initialize()
        {
            FullTree = new SearchableTreeNode("All", new object[]
            {
                new SearchableTreeNode("Network analysis", new object[]
                {
                    new SampleInfo { FormalName = "MapNavigateRouteReroutingPage", SampleName = "Navigate route with rerouting", OfflineDataItems = new[] { "routemap" } },
                    new SampleInfo { FormalName = "MapNavigateRouteDemoPage", SampleName = "Navigate route demo", OfflineDataItems = new[] { "demoroute" } }
                })
            });
        }
    }
}
