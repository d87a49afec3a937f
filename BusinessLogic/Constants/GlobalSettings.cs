/*
 * Holds a shared, mutable array of five user-type names.
 */
namespace ElsaVel.BusinessLogic.Constants
{
    public static class GlobalSettings
    {
        public static string[] UserTypeArray = { "Electrician", "Builders", "EcoXperts", "Staff", "Other" };
    }
}
