// Stand-in for UIControls.SearchTextBox: a WPF text box that shows its label as a tool tip and
// raises Search each time its text changes.
using System.Windows;
using System.Windows.Controls;

namespace UIControls
{
    public class SearchTextBox : TextBox
    {
        public static readonly RoutedEvent SearchEvent = EventManager.RegisterRoutedEvent(
            "Search", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        public event RoutedEventHandler Search
        {
            add { AddHandler(SearchEvent, value); }
            remove { RemoveHandler(SearchEvent, value); }
        }

        public string LabelText
        {
            get { return ToolTip as string; }
            set { ToolTip = value; }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            RaiseEvent(new RoutedEventArgs(SearchEvent));
        }
    }
}
