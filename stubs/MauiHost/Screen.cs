// Stand-in for the device screen: starts a MAUI app the way a platform does (through its
// MauiProgram), prints what is on screen (page, popup, alert) and performs taps, typing, picks
// and navigation given as text lines.
using System.Globalization;
using System.Text;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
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
    public Window Window { get; private set; } = null!;
    public IServiceProvider Services { get; private set; } = null!;
    public List<string> Errors { get; } = new();

    /// <summary>
    /// Builds the app with the host's platform services, creates its window and shows the first page.
    /// </summary>
    public void Start(Func<Action<IServiceCollection>, MauiApp> createApp, Action<IServiceCollection>? moreServices = null)
    {
        SynchronizationContext.SetSynchronizationContext(Loop);
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US"); // the kiosk's locale
        Loop.Error += ex => Errors.Add(ex.ToString());
        DispatcherProvider.SetCurrent(Loop);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new FontSizes());

        var app = createApp(services =>
        {
            services.AddSingleton<IPreferences>(Preferences);
            services.AddSingleton<ISecureStorage>(new MemorySecureStorage());
            services.AddSingleton<IFileSystem>(new TempFileSystem());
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
            case Entry entry:
                text.AppendLine($"[{entry.Placeholder}: {entry.Text}]");
                return;
            case Button button:
                text.AppendLine($"<{button.Text}>{(button.IsEnabled ? "" : " (off)")}");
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
                    text.AppendLine($" {selected}{++number}. {ItemText(items, item)}");
                }
                return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            Write(child, text, ref lists, ref checkBoxes);
    }

    private View? Realize(ItemsView items, object item)
    {
        var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
        if (template?.CreateContent() is not View view) return null;
        view.BindingContext = item;
        view.Parent = items;
        return view;
    }

    private string ItemText(ItemsView items, object item)
    {
        if (Realize(items, item) is not { } view) return item.ToString() ?? "";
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
    /// Runs one input line: tap TEXT [@ITEM] | type PLACEHOLDER = TEXT | check N | pick [LIST] ITEM | go ROUTE | back | show.
    /// A choice is answered with tap OPTION, a prompt with type ANSWER (or tap its buttons).
    /// Returns a message for the person when the line could not be done.
    /// </summary>
    public async Task<string?> ExecuteAsync(string line)
    {
        var (verb, rest) = (line.Split(' ', 2)[0].ToLowerInvariant(), line.Contains(' ') ? line.Split(' ', 2)[1].Trim() : "");
        if (_sheet is { } sheet && verb == "tap")
        {
            _sheet = null;
            sheet.Answer.SetResult(rest);
            return null;
        }
        if (_prompt is { } prompt && verb is "type" or "tap")
        {
            _prompt = null;
            prompt.Answer.SetResult(verb == "type" ? rest.Split('=', 2)[^1].Trim() : string.Equals(rest, prompt.Prompt.Accept, StringComparison.OrdinalIgnoreCase) ? prompt.Prompt.InitialValue : null!);
            return null;
        }
        if (_alert is { } shown && verb == "tap")
        {
            _alert = null;
            shown.Answer.SetResult(string.Equals(rest, shown.Alert.Accept, StringComparison.OrdinalIgnoreCase));
            return null;
        }
        switch (verb)
        {
            case "tap":
                var at = rest.LastIndexOf(" @"); // "tap TEXT @N": the button or swipe item of list item N
                var itemNo = at > 0 && int.TryParse(rest[(at + 2)..], out var n) ? n : 0;
                if (itemNo > 0) rest = rest[..at];
                var items = Visible<ItemsView>(Front).SelectMany(l => (l.ItemsSource?.Cast<object>() ?? []).Select(i => Realize(l, i)).OfType<View>())
                    .Where((_, i) => itemNo == 0 || i == itemNo - 1).ToList(); // without @N, first item first
                var swipe = items.SelectMany(Visible<SwipeView>).SelectMany(v => v.RightItems.Concat(v.LeftItems)).OfType<SwipeItem>()
                    .FirstOrDefault(b => string.Equals(b.Text, rest, StringComparison.OrdinalIgnoreCase));
                var button = (itemNo == 0 ? Visible<Button>(Front).FirstOrDefault(b => string.Equals(b.Text, rest, StringComparison.OrdinalIgnoreCase)) : null)
                    ?? items.SelectMany(Visible<Button>).FirstOrDefault(b => string.Equals(b.Text, rest, StringComparison.OrdinalIgnoreCase));
                if (button == null && swipe != null)
                {
                    ((Microsoft.Maui.Controls.ISwipeItem)swipe).OnInvoked();
                    return null;
                }
                if (button == null) return $"no button '{rest}'";
                if (!button.IsEnabled) return $"'{rest}' is off";
                ((IButtonController)button).SendClicked();
                return null;
            case "type":
                var parts = rest.Split('=', 2);
                var entry = Visible<Entry>(Front).FirstOrDefault(e => string.Equals(e.Placeholder, parts[0].Trim(), StringComparison.OrdinalIgnoreCase));
                if (entry == null || parts.Length < 2) return $"no entry '{parts[0].Trim()}'";
                entry.Text = parts[1].Trim();
                return null;
            case "check":
                var checkBox = Visible<CheckBox>(Front).ElementAtOrDefault(int.TryParse(rest, out var c) ? c - 1 : 0);
                if (checkBox == null) return "no such check box";
                checkBox.IsChecked = !checkBox.IsChecked;
                return null;
            case "pick":
                var numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                var list = Visible<ItemsView>(Front).ElementAtOrDefault(numbers.Length > 1 ? numbers[0] - 1 : 0);
                var picked = list?.ItemsSource?.Cast<object>().ElementAtOrDefault(numbers[^1] - 1);
                if (list == null || picked == null) return "no such list item";
                if (list is SelectableItemsView { SelectionMode: not SelectionMode.None } selectable)
                {
                    selectable.SelectedItem = picked;
                    return null;
                }
                var view = Realize(list, picked);
                var tap = view == null ? null : Visible<View>(view).SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>()).FirstOrDefault();
                if (tap?.Command == null) return "that item can't be tapped";
                tap.Command.Execute(tap.CommandParameter);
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
                return $"unknown '{verb}' (tap, type, check, pick, go, back, show, wait)";
        }
    }

    /// <summary>Runs a line on the UI thread and lets the app settle.</summary>
    public string? Do(string line)
    {
        string? message = null;
        Loop.Post(async _ =>
        {
            try { message = await ExecuteAsync(line); }
            catch (Exception ex) { message = $"error: {ex.Message}"; }
        }, null);
        Loop.RunUntilQuiet(Quiet);
        return message;
    }
}
