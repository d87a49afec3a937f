/*
 * Entry styles; its single member, NoBorder, has the value zero.
 */
namespace ElsaVel.BusinessLogic.Enums
{
    public enum EntryType
    {
        NoBorder
    }
}
