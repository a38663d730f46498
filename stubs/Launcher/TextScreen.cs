// Stand-in for the phone's screen and touch: prints the page in front as text and acts on its elements for the
// commands read from standard input (see the README's command list).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.SfBarcode.XForms;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Accordion;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TabView;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;

namespace Launcher
{
    public class TextScreen
    {
        // An element on screen: what it is, its name (x:Name, else its type), its text, and its list row (0: none).
        class Item
        {
            public object Element;
            public string Name;
            public string Text;
            public int Row;
        }

        readonly MainLoop loop;
        readonly TextWriter output;
        readonly Func<bool> atLineStart;
        List<string> lines;
        List<Item> items;
        List<string> rowParts;
        int row;
        object shownPage, shownDialog;
        volatile bool quiet = true;
        bool quitting;

        public TextScreen(MainLoop loop, TextWriter output, Func<bool> atLineStart)
        {
            this.loop = loop;
            this.output = output;
            this.atLineStart = atLineStart;
            loop.Error += Report;
            loop.WorkDone += () =>
            {
                var activity = FormsAppCompatActivity.Current;
                if (!quiet && activity != null && (Leaf(activity.TopPage) != shownPage || activity.Dialogs.LastOrDefault() != shownDialog))
                {
                    PrintScreen();
                }
            };
        }

        static FormsAppCompatActivity Activity => FormsAppCompatActivity.Current;

        // An exception thrown by the app (or a command's bad argument) is printed; the phone keeps going.
        void Report(Exception e) => Write("! exception: " + e.ToString().Replace("\n", "\n! "));

        public bool Finished { get; private set; }

        public void Write(string text)
        {
            // Console.Out is synchronized on itself: the check and the write go together.
            lock (output)
            {
                output.Write((atLineStart() ? "" : "\n") + text + "\n");
            }
        }

        // Runs a command line (from the reader thread) and prints the screen once the main loop is idle.
        public void Execute(string line)
        {
            if (line != "start")
            {
                Write("> " + line);
            }
            var m = Regex.Match(line, @"^(\S+)\s*(.*)$");
            string verb = m.Groups[1].Value, rest = m.Groups[2].Value;
            quiet = true;
            try
            {
                Run(verb, rest);
            }
            catch (Exception e)
            {
                Report(e);
            }
            if (!Finished)
            {
                loop.WaitIdle();
                loop.Invoke(PrintScreen);
            }
            Write("--- done: " + line + " ---");
            quiet = false;
        }

        void Run(string verb, string rest)
        {
            switch (verb)
            {
                case "start":
                    break;
                case "wait":
                    quiet = false;
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                    break;
                case "until":
                    quiet = false;
                    Until(rest);
                    break;
                case "push":
                    Firebase.Messaging.FirebaseMessagingService.Push(rest);
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    loop.Invoke(() =>
                    {
                        try
                        {
                            Act(verb, rest);
                        }
                        catch (CommandError e)
                        {
                            Error(e.Message);
                        }
                    });
                    if (quitting || Activity?.IsFinished == true)
                    {
                        Quit();
                    }
                    break;
            }
        }

        void Until(string rest)
        {
            var m = Regex.Match(rest, @"^(.+?)\s+([\d.]+)$");
            if (!m.Success)
            {
                Error("usage: until TEXT SECONDS");
                return;
            }
            var end = DateTime.UtcNow.AddSeconds(double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
            var found = false;
            while (!found && DateTime.UtcNow < end)
            {
                loop.Invoke(() => found = Render().Any(l => l.Contains(m.Groups[1].Value)));
                if (!found)
                {
                    Thread.Sleep(100);
                }
            }
            if (!found)
            {
                Error("timed out: '" + m.Groups[1].Value + "' is not on screen after " + m.Groups[2].Value + " s");
            }
        }

        // The activity finishes: its pages leave the screen and the app sleeps, saving Application.Properties.
        void Quit()
        {
            Task finishing = null;
            loop.Invoke(() => finishing = Activity?.FinishAsync());
            finishing?.Wait(TimeSpan.FromSeconds(10));
            Finished = true;
        }

        void Error(string message) => Write("! error: " + message);

        Match Args(string rest, string pattern, string usage)
        {
            var m = Regex.Match(rest, pattern);
            if (!m.Success)
            {
                Error("usage: " + usage);
            }
            return m.Success ? m : null;
        }

        void Act(string verb, string rest)
        {
            if (Activity == null)
            {
                Error("the app has not started");
                return;
            }
            Render();
            if (Activity.Dialogs.Count > 0 && "tap type check date pick select tab pull menu scan".Split(' ').Contains(verb))
            {
                // A dialog is modal: the page behind it takes no touch.
                Error("an alert or prompt is open: answer it first");
                return;
            }
            switch (verb)
            {
                case "tap":
                    Tap(rest);
                    break;
                case "type":
                    // The whole text is set in one step, even on a disabled or read-only view. No
                    // Focused, Unfocused or Completed event is raised, as typing on the phone's
                    // keyboard would raise them.
                    if (Args(rest, @"^(\S+) ?(.*)$", "type NAME TEXT") is Match t)
                        With<InputView>(t.Groups[1].Value, v => v.Text = t.Groups[2].Value);
                    break;
                case "check":
                    var item = Args(rest, @"^.+$", "check NAME") == null ? null : Find(rest, i => i.Element is CheckBox || i.Element is Switch);
                    // The box is flipped even when it is disabled, where a touch on the phone
                    // would leave it as it is.
                    if (item?.Element is CheckBox c) c.IsChecked = !c.IsChecked;
                    else if (item?.Element is Switch s) s.IsToggled = !s.IsToggled;
                    break;
                case "date":
                    if (Args(rest, @"^(\S+) (\d{4}-\d\d-\d\d)$", "date NAME YYYY-MM-DD") is Match d)
                        With<DatePicker>(d.Groups[1].Value, p => p.Date = DateTime.ParseExact(d.Groups[2].Value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    break;
                case "pick":
                    if (Args(rest, @"^(\S+) (\d+)$", "pick NAME N") is Match k)
                        With<SfComboBox>(k.Groups[1].Value, b => b.SelectedIndex = InRange(int.Parse(k.Groups[2].Value), b.ComboBoxSource?.Cast<object>().Count() ?? 0) - 1);
                    break;
                case "select":
                    if (Args(rest, @"^(?:(\S+) )?(\d+)$", "select [LIST] N") is Match n)
                        With<ListView>(n.Groups[1].Success ? n.Groups[1].Value : null, lv => Select(lv, int.Parse(n.Groups[2].Value)));
                    break;
                case "tab":
                    if (Args(rest, @"^\d+$", "tab N") != null)
                        With<SfTabView>(null, tv => tv.SelectedIndex = InRange(int.Parse(rest), tv.Items.Count) - 1);
                    break;
                case "pull":
                    var pull = items.Select(i => i.Element).FirstOrDefault(e => e is SfPullToRefresh || e is ListView lv && lv.IsPullToRefreshEnabled);
                    if (pull is SfPullToRefresh ptr) ptr.Pull();
                    else if (pull is ListView list) list.BeginRefresh();
                    else Error("nothing to pull on screen");
                    break;
                case "menu":
                    var flyout = Ancestors(Leaf(Activity.TopPage)).OfType<FlyoutPage>().FirstOrDefault();
                    if (flyout == null) Error("no menu on screen");
                    else flyout.IsPresented = !flyout.IsPresented;
                    break;
                case "back":
                    if (!Activity.BackPressed())
                    {
                        Write("(back at the root: the activity finishes)");
                        quitting = true;
                    }
                    break;
                case "answer":
                    Answer(rest);
                    break;
                case "scan":
                    if (!(Leaf(Activity.TopPage) is ZXingScannerPage scanner)) Error("no scanner on screen");
                    else if (!scanner.Scan(rest)) Error("the scanner is not scanning");
                    break;
                default:
                    Error("unknown command '" + verb + "'");
                    break;
            }
        }

        void Answer(string text)
        {
            var dialog = Activity.Dialogs.LastOrDefault();
            switch (dialog)
            {
                case null:
                    Error("no alert or prompt is open");
                    break;
                case AlertArguments alert:
                    if (alert.Accept == null || text == "no" || text == alert.Cancel) Activity.CloseDialog(false);
                    else if (text == "yes" || text == alert.Accept) Activity.CloseDialog(true);
                    else Error("answer yes or no");
                    break;
                case PromptArguments prompt:
                    Activity.CloseDialog(text == "no" ? null : text);
                    break;
                case ActionSheetArguments sheet:
                    var buttons = sheet.Buttons.ToList();
                    if (int.TryParse(text, out var n) && n >= 1 && n <= buttons.Count) Activity.CloseDialog(buttons[n - 1]);
                    else if (text == "no") Activity.CloseDialog(sheet.Cancel);
                    else if (buttons.Contains(text) || text == sheet.Destruction) Activity.CloseDialog(text);
                    else Error("answer a button's number or text, or no");
                    break;
            }
        }

        void Tap(string spec)
        {
            var item = Find(spec, i => true);
            if (item == null)
            {
                return;
            }
            if (item.Element is MenuItem menuItem)
            {
                ((IMenuItemController)menuItem).Activate();
                return;
            }
            for (var e = item.Element as Element; e != null && !(e is Page); e = e.Parent)
            {
                var taps = (e as IGestureRecognizers)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (e is Button button)
                {
                    button.SendClicked();
                }
                else if (e is SfButton sfButton)
                {
                    sfButton.SendClicked();
                }
                else if (taps?.Count > 0)
                {
                    // A span's taps go to the label that shows it.
                    var view = e as View ?? Ancestors(e).OfType<View>().First();
                    taps.ForEach(g => g.SendTapped(view));
                }
                else if (e is Cell cell && cell.Parent is ListView list)
                {
                    list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell);
                }
                else
                {
                    continue;
                }
                return;
            }
            Error("'" + spec + "' cannot be tapped");
        }

        static void Select(ListView list, int n) => list.NotifyRowTapped(InRange(n, list.TemplatedItems.Count) - 1, list.TemplatedItems[n - 1]);

        static int InRange(int n, int count) =>
            n >= 1 && n <= count ? n : throw new CommandError("there is no number " + n + " on screen (1.." + count + ")");

        class CommandError : Exception
        {
            public CommandError(string message) : base(message)
            {
            }
        }

        // Acts on the element named or showing spec (null: the first of that kind on screen); "N.name" is in row N.
        void With<T>(string spec, Action<T> act) where T : class
        {
            var item = spec == null ? items.FirstOrDefault(i => i.Element is T) : Find(spec, i => i.Element is T);
            if (item != null)
            {
                act((T)item.Element);
            }
            else if (spec == null)
            {
                Error("no " + typeof(T).Name + " on screen");
            }
        }

        Item Find(string spec, Func<Item, bool> kind)
        {
            var m = Regex.Match(spec, @"^(\d+)\.(.+)$");
            var inRow = m.Success ? int.Parse(m.Groups[1].Value) : -1;
            var name = m.Success ? m.Groups[2].Value : spec;
            var found = items.Where(i => (inRow < 0 || i.Row == inRow) && kind(i)).OrderBy(i => i.Row > 0 && inRow < 0).ToList();
            var item = found.FirstOrDefault(i => i.Name == name) ?? found.FirstOrDefault(i => i.Text == name)
                ?? found.FirstOrDefault(i => i.Text?.Contains(name) == true);
            if (item == null)
            {
                Error("no element '" + spec + "' on screen");
            }
            return item;
        }

        static IEnumerable<Element> Ancestors(Element e)
        {
            for (; e != null; e = e.Parent)
            {
                yield return e;
            }
        }

        // The page shown: a FlyoutPage's Detail (its Flyout while presented), a NavigationPage's current page.
        static Page Leaf(Page page)
        {
            while (true)
            {
                if (page is FlyoutPage flyout)
                {
                    page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                }
                else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                {
                    page = container.CurrentPage;
                }
                else
                {
                    return page;
                }
            }
        }

        public void PrintScreen()
        {
            shownPage = Leaf(Activity?.TopPage);
            shownDialog = Activity?.Dialogs.LastOrDefault();
            Write(string.Join("\n", Render()));
        }

        // Lays the screen out as lines, and collects its elements for the commands.
        List<string> Render()
        {
            lines = new List<string>();
            items = new List<Item>();
            var activity = Activity;
            var page = Leaf(activity?.TopPage);
            if (page == null)
            {
                lines.Add("=== SCREEN (none) ===");
                lines.Add("=== END ===");
                return lines;
            }
            var titleView = NavigationPage.GetTitleView(page);
            var title = titleView == null ? page.Title
                : string.Join(" ", Ancestors(titleView).Take(1).Concat(titleView.Descendants()).OfType<Label>().Select(LabelText));
            lines.Add("=== SCREEN " + page.GetType().Name + (string.IsNullOrEmpty(title) ? "" : " | " + title) + " ===");
            var toolbar = Ancestors(page).OfType<Page>().SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
            {
                toolbar.ForEach(t => items.Add(new Item { Element = t, Name = t.StyleId ?? t.Text, Text = t.Text }));
                lines.Add("toolbar: " + string.Join(" ", toolbar.Select(t => "[" + t.Text + "]")));
            }
            if (page is ZXingScannerPage scanner)
            {
                lines.Add("(camera: " + (scanner.IsScanning ? "scanning" : "off") + ")");
            }
            Walk(page);
            foreach (var dialog in activity.Dialogs)
            {
                switch (dialog)
                {
                    case AlertArguments a:
                        AddDialog("ALERT", a.Title, a.Message,
                            a.Accept == null ? "any=" + a.Cancel : "yes=" + a.Accept + " no=" + a.Cancel);
                        break;
                    case PromptArguments p:
                        AddDialog("PROMPT", p.Title, p.Message, "TEXT=" + p.Accept + " no=" + p.Cancel + " (bare answer: empty text)");
                        lines.Insert(lines.Count - 1, "  input: " + p.InitialValue + (string.IsNullOrEmpty(p.Placeholder) ? "" : " (" + p.Placeholder + ")"));
                        break;
                    case ActionSheetArguments s:
                        var buttons = s.Buttons.Select((b, i) => (i + 1) + "=" + b);
                        AddDialog("SHEET", s.Title, null, string.Join(" ", buttons) + " no=" + s.Cancel
                            + (s.Destruction == null ? "" : " " + s.Destruction));
                        break;
                }
            }
            lines.Add("=== END ===");
            return lines;
        }

        void AddDialog(string kind, string title, string message, string answers)
        {
            lines.Add((kind + " " + title).TrimEnd());
            lines.AddRange(Split(message).Select(l => "  " + l));
            lines.Add("  answers: " + answers);
        }

        static IEnumerable<string> Split(string text) =>
            (text ?? "").Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim().Length > 0);

        static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        static string Name(Element e)
        {
            var layout = e.Parent as SfTextInputLayout;
            return e.StyleId ?? layout?.StyleId ?? (e as Entry)?.Placeholder ?? layout?.Hint ?? e.GetType().Name;
        }

        void Add(Element e, string shown, string text = null)
        {
            items.Add(new Item { Element = e, Name = Name(e), Text = text ?? shown, Row = row });
            if (shown.Length == 0) return;
            if (rowParts != null) rowParts.Add(shown);
            else lines.Add(shown);
        }

        void Walk(Element e)
        {
            if (e == null || e is VisualElement v && !v.IsVisible)
            {
                return;
            }
            items.Add(new Item { Element = e, Name = Name(e), Row = row });
            switch (e)
            {
                case Label label:
                    var text = LabelText(label);
                    if (rowParts != null) Add(label, string.Join(" ", Split(text)), text);
                    else foreach (var l in Split(text)) Add(label, l, text);
                    foreach (var span in label.FormattedText?.Spans.Where(s => s.GestureRecognizers.Count > 0) ?? Enumerable.Empty<Span>())
                    {
                        items.Add(new Item { Element = span, Name = span.Text, Text = span.Text, Row = row });
                    }
                    return;
                case Button button:
                    Add(button, "[" + button.Text + "]", button.Text);
                    return;
                case SfButton sfButton:
                    var caption = sfButton.Text ?? string.Join(" ", (sfButton.Content?.Descendants() ?? Enumerable.Empty<Element>())
                        .Concat(new[] { sfButton.Content }).OfType<Label>().Select(LabelText));
                    Add(sfButton, "[" + caption + "]", caption);
                    return;
                case InputView input:
                    var value = (input as Entry)?.Text ?? (input as Editor)?.Text;
                    Add(input, Name(input) + ": " + value, value);
                    return;
                case CheckBox check:
                    Add(check, (check.IsChecked ? "[x] " : "[ ] ") + Name(check));
                    return;
                case Switch toggle:
                    Add(toggle, (toggle.IsToggled ? "<on> " : "<off> ") + Name(toggle));
                    return;
                case DatePicker date:
                    Add(date, Name(date) + ": " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) Add(busy, "(busy)");
                    return;
                case ListView list:
                    WalkList(list);
                    return;
                case SfComboBox combo:
                    var choices = combo.ComboBoxSource?.Cast<object>().Select((o, i) => (i + 1) + ". " + o) ?? Enumerable.Empty<string>();
                    Add(combo, Name(combo) + ": " + (combo.SelectedItem ?? "-") + " {" + string.Join(" | ", choices) + "}");
                    return;
                case SfTabView tabs:
                    Add(tabs, "tabs: " + string.Join(" | ", tabs.Items.Select((t, i) => (i == tabs.SelectedIndex ? ">" : "") + (i + 1) + ". " + t.Title)));
                    Walk(tabs.Items.ElementAtOrDefault(tabs.SelectedIndex));
                    return;
                case SfChart chart:
                    foreach (var series in chart.Series)
                    {
                        var points = (series.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                        var last = points.LastOrDefault();
                        Add(chart, "chart " + Name(chart) + ": " + (series.Label ?? series.YBindingPath) + " n=" + points.Count
                            + (last == null ? "" : " last=(" + Value(last, series.XBindingPath) + ", " + Value(last, series.YBindingPath) + ")")
                            + (series.Color == Color.Default ? "" : " color=" + series.Color.ToHex()));
                    }
                    return;
                case SfBarcode barcode:
                    Add(barcode, "barcode: " + barcode.Text);
                    return;
                case WebView web:
                    Add(web, "web: " + ((web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.BaseUrl ?? "(html)"));
                    return;
                case SfAccordion accordion:
                    foreach (var item in accordion.Items)
                    {
                        Walk(item.Header);
                        Walk(item.Content);
                    }
                    return;
            }
            foreach (var child in ((IElementController)e).LogicalChildren)
            {
                Walk(child);
            }
        }

        // Rows are the list's own cells (made from its ItemTemplate with the row's item as BindingContext, kept while
        // the items stay), numbered from 1.
        void WalkList(ListView list)
        {
            Add(list, "list " + Name(list) + ":");
            for (int i = 0; i < list.TemplatedItems.Count; i++)
            {
                var cell = list.TemplatedItems[i];
                row = i + 1;
                rowParts = new List<string>();
                items.Add(new Item { Element = cell, Name = Name(cell), Row = row });
                switch (cell)
                {
                    case ViewCell viewCell:
                        Walk(viewCell.View);
                        break;
                    case TextCell textCell:
                        Add(textCell, textCell.Text);
                        break;
                }
                lines.Add("  " + row + ". " + string.Join(" | ", rowParts));
                rowParts = null;
                row = 0;
            }
        }

        static string Value(object item, string path)
        {
            var value = path == null ? item : item.GetType().GetProperty(path)?.GetValue(item);
            return value is DateTime time ? time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
