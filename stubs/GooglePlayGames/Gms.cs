// Stand-in for the Google Play services wrappers (Com.Google.Android.Gms.*) that the plug-in's interfaces in src name.
namespace Com.Google.Android.Gms.Common.Api
{
    public partial class Status { }

    public partial class PendingResult<R> { }

    public partial class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public partial class Stats_LoadPlayerStatsResultObject { }
}
