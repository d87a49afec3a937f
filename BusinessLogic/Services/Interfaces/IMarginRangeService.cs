/*
 * Maps a margin, given as enum or integer, to a name that also depends on auto-pick.
 */
using ElsaVel.BusinessLogic.Enums;

namespace ElsaVel.BusinessLogic.Services
{
    public interface IMarginRangeService
    {
        string GetMarginRangeName(MarginRange margin, bool isAutoPick);

        string GetMarginRangeName(int marginValue, bool isAutoPick);
    }
}
