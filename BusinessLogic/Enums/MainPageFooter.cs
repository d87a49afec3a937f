/*
 * Eleven footer states, numbered by position from zero, so reordering them changes their values.
 */
namespace ElsaVel.BusinessLogic.Enums
{
    public enum MainPageFooter
    {
        Dashboard,
        Picks,
        Leaderboard,
        TEAM_QUESTION,
        Hide,
        None,
        Default,
        Settings,
        TimerAndProgress,
        Navigation,
        SideMenu
    }
}
