// Stands in for the Android phone: starts the app as a tap on its icon does, shows the screen as text with numbered elements, and takes the user's commands from standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Widget;
using ELNORO.RalnoRo.Droid;
using ELNORO.RalnoRo.Droid.Widget;
using Plugin.PushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Phone
{
    public static class Program
    {
        // The widgets the home screen offers, by type number.
        static readonly Type[] Widgets = { typeof(WidgetHeute), typeof(WidgetHeuteUhr), typeof(WidgetDetail), typeof(WidgetUebersicht) };
        static readonly List<Action<string>> Elements = new List<Action<string>>();
        static readonly StringBuilder Screen = new StringBuilder();
        static int _widget;

        public static void Main()
        {
            // The phone keeps the app's data between runs; deleting the folder is a fresh install.
            var home = Environment.GetEnvironmentVariable("PHONE_HOME") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "ELNORO.RalnoRo.Phone");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            DiagnosticListener.AllListeners.Subscribe(new Requests());
            // The phone's language (as Android, it sets the culture of the app's dates and numbers): PHONE_LANGUAGE, a German phone unless set.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(Environment.GetEnvironmentVariable("PHONE_LANGUAGE") ?? "de-DE");

            Run(() => ActivityThread.Launch(typeof(MainActivity).Assembly));
            Run(Print);
            for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
            {
                Console.WriteLine("> " + line);
                var words = line.TrimStart().Split(' ', 3);
                var print = false;
                Run(() => print = Command(words[0], words.Skip(1).ToArray()));
                if (print)
                    Run(Print);
            }
        }

        /// <summary>False where nothing of the app's screen is to show.</summary>
        static bool Command(string command, string[] args)
        {
            switch (command)
            {
                case "tap":
                case "type":
                    OnMain(() => Elements[int.Parse(args[0]) - 1](args.ElementAtOrDefault(1)));
                    break;
                case "back":
                    OnMain(() =>
                    {
                        if (Forms.Dialog is AlertArguments alert)
                            Forms.Answer(alert.Cancel);
                        else if (Forms.Dialog is ActionSheetArguments sheet)
                            Forms.Answer(sheet.Cancel);
                        else
                            ActivityThread.Current?.OnBackPressed();
                    });
                    break;
                case "tab":
                    OnMain(() => ((TabbedPage)Application.Current.MainPage).CurrentPage = ((TabbedPage)Application.Current.MainPage).Children[int.Parse(args[0])]);
                    break;
                case "resume":
                    ActivityThread.Resume();
                    break;
                case "push":
                    var data = string.Join(" ", args).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => (object)p[1]);
                    OnMain(() => ((PushNotificationManager)CrossPushNotification.Current).OpenNotification(data));
                    break;
                case "token":
                    OnMain(() => ((PushNotificationManager)CrossPushNotification.Current).RefreshToken(string.Join(" ", args)));
                    break;
                case "widget":
                    // Widgets are on the home screen, so the user leaves the app to place one.
                    ActivityThread.Home();
                    _widget = int.Parse(args[1]);
                    var context = Android.App.Application.Context;
                    var provider = new ComponentName(context, Java.Lang.Class.FromType(Widgets[int.Parse(args[0])]));
                    // The widget id is whatever the command names, where a real home screen first
                    // allocates an id itself before binding it.
                    AppWidgetManager.GetInstance(context).BindAppWidgetIdIfAllowed(_widget, provider);
                    OnMain(() => context.SendBroadcast(new Intent(context, Widgets[int.Parse(args[0])]).SetAction(AppWidgetManager.ActionAppwidgetUpdate).PutExtra(AppWidgetManager.ExtraAppwidgetIds, new[] { _widget })));
                    break;
                case "rotate":
                    OnMain(() =>
                    {
                        Forms.Turn();
                        Xamarin.Essentials.DeviceDisplay.Turn();
                    });
                    break;
                case "network":
                    OnMain(() => Android.Net.ConnectivityManager.Online = args[0] == "on");
                    break;
                default:
                    Console.WriteLine("commands: tap N, type N text, back, tab N, resume, push KEY=VALUE..., token TEXT, widget TYPE ID, rotate, network on|off, quit");
                    return false;
            }
            return true;
        }

        static void Print()
        {
            // What the app fetches off the UI thread (a search) is on a phone's screen a moment later (at most 10 s).
            for (int quiet = 0, i = 0; quiet < 2 && i < 400; quiet = Requests.Quiet ? quiet + 1 : 0, i++)
                Thread.Sleep(25);
            OnMain(ShowScreen);
            Console.Write(Screen);
        }

        /// <summary>Runs what the user does; what fails is printed and the phone goes on.</summary>
        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e);
            }
        }

        static void OnMain(Action action)
        {
            Device.InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();
            Forms.WaitIdle();
        }

        /// <summary>The views of the widget by id name, with a number on those shown that send an intent when tapped, and the rows of its lists.</summary>
        static void ShowWidget(RemoteViews views, string indent, PendingIntent template = null)
        {
            foreach (var view in views?.Set ?? new Dictionary<int, Dictionary<string, object>>())
            {
                var text = $"{Name(typeof(Resource.Id), view.Key)}: " + string.Join(", ", view.Value.Select(v => v.Key + "=" + (v.Key == "image" ? Name(typeof(Resource.Drawable), (int)v.Value)
                    : v.Value is PendingIntent p ? p.Intent.Action : v.Value is Intent i ? i.Component?.ClassName.Split('.').Last() ?? template?.Intent.Action : v.Value is string s ? $"\"{s}\"" : v.Value)));
                // A view set Gone is still printed, without a number so it cannot be tapped,
                // whereas Android does not show it at all.
                if (Equals(view.Value.GetValueOrDefault("visibility"), Android.Views.ViewStates.Gone))
                    Line(indent, text);
                else if (view.Value.GetValueOrDefault("click") is PendingIntent click)
                    Act(indent, text, _ => click.Send());
                else if (view.Value.GetValueOrDefault("fillIn") is Intent fillIn)
                    Act(indent, text, _ => template.Send(Android.App.Application.Context, 0, fillIn));
                else
                    Line(indent, text);
                if (view.Value.ContainsKey("adapter"))
                    foreach (var row in AppWidgetManager.GetInstance(null).GetListRows(_widget, view.Key))
                    {
                        Line(indent + "  ", "-");
                        ShowWidget(row, indent + "    ", view.Value.GetValueOrDefault("template") as PendingIntent);
                    }
            }
        }

        static string Name(Type resources, int id) => resources.GetFields().FirstOrDefault(f => (int)f.GetRawConstantValue() == id)?.Name ?? id.ToString();

        /// <summary>The page on screen (its title, toolbar items and views), and the dialog over it.</summary>
        static void ShowScreen()
        {
            Elements.Clear();
            Screen.Clear();
            if (!ActivityThread.OnScreen)
            {
                Screen.AppendLine("(home screen)");
                var views = AppWidgetManager.GetInstance(null).GetShownViews(_widget);
                if (views != null)
                    Screen.AppendLine($"== widget {_widget}: {Name(typeof(Resource.Layout), views.LayoutId)}");
                ShowWidget(views, "  ");
                return;
            }
            var page = Application.Current.NavigationProxy.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            var toolbar = new List<ToolbarItem>();
            for (; page is IPageContainer<Page> container; page = container.CurrentPage)
            {
                toolbar.AddRange(page.ToolbarItems);
                if (page is TabbedPage tabs)
                    Screen.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select((t, i) => $"{i} {t.Title}" + (t == tabs.CurrentPage ? " *" : ""))));
            }
            Screen.AppendLine($"== {page.Title} ==");
            foreach (var item in toolbar.Concat(page.ToolbarItems))
                Act("", "toolbar: " + (item.Text ?? Source(item.IconImageSource)), _ => ((IMenuItemController)item).Activate());
            Show(page, "");
            switch (Forms.Dialog)
            {
                case AlertArguments alert:
                    Screen.AppendLine($"== dialog: {alert.Title} ==").AppendLine(alert.Message);
                    foreach (var button in new[] { alert.Accept, alert.Cancel }.Where(b => b != null))
                        Act("", button, _ => Forms.Answer(button));
                    break;
                case ActionSheetArguments sheet:
                    Screen.AppendLine($"== dialog: {sheet.Title} ==");
                    foreach (var button in new[] { sheet.Destruction }.Concat(sheet.Buttons).Append(sheet.Cancel).Where(b => b != null))
                        Act("", button, _ => Forms.Answer(button));
                    break;
            }
        }

        /// <summary>Each view as text, with a number on what a finger can tap or type into.</summary>
        static void Show(Element element, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View view)
            {
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                    Act(indent, "(tap)", _ => tap.SendTapped(view));
                if (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    indent += "  ";
            }
            switch (element)
            {
                case Label label:
                    Line(indent, label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);
                    return;
                case Button button:
                    Act(indent, $"button: {button.Text}", _ => button.SendClicked());
                    return;
                case ImageButton imageButton:
                    Act(indent, $"button: <{Source(imageButton.Source)}>", _ => imageButton.SendClicked());
                    return;
                case InputView input:
                    // Typed text replaces the whole text at once and then raises Completed or the
                    // search, as if the user had pressed enter; a real keyboard changes the text
                    // one key at a time.
                    Act(indent, $"{input.GetType().Name.ToLowerInvariant()}: {input.Text} ({input.Placeholder})", text =>
                    {
                        input.Text = text;
                        (input as Entry)?.SendCompleted();
                        (input as SearchBar)?.OnSearchButtonPressed();
                    });
                    return;
                case Switch toggle:
                    // A disabled switch is shown greyed and does not move under the finger.
                    Act(indent, "switch: " + (toggle.IsToggled ? "on" : "off") + (toggle.IsEnabled ? "" : " (disabled)"), _ => toggle.IsToggled ^= toggle.IsEnabled);
                    return;
                case Slider slider:
                    Act(indent, $"slider: {slider.Value}", value => slider.Value = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
                    return;
                case Image image:
                    Line(indent, $"<{Source(image.Source)}>");
                    return;
                case WebView web:
                    // A page's text is shown as a browser shows it, without its head and tags.
                    var html = (web.Source as HtmlWebViewSource)?.Html ?? "";
                    Line(indent, $"<web {(web.Source as UrlWebViewSource)?.Url}{Regex.Replace(Regex.Replace(html, "<head.*</head>|<[^>]*>", " ", RegexOptions.Singleline), @"\s+", " ")}>");
                    return;
                case MR.Gestures.Grid grid:
                    Act(indent, "(tap)", _ => grid.Tap());
                    indent += "  ";
                    break;
                case MR.Gestures.StackLayout stack:
                    Act(indent, "(tap)", _ => stack.Tap());
                    indent += "  ";
                    break;
                case RefreshView refresh:
                    Act(indent, "(pull to refresh)", _ => refresh.IsRefreshing = true);
                    break;
                case SwipeView swipe:
                    // The items of all four sides are listed and can be tapped at once, where a
                    // real finger must first swipe a side open.
                    foreach (var item in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }.SelectMany(i => i).OfType<SwipeItem>())
                        Act(indent, $"swipe: {item.Text}", _ => item.OnInvoked());
                    break;
                case ItemsView items:
                    ShowItems(items, items.ItemsSource, items.ItemTemplate, indent);
                    return;
                case CarouselView.FormsPlugin.Abstractions.CarouselViewControl carousel:
                    ShowItems(carousel, carousel.ItemsSource, carousel.ItemTemplate, indent);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Show(child, indent);
        }

        /// <summary>
        /// Lists are drawn by renderers, so the phone builds each item's view from the template with
        /// the item as its binding context (group headers too); a selectable item can be tapped.
        /// </summary>
        static void ShowItems(View list, IEnumerable source, DataTemplate template, string indent)
        {
            var grouped = (list as GroupableItemsView)?.IsGrouped == true;
            var empty = true;
            foreach (var entry in source ?? Array.Empty<object>())
            {
                empty = false;
                if (grouped)
                    Show(Realize(((GroupableItemsView)list).GroupHeaderTemplate, entry, list), indent);
                foreach (var item in grouped ? (IEnumerable)entry : new[] { entry })
                {
                    if (list is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                        Act(indent, "item" + (selectable.SelectedItem == item || selectable.SelectedItems.Contains(item) ? " (selected)" : ""), _ =>
                        {
                            if (selectable.SelectionMode == SelectionMode.Single)
                                selectable.SelectedItem = item;
                            else if (!selectable.SelectedItems.Remove(item))
                                selectable.SelectedItems.Add(item);
                        });
                    else
                        Line(indent, "-");
                    // Each item's view is built from the template on every print, unlike a real
                    // list, which builds views only for the rows on screen and reuses them.
                    Show(item as View ?? Realize(template, item, list), indent + "  ");
                }
            }
            if (empty && list is ItemsView { EmptyView: not null } itemsView)
                Show(itemsView.EmptyView as View ?? new Label { Text = itemsView.EmptyView.ToString() }, indent);
        }

        static View Realize(DataTemplate template, object item, View list)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, list);
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = list;
            return view;
        }

        static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            FontImageSource font => font.Glyph,
            null => "no image",
            _ => source.GetType().Name
        };

        static void Line(string indent, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
                Screen.AppendLine(indent + text.Trim().Replace("\n", "\n" + indent));
        }

        static void Act(string indent, string text, Action<string> action)
        {
            Elements.Add(action);
            Screen.AppendLine($"{indent}[{Elements.Count}] {text}");
        }
    }

    /// <summary>The app's HTTP requests: quiet when no work waits for the thread pool, no request is unanswered and the last answer is 100 ms old.</summary>
    sealed class Requests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int _open;
        static long _answered;

        public static bool Quiet => ThreadPool.PendingWorkItemCount == 0 && Volatile.Read(ref _open) == 0 && Environment.TickCount64 - Interlocked.Read(ref _answered) > 100;

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref _open);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Exchange(ref _answered, Environment.TickCount64);
                Interlocked.Decrement(ref _open);
            }
        }

        public void OnCompleted() { }

        public void OnError(Exception error) { }
    }
}
