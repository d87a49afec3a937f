// Stand-in for Xamarin.Forms (no registry here serves it): value types and small enums (Color, Thickness, LayoutOptions, Keyboard, image and web sources).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum SeparatorVisibility { Default, None }
    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct Color : IEquatable<Color>
    {
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        readonly bool _isSet;

        public Color(double r, double g, double b, double a) { R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); _isSet = true; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        static double Clamp(double v) => Math.Min(1, Math.Max(0, v));

        public bool IsDefault => !_isSet;

        /// <summary>
        /// Default is the zero struct, so R, G, B and A read 0 here, whereas Xamarin.Forms'
        /// Color.Default reports -1 for each component.
        /// </summary>
        public static readonly Color Default = default(Color);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color Purple = FromRgb(128, 0, 128);
        public static readonly Color Aqua = FromRgb(0, 255, 255);
        public static readonly Color Gray = FromRgb(128, 128, 128);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0, 1);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        /// <summary>"#rgb", "#argb", "#rrggbb", "#aarrggbb" ('#' optional).</summary>
        public static Color FromHex(string hex)
        {
            if (hex == null) return Default;
            var h = hex.Trim().TrimStart('#');
            if (!IsHex(h)) return Default;
            int P(int start, int len) { var s = h.Substring(start, len); return int.Parse(len == 1 ? s + s : s, NumberStyles.HexNumber); }
            switch (h.Length)
            {
                case 3: return FromRgb(P(0, 1), P(1, 1), P(2, 1));
                case 4: return FromRgba(P(1, 1), P(2, 1), P(3, 1), P(0, 1));
                case 6: return FromRgb(P(0, 2), P(2, 2), P(4, 2));
                case 8: return FromRgba(P(2, 2), P(4, 2), P(6, 2), P(0, 2));
                default: return Default;
            }
        }

        static bool IsHex(string h) => (h.Length == 3 || h.Length == 4 || h.Length == 6 || h.Length == 8) && h.All(Uri.IsHexDigit);

        /// <summary>XAML and binding text: a hex value or a colour name.</summary>
        public static Color Parse(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("#") || IsHex(v)) return FromHex(v);
            if (v.StartsWith("Color.")) v = v.Substring(6);
            // Only the colour names declared in this struct resolve, matched ignoring case;
            // Xamarin.Forms accepts its far longer list of named colours.
            var field = typeof(Color).GetField(v, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field != null) return (Color)field.GetValue(null);
            // This stub throws FormatException here and in the other Parse methods below, where
            // Xamarin.Forms' type converters throw InvalidOperationException.
            throw new FormatException($"Cannot convert \"{value}\" into Color");
        }

        public string ToHex()
        {
            int C(double v) => (int)Math.Round(v * 255);
            return $"#{C(A):X2}{C(R):X2}{C(G):X2}{C(B):X2}";
        }

        /// <summary>
        /// Gives "Default" or the ToHex text; Xamarin.Forms' Color.ToString instead lists A, R, G,
        /// B, Hue, Saturation and Luminosity.
        /// </summary>
        public override string ToString() => IsDefault ? "Default" : ToHex();
        public bool Equals(Color other) => _isSet == other._isSet && R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(_isSet, R, G, B, A);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);

        /// <summary>"1", "1,2" or "1,2,3,4".</summary>
        public static Thickness Parse(string value)
        {
            var n = value.Split(',').Select(p => double.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
            switch (n.Length)
            {
                case 1: return new Thickness(n[0]);
                case 2: return new Thickness(n[0], n[1]);
                case 4: return new Thickness(n[0], n[1], n[2], n[3]);
                default: throw new FormatException($"Cannot convert \"{value}\" into Thickness");
            }
        }

        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public static LayoutOptions Parse(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("LayoutOptions.")) v = v.Substring(14);
            var field = typeof(LayoutOptions).GetField(v, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field == null) throw new FormatException($"Cannot convert \"{value}\" into LayoutOptions");
            return (LayoutOptions)field.GetValue(null);
        }

        public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public override string ToString() => $"{Width}x{Height}";
    }

    public class Keyboard
    {
        readonly string _name;
        Keyboard(string name) { _name = name; }

        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Plain { get; } = new Keyboard("Plain");
        public static Keyboard Chat { get; } = new Keyboard("Chat");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Url { get; } = new Keyboard("Url");

        public static Keyboard Parse(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("Keyboard.")) v = v.Substring(9);
            return (Keyboard)typeof(Keyboard).GetProperty(v, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null)
                ?? throw new FormatException($"Cannot convert \"{value}\" into Keyboard");
        }

        public override string ToString() => _name;
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        /// <summary>
        /// Only an absolute URI whose scheme starts with "http" becomes a UriImageSource here;
        /// Xamarin.Forms makes one for any absolute URI except a file URI, so an ftp address gives
        /// a UriImageSource there and a FileImageSource here.
        /// </summary>
        public static implicit operator ImageSource(string source)
            => source == null ? null : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") ? FromUri(uri) : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override string ToString() => Uri?.ToString();
    }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => url == null ? null : new UrlWebViewSource { Url = url };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
        public override string ToString() => Url;
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
        public string BaseUrl { get; set; }
        public override string ToString() => Html;
    }
}
