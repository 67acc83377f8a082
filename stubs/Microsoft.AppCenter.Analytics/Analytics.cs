// Stand-in for Microsoft.AppCenter.Analytics: there is no analytics service here, so the events
// are written to the trace listeners.
using System.Diagnostics;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Trace.WriteLine($"Analytics: {name}");
        }
    }
}
