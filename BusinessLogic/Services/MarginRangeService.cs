/*
 * Turns a winning margin, given either as a MarginRange value or as a raw point difference, into a
 * display label built from three score thresholds in the public app data. The thresholds are read
 * once in the constructor, so this instance keeps that snapshot even if the stored data is synced
 * again later. Both overloads return the first band's label whenever isAutoPick is true, whatever
 * the margin.
 */
using Autofac;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Setup;
using Xamarin.Forms;

namespace ElsaVel.BusinessLogic.Services
{
    public class MarginRangeService : IMarginRangeService
    {
        private readonly AppModel _appData;

        public MarginRangeService()
        {
            ISyncService syncService;
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                syncService = scope.Resolve<ISyncService>();
            }
            // Public data must already be stored before construction, because GetPublicAppData
            // returns null when nothing is stored and each threshold read below would then fail.
            _appData = syncService.GetPublicAppData();
        }

        public string GetMarginRangeName(MarginRange margin, bool isAutoPick)
        {
            if (isAutoPick)
            {
                return $"1-{_appData.ScoreRange1}";
            }

            string returnValue = string.Empty;

            // Enum values not listed here fall through and return the empty string.
            switch (margin)
            {
                case MarginRange.MarginLeft1:
                    returnValue = "DRAW";
                    break;
                case MarginRange.MarginLeft2:
                    returnValue = $"1-{_appData.ScoreRange1}";
                    break;
                case MarginRange.MarginLeft3:
                    // With ScoreRange1 = 12 and ScoreRange2 = 24 this gives "13-24".
                    returnValue = $"{_appData.ScoreRange1 + 1}-{_appData.ScoreRange2}";
                    break;
                case MarginRange.MarginLeft4:
                    returnValue = $"{_appData.ScoreRange2 + 1}-{_appData.ScoreRange3}";
                    break;
                case MarginRange.MarginLeft5:
                    returnValue = $"{_appData.ScoreRange3 + 1}+";
                    break;
            }

            return returnValue;
        }

        public string GetMarginRangeName(int marginValue, bool isAutoPick)
        {
            if (isAutoPick)
            {
                return $"1-{_appData.ScoreRange1}";
            }

            var returnValue = string.Empty;
            // Each band includes its upper threshold. With thresholds 12, 24 and 36, a margin of
            // 24 gives "13-24" and 37 gives "37+". With positive thresholds, a negative margin
            // fails every test and also lands in the last band.
            if (marginValue == 0)
            {
                returnValue = "DRAW";
            } else if (marginValue > 0 && marginValue <= _appData.ScoreRange1)
            {
                returnValue = $"1-{_appData.ScoreRange1}";
            } else if (marginValue > _appData.ScoreRange1 && marginValue <= _appData.ScoreRange2)
            {
                returnValue = $"{_appData.ScoreRange1 + 1}-{_appData.ScoreRange2}";
            } else if (marginValue > _appData.ScoreRange2 && marginValue <= _appData.ScoreRange3)
            {
                returnValue = $"{_appData.ScoreRange2 + 1}-{_appData.ScoreRange3}";
            }else
            {
                returnValue = $"{_appData.ScoreRange3 + 1}+";
            }

            return returnValue;
        }

    }
}
