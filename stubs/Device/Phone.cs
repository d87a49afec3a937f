// Stand-in for the Android phone: does Android's part (creates MainActivity, calls OnCreate) and a person's (reads the screen, taps, types, picks, pans).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ElsaVel.Droid;
using Lottie.Forms;
using Xamarin.Forms;

namespace DeviceHost
{
    public class Phone
    {
        public static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(30);

        int _alertMark;
        int _errorMark;
        readonly System.Diagnostics.Stopwatch _sinceInput = new System.Diagnostics.Stopwatch();

        // A person takes this long at least between two inputs (the app ignores a second tab tap within a second).
        public TimeSpan Pace { get; set; } = TimeSpan.FromSeconds(1.1);

        public MainActivity Activity { get; private set; }

        public bool Idle { get; private set; }

        public IReadOnlyList<Alert> NewAlerts => MainLoop.Invoke(() => Page.Alerts.Skip(Math.Min(_alertMark, Page.Alerts.Count)).ToList());

        public IReadOnlyList<Exception> NewErrors => MainLoop.Invoke(() => MainLoop.Errors.Skip(_errorMark).ToList());

        public Page TopPage => MainLoop.Invoke(() => Top());

        // Android starts the app: it creates the launcher activity and calls its OnCreate on the main thread.
        public void Start()
        {
            MainLoop.Reset();
            Act(() =>
            {
                Activity = new MainActivity();
                Activity.PerformCreate(null);
            });
        }

        // One line of input: tap TARGET | type TARGET TEXT | pick TARGET ITEM | pan TARGET DX. Returns null, or what went wrong.
        public string Do(string input)
        {
            var m = Regex.Match(input.Trim(), @"^(\w+)\s*(.*)$");
            var args = m.Groups[2].Value;
            try
            {
                switch (m.Groups[1].Value.ToLowerInvariant())
                {
                    case "tap":
                        Tap(Unquote(args));
                        return null;
                    case "type":
                        var type = SplitTarget(args);
                        Type(type[0], type[1]);
                        return null;
                    case "pick":
                        var pick = SplitTarget(args);
                        Pick(pick[0], pick[1]);
                        return null;
                    case "pan":
                        var pan = Regex.Match(args, @"^(.+?)\s+(-?[\d.]+)$");
                        if (!pan.Success)
                        {
                            return "usage: pan TARGET DX";
                        }
                        Pan(Unquote(pan.Groups[1].Value), double.Parse(pan.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture));
                        return null;
                    default:
                        return "inputs: tap TARGET | type TARGET TEXT | pick TARGET ITEM | pan TARGET DX | quit";
                }
            }
            catch (ArgumentException e)
            {
                return e.Message;
            }
            catch (Exception e)
            {
                return "ERROR (the app crashed) " + e;
            }
        }

        public void Tap(string target)
        {
            Act(() =>
            {
                var view = Inside(target, e => e is Button || Recognizers<TapGestureRecognizer>(e).Any(), "nothing to tap");
                if (view is Button button)
                {
                    // Only Clicked is raised here, and the button's Command is run. On a device
                    // the renderer also raises Pressed and Released around a tap.
                    button.SendClicked();
                }
                else
                {
                    foreach (var tap in Recognizers<TapGestureRecognizer>(view).ToList())
                    {
                        tap.SendTapped((View)view);
                    }
                }
            });
        }

        public void Type(string target, string text)
        {
            Act(() =>
            {
                var entry = (Entry)Inside(target, e => e is Entry, "no entry");
                entry.Focus();
                // The whole text arrives in one assignment, so TextChanged fires once. A device
                // keyboard changes the text a character at a time. Completed is never raised here,
                // while a device raises it when the keyboard's done key is pressed.
                entry.Text = text;
                entry.Unfocus();
            });
        }

        public void Pick(string target, string item)
        {
            Act(() =>
            {
                var picker = (Picker)Inside(target, e => e is Picker, "no picker");
                var items = picker.Items.ToList();
                var index = items.FindIndex(i => string.Equals(i?.Trim(), item.Trim(), StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    throw new ArgumentException($"{target} has no item {item}: {string.Join(", ", items)}");
                }
                picker.SelectedIndex = index;
            });
        }

        public void Pan(string target, double dx)
        {
            Act(() =>
            {
                var view = Inside(target, e => Recognizers<PanGestureRecognizer>(e).Any(), "nothing to pan");
                foreach (var pan in Recognizers<PanGestureRecognizer>(view).ToList())
                {
                    pan.SendPan((View)view, dx, 0);
                }
            });
        }

        // The top page as an indented list of its visible elements, then the alerts and errors since the last input.
        public string Screen()
        {
            return MainLoop.Invoke(() =>
            {
                var text = new StringBuilder();
                var page = Top();
                if (page == null)
                {
                    return "(no page)";
                }
                var names = Names(page);
                Print(page, 0, names, text);
                foreach (var alert in Page.Alerts.Skip(Math.Min(_alertMark, Page.Alerts.Count)))
                {
                    text.AppendLine("ALERT " + alert);
                }
                foreach (var error in MainLoop.Errors.Skip(_errorMark))
                {
                    text.AppendLine($"ERROR {error.GetType().Name}: {error.Message}");
                }
                if (!Idle)
                {
                    text.AppendLine("(still busy)");
                }
                return text.ToString();
            });
        }

        void Act(Action action)
        {
            if (_sinceInput.IsRunning && _sinceInput.Elapsed < Pace)
            {
                System.Threading.Thread.Sleep(Pace - _sinceInput.Elapsed);
            }
            MainLoop.Invoke(() =>
            {
                _alertMark = Page.Alerts.Count;
                _errorMark = MainLoop.Errors.Count;
            });
            MainLoop.Invoke(action);
            Idle = MainLoop.WaitIdle(IdleTimeout);
            _sinceInput.Restart();
        }

        static Page Top()
        {
            var page = Application.Current?.TopPage;
            while (page is NavigationPage navigation && navigation.CurrentPage != null)
            {
                page = navigation.CurrentPage;
            }
            return page;
        }

        // The first visible element named TARGET or showing it as text (TARGET#N: the N-th), or, when it doesn't match, the first inside it that does.
        Element Inside(string target, Func<Element, bool> match, string none)
        {
            var page = Top();
            var names = Names(page);
            var number = 1;
            var m = Regex.Match(target, @"^(.*?)\s*#(\d+)$");
            if (m.Success)
            {
                target = m.Groups[1].Value;
                number = int.Parse(m.Groups[2].Value);
            }
            var found = Visible(page).Where(e => Same(names.TryGetValue(e, out var name) ? name : e.StyleId, target) || Same(Text(e), target)).Skip(number - 1).FirstOrDefault();
            if (found == null)
            {
                throw new ArgumentException($"no {target} on the screen");
            }
            return Visible(found).FirstOrDefault(e => match(e) && (!(e is VisualElement v) || v.IsEnabled)) ?? throw new ArgumentException($"{none} in {target}");
        }

        static bool Same(string a, string b)
        {
            return a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        static IEnumerable<T> Recognizers<T>(Element element)
        {
            return element is View view ? view.GestureRecognizers.OfType<T>() : Enumerable.Empty<T>();
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return element;
            foreach (var child in Children(element))
            {
                foreach (var e in Visible(child))
                {
                    yield return e;
                }
            }
        }

        static IEnumerable<Element> Children(Element element)
        {
            return element.LogicalChildren;
        }

        // x:Names: the name scopes' entries and the element fields of the app's own views, outermost first.
        static Dictionary<Element, string> Names(Element root)
        {
            var names = new Dictionary<Element, string>(ReferenceEqualityComparer.Instance);
            foreach (var element in Visible(root))
            {
                if (element.NameScope != null)
                {
                    foreach (var entry in element.NameScope)
                    {
                        if (entry.Value is Element named && !names.ContainsKey(named))
                        {
                            names[named] = entry.Key;
                        }
                    }
                }
                for (var type = element.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.Name.StartsWith("_") && !field.Name.Contains("<") && field.GetValue(element) is Element named && !names.ContainsKey(named))
                        {
                            names[named] = field.Name;
                        }
                    }
                }
            }
            return names;
        }

        static void Print(Element element, int depth, Dictionary<Element, string> names, StringBuilder text)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0))
            {
                return;
            }
            text.Append(' ', depth * 2).Append(element.GetType().Name);
            if (names.TryGetValue(element, out var name) || !string.IsNullOrEmpty(name = element.StyleId))
            {
                text.Append(' ').Append(name);
            }
            var shown = Text(element);
            if (shown != null)
            {
                text.Append(" \"").Append(shown).Append('"');
            }
            var detail = Detail(element);
            if (detail != null)
            {
                text.Append(" [").Append(detail).Append(']');
            }
            text.AppendLine();
            foreach (var child in Children(element))
            {
                Print(child, depth + 1, names, text);
            }
        }

        // The text a person reads on the element (what TARGET matches besides x:Name).
        static string Text(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.Text ?? (label.FormattedText == null ? null : string.Concat(label.FormattedText.Spans.Select(s => s.Text)));
                case Button button:
                    return button.Text;
                default:
                    return null;
            }
        }

        static string Detail(Element element)
        {
            switch (element)
            {
                case Entry entry:
                    return $"entry \"{entry.Text}\"" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : $" ({entry.Placeholder})");
                case Image image:
                    return image.Source == null ? null : "image " + Source(image.Source);
                case AnimationView animation:
                    return "animation " + animation.Animation;
                case Picker picker:
                    return (picker.SelectedIndex < 0 ? $"picker ({picker.Title})" : $"picked \"{picker.SelectedItem}\"") + " of " + string.Join(" | ", picker.Items);
                case WebView web:
                    return web.Source == null ? null : "web " + WebPage(web.Source);
                default:
                    return null;
            }
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return source.ToString();
            }
        }

        static string WebPage(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url:
                    return url.Url;
                case HtmlWebViewSource html:
                    var body = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html.Html ?? "", @"(?s)<head.*?</head>|<[^>]*>", " "), @"\s+", " ")).Trim();
                    return "html: " + (body.Length > 200 ? body.Substring(0, 200) + "..." : body);
                default:
                    return source.ToString();
            }
        }

        static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }

        // "TARGET REST" or "\"TARGET WITH SPACES\" REST"
        static string[] SplitTarget(string args)
        {
            var m = Regex.Match(args.Trim(), "^(?:\"([^\"]*)\"|(\\S+))\\s*(.*)$");
            if (!m.Success)
            {
                throw new ArgumentException("no target");
            }
            return new[] { m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value, m.Groups[3].Value };
        }
    }
}
