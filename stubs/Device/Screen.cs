// The device stand-in's screen: what is visible on the current page, as text lines, and where
// each line came from so that commands can find the element.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    /// <summary>One visible element: its line on the screen and the list row it sits in.</summary>
    sealed class Node
    {
        public Element Element;
        public string Text;
        public string Name;
        public int Depth;
        public ListView List;
        public Cell Row;
        public int Group = -1;
        public int Index;
    }

    static class Screen
    {
        static readonly FieldInfo NamesField = typeof(NameScope).GetField("_names", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly ConditionalWeakTable<Cell, object> AppearedCells = new();

        public static string SourceName(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            null => null,
            _ => source.ToString(),
        };

        /// <summary>The x:Name of the element in the XAML it comes from, if any.</summary>
        public static string NameOf(Element element)
        {
            for (Element scopeOwner = element; scopeOwner != null; scopeOwner = scopeOwner.Parent)
                if (NameScope.GetNameScope(scopeOwner) is NameScope scope)
                    foreach (var pair in (Dictionary<string, object>)NamesField.GetValue(scope))
                        if (ReferenceEquals(pair.Value, element))
                            return pair.Key;
            return null;
        }

        /// <summary>The visible elements of the page, its navigation bar's view first.</summary>
        public static List<Node> Walk(Page page)
        {
            var nodes = new List<Node>();
            if (page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetTitleView(page) is View titleView)
                Walk(titleView, 0, null, null, -1, 0, nodes);
            Walk(page, 0, null, null, -1, 0, nodes);
            return nodes;
        }

        static void Add(List<Node> nodes, Element element, string text, int depth, ListView list, Cell row, int group, int index)
            => nodes.Add(new Node { Element = element, Text = text, Name = NameOf(element), Depth = depth, List = list, Row = row, Group = group, Index = index });

        static void Walk(Element element, int depth, ListView list, Cell row, int group, int index, List<Node> nodes)
        {
            // Only IsVisible hides an element here, unlike a phone's screen: an element with zero
            // opacity, no size or scrolled out of view is still listed and can still be tapped.
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            void Line(string text) => Add(nodes, element, text, depth, list, row, group, index);
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                        Line(text.Trim());
                    return;
                case Entry entry:
                    Line("[" + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + "]");
                    return;
                case Editor editor:
                    Line("[" + editor.Placeholder + ": " + editor.Text + "]");
                    return;
                case SearchBar search:
                    Line("[search " + (string.IsNullOrEmpty(search.Placeholder) ? NameOf(search) : search.Placeholder) + ": " + search.Text + "]");
                    return;
                case Button button:
                    Line("<" + (string.IsNullOrEmpty(button.Text) ? SourceName(button.ImageSource) : button.Text) + ">" + (button.IsEnabled ? "" : " disabled") + Colours(button));
                    return;
                case ImageButton imageButton:
                    Line("<" + SourceName(imageButton.Source) + ">");
                    return;
                case Image image:
                    var source = SourceName(image.Source);
                    if (!string.IsNullOrEmpty(source))
                        Line("[" + source + "]");
                    return;
                case Switch toggle:
                    Line("{" + (NameOf(toggle) ?? "switch") + ": " + (toggle.IsToggled ? "on" : "off") + "}" + (toggle.IsEnabled ? "" : " disabled"));
                    return;
                case Picker picker:
                    Line("{" + (NameOf(picker) ?? picker.Title) + ": " + picker.SelectedItem + "} of " + string.Join(", ", PickerItems(picker)));
                    return;
                case WebView web:
                    Line("[web " + (web.Source as UrlWebViewSource)?.Url + "]");
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Line("(busy)");
                    return;
                case ListView listView:
                    WalkList(listView, depth, nodes);
                    return;
                case CarouselView carousel:
                    var current = carousel.ItemsSource?.Cast<object>().ElementAtOrDefault(carousel.Position);
                    if (current != null && carousel.ItemTemplate != null)
                    {
                        Line("(" + (carousel.Position + 1) + "/" + carousel.ItemsSource.Cast<object>().Count() + ")");
                        // Only the current item is shown, and its view is built again from the
                        // template on every walk, so nothing set on that view lasts from one
                        // screen to the next.
                        var view = (View)carousel.ItemTemplate.SelectDataTemplate(current, carousel).CreateContent();
                        view.BindingContext = current;
                        view.Parent = carousel;
                        Walk(view, depth + 1, list, row, group, index, nodes);
                    }
                    return;
                case Layout layout when Platform.GetRenderer(layout) is { } renderer:
                    // What the head's renderer draws for the layout.
                    var canvas = new Android.Graphics.Canvas();
                    renderer.Draw(canvas);
                    foreach (var shader in canvas.Painted.Select(p => p.Shader).OfType<Android.Graphics.LinearGradient>())
                        Line("[gradient " + shader.Color0 + " > " + shader.Color1 + "]");
                    break;
            }
            foreach (var child in element.LogicalChildren)
                Walk(child, depth, list, row, group, index, nodes);
        }

        static IEnumerable<string> PickerItems(Picker picker)
            => picker.ItemsSource?.Cast<object>().Select(o => o?.ToString()) ?? picker.Items;

        static string Colours(Button button)
        {
            var native = (Platform.GetRenderer(button) as ViewRenderer<Button, Android.Widget.Button>)?.Control;
            if (native?.TextColor == null && native?.BackgroundColor == null)
                return "";
            return " (" + native.TextColor + " on " + native.BackgroundColor + ")";
        }

        static void WalkList(ListView listView, int depth, List<Node> nodes)
        {
            void WalkCell(Cell cell, int group, int index)
            {
                // Each cell appears once, the first time the list is walked, even if it would lie
                // off screen. A phone's list raises Appearing as cells scroll into view and
                // Disappearing as they leave, but Disappearing is never raised here.
                if (!AppearedCells.TryGetValue(cell, out _))
                {
                    AppearedCells.Add(cell, null);
                    // The cell's own Appearing, as the phone's list raises it, and the list's.
                    cell.SendAppearing();
                    listView.SendCellAppearing(cell);
                }
                int first = nodes.Count;
                switch (cell)
                {
                    case ViewCell viewCell:
                        if (viewCell.View != null)
                            Walk(viewCell.View, depth + 1, listView, cell, group, index, nodes);
                        break;
                    case TextCell textCell:
                        Add(nodes, cell, textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " / " + textCell.Detail), depth + 1, listView, cell, group, index);
                        break;
                }
                if (nodes.Count > first)
                    nodes[first].Text = "- " + nodes[first].Text;
            }

            ITemplatedItemsList<Cell> items = listView.TemplatedItems;
            if (listView.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var groupItems = items.GetGroup(g);
                    if (groupItems.HeaderContent != null)
                        WalkCell(groupItems.HeaderContent, g, -1);
                    for (int i = 0; i < groupItems.Count; i++)
                        WalkCell(groupItems[i], g, i);
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                    WalkCell(items[i], -1, i);
            }
        }

        /// <summary>The whole screen: tab bar, page, dialogs, loading and toasts.</summary>
        public static string Render(List<string> news)
        {
            var lines = new List<string>();
            var pages = Platform.VisiblePages();
            var tabs = pages.OfType<TabbedPage>().FirstOrDefault();
            if (tabs != null)
                lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "[" + c.Title + "]" : c.Title)));
            var page = pages.LastOrDefault();
            if (page != null)
            {
                lines.Add("== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) + " ==");
                foreach (var item in page.ToolbarItems)
                    lines.Add("<" + item.Text + ">");
                lines.AddRange(Walk(page).Select(n => new string(' ', 2 * n.Depth) + n.Text));
            }
            foreach (var dialog in Platform.Dialogs)
            {
                lines.Add("-- dialog: " + dialog.Title + " --");
                if (!string.IsNullOrEmpty(dialog.Message))
                    lines.Add(dialog.Message);
                if (dialog.IsPrompt)
                    lines.Add("[" + dialog.Placeholder + ": " + dialog.Text + "]");
                lines.Add(string.Join(" ", dialog.Buttons.Select(b => "<" + b + ">")));
            }
            lines.AddRange(news);
            return string.Join(Environment.NewLine, lines);
        }
    }
}
