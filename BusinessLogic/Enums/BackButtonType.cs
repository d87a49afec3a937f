/*
 * Ten back-button styles; BACK and Back are separate members that differ only by case.
 */
namespace ElsaVel.BusinessLogic.Enums
{
    public enum BackButtonType
    {
        White,
        Green,
        BACK,
        Back,
        Menu,
        Default,
        DirectVisibility,
        SecondBack,
        Custom,
        None
    }
}
