/*
 * Holds the OneSignal application identifier as a compile-time string constant.
 */
namespace ElsaVel.Constants
{
    public class ApiKeys
    {
        public const string OneSignalAppId = "YOUR_ONESIGNAL_APP_ID";
    }
}
