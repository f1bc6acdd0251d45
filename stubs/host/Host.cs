// Stand-in for the phone: runs the app on a UI thread of its own, shows its screen as text and takes a user's
// commands (tab, tap, type, back, refresh, scroll, show).
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DRABETRO.Host;

/// <summary>
/// Runs the app's UI work one action at a time on a background thread named UI, which Post feeds
/// through a blocking queue. Run parses a verb and an optional number, and Do acts on the current
/// page or on the items numbered by the last Render. Screen then polls until no queued action,
/// counted HTTP request or thread-pool item is pending and four polls in a row render the same
/// text, or until 15 seconds pass. An exception thrown by a queued action sets Crashed and ends
/// that polling.
/// </summary>
public sealed class Host : SynchronizationContext, IPlatformServices
{
    readonly BlockingCollection<Action> queue = new();
    readonly Action<string> output;
    readonly List<object> targets = new();
    int pending, requests;
    App app;

    public Host(string backend, Action<string> output)
    {
        this.output = output;
        if (backend != null) Helpers.Settings.BackendUrl = backend;
        CountRequests();
        new Thread(Loop) { IsBackground = true, Name = "UI" }.Start();
        Device.PlatformServices = this;
        Invoke(() => { app = new App(); app.MainPage.SendAppearing(); });
    }

    public bool Crashed { get; private set; }

    // the phone's part of Xamarin.Forms
    public void BeginInvokeOnMainThread(Action action) => Post(_ => action(), null);
    /// <summary>
    /// This only prints the URI, whereas Xamarin.Forms on a device hands it to the platform to
    /// open.
    /// </summary>
    public void OpenUriAction(Uri uri) => output("OPEN " + uri);
    /// <summary>
    /// This prints the alert and at once completes with false, as if cancel were chosen, whereas
    /// Xamarin.Forms on a device shows a dialog, waits for the user and gives true for accept.
    /// </summary>
    public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
    {
        output($"ALERT {title}: {message} [{cancel}]");
        return Task.FromResult(false);
    }

    /// <summary>
    /// This queues the callback for the UI thread, where the base SynchronizationContext would send
    /// it to the thread pool, and counts it as pending until Loop has run it.
    /// </summary>
    public override void Post(SendOrPostCallback d, object state)
    {
        Interlocked.Increment(ref pending);
        queue.Add(() => d(state));
    }

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception e)
            {
                Crashed = true;
                output("CRASH " + e);
            }
            finally { Interlocked.Decrement(ref pending); }
        }
    }

    T Invoke<T>(Func<T> func)
    {
        var done = new TaskCompletionSource<T>();
        Post(_ => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } }, null);
        return done.Task.GetAwaiter().GetResult();
    }

    void Invoke(Action action) => Invoke(() => { action(); return 0; });

    // counts the app's HTTP requests in flight, so that the screen is printed once they are answered
    void CountRequests()
    {
        DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref requests);
                    if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref requests);
                }), (name, a, b) => true);
        }));
    }

    sealed class Observer<T>(Action<T> next) : IObserver<T>
    {
        public void OnNext(T value) => next(value);
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }

    // waits until the app is idle (no UI or queued work, no request, the same screen three times) and prints the screen
    public string Screen()
    {
        string last = null;
        var stable = 0;
        var deadline = DateTime.UtcNow.AddSeconds(15);
        while (!Crashed)
        {
            Thread.Sleep(60);
            if (Volatile.Read(ref pending) > 0 || Volatile.Read(ref requests) > 0 || ThreadPool.PendingWorkItemCount > 0) { stable = 0; continue; }
            var screen = Invoke(Render);
            if (screen == last && ++stable >= 3 || DateTime.UtcNow > deadline) return screen;
            if (screen != last) stable = 0;
            last = screen;
        }
        return last;
    }

    public string Run(string command)
    {
        var words = command.Trim().Split(' ', 3);
        var n = words.Length > 1 && int.TryParse(words[1], out var number) ? number : 0;
        var error = Invoke(() => Do(words[0], n, words));
        if (error != null) output(error);
        return Screen();
    }

    string Do(string verb, int n, string[] words)
    {
        var tabs = (TabbedPage)app.MainPage;
        var navigation = tabs.CurrentPage as NavigationPage;
        var target = n >= 1 && n <= targets.Count ? targets[n - 1] : null;
        switch (verb)
        {
            case "show": return null;
            case "tab":
                if (n < 1 || n > tabs.Children.Count) return "no tab " + n;
                tabs.CurrentPage = tabs.Children[n - 1];
                return null;
            case "back":
                if (!(navigation?.NavigationStack.Count > 1)) return "nothing to go back to";
                navigation.PopAsync();
                return null;
            case "refresh":
                var list = Views(Page.Content).OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled);
                if (list == null) return "nothing to refresh here";
                list.BeginRefresh();
                return null;
            case "scroll":
                var scroll = Views(Page.Content).OfType<ScrollView>().FirstOrDefault();
                if (scroll == null) return "nothing to scroll here";
                scroll.ScrollToAsync(0, n, false);
                return null;
            case "type":
                if (!(target is Editor editor) || words.Length < 3) return "usage: type N TEXT, N an editor";
                editor.Text = words[2];
                return null;
            case "tap":
                switch (target)
                {
                    case Cell cell: ((ListView)cell.Parent).NotifyRowTapped(cell); return null;
                    case Button button: button.SendClicked(); return null;
                    case ToolbarItem item:
                        if (!item.IsEnabled) return item.Text + " is disabled";
                        item.Activate();
                        return null;
                    case View view:
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(view);
                        return null;
                    default: return "nothing to tap at " + n;
                }
            default:
                return "commands: tab N, tap N, type N TEXT, back, refresh, scroll Y, show, quit";
        }
    }

    ContentPage Page
    {
        get
        {
            var current = ((TabbedPage)app.MainPage).CurrentPage;
            return (ContentPage)((current as NavigationPage)?.CurrentPage ?? current);
        }
    }

    static IEnumerable<View> Views(View view)
    {
        if (view == null || !view.IsVisible) yield break;
        yield return view;
        var children = view switch
        {
            ContentView c => new[] { c.Content },
            ScrollView s => new[] { s.Content },
            Layout<View> l => l.Children.ToArray(),
            _ => new View[0]
        };
        foreach (var child in children.SelectMany(Views)) yield return child;
    }

    string Number(object target)
    {
        targets.Add(target);
        return $"[{targets.Count}]";
    }

    string Render()
    {
        targets.Clear();
        var tabs = (TabbedPage)app.MainPage;
        var page = Page;
        var screen = new StringBuilder();
        var back = (tabs.CurrentPage as NavigationPage)?.NavigationStack.Count > 1 ? "< back   " : "";
        screen.AppendLine($"==== {back}{page.Title} ====");
        screen.AppendLine(string.Join("  ", tabs.Children.Select((t, i) => t == tabs.CurrentPage ? $"*{i + 1} {t.Title}*" : $"{i + 1} {t.Title}")));
        foreach (var item in page.ToolbarItems)
            screen.AppendLine($"{Number(item)} {item.Text}{(item.IsEnabled ? "" : " (disabled)")}");
        screen.AppendLine("----");
        foreach (var line in Lines(page.Content, false)) screen.AppendLine(line);
        return screen.ToString();
    }

    IEnumerable<string> Lines(View view, bool transparent)
    {
        if (view == null || !view.IsVisible) return new string[0];
        transparent |= view.InputTransparent;
        switch (view)
        {
            case Label label:
                var text = label.FormattedText?.ToString() ?? label.Text;
                return string.IsNullOrWhiteSpace(text) ? new string[0] : new[] { text.Replace("\r", "").Trim() };
            case Button button:
                return new[] { $"{Number(button)} <{button.Text}>{(button.IsEnabled ? "" : " (disabled)")}" };
            case Editor editor:
                return new[] { $"{Number(editor)} Editor: {editor.Text}" };
            case Image image:
                var tappable = !transparent && image.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
                var fill = (image as ImageCircle.Forms.Plugin.Abstractions.CircleImage)?.FillColor;
                var source = image.Source is StreamImageSource ? "(image from a stream)" : image.Source?.ToString();
                if (source == null && fill == null) return new string[0];
                return new[] { (tappable ? Number(image) + " " : "") + "Image " + (source ?? "fill " + fill) };
            case BoxView box:
                return new[] { box.HeightRequest == 1 ? "────" : "BoxView " + box.BackgroundColor };
            case Map map:
                var c = map.VisibleRegion.Center;
                return new[] { $"Map centre {c.Latitude:F6}, {c.Longitude:F6}, {map.VisibleRegion.LatitudeDegrees:F4}° x {map.VisibleRegion.LongitudeDegrees:F4}°" }
                    .Concat(map.Pins.Select(p => $"Pin {p.Label} ({p.Address}) at {p.Position.Latitude:F6}, {p.Position.Longitude:F6}"));
            case ListView list:
                return (list.IsRefreshing ? new[] { "(refreshing)" } : new string[0]).Concat(list.Cells.Select(cell =>
                {
                    var parts = cell is TextCell t ? new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s))
                        : Lines(((ViewCell)cell).View, transparent);
                    return cell.IsGroupHeader ? $"-- {string.Join(" ", parts)} --" : $"{Number(cell)} {string.Join(" | ", parts)}";
                }).ToList());
            case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                var row = string.Join("  ", stack.Children.SelectMany(v => Lines(v, transparent)));
                return row == "" ? new string[0] : new[] { row };
            case ContentView content:
                return Lines(content.Content, transparent);
            case ScrollView scroll:
                return Lines(scroll.Content, transparent);
            case Layout<View> layout:
                return layout.Children.SelectMany(v => Lines(v, transparent)).ToList();
            default:
                return new string[0];
        }
    }
}
