/*
 * Builds, in code, the view for one leaderboard row: a vertical stack holding a horizontal row
 * (rank badge, name, points and a "POINTS" caption) with a thin divider below it. Every changing
 * value is bound by path to the cell's binding context, so each item must expose Rank, Name,
 * NameColour, Points, PointsColour, Opacity, BackgroundColour and IsCurrentUser. LoadDataTemplate
 * assembles the tree, and PlatformFont supplies the font family string for the platform it runs
 * on.
 */
namespace ElsaVel.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    using ElsaVel.CustomUI;

    public partial class LeaderboardView : ContentView
    {
        private sealed partial class LeaderboardItemTemplate
        {
            /// <summary>
            /// Each call builds a new cell, view tree and name scope, so no view instance is shared
            /// between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new CustomViewCell();
                // The scope is attached to this cell, so the name registered for the rank label
                // resolves within this one cell only.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                var cellLayout = new StackLayout
                {
                    Spacing = 0,
                };

                var rowLayout = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Fill,
                };
                // Opacity is bound here and again on the divider, so a row and its divider line
                // fade together.
                rowLayout.SetBinding(VisualElement.OpacityProperty, "Opacity");
                rowLayout.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColour");

                var rankLayout = new RelativeLayout
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Start,
                };

                // The grey badge has no binding and is always shown, sitting under the rank
                // number.
                var greyBackground = new Image
                {
                    Source = ImageSource.FromFile("grey_position_bg"),
                    Aspect = Aspect.AspectFit,
                };
                // Only height is constrained, to the rank layout's height; with AspectFit the
                // width follows from the image's own aspect ratio.
                RelativeLayout.SetHeightConstraint(greyBackground, Constraint.RelativeToParent(parent => parent.Height));
                rankLayout.Children.Add(greyBackground);

                var greenBackground = new Image
                {
                    Source = ImageSource.FromFile("green_position_bg"),
                    Aspect = Aspect.AspectFit,
                };
                // The green badge is added after the grey one at the same position, so it is drawn
                // over it whenever IsCurrentUser is true.
                greenBackground.SetBinding(VisualElement.IsVisibleProperty, "IsCurrentUser");
                RelativeLayout.SetHeightConstraint(greenBackground, Constraint.RelativeToParent(parent => parent.Height));
                rankLayout.Children.Add(greenBackground);

                var rankContainer = new ContentView
                {
                    Padding = new Thickness(20, 5, 20, 5),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                };
                // The rank container also takes the full height, so the label sits inside 5 units
                // of vertical padding across the badge's height.
                RelativeLayout.SetHeightConstraint(rankContainer, Constraint.RelativeToParent(parent => parent.Height));

                // A fixed width of 30 keeps the rank column the same width whatever the rank's
                // text, so names start at the same x in every row.
                var rankLabel = new Label
                {
                    WidthRequest = 30,
                    TextColor = Color.FromHex("#828282"),
                    FontSize = 15,
                    FontFamily = PlatformFont("BrandonGrotesque-Black", "BrandonGrotesque-Bold.otf#BrandonGrotesque-Black"),
                };
                rankLabel.SetBinding(Label.TextProperty, "Rank");
                ((INameScope)nameScope).RegisterName("LabelMemberId", rankLabel);

                rankContainer.Content = rankLabel;
                rankLayout.Children.Add(rankContainer);
                rowLayout.Children.Add(rankLayout);

                var nameContainer = new ContentView
                {
                    Padding = new Thickness(0, 5, 20, 5),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                // StartAndExpand on the name's container takes all spare horizontal space, which
                // pushes the points and caption to the right edge.
                var nameLabel = new Label
                {
                    FontSize = 16,
                    FontFamily = PlatformFont("BrandonGrotesque-Medium", "BrandonGrotesque-Bold.otf#BrandonGrotesque-Medium"),
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetBinding(Label.TextColorProperty, "NameColour");
                nameContainer.Content = nameLabel;
                rowLayout.Children.Add(nameContainer);

                var pointsLabel = new Label
                {
                    FontSize = 30,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    FontFamily = PlatformFont("BrandonGrotesque-Black", "BrandonGrotesque-Bold.otf#BrandonGrotesque-Black"),
                };
                pointsLabel.SetBinding(Label.TextProperty, "Points");
                pointsLabel.SetBinding(Label.TextColorProperty, "PointsColour");
                rowLayout.Children.Add(pointsLabel);

                var pointsCaptionContainer = new ContentView
                {
                    Padding = new Thickness(10, 5, 10, 5),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                };
                // The caption text is fixed; only its colour is bound, to the same PointsColour as
                // the points figure.
                var pointsCaptionLabel = new Label
                {
                    Text = "POINTS",
                    FontSize = 12,
                    FontFamily = PlatformFont("BrandonGrotesque-Bold", "BrandonGrotesque-Bold.otf#BrandonGrotesque-Bold"),
                };
                pointsCaptionLabel.SetBinding(Label.TextColorProperty, "PointsColour");
                pointsCaptionContainer.Content = pointsCaptionLabel;
                rowLayout.Children.Add(pointsCaptionContainer);

                cellLayout.Children.Add(rowLayout);

                // A 2-unit strip spanning the full width sits below the row as a separator.
                var divider = new BoxView
                {
                    BackgroundColor = Color.FromHex("#F4F4F4"),
                    HeightRequest = 2,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                divider.SetBinding(VisualElement.OpacityProperty, "Opacity");
                cellLayout.Children.Add(divider);

                cell.View = cellLayout;
                return cell;
            }

            /// <summary>
            /// Picks the font string for the current platform, for example returning androidFont on
            /// Android, where the value names a font file with the face name after the '#'.
            /// </summary>
            private static string PlatformFont(string iOSFont, string androidFont)
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return iOSFont;
                    case Device.Android:
                        return androidFont;
                    default:
                        // On any other platform this returns null, so the label's FontFamily is
                        // left null and no custom face is requested.
                        return null;
                }
            }
        }
    }
}
