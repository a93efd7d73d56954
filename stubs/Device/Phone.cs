// Stand-in for the phone: starts the app as the platform does (MauiProgram.CreateMauiApp, window,
// handlers, alert delegate), then shows the current page as text and carries out typed commands.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Extensions.DependencyInjection;

namespace FenroRo.Device;

public sealed class Phone
{
    /// One UI thread for the process: MAUI's dispatcher and Essentials' main thread are static.
    static readonly UiLoop Loop = StartLoop();
    const string DisplayAlertKey = "Microsoft.Maui.Controls.DisplayAlert";

    readonly ConcurrentQueue<AlertArguments> _alerts = new();
    readonly ConcurrentQueue<string> _notes = new();
    readonly Dictionary<object, View> _rows = new();
    readonly List<(string Kind, Element Element)> _controls = new();
    readonly List<View> _rowViews = new();
    public PrintingLauncher Launcher { get; }
    public string StartScreen { get; }

    public Phone(string api, string? prefsFile, string? smsFile)
    {
        Launcher = new PrintingLauncher(_notes.Enqueue);
        StartScreen = OnLoop(async () =>
        {
            EssentialsPlug.Install(Loop, new FilePreferences(prefsFile), Launcher);
            Android.Content.ContentResolver.InboxFile = smsFile;
            App.url = new Uri(api);
            var mauiApp = MauiProgram.CreateMauiApp();
            foreach (var s in mauiApp.Services.GetServices<IMauiInitializeService>()) s.Initialize(mauiApp.Services);
            var app = mauiApp.Services.GetRequiredService<IApplication>();
            var services = new OverlayServiceProvider(mauiApp.Services.CreateScope().ServiceProvider,
                DisplayAlertKey, (Func<Page, AlertArguments, Task<bool>>)OnAlert);
            var context = new MauiContext(services);
            foreach (var s in context.Services.GetServices<IMauiInitializeScopedService>()) s.Initialize(context.Services);
            var window = (Window)app.CreateWindow(null);
            Handlers.Attach(window, context);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            await Settle();
            return Screen();
        });
    }

    static UiLoop StartLoop()
    {
        var loop = new UiLoop();
        var thread = new Thread(() => loop.Run(() => new TaskCompletionSource().Task)) { IsBackground = true, Name = "phone-ui" };
        thread.Start();
        while (loop.Thread == null) Thread.Sleep(1);
        DispatcherProvider.SetCurrent(new UiDispatcherProvider(new UiDispatcher(loop)));
        HttpWatch.Start();
        return loop;
    }

    Task<bool> OnAlert(Page page, AlertArguments args)
    {
        _alerts.Enqueue(args);
        return args.Result.Task;
    }

    /// Carries out one command line and returns what the screen shows once the app has settled.
    public string Execute(string line) => OnLoop(async () =>
    {
        var notes = new StringBuilder();
        var message = await Run(line.Trim());
        await Settle();
        var screen = Screen();
        while (_notes.TryDequeue(out var note)) notes.AppendLine(note);
        if (message != null) notes.AppendLine(message);
        return notes + screen;
    });

    static string OnLoop(Func<Task<string>> work)
    {
        var done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        Loop.Post(async _ =>
        {
            try { done.SetResult(await work()); }
            catch (Exception e) { done.SetResult($"error: {e.GetType().Name}: {e.Message}"); }
        }, null);
        return done.Task.Wait(TimeSpan.FromSeconds(60)) ? done.Task.Result : "error: the phone did not answer in 60 s";
    }

    /// Lets the app settle: no request in flight and an unchanged screen for a short while.
    async Task Settle()
    {
        var watch = Stopwatch.StartNew();
        var last = ""; var stableSince = watch.ElapsedMilliseconds;
        while (watch.ElapsedMilliseconds < 20000)
        {
            await Task.Delay(15);
            var screen = HttpWatch.InFlight > 0 ? null : Screen();
            if (screen == null || screen != last) { last = screen ?? ""; stableSince = watch.ElapsedMilliseconds; }
            else if (watch.ElapsedMilliseconds - stableSince > 150) return;
        }
    }

    async Task<string?> Run(string line)
    {
        if (line.Length == 0 || line.StartsWith('#')) return null;
        var verb = line.Split(' ', 2)[0].ToLowerInvariant();
        var rest = line.Length > verb.Length ? line[(verb.Length + 1)..].Trim() : "";
        var (target, value) = rest.Contains('=') ? (rest[..rest.IndexOf('=')].Trim(), rest[(rest.IndexOf('=') + 1)..].Trim()) : (rest, "");
        Screen();
        var shell = Shell.Current;
        switch (verb)
        {
            case "show": return null;
            case "type":
                if (Find(target, "Entry", "Editor") is not InputView input) return $"no entry '{target}'";
                input.Text = value; return null;
            case "tap":
                var button = _controls.Where(c => c.Kind == "Button").Select(c => (Button)c.Element).FirstOrDefault(b => b.Text == target);
                // Only Clicked is raised here; a platform tap also raises Pressed and Released on
                // the button.
                if (button != null)
                {
                    if (!button.IsEnabled) return $"button '{target}' is disabled";
                    ((IButton)button).Clicked(); return null;
                }
                var item = shell.CurrentPage.ToolbarItems.FirstOrDefault(t => t.Text == target);
                if (item == null) return $"no button or toolbar item '{target}'";
                ((IMenuItemController)item).Activate(); return null;
            case "pick":
                if (_controls.FirstOrDefault(c => c.Kind == "Picker" && ((Picker)c.Element).Title == target).Element is not Picker picker)
                    return $"no picker '{target}'";
                var index = picker.Items.IndexOf(value);
                if (index < 0) return $"picker '{target}' has no item '{value}'";
                picker.SelectedIndex = index; return null;
            case "date":
                if (Find(target, "DatePicker") is not DatePicker datePicker) return $"no date picker '{target}'";
                datePicker.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture); return null;
            case "time":
                if (Find(target, "TimePicker") is not TimePicker timePicker) return $"no time picker '{target}'";
                timePicker.Time = TimeSpan.ParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture); return null;
            case "check":
                if (Find(target, "CheckBox") is not CheckBox checkBox) return $"no check box '{target}'";
                checkBox.IsChecked = !checkBox.IsChecked; return null;
            case "row": case "row2": case "swipe":
                if (!int.TryParse(target, out var n) || n < 1 || n > _rowViews.Count) return $"no row {target}";
                var gestures = Descendants(_rowViews[n - 1]).OfType<View>().SelectMany(v => v.GestureRecognizers);
                var gesture = verb == "swipe" ? (GestureRecognizer?)gestures.OfType<SwipeGestureRecognizer>().FirstOrDefault()
                    : gestures.OfType<TapGestureRecognizer>().FirstOrDefault(t => t.NumberOfTapsRequired == (verb == "row" ? 1 : 2));
                var (command, parameter) = gesture switch
                {
                    TapGestureRecognizer t => (t.Command, t.CommandParameter),
                    SwipeGestureRecognizer s => (s.Command, s.CommandParameter),
                    _ => (null, null),
                };
                if (command == null) return $"row {n} does not answer '{verb}'";
                // Only the command runs here; the recognizer's Tapped or Swiped event is not
                // raised, as it is on the platform.
                if (command.CanExecute(parameter)) command.Execute(parameter);
                return null;
            case "refresh":
                if (Descendants(shell.CurrentPage).OfType<RefreshView>().FirstOrDefault() is not RefreshView refresh) return "nothing to refresh here";
                refresh.IsRefreshing = true; return null;
            case "menu":
                if (((IFlyoutView)shell).FlyoutBehavior == FlyoutBehavior.Disabled) return "the flyout is not available on this page";
                if (target.Length == 0) return Flyout(shell);
                var content = FlyoutContents(shell).FirstOrDefault(c => string.Equals(c.Title, target, StringComparison.OrdinalIgnoreCase));
                if (content == null) return $"no flyout item '{target}'";
                await shell.GoToAsync("//" + content.Route); return null;
            case "back":
                if (shell.Navigation.NavigationStack.Count < 2) return "nothing to go back to";
                // Pops directly, so no OnBackButtonPressed override is asked first, as it is for
                // the platform's back button.
                await shell.Navigation.PopAsync(); return null;  // the hardware back button
            case "yes": case "no": case "ok":
                if (!_alerts.TryDequeue(out var alert)) return "no alert is open";
                alert.SetResult(verb == "yes"); return null;
            default:
                return $"unknown command '{verb}'";
        }
    }

    /// A control by "#n" (its number among its kind) or by its placeholder.
    Element? Find(string target, params string[] kinds)
    {
        var candidates = _controls.Where(c => kinds.Contains(c.Kind)).Select(c => c.Element).ToList();
        if (target.StartsWith('#') && int.TryParse(target[1..], out var n))
            return n >= 1 && n <= candidates.Count ? candidates[n - 1] : null;
        return candidates.FirstOrDefault(e => e is InputView i && i.Placeholder == target);
    }

    /// The pages the flyout lists: every ShellContent not hidden from it.
    static IEnumerable<ShellContent> FlyoutContents(Shell shell) =>
        shell.Items.SelectMany(i => i.Items).SelectMany(s => s.Items).Where(Shell.GetFlyoutItemIsVisible);

    string Flyout(Shell shell)
    {
        var sb = new StringBuilder("-- flyout\n");
        if (shell.FlyoutHeader is View header) sb.Append(string.Join(" | ", Texts(header))).AppendLine();
        foreach (var content in FlyoutContents(shell)) sb.AppendLine("  " + content.Title);
        if (shell.FlyoutFooter is View footer) sb.Append(string.Join(" | ", Texts(footer))).AppendLine();
        return sb.ToString().TrimEnd();
    }

    /// The current page as text: title, route, toolbar, visible controls, list rows, open alert.
    string Screen()
    {
        _controls.Clear(); _rowViews.Clear();
        var shell = Shell.Current;
        var page = shell?.CurrentPage;
        if (page == null) return "(no page)";
        var sb = new StringBuilder();
        sb.AppendLine($"== {page.GetType().Name} \"{page.Title}\" ({shell!.CurrentState?.Location})");
        if (page.ToolbarItems.Count > 0) sb.AppendLine("toolbar: " + string.Join(" ", page.ToolbarItems.Select(t => $"[{t.Text}]")));
        Walk(page, sb);
        if (_alerts.TryPeek(out var a))
            sb.AppendLine($"ALERT \"{a.Title}\": {a.Message} [{string.Join("/", new[] { a.Accept, a.Cancel }.Where(x => x != null))}]");
        return sb.ToString().TrimEnd();
    }

    void Walk(Element element, StringBuilder sb)
    {
        if (element is VisualElement { IsVisible: false }) return;
        string Count(params string[] kinds) => "#" + (_controls.Count(c => kinds.Contains(c.Kind)) + 1);
        void Add(string kind, string text) { sb.AppendLine(text); _controls.Add((kind, element)); }
        void AddRow(View view) { _rowViews.Add(view); sb.AppendLine($"  {_rowViews.Count}. {string.Join(" | ", Texts(view))}"); }
        switch (element)
        {
            case Label l: if (!string.IsNullOrEmpty(l.Text)) sb.AppendLine(l.Text); break;
            case Entry e: Add("Entry", $"Entry {Count("Entry", "Editor")} ({e.Placeholder}): {(e.IsPassword ? new string('*', e.Text?.Length ?? 0) : e.Text)}"); break;
            case Editor e: Add("Editor", $"Editor {Count("Entry", "Editor")} ({e.Placeholder}): {e.Text}"); break;
            case Picker p: Add("Picker", $"Picker ({p.Title}): {(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "-")}"); break;
            case DatePicker d: Add("DatePicker", $"Date {Count("DatePicker")}: {d.Date:yyyy-MM-dd}"); break;
            case TimePicker t: Add("TimePicker", $"Time {Count("TimePicker")}: {t.Time:hh\\:mm}"); break;
            case CheckBox c: Add("CheckBox", $"CheckBox {Count("CheckBox")}: [{(c.IsChecked ? "x" : " ")}]"); break;
            case Button b: Add("Button", $"[{b.Text}]{(b.IsEnabled ? "" : " (disabled)")}"); break;
            case ItemsView items:
                if (items is StructuredItemsView { Header: View header })
                {
                    if (header.Parent != items) items.AddLogicalChild(header);  // as the platform's list does
                    Walk(header, sb);
                }
                foreach (var item in Items(items)) AddRow(Row(items, item));
                return;
            case ListView list:  // its cells, as the platform's list realizes them
                foreach (var cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems.OfType<ViewCell>()) AddRow(cell.View);
                return;
        }
        if (element is IVisualTreeElement tree)
            foreach (var child in tree.GetVisualChildren().OfType<Element>()) Walk(child, sb);
    }

    static List<object> Items(ItemsView items)
    {
        for (var attempt = 0; ; attempt++)
        {
            try { return items.ItemsSource?.Cast<object>().ToList() ?? new(); }
            catch (InvalidOperationException) when (attempt < 5) { }  // changed by a pool thread meanwhile
        }
    }

    /// What a platform list cell does: inflate the template for the item, parented to the list.
    View Row(ItemsView items, object item)
    {
        if (_rows.TryGetValue(item, out var view) && view.Parent == items) return view;
        var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
        view = (View)template.CreateContent();
        view.BindingContext = item;
        items.AddLogicalChild(view);
        return _rows[item] = view;
    }

    static IEnumerable<string> Texts(Element root) => Descendants(root)
        .Where(e => !Ancestors(e, root).Any(a => a is VisualElement { IsVisible: false }))
        .Select(e => e switch { Label l => l.Text, Entry en => en.Text, Button b => b.Text, _ => null })
        .Where(t => !string.IsNullOrEmpty(t))!;

    static IEnumerable<Element> Ancestors(Element e, Element root)
    {
        for (var a = e; a != null && a != root.Parent; a = a.Parent) yield return a;
    }

    static IEnumerable<Element> Descendants(Element root)
    {
        yield return root;
        if (root is IVisualTreeElement tree)
            foreach (var child in tree.GetVisualChildren().OfType<Element>())
                foreach (var d in Descendants(child)) yield return d;
    }
}

/// Adds the alert delegate on top of the app's services, where the platform would register it.
public sealed class OverlayServiceProvider(IServiceProvider inner, string key, object alert) : IServiceProvider, IKeyedServiceProvider
{
    public object? GetService(Type type) => inner.GetService(type);
    public object? GetKeyedService(Type type, object? serviceKey)
        => Equals(serviceKey, key) && type.IsInstanceOfType(alert) ? alert : (inner as IKeyedServiceProvider)?.GetKeyedService(type, serviceKey);
    public object GetRequiredKeyedService(Type type, object? serviceKey)
        => GetKeyedService(type, serviceKey) ?? throw new InvalidOperationException($"No keyed service {type} '{serviceKey}'");
}

/// Counts the app's HTTP requests in flight, so the screen is read once answers are in.
sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object?>>
{
    static int _inFlight;
    public static int InFlight => Volatile.Read(ref _inFlight);
    public static void Start() => DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
    public void OnNext(DiagnosticListener listener) { if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this); }
    public void OnNext(KeyValuePair<string, object?> e)
    {
        if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref _inFlight);
        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref _inFlight);
    }
    public void OnCompleted() { }
    public void OnError(Exception error) { }
}
