// Stand-in for the device screen: starts a MAUI app the way a platform does (through its
// MauiProgram), prints what is on screen (page, popup, alert) and performs taps, typing, picks
// and navigation given as text lines.
using System.Globalization;
using System.Text;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace MauiHost;

public class Screen
{
    /// <summary>How long the app must stay idle before a step counts as done.</summary>
    public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(600);

    private (AlertArguments Alert, TaskCompletionSource<bool> Answer)? _alert;
    private (ActionSheetArguments Sheet, TaskCompletionSource<string> Answer)? _sheet;
    private (PromptArguments Prompt, TaskCompletionSource<string> Answer)? _prompt;
    private IMauiContext _context = null!;

    public MainLoop Loop { get; } = new();
    public MemoryPreferences Preferences { get; } = new();
    public MemorySecureStorage SecureStorage { get; } = new();
    public MemoryClipboard Clipboard { get; } = new();
    public Window Window { get; private set; } = null!;
    public IServiceProvider Services { get; private set; } = null!;
    public List<string> Errors { get; } = new();

    /// <summary>What the platform reports: log lines and files opened (e.g. an update to install).</summary>
    public List<string> Reports { get; } = new();

    private void Report(string line)
    {
        lock (Reports) Reports.Add(line);
    }

    /// <summary>
    /// Builds the app with the host's platform services, creates its window and shows the first page.
    /// </summary>
    public void Start(Func<Action<IServiceCollection>, MauiApp> createApp, Action<IServiceCollection>? moreServices = null)
    {
        SynchronizationContext.SetSynchronizationContext(Loop);
        PopupExtensions.OpenPopups.Clear(); // a new app shows no popups yet
        foreach (var scanHosts in new[] { "PrinterScanHosts", "PaxScanHosts" }) // this machine is the only network here
            if (!Preferences.ContainsKey(scanHosts)) Preferences.Set(scanHosts, "127.0.0.1");
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US"); // the kiosk's locale
        Loop.Error += ex => Errors.Add(ex.ToString());
        DispatcherProvider.SetCurrent(Loop);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new FontSizes());
        typeof(Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard).GetMethod("SetDefault", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)!
            .Invoke(null, new object[] { Clipboard });

        var app = createApp(services =>
        {
            services.AddSingleton<IPreferences>(Preferences);
            services.AddSingleton<ISecureStorage>(SecureStorage);
            services.AddSingleton<IFileSystem>(new TempFileSystem());
            services.AddSingleton<ILauncher>(new HostLauncher(Report));
            services.AddSingleton<ILoggerProvider>(new HostLog(Report));
            services.AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert",
                (_, _) => (_, alert) => ShowAlert(alert));
            services.AddKeyedSingleton<Func<Page, ActionSheetArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayActionSheet",
                (_, _) => (_, sheet) => { var answer = new TaskCompletionSource<string>(); _sheet = (sheet, answer); return answer.Task; });
            services.AddKeyedSingleton<Func<Page, PromptArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayPrompt",
                (_, _) => (_, prompt) => { var answer = new TaskCompletionSource<string>(); _prompt = (prompt, answer); return answer.Task; });
            moreServices?.Invoke(services);
        });
        Services = app.Services;
        _context = new MauiContext(app.Services);
        var application = app.Services.GetRequiredService<IApplication>();
        var applicationHandler = new HostApplicationHandler(); // the app's services through Application.Current.Handler
        applicationHandler.SetMauiContext(_context);
        application.Handler = applicationHandler;
        Window = (Window)application.CreateWindow(new ActivationState(_context));
        var windowHandler = new HostWindowHandler();
        windowHandler.SetMauiContext(_context);
        Window.Handler = windowHandler;
        Attach(Window.Page!);
        if (Window.Page is Shell shell)
            ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        Loop.RunUntilQuiet(Quiet);
    }

    private Task<bool> ShowAlert(AlertArguments alert)
    {
        var answer = new TaskCompletionSource<bool>();
        _alert = (alert, answer);
        return answer.Task;
    }

    private void Attach(Page page)
    {
        if (page.Handler != null) return;
        var handler = new HostViewHandler();
        handler.SetMauiContext(_context);
        page.Handler = handler;
    }

    /// <summary>The page in front: the top modal page, else the shell's current page.</summary>
    public Page CurrentPage
    {
        get
        {
            var shell = Window.Page as Shell;
            if (shell is { CurrentPage: null, CurrentItem.CurrentItem.CurrentItem: IShellContentController content })
                content.GetOrCreateContent(); // a platform builds a section's page when it is shown
            var modal = (shell?.Navigation ?? Window.Navigation).ModalStack;
            var page = modal.Count > 0 ? modal[^1] : shell?.CurrentPage ?? Window.Page!;
            Attach(page);
            return page;
        }
    }

    private Element Front => PopupExtensions.OpenPopups.Count > 0 ? PopupExtensions.OpenPopups[^1] : CurrentPage;

    /// <summary>What is on screen, as text.</summary>
    public string Render()
    {
        var text = new StringBuilder();
        var page = CurrentPage;
        text.AppendLine($"=== {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : $": {page.Title}")} ===");
        if (page.ToolbarItems.Count > 0)
            text.AppendLine(string.Join(" ", page.ToolbarItems.Select(t => $"<{t.Text}>")));
        var lists = 0;
        var checkBoxes = 0;
        Write(page, text, ref lists, ref checkBoxes);
        foreach (var popup in PopupExtensions.OpenPopups)
        {
            text.AppendLine("--- popup ---");
            Write(popup, text, ref lists, ref checkBoxes);
        }
        if (_alert is { } shown)
            text.AppendLine($"--- alert: {shown.Alert.Title} ---\n{shown.Alert.Message}\n" +
                string.Join(" ", new[] { shown.Alert.Accept, shown.Alert.Cancel }.Where(b => !string.IsNullOrEmpty(b)).Select(b => $"<{b}>")));
        if (_sheet is { } sheet)
            text.AppendLine($"--- choose: {sheet.Sheet.Title} ---\n{string.Join(" ", sheet.Sheet.Buttons.Select(b => $"<{b}>"))}{(sheet.Sheet.Cancel == null ? "" : $" <{sheet.Sheet.Cancel}>")}");
        if (_prompt is { } prompt)
            text.AppendLine($"--- prompt: {prompt.Prompt.Title} ---\n{prompt.Prompt.Message}\n[answer: {prompt.Prompt.InitialValue}] <{prompt.Prompt.Accept}> <{prompt.Prompt.Cancel}>");
        return text.ToString();
    }

    private void Write(Element element, StringBuilder text, ref int lists, ref int checkBoxes)
    {
        if (element is VisualElement { IsVisible: false }) return;
        switch (element)
        {
            case Label label when !string.IsNullOrWhiteSpace(label.Text ?? label.FormattedText?.ToString()):
                text.AppendLine(label.Text ?? label.FormattedText!.ToString());
                return;
            case InputView entry:
                text.AppendLine($"[{entry.Placeholder}: {entry.Text}]");
                return;
            case RadioButton radio:
                text.AppendLine($"({(radio.IsChecked ? "o" : " ")}) {radio.Content}");
                return;
            case Button button:
                text.AppendLine($"<{button.Text}>{(button.IsEnabled ? "" : " (off)")}");
                return;
            case ImageButton imageButton when ToolTipProperties.GetText(imageButton) is string tip: // an icon is tapped by its tooltip
                text.AppendLine($"<{tip}>{(imageButton.IsEnabled ? "" : " (off)")}");
                return;
            case DatePicker datePicker:
                text.AppendLine($"[date: {datePicker.Date:yyyy-MM-dd}]");
                return;
            case Picker picker:
                text.AppendLine($"list {++lists}: {picker.Title}");
                for (var i = 0; i < picker.Items.Count; i++)
                    text.AppendLine($" {(picker.SelectedIndex == i ? "*" : " ")}{i + 1}. {picker.Items[i]}");
                return;
            case ListView listView:
                text.AppendLine($"list {++lists}:");
                var row = 0;
                foreach (var item in listView.ItemsSource ?? Array.Empty<object>())
                    text.AppendLine($" {(Equals(listView.SelectedItem, item) ? "*" : " ")}{++row}. {ItemText(listView.ItemTemplate, listView, item)}");
                return;
            case CheckBox checkBox:
                text.AppendLine($"[{(checkBox.IsChecked ? "x" : " ")}] (check {++checkBoxes})");
                return;
            case Image image when image.Source != null:
                text.AppendLine($"(image {image.Source.GetType().Name})");
                return;
            case MediaElement media:
                text.AppendLine($"(video {media.Source})");
                return;
            case ItemsView items:
                text.AppendLine($"list {++lists}:");
                var number = 0;
                foreach (var item in items.ItemsSource ?? Array.Empty<object>())
                {
                    var selected = items is SelectableItemsView { SelectedItem: { } s } && Equals(s, item) ? "*" : " ";
                    text.AppendLine($" {selected}{++number}. {ItemText(items.ItemTemplate, items, item)}");
                }
                return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            Write(child, text, ref lists, ref checkBoxes);
    }

    private View? Realize(DataTemplate? itemTemplate, View items, object item)
    {
        var template = itemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : itemTemplate;
        var content = template?.CreateContent();
        if (((content as ViewCell)?.View ?? content) is not View view) return null;
        view.BindingContext = item;
        view.Parent = items;
        return view;
    }

    private string ItemText(DataTemplate? template, View items, object item)
    {
        if (Realize(template, items, item) is not { } view) return item.ToString() ?? "";
        var text = new StringBuilder();
        int lists = 0, checkBoxes = 0;
        Write(view, text, ref lists, ref checkBoxes);
        return text.ToString().Trim().Replace(Environment.NewLine, " | ");
    }

    private IEnumerable<T> Visible<T>(Element element) where T : Element
    {
        if (element is VisualElement { IsVisible: false }) yield break;
        if (element is T found) yield return found;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            foreach (var inner in Visible<T>(child))
                yield return inner;
    }

    /// <summary>
    /// Runs one input line: tap TEXT [@ITEM] (a button, one in list item ITEM, or a tappable view) | type PLACEHOLDER = TEXT | date N = yyyy-MM-dd | check N | pick [LIST] ITEM | go ROUTE | back | show.
    /// A choice is answered with tap OPTION, a prompt with type ANSWER (or tap its buttons).
    /// Returns a message for the person when the line could not be done.
    /// </summary>
    public async Task<string?> ExecuteAsync(string line)
    {
        var (verb, rest) = (line.Split(' ', 2)[0].ToLowerInvariant(), line.Contains(' ') ? line.Split(' ', 2)[1].Trim() : "");
        // While an action sheet is shown, whatever text is tapped becomes the result, even text
        // that is not one of its buttons. The platform returns only a button's text or the cancel
        // text.
        if (_sheet is { } sheet && verb == "tap")
        {
            _sheet = null;
            sheet.Answer.SetResult(rest);
            return null;
        }
        if (_prompt is { } prompt && verb is "type" or "tap")
        {
            _prompt = null;
            // A tap on the Accept text gives the prompt's initial value, not typed text. A tap on
            // any other text gives null, as a cancel would. A type line gives the text after its
            // last '=' (or the whole line if there is none).
            prompt.Answer.SetResult(verb == "type" ? rest.Split('=', 2)[^1].Trim() : string.Equals(rest, prompt.Prompt.Accept, StringComparison.OrdinalIgnoreCase) ? prompt.Prompt.InitialValue : null!);
            return null;
        }
        // While an alert is shown, every tap answers it: true only for the Accept text. Any other
        // text, even one that is no button of the alert, counts as Cancel.
        if (_alert is { } shown && verb == "tap")
        {
            _alert = null;
            shown.Answer.SetResult(string.Equals(rest, shown.Alert.Accept, StringComparison.OrdinalIgnoreCase));
            return null;
        }
        switch (verb)
        {
            case "tap":
                var at = rest.LastIndexOf(" @"); // "tap TEXT @N": the button, swipe item or tappable view of list item N
                var itemNo = at > 0 && int.TryParse(rest[(at + 2)..], out var n) ? n : 0;
                if (itemNo > 0) rest = rest[..at];
                var items = Visible<ItemsView>(Front).SelectMany(l => (l.ItemsSource?.Cast<object>() ?? []).Select(i => Realize(l.ItemTemplate, l, i)).OfType<View>())
                    .Where((_, i) => itemNo == 0 || i == itemNo - 1).ToList(); // without @N, first item first
                var swipe = items.SelectMany(Visible<SwipeView>).SelectMany(v => v.RightItems.Concat(v.LeftItems)).OfType<SwipeItem>()
                    .FirstOrDefault(b => string.Equals(b.Text, rest, StringComparison.OrdinalIgnoreCase));
                var button = (itemNo == 0 ? Visible<View>(Front).OfType<IButtonController>().FirstOrDefault(b => string.Equals(b is Button t ? t.Text : ToolTipProperties.GetText((View)b) as string, rest, StringComparison.OrdinalIgnoreCase)) as View : null)
                    ?? items.SelectMany(Visible<Button>).FirstOrDefault(b => string.Equals(b.Text, rest, StringComparison.OrdinalIgnoreCase));
                if (button == null && swipe != null)
                {
                    ((Microsoft.Maui.Controls.ISwipeItem)swipe).OnInvoked();
                    return null;
                }
                var toolbarItem = CurrentPage.ToolbarItems.FirstOrDefault(t => string.Equals(t.Text, rest, StringComparison.OrdinalIgnoreCase));
                if (button == null && toolbarItem != null)
                {
                    ((IMenuItemController)toolbarItem).Activate();
                    return null;
                }
                if (button == null && Visible<RadioButton>(Front).FirstOrDefault(r => string.Equals(r.Content?.ToString(), rest, StringComparison.OrdinalIgnoreCase)) is { } radio)
                {
                    radio.IsChecked = true;
                    return null;
                }
                // With @N, only the first realized item is searched, since Select then
                // FirstOrDefault returns the first item's result even when that is null.
                if (button == null && (itemNo > 0 ? items.Select(i => Tappable(rest, i)).FirstOrDefault() : Tappable(rest)) is { } tappable) // a tappable view showing the text, e.g. a column header or a card
                {
                    Tap(tappable.Item1, tappable.Item2);
                    return null;
                }
                if (button == null) return $"no button '{rest}'";
                if (!button.IsEnabled) return $"'{rest}' is off";
                ((IButtonController)button).SendClicked();
                return null;
            case "type":
                var parts = rest.Split('=', 2);
                if (parts.Length == 2 && string.Equals(parts[0].Trim(), "date", StringComparison.OrdinalIgnoreCase)
                    && Visible<DatePicker>(Front).FirstOrDefault() is { } firstDatePicker && DateTime.TryParse(parts[1], out var date))
                {
                    firstDatePicker.Date = date;
                    return null;
                }
                if (parts.Length == 2 && Visible<Picker>(Front).FirstOrDefault(p => string.Equals(p.Title, parts[0].Trim(), StringComparison.OrdinalIgnoreCase)) is { } picker)
                {
                    picker.SelectedIndex = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, parts[1].Trim(), StringComparison.OrdinalIgnoreCase)) ?? "");
                    return null;
                }
                var entry = Visible<InputView>(Front).FirstOrDefault(e => string.Equals(e.Placeholder, parts[0].Trim(), StringComparison.OrdinalIgnoreCase));
                if (entry == null || parts.Length < 2) return $"no entry '{parts[0].Trim()}'";
                entry.Text = parts[1].Trim();
                return null;
            case "date":
                var dateParts = rest.Split('=', 2);
                var datePicker = Visible<DatePicker>(Front).ElementAtOrDefault(int.TryParse(dateParts[0], out var d) ? d - 1 : 0);
                if (datePicker == null || dateParts.Length < 2) return "no such date picker";
                datePicker.Date = DateTime.Parse(dateParts[1].Trim(), CultureInfo.InvariantCulture);
                return null;
            case "check":
                var checkBox = Visible<CheckBox>(Front).ElementAtOrDefault(int.TryParse(rest, out var c) ? c - 1 : 0);
                if (checkBox == null) return "no such check box";
                checkBox.IsChecked = !checkBox.IsChecked;
                return null;
            case "pick":
                var numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                var list = Visible<View>(Front).Where(v => v is ItemsView or ListView or Picker).ElementAtOrDefault(numbers.Length > 1 ? numbers[0] - 1 : 0);
                if (list is Picker listPicker && numbers[^1] >= 1 && numbers[^1] <= listPicker.Items.Count)
                {
                    listPicker.SelectedIndex = numbers[^1] - 1;
                    return null;
                }
                var picked = (list as ItemsView)?.ItemsSource?.Cast<object>().ElementAtOrDefault(numbers[^1] - 1)
                    ?? (list as ListView)?.ItemsSource?.Cast<object>().ElementAtOrDefault(numbers[^1] - 1);
                if (list == null || picked == null) return "no such list item";
                if (list is ListView listView)
                {
                    listView.SelectedItem = picked;
                    return null;
                }
                if (list is SelectableItemsView { SelectionMode: not SelectionMode.None } selectable)
                {
                    selectable.SelectedItem = picked;
                    return null;
                }
                var view = Realize(((ItemsView)list).ItemTemplate, list, picked);
                var tap = view == null ? null : Visible<View>(view).SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Select(g => ((View v, TapGestureRecognizer g)?)(v, g))).FirstOrDefault();
                if (tap == null && view != null && Visible<Button>(view).FirstOrDefault() is { } itemButton)
                {
                    ((IButtonController)itemButton).SendClicked();
                    return null;
                }
                if (tap?.g == null) return "that item can't be tapped";
                Tap(tap.Value.v, tap.Value.g);
                return null;
            case "go":
                await Shell.Current.GoToAsync(rest);
                return null;
            case "back":
                if (PopupExtensions.OpenPopups.Count > 0) PopupExtensions.OpenPopups[^1].Close(null);
                else if (CurrentPage.Navigation.ModalStack.Count > 0) await CurrentPage.Navigation.PopModalAsync();
                else await Shell.Current.GoToAsync("..");
                return null;
            case "show":
            case "":
                return null;
            default:
                return $"unknown '{verb}' (tap, type, date, check, pick, go, back, show, wait)";
        }
    }

    /// <summary>Taps a view's gesture: its command, else its Tapped handlers.</summary>
    private static void Tap(View view, TapGestureRecognizer gesture)
    {
        // With a Command set, it is executed without asking CanExecute and the Tapped handlers are
        // not raised. MAUI's own tap checks CanExecute and raises Tapped as well.
        if (gesture.Command != null) gesture.Command.Execute(gesture.CommandParameter);
        else typeof(TapGestureRecognizer).GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .First(m => m.Name == "SendTapped").Invoke(gesture, new object?[] { view, null });
    }

    /// <summary>A view with a tap gesture that shows a label with the text (e.g. an appointment card).</summary>
    private (View, TapGestureRecognizer)? Tappable(string text, Element? within = null) =>
        Visible<View>(within ?? Front).Where(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                && Visible<Label>(v).Any(l => string.Equals(l.Text, text, StringComparison.OrdinalIgnoreCase)))
            .Select(v => ((View, TapGestureRecognizer)?)(v, v.GestureRecognizers.OfType<TapGestureRecognizer>().First())).LastOrDefault();

    /// <summary>Runs a line on the UI thread and lets the app settle.</summary>
    public string? Do(string line)
    {
        string? message = null;
        // ExecuteAsync is posted to the loop so that its awaits resume on the UI thread. If it is
        // still awaiting when the loop has been quiet for Quiet, the message returned is null.
        Loop.Post(async _ =>
        {
            try { message = await ExecuteAsync(line); }
            catch (Exception ex) { message = $"error: {ex.Message}"; }
        }, null);
        Loop.RunUntilQuiet(Quiet);
        return message;
    }
}
