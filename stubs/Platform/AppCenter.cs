// Stand-in for Microsoft.AppCenter (Analytics, Crashes): reports go to standard error.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            // Only the type and message are printed; the properties are ignored and nothing is
            // sent to App Center.
            Console.Error.WriteLine("[crash] " + exception.GetType().Name + ": " + exception.Message);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("[event] " + name);
        }
    }
}
