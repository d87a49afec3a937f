/*
 * Makes a scroll view snap along x to fixed-width slots and report which slot, called a round, is
 * selected. InitializeScrollView scrolls to DefaultRound and, when snapping is on, hooks Scrolled
 * so that each scroll waits for motion to stop and then snaps. GetSnapPoint rounds ScrollX to the
 * nearest multiple of SnappingInterval, updates Round, and raises OnPickedEventHandler when Round
 * changes. The isScrolling flag keeps snap scrolls and explicit ScrollToAsync calls from
 * overlapping.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElsaVel.CustomUI
{
    public class CustomScrollView : ScrollView
    {
        public bool IsSnapping { get; set; } = false;
        /// <summary>
        /// Read once when the view is built, so four slots span App.ScreenWidth. A width under 4
        /// gives 0, and then InitializeScrollView attaches no snapping handler.
        /// </summary>
        public int SnappingInterval { get; set; } = (int)App.ScreenWidth / 4;
        public int DefaultRound { get; set; } = 1;
        public int Round { get; set; }

        bool isScrolling;
        double oldScrollX;
        bool isFirst = true;

        public event EventHandler OnPickedEventHandler;

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        public async void InitializeScrollView()
        {
            await Task.Yield();
            await ScrollToAsync(DefaultRound);
            if (IsSnapping && SnappingInterval != 0)
            {
                // Every Scrolled event, including those caused by the snap scroll itself, calls
                // ScrollTo, and isScrolling makes calls that arrive during a snap return at once.
                Scrolled += async (sender, args) =>
                {
                    await ScrollTo();
                };
            }
        }

        public async Task ScrollToAsync(int round)
        {
            if (isScrolling) return;
            // Round r sits at r × interval minus a quarter screen, which with interval = width/4
            // is (r − 1) × interval. For example, width 400 and round 3 give 3×100 − 100 = 200.
            var x = round * SnappingInterval - App.ScreenWidth / 4;
            await ScrollToAsync(x, 0, true);
            // Recomputes Round from the new ScrollX and may raise OnPickedEventHandler; the
            // returned snap point is not used here.
            GetSnapPoint();
        }

        async Task ScrollTo()
        {
            // The first Scrolled event after the handler is attached is swallowed and does not
            // snap.
            if (isFirst)
            {
                isFirst = false;
                return;
            }//for before fixing rendering bug
            if (isScrolling) return;
            isScrolling = true;
            oldScrollX = 0;
            // Polls every 100 ms until ScrollX stops changing, so the snap runs only after the
            // motion settles. Because oldScrollX starts at 0, the loop is skipped when ScrollX is
            // already 0.
            while (oldScrollX != ScrollX)
            {
                oldScrollX = ScrollX;
                await Task.Delay(100);
            }
            await ScrollToAsync(GetSnapPoint(), 0, true);
            isScrolling = false;
        }

        double GetSnapPoint()
        {

            var oldRound = Round;
            EventHandler pickedHandler = OnPickedEventHandler;
            double x = 0;

            var halfInterval = SnappingInterval / 2;
            // Rounds to the nearest slot. With interval 100, ScrollX 240 leaves remainder 40 ≤ 50,
            // giving x 200 and Round 3, while ScrollX 260 gives x 300 and Round 4.
            if (ScrollX % SnappingInterval <= halfInterval)
            {
                x = (int)(ScrollX / SnappingInterval) * SnappingInterval;
                Round = (int)(ScrollX / SnappingInterval) + 1;
            }
            else
            {
                x = (int)(ScrollX / SnappingInterval) * SnappingInterval + SnappingInterval;
                Round = (int)(ScrollX / SnappingInterval) + 2;
            }

            // Fires only when the slot changes, and with null event args, so handlers must read
            // the new value from Round on the sender.
            if (oldRound != Round)
            {
                pickedHandler?.Invoke(this, null);
            }

            if (x == 0) x = 1;//fixed strange issues in round1.
            return x;
        }
    }
}
