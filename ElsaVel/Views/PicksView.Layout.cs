/*
 * Builds the picks screen in code as one RelativeLayout whose children are placed by fractions of
 * its size. It stacks full-size background boxes, the round title, two team images around a 'vs'
 * icon, a large points label and a description. At the bottom sits a hidden margin picker: five
 * option labels above a slider track, with a draggable PanContainer holding the button. Fonts are
 * bound by path on the binding context, and the hidden parts are kept in fields.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using ElsaVel.BusinessLogic;
using ElsaVel.CustomUI;

namespace ElsaVel.Views {
	public partial class PicksView : ContentView {
		/// <summary>
		/// Root of the view; every element below is added to it directly or inside one of its
		/// children.
		/// </summary>
		private RelativeLayout PickWrapper;
		private BoxView BoxViewFullScreen, ViewTop, ViewBottom, PatchViewTop;
		private Label LabelRound, LabelDescription, LabelFirstMargin, LabelFirstMarginSymbol, LabelSecondMargin, LabelSecondMarginSymbol,
			LabelThirdMargin, LabelThirdMarginSymbol, LabelFourMargin, LabelFourMarginSymbol, LabelFifthMargin, LabelFifthMarginSymbol;
		private CachedImage TeamNameTop, TeamNameBottom;
		private CustomLabel LabelPoints;
		private Image LabelVs, ImageSliderButton;
		private StackLayout MarginPickWrapper;
		private PanContainer PanContainer;

		private void InitializeComponent () {
			// One grey shared by the slider track, the slider button background and the NEXT
			// label.
			var sliderGray = Color.FromHex ("#CCCCCC");

			PickWrapper = new RelativeLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			// Later children draw above earlier ones, so this box is the bottom layer; without x
			// or y constraints each full-size box sits at the origin.
			BoxViewFullScreen = new BoxView { BackgroundColor = Color.Purple };
			PickWrapper.Children.Add (BoxViewFullScreen,
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent (parent => parent.Height));

			ViewTop = new BoxView { BackgroundColor = Color.Red };
			PickWrapper.Children.Add (ViewTop,
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent (parent => parent.Height));

			ViewBottom = new BoxView { BackgroundColor = Color.Blue };
			PickWrapper.Children.Add (ViewBottom,
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent (parent => parent.Height));

			LabelRound = new Label {
				Text = "ROUND 9",
				TextColor = Color.White,
				FontSize = 16,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			// Binds the font family to a path on the binding context, so the default font shows
			// until a context with that property is set.
			LabelRound.SetBinding (Label.FontFamilyProperty, "Fonts.BrandonGrotesqueBold");
			// Full width with centred text, top at 6% of the height; for example, 36 on a 600-high
			// view.
			PickWrapper.Children.Add (LabelRound,
				yConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.06),
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width));

			TeamNameTop = new CachedImage { Aspect = Aspect.AspectFit };
			// Shifted right by 1.5% while keeping the full width, so it overhangs the right edge;
			// its height spans 11.2% to 41.2%.
			PickWrapper.Children.Add (TeamNameTop,
				xConstraint: Constraint.RelativeToParent (parent => parent.Width * 0.015),
				yConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.112),
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.3));

			// Starts hidden; the negative vertical margins and the 15-unit translation let the
			// 116-point text overlap its neighbours instead of enlarging its row.
			LabelPoints = new CustomLabel {
				TranslationY = 15,
				Margin = new Thickness (0, -30, 0, -30),
				LineHeight = 20,
				IsVisible = false,
				Text = "DRAW",
				TextColor = Color.White,
				FontSize = 116,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			LabelPoints.SetBinding (Label.FontFamilyProperty, "Fonts.BrandonGrotesqueBlack");
			var pointsLayout = new StackLayout {
				Padding = new Thickness (10),
				Spacing = 0,
				Children = { LabelPoints }
			};
			// Top at 15%, inside the span of the top team image, and drawn above that image
			// because it is added later.
			PickWrapper.Children.Add (pointsLayout,
				yConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.15),
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width));

			LabelDescription = new Label {
				IsVisible = false,
				Text = "CHOOSE MARGIN OR DRAW",
				TextColor = Color.White,
				FontSize = 15,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			LabelDescription.SetBinding (Label.FontFamilyProperty, "Fonts.BrandonGrotesqueBold");
			var descriptionLayout = new StackLayout {
				Padding = new Thickness (10),
				Spacing = 0,
				Children = { LabelDescription }
			};
			PickWrapper.Children.Add (descriptionLayout,
				yConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.5),
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width));

			TeamNameBottom = new CachedImage { Aspect = Aspect.AspectFit };
			// Spans 66.9% to 96.9% of the height, with the same offset and size as the top image.
			PickWrapper.Children.Add (TeamNameBottom,
				xConstraint: Constraint.RelativeToParent (parent => parent.Width * 0.015),
				yConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.669),
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.3));

			LabelVs = new Image {
				Source = "icon_vs",
				HeightRequest = 61,
				WidthRequest = 61
			};
			// Left edge at 42% of the width, so the 61-wide icon is centred only where 0.42 W +
			// 30.5 = 0.5 W, a width of about 381.
			PickWrapper.Children.Add (LabelVs,
				xConstraint: Constraint.RelativeToParent (parent => parent.Width * 0.42),
				yConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.45));

			MarginPickWrapper = new StackLayout {
				IsVisible = false,
				Spacing = 0
			};

			// The five labels follow the order of the MarginRange buckets; DRAW is larger and
			// fully opaque, and the four ranges start at 40% opacity.
			LabelFirstMargin = CreateOptionLabel ("DRAW", 20, "Fonts.BrandonGrotesqueBlack", 1);
			LabelFirstMargin.VerticalOptions = LayoutOptions.Start;
			LabelFirstMarginSymbol = CreateOptionLabel ("|", 15, "Fonts.BrandonGrotesqueMedium", 1);
			LabelFirstMarginSymbol.VerticalOptions = LayoutOptions.CenterAndExpand;

			LabelSecondMargin = CreateOptionLabel ("1-10", 15, "Fonts.BrandonGrotesqueMedium", 0.4);
			LabelSecondMarginSymbol = CreateOptionLabel ("|", 15, "Fonts.BrandonGrotesqueMedium", 0.4);
			LabelThirdMargin = CreateOptionLabel ("11-20", 15, "Fonts.BrandonGrotesqueMedium", 0.4);
			LabelThirdMarginSymbol = CreateOptionLabel ("|", 15, "Fonts.BrandonGrotesqueMedium", 0.4);
			LabelFourMargin = CreateOptionLabel ("21-30", 15, "Fonts.BrandonGrotesqueMedium", 0.4);
			LabelFourMarginSymbol = CreateOptionLabel ("|", 15, "Fonts.BrandonGrotesqueMedium", 0.4);
			LabelFifthMargin = CreateOptionLabel ("31+", 15, "Fonts.BrandonGrotesqueMedium", 0.4);
			LabelFifthMarginSymbol = CreateOptionLabel ("|", 15, "Fonts.BrandonGrotesqueMedium", 0.4);

			// All five columns use FillAndExpand, so they share the row's spare width equally; the
			// DRAW column is also raised by 10.
			var marginOptions = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children = {
					new StackLayout {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						TranslationY = -10,
						Children = { LabelFirstMargin, LabelFirstMarginSymbol }
					},
					new StackLayout {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Children = { LabelSecondMargin, LabelSecondMarginSymbol }
					},
					new StackLayout {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Children = { LabelThirdMargin, LabelThirdMarginSymbol }
					},
					new StackLayout {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Children = { LabelFourMargin, LabelFourMarginSymbol }
					},
					new StackLayout {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Children = { LabelFifthMargin, LabelFifthMarginSymbol }
					}
				}
			};
			MarginPickWrapper.Children.Add (marginOptions);

			var sliderLayout = new RelativeLayout { BackgroundColor = Color.White };

			var sliderTrack = new BoxView {
				BackgroundColor = sliderGray,
				HeightRequest = 3
			};
			// The track runs from 5% to 95% of the strip's width at y 24; for example, a 400-wide
			// strip gives x 20 and width 360.
			sliderLayout.Children.Add (sliderTrack,
				xConstraint: Constraint.RelativeToParent (parent => parent.Width * 0.05),
				yConstraint: Constraint.Constant (24),
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width * 0.9));

			ImageSliderButton = new Image {
				Source = "slider_button",
				BackgroundColor = sliderGray,
				HeightRequest = 50,
				WidthRequest = 50,
				HorizontalOptions = LayoutOptions.Center
			};

			var nextLabel = new Label {
				Text = "NEXT",
				IsVisible = false,
				TextColor = Color.White,
				FontSize = 11,
				BackgroundColor = sliderGray,
				Margin = new Thickness (0, -33, 0, 0),
				HorizontalOptions = LayoutOptions.Center
			};
			nextLabel.SetBinding (Label.FontFamilyProperty, "Fonts.BrandonGrotesqueBlack");

			// Stacks the round image, the 50-unit button and the hidden NEXT label, which its -33
			// top margin pulls up over the button.
			var sliderStack = new StackLayout {
				Spacing = 0,
				Children = {
					new Image {
						Source = "pickscore_round",
						HeightRequest = 23
					},
					ImageSliderButton,
					nextLabel
				}
			};
			sliderStack.SetValue (RelativeLayout.YConstraintProperty, Constraint.Constant (-23));

			// Its margins move the dragged stack 53 left and 21 up from an x of 5% of the width,
			// the same x where the track starts.
			PanContainer = new PanContainer {
				Margin = new Thickness (-53, -21, 0, 0),
				Content = sliderStack
			};
			sliderLayout.Children.Add (PanContainer,
				xConstraint: Constraint.RelativeToParent (parent => parent.Width * 0.05));

			MarginPickWrapper.Children.Add (sliderLayout);
			// Starts at 70% of the height and is 30% tall plus 1, so it ends 1 unit below the
			// bottom; on a 600-high view it has y 420 and height 181.
			PickWrapper.Children.Add (MarginPickWrapper,
				yConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.7),
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.3 + 1));

			// Spans -50% to 0% of the height, entirely above the top edge; because it is added
			// last, it draws over everything.
			PatchViewTop = new BoxView { BackgroundColor = Color.White };
			PickWrapper.Children.Add (PatchViewTop,
				yConstraint: Constraint.RelativeToParent (parent => parent.Height * -0.5),
				widthConstraint: Constraint.RelativeToParent (parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent (parent => parent.Height * 0.5));

			Content = PickWrapper;
		}

		/// <summary>
		/// Builds one white, centred option label with the given size and opacity, its font family
		/// bound by path like the other labels.
		/// </summary>
		static Label CreateOptionLabel (string text, double fontSize, string fontPath, double opacity) {
			var label = new Label {
				Text = text,
				TextColor = Color.White,
				FontSize = fontSize,
				Opacity = opacity,
				HorizontalOptions = LayoutOptions.Center
			};
			label.SetBinding (Label.FontFamilyProperty, fontPath);
			return label;
		}
	}
}
