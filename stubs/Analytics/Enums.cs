// Stand-in for the Unity Analytics enums (UnityEngine.Analytics.Experimental and .Tracker) that the game's MessagePack formatters name.
namespace UnityEngine.Analytics.Experimental
{
    public enum AcquisitionSource { }
    public enum AcquisitionType { }
    public enum AdvertisingNetwork { }
    public enum AuthorizationNetwork { }
    public enum ScreenName { }
    public enum ShareType { }
    public enum SocialNetwork { }
    public enum StoreType { }
}

namespace UnityEngine.Analytics.Experimental.Tracker
{
    public partial class AnalyticsEventParam { public enum RequirementType { } }
    public partial class ValueProperty { public enum PropertyType { } }
    public enum TriggerBool { }
    public enum TriggerLifecycleEvent { }
    public enum TriggerOperator { }
    public enum TriggerType { }
}
