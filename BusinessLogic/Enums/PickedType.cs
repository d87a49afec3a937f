/*
 * Two values recording whether a pick was made manually or automatically.
 */
namespace ElsaVel.BusinessLogic.Enums
{
    public enum PickedType
    {
        ManuallyPicked,
        AutoPicked
    }
}
