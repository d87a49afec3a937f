/*
 * Two feed kinds: Public is zero and Private is one.
 */
namespace ElsaVel.BusinessLogic.Enums
{
    public enum FeedTypes
    {
        Public,
        Private
    }
}
