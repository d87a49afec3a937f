/*
 * Builds the leaderboard screen in code: a hidden wrapper holding a coming-soon message, a
 * ranked-user list, a green header showing position, an initials badge and points, and a prizes
 * button.
 */
using System;
using FFImageLoading.Forms;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.CustomUI;
using Xamarin.Forms;

namespace ElsaVel.Views
{
    public partial class LeaderboardView : ContentView
    {
        /// <summary>
        /// Starts hidden, as does StackMessage, so the view shows nothing until IsVisible is set on
        /// them.
        /// </summary>
        RelativeLayout OutWrapper;
        StackLayout StackMessage;
        ListView ViewUsers;
        StackLayout HeaderWrapper;
        Label LabelPosition;
        Label LabelPositionUnit;
        Image ShortNameImage;
        CustomLabel LabelShortName;
        Label LabelPoints;
        CustomButton ButtonPrizes;

        void InitializeComponent()
        {
            RelativeLayout rootLayout = new RelativeLayout();

            OutWrapper = new RelativeLayout
            {
                IsVisible = false
            };

            //Message shown while no leaderboard is available yet.
            StackMessage = new StackLayout
            {
                Padding = new Thickness(50),
                IsVisible = false
            };

            Label titleLabel = new Label
            {
                Text = "LEADERBOARD",
                TextColor = Color.Black,
                FontSize = 30.0,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            titleLabel.SetBinding(Label.FontFamilyProperty, new Binding("Fonts.Fly"));
            StackMessage.Children.Add(titleLabel);

            Label comingSoonLabel = new Label
            {
                Text = "COMING SOON!",
                TextColor = Color.Black,
                FontSize = 30.0,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            comingSoonLabel.SetBinding(Label.FontFamilyProperty, new Binding("Fonts.Fly"));
            StackMessage.Children.Add(comingSoonLabel);

            Label explanationLabel = new Label
            {
                Text = "Once the first round of matches is complete, come back here to see if you made the top 100!",
                TextColor = Color.Black,
                FontSize = 20.0,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            explanationLabel.SetBinding(Label.FontFamilyProperty, new Binding("Fonts.BrandonGrotesqueBold"));
            StackMessage.Children.Add(explanationLabel);

            OutWrapper.Children.Add(StackMessage,
                                    yConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Height * 0.45),
                                    widthConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Width * 1));

            //List of ranked users.
            ViewUsers = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None
            };
            ViewUsers.ItemTemplate = new DataTemplate(new LeaderboardItemTemplate().LoadDataTemplate);

            OutWrapper.Children.Add(ViewUsers,
                                    yConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Height * 0.297),
                                    heightConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Height * 0.703));

            //Header with the user's position, image and points.
            HeaderWrapper = new StackLayout
            {
                Spacing = 0
            };
            HeaderWrapper.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Colors.DarkMainGreen"));

            RelativeLayout headerLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };

            LabelPosition = new Label
            {
                Text = "",
                FontSize = 60.0,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Start
            };
            LabelPosition.SetBinding(Label.FontFamilyProperty, new Binding("Fonts.BrandonGrotesqueBlack"));

            LabelPositionUnit = new Label
            {
                Text = "",
                FontSize = 14.0,
                TextColor = Color.White,
                Margin = new Thickness(0, 0, 0, 20),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End
            };
            LabelPositionUnit.SetBinding(Label.FontFamilyProperty, new Binding("Fonts.BrandonGrotesqueBlack"));

            StackLayout positionValueStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children =
                {
                    LabelPosition,
                    LabelPositionUnit
                }
            };

            Label positionCaption = new Label
            {
                Text = "POSITION",
                FontSize = 10.0,
                TextColor = Color.White,
                Margin = new Thickness(0, -25, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
            positionCaption.SetBinding(Label.FontFamilyProperty, new Binding("Fonts.BrandonGrotesqueBlack"));

            StackLayout positionStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    positionValueStack,
                    positionCaption
                }
            };

            headerLayout.Children.Add(positionStack,
                                      xConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Width * 0),
                                      yConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Height * 0),
                                      widthConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Width * 0.5),
                                      heightConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Height * 1));

            RelativeLayout relativeLayoutForImage = new RelativeLayout
            {
                Margin = new Thickness(-20, 0, 0, 0),
                HeightRequest = 45.0,
                WidthRequest = 45.0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            ShortNameImage = new Image
            {
                Source = "round_white",
                HeightRequest = 45.0,
                WidthRequest = 45.0
            };
            relativeLayoutForImage.Children.Add(ShortNameImage,
                                                xConstraint: Constraint.RelativeToParent(
                                                    (parent) => parent.Width * 0.19),
                                                yConstraint: Constraint.RelativeToParent(
                                                    (parent) => parent.Height * 0.18));

            LabelShortName = new CustomLabel
            {
                Text = "",
                FontSize = 18.0,
                HeightRequest = 45.0,
                WidthRequest = 45.0,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(2, 4, 0, 0)
            };
            LabelShortName.SetBinding(Label.TextColorProperty, new Binding("Colors.MainGreen"));
            LabelShortName.SetBinding(Label.FontFamilyProperty, new Binding("Fonts.BrandonGrotesqueBold"));
            relativeLayoutForImage.Children.Add(LabelShortName,
                                                xConstraint: Constraint.RelativeToParent(
                                                    (parent) => parent.Width * 0.3 - 8),
                                                yConstraint: Constraint.RelativeToParent(
                                                    (parent) => parent.Height * 0.3 + 1));

            StackLayout imageStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    relativeLayoutForImage
                }
            };

            headerLayout.Children.Add(imageStack,
                                      xConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Width * 0.3),
                                      yConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Height * -0.3),
                                      widthConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Width * 0.4),
                                      heightConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Height * 1));

            LabelPoints = new Label
            {
                Text = "",
                FontSize = 60.0,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };
            LabelPoints.SetBinding(Label.FontFamilyProperty, new Binding("Fonts.BrandonGrotesqueBlack"));

            Label pointsCaption = new Label
            {
                Text = "POINTS",
                FontSize = 10.0,
                TextColor = Color.White,
                Margin = new Thickness(0, -25, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
            pointsCaption.SetBinding(Label.FontFamilyProperty, new Binding("Fonts.BrandonGrotesqueBlack"));

            StackLayout pointsStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    LabelPoints,
                    pointsCaption
                }
            };

            headerLayout.Children.Add(pointsStack,
                                      xConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Width * 0.6),
                                      yConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Height * 0),
                                      widthConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Width * 0.4),
                                      heightConstraint: Constraint.RelativeToParent(
                                          (parent) => parent.Height * 1));

            HeaderWrapper.Children.Add(headerLayout);

            OutWrapper.Children.Add(HeaderWrapper,
                                    widthConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Width * 1),
                                    heightConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Height * 0.319));

            Image diagonalEdge = new Image
            {
                Source = "green_diagonal_edge",
                Aspect = Aspect.Fill,
                Margin = new Thickness(0, -1, 0, 0)
            };
            OutWrapper.Children.Add(diagonalEdge,
                                    xConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Width * 0),
                                    yConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Height * 0.319),
                                    widthConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Width * 1),
                                    heightConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Height * 0.078));

            ButtonPrizes = new CustomButton
            {
                BackgroundColor = Color.Aqua,
                Text = "PRIZES",
                ButtonType = CustomButton.ButtonTypeEnum.Round,
                FontSize = 14.0,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 100.0,
                HeightRequest = 36.0
            };
            ButtonPrizes.SetBinding(Button.FontFamilyProperty, new Binding("Fonts.BrandonGrotesqueBold"));
            ButtonPrizes.SetBinding(Button.TextColorProperty, new Binding("Colors.MainGreen"));
            ButtonPrizes.Clicked += ButtonPrizes_Clicked;

            StackLayout prizesStack = new StackLayout
            {
                Children =
                {
                    ButtonPrizes
                }
            };
            OutWrapper.Children.Add(prizesStack,
                                    xConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Width * 0.32),
                                    yConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Height * 0.27),
                                    widthConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Width * 0.36),
                                    heightConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Width * 0.082));

            rootLayout.Children.Add(OutWrapper,
                                    widthConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Width * 1),
                                    heightConstraint: Constraint.RelativeToParent(
                                        (parent) => parent.Height * 1));

            Content = rootLayout;
        }
    }
}
