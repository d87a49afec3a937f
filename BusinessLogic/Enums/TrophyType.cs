/*
 * Trophy kinds; Empty comes first, so it is the default zero value.
 */
namespace ElsaVel.BusinessLogic.Enums
{
    public enum TrophyType
    {
        Empty,
        Astronant,
        Octorus,
        Homework,
        Unstoppable,
        Club10,
        Club50,
        Club100
    }
}
