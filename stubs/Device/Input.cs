// The device stand-in's finger and keyboard: each command acts on the visible element it names
// (by its text, placeholder, x:Name or image), as the phone's touch screen would.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    static class Input
    {
        static Page TopPage => Platform.VisiblePages().LastOrDefault();

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        static string Label(Node node) => node.Element switch
        {
            Button button => string.IsNullOrEmpty(button.Text) ? Screen.SourceName(button.ImageSource) : button.Text,
            ImageButton imageButton => Screen.SourceName(imageButton.Source),
            Image image => Screen.SourceName(image.Source),
            Label label => label.FormattedText?.ToString() ?? label.Text,
            _ => null,
        };

        /// <summary>The visible node the words name: exact text or name first, then text that contains them.</summary>
        static Node Find(IEnumerable<Node> nodes, string words)
        {
            var list = nodes.ToList();
            return list.FirstOrDefault(n => Same(Label(n), words) || Same(n.Name, words))
                ?? list.FirstOrDefault(n => Label(n)?.IndexOf(words, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public static string Run(string verb, string words)
        {
            switch (verb)
            {
                case "tap": return Tap(words);
                case "type": return Type(words);
                case "tab": return Tab(words);
                case "back": return Back();
                case "toggle": return Toggle(words);
                case "pick": return Pick(words);
                default: return "unknown command: " + verb + " (tap, type, tab, back, toggle, pick, wait, notify, open, quit)";
            }
        }

        static string Tap(string words)
        {
            var dialog = Platform.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                var button = dialog.Buttons.FirstOrDefault(b => Same(b, words));
                if (button == null)
                    return "the dialog has no button " + words;
                dialog.Choose(button);
                return null;
            }
            var page = TopPage;
            var toolbarItem = page?.ToolbarItems.FirstOrDefault(t => Same(t.Text, words));
            if (toolbarItem != null)
            {
                ((IMenuItemController)toolbarItem).Activate();
                return null;
            }
            var node = Find(Screen.Walk(page), words);
            if (node == null)
                return "nothing to tap: " + words;
            switch (node.Element)
            {
                case Button button:
                    if (!button.IsEnabled)
                        return words + " is disabled";
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return null;
                case ImageButton imageButton:
                    imageButton.SendPressed();
                    imageButton.SendReleased();
                    imageButton.SendClicked();
                    return null;
            }
            // The tap lands on the nearest view that listens for taps, else on the list row.
            for (Element element = node.Element; element != null && element != node.Row; element = element.Parent)
            {
                var gesture = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (gesture != null)
                {
                    gesture.SendTapped((View)element);
                    return null;
                }
            }
            if (node.Row != null && node.Index >= 0)
            {
                if (node.Group >= 0)
                    node.List.NotifyRowTapped(node.Group, node.Index, node.Row);
                else
                    node.List.NotifyRowTapped(node.Index, node.Row);
                return null;
            }
            return words + " does not react to taps";
        }

        static string Type(string words)
        {
            var dialog = Platform.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                if (!dialog.IsPrompt)
                    return "the dialog takes no text";
                var prefix = dialog.Placeholder + " ";
                dialog.Text = words.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? words.Substring(prefix.Length) : words;
                return null;
            }
            foreach (var node in Screen.Walk(TopPage).Where(n => n.Element is InputView).OrderByDescending(n => Placeholder(n).Length))
            {
                foreach (var key in new[] { Placeholder(node), node.Name }.Where(k => !string.IsNullOrEmpty(k)))
                {
                    if (!(Same(words, key) || words.StartsWith(key + " ", StringComparison.OrdinalIgnoreCase)))
                        continue;
                    var input = (InputView)node.Element;
                    var text = words.Length > key.Length ? words.Substring(key.Length + 1) : "";
                    // Text is set in one step between gaining and losing focus, so bindings see a
                    // single change rather than one per keystroke as a phone's keyboard would
                    // make, and Entry.Completed is never raised.
                    input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    input.SetValueFromRenderer(InputView.TextProperty, text);
                    input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    // On a phone the user must press the keyboard's search key, but here typing
                    // into a SearchBar starts the search at once.
                    if (input is SearchBar search)
                        ((ISearchBarController)search).OnSearchButtonPressed();
                    return null;
                }
            }
            return "no field for: " + words;
        }

        static string Placeholder(Node node) => (node.Element as Entry)?.Placeholder ?? (node.Element as Editor)?.Placeholder ?? (node.Element as SearchBar)?.Placeholder ?? "";

        static string Tab(string title)
        {
            var tabs = Platform.VisiblePages().OfType<TabbedPage>().FirstOrDefault();
            if (tabs == null)
                return "no tabs on screen";
            var child = tabs.Children.FirstOrDefault(c => Same(c.Title, title))
                ?? tabs.Children.FirstOrDefault(c => c.Title?.IndexOf(title, StringComparison.OrdinalIgnoreCase) >= 0);
            if (child == null)
                return "no tab " + title;
            tabs.CurrentPage = child;
            return null;
        }

        /// <summary>The back key: it closes a dialog, else the top page, else a modal page.</summary>
        static string Back()
        {
            var dialog = Platform.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                dialog.Choose(dialog.Buttons.FirstOrDefault());
                return null;
            }
            var root = Platform.VisiblePages().FirstOrDefault();
            if (root != null && root.SendBackButtonPressed())
                return null;
            var main = Application.Current.MainPage;
            if (main.Navigation.ModalStack.Count > 0)
            {
                main.Navigation.PopModalAsync();
                return null;
            }
            return "nothing to go back to";
        }

        static string Toggle(string name)
        {
            var node = Screen.Walk(TopPage).FirstOrDefault(n => n.Element is Switch && Same(n.Name, name));
            if (node == null)
                return "no switch " + name;
            var toggle = (Switch)node.Element;
            if (!toggle.IsEnabled)
                return name + " is disabled";
            toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
            return null;
        }

        static string Pick(string words)
        {
            foreach (var node in Screen.Walk(TopPage).Where(n => n.Element is Picker))
            {
                var picker = (Picker)node.Element;
                foreach (var key in new[] { node.Name, picker.Title }.Where(k => !string.IsNullOrEmpty(k)))
                {
                    if (!words.StartsWith(key + " ", StringComparison.OrdinalIgnoreCase))
                        continue;
                    var item = words.Substring(key.Length + 1);
                    var items = (picker.ItemsSource?.Cast<object>().Select(o => o?.ToString()) ?? picker.Items).ToList();
                    var index = items.FindIndex(i => Same(i, item));
                    if (index < 0)
                        return key + " has no item " + item;
                    // The item is selected directly through SelectedIndex, without the selection
                    // dialog that a phone's picker opens first.
                    picker.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    return null;
                }
            }
            return "no picker for: " + words;
        }
    }
}
