/*
 * Holds user-facing text as const strings: error messages, alert box titles and an OK button
 * label; being const, each value is built into its callers at compile time.
 */
namespace ElsaVel.Constants
{
    /// <summary>
    /// Ui messages
    /// </summary>
    public class UiMessages
    {
        public const string Error_Reachability = "Unable to connect to the internet. Please check that wifi or mobile data is enabled.";
        public const string AlertBoxTitle_Error = "Oops...";
        public const string AlertBoxTitle_Success = "Success";
        public const string AlertBoxButton_OK = "OK";
        public const string Error_FormValidataion = "Please fill all fields";
        public const string Error_NoRoundAvailble = "Currently there's no round available!!!";
        /// <summary>
        /// Message for a user already logged in on another device.
        /// </summary>
        public const string Alert_ReLogin = "You are already logged in on another device, please log out of the other device to resume playing on this device";
    }
}
