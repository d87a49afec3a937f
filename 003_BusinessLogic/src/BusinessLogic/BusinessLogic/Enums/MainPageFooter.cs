namespace ElsaVel.BusinessLogic.Enums
{
    public enum MainPageFooter
    {
        Dashboard,
        Picks,
        Leaderboard,
        PicksResult,
        View,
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
