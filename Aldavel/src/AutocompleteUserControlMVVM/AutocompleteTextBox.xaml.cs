/*
 * A WPF user control that pairs a text box with a popup list box for picking a suggestion,
 * exposing its state as bindable dependency properties. IsPopupOpen is the shared state the
 * handlers turn on and off: typing in the loaded text box opens it, a double-click toggles it, and
 * clicking into an empty box opens it. While it is open, the text box's PreviewKeyDown goes
 * through HandleKey, where Up and Down cycle the list selection, Enter commits and Escape closes.
 * Committing by Enter or by mouse release on the list sets SelectedItem and Text, then closes the
 * popup.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace AutocompleteUserControlMVVM
{
    /// <summary>
    /// Interaction logic for AutocompleteTextBox.xaml
    /// </summary>
    public partial class AutocompleteTextBox : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so ItemsSource starts as null until something assigns or
        /// binds it.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
           DependencyProperty.Register(
               nameof(ItemsSource),
               typeof(IEnumerable),
               typeof(AutocompleteTextBox)
           );

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(AutocompleteTextBox)
            );


        public static readonly DependencyProperty SelectedItemProperty =
             DependencyProperty.Register(
                 nameof(SelectedItem),
                 typeof(object),
                 typeof(AutocompleteTextBox)
             );

        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register(
                nameof(DisplayName),
                typeof(object),
                typeof(AutocompleteTextBox)
            );

        public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(
                nameof(Value),
                typeof(object),
               typeof(AutocompleteTextBox)
           );


        /// <summary>
        /// Defaults to "Label:" when no value is set or bound.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register(
                nameof(LabelText),
                typeof(string),
                typeof(AutocompleteTextBox),
                new FrameworkPropertyMetadata("Label:")
            );

        /// <summary>
        /// An int defaulting to 125.
        /// </summary>
        public static readonly DependencyProperty WidthComboProperty =
            DependencyProperty.Register(
                nameof(WidthCombo),
                typeof(int),
                typeof(AutocompleteTextBox),
                new FrameworkPropertyMetadata(125)
            );

        /// <summary>
        /// Read only once, in UserControl_Loaded, so changing it after the control has loaded has
        /// no effect here.
        /// </summary>
        public static readonly DependencyProperty IsFocusedCtrlProperty =
            DependencyProperty.Register(
                nameof(IsFocusedCtrl),
                typeof(bool),
                typeof(AutocompleteTextBox),
                new FrameworkPropertyMetadata(false)
            );


        /// <summary>
        /// Registered without metadata, so the popup starts closed (false) until a handler or
        /// binding sets it.
        /// </summary>
        public static readonly DependencyProperty IsPopupOpenProperty =
        DependencyProperty.Register(
                nameof(IsPopupOpen),
                typeof(bool),
               typeof(AutocompleteTextBox)
           );

        #endregion


        public AutocompleteTextBox()
        {
            InitializeComponent();
            PART_TextBox.TextChanged += (s, e) =>
            {
                // Text changes raised before the inner box is loaded, such as an initial value
                // arriving, do not open the popup; only later edits do.
                if (!PART_TextBox.IsLoaded)
                    return;
                IsPopupOpen = true;
            };
        }
        #region Properties
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        public object DisplayName
        {
            get { return GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }
        public int WidthCombo
        {
            get { return (int)GetValue(WidthComboProperty); }
            set { SetValue(WidthComboProperty, value); }
        }
        public bool IsFocusedCtrl
        {
            get { return (bool)GetValue(IsFocusedCtrlProperty); }
            set { SetValue(IsFocusedCtrlProperty, value); }
        }
        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        #endregion

        #region Events

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void PART_TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Flips the popup state, so each double-click alternately opens and closes the
            // suggestions.
            if (IsPopupOpen)
                IsPopupOpen = false;
            else
                IsPopupOpen = true;
        }
        private void HandleKey(KeyEventArgs e)
        {
            if (!IsPopupOpen) // if popup is not opened no need to do anything
                return;

            if (e.Key == Key.Down && PART_ListBox.Items.Count > 0)
            {
                // Wraps forward: with 3 items, index 2 gives (2+1)%3 = 0, and no selection (-1)
                // gives 0, the first item.
                PART_ListBox.SelectedIndex = (PART_ListBox.SelectedIndex + 1) % PART_ListBox.Items.Count;
                // Marking the preview event handled stops the arrow key from continuing on to the
                // text box.
                e.Handled = true;
            }
            else if (e.Key == Key.Up && PART_ListBox.Items.Count > 0)
            {
                // Adding Count keeps the operand non-negative: with 3 items, index 0 gives
                // (-1+3)%3 = 2, the last item, while no selection (-1) gives (-2+3)%3 = 1.
                PART_ListBox.SelectedIndex = ((PART_ListBox.SelectedIndex - 1) + PART_ListBox.Items.Count) % PART_ListBox.Items.Count;
                e.Handled = true;

            }
            else if (e.Key == Key.Enter)
            {
                // Enter commits the highlighted item; with nothing highlighted and several items,
                // Enter does nothing and the popup stays open.
                if (PART_ListBox.SelectedItem != null)
                {
                    SelectedItem = PART_ListBox.SelectedItem;
                    if (SelectedItem is string)
                    {
                        Text = PART_ListBox.SelectedItem.ToString();
                    }
                    else
                    {
                        // A non-string item is cast to CustomList<string, string>, and its
                        // DisplayName becomes the text; an item of any other type makes this cast
                        // throw InvalidCastException.
                        var obj = (Aldavel.Model.CustomList<string, string>)(PART_ListBox.SelectedItem);
                        Text = obj.DisplayName;
                    }
                    IsPopupOpen = false;
                }
                else if (PART_ListBox.Items.Count == 1)
                {
                    // With nothing highlighted but exactly one item in the list, Enter takes that
                    // sole item.
                    SelectedItem = PART_ListBox.Items.GetItemAt(0);
                    if (SelectedItem is string)
                    {
                        Text = SelectedItem.ToString();
                    }
                    else
                    {
                        var obj = (Aldavel.Model.CustomList<string, string>)(SelectedItem);
                        Text = obj.DisplayName;
                    }
                    IsPopupOpen = false;
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape only closes the popup and is not marked handled, so the key continues
                // routing.
                IsPopupOpen = false;
            }
        }
        /// <summary>
        /// Commits whichever item is selected when the mouse button is released over the list; a
        /// release with no selection does nothing.
        /// </summary>
        private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PART_ListBox.SelectedItem != null)
            {
                SelectedItem = PART_ListBox.SelectedItem;
                // As with Enter, string items show as-is and any other item must be a
                // CustomList<string, string>.
                if (SelectedItem is string)
                {
                    Text = PART_ListBox.SelectedItem.ToString();
                }
                else
                {
                    var obj = (Aldavel.Model.CustomList<string, string>)(PART_ListBox.SelectedItem);
                    Text = obj.DisplayName;
                }
                IsPopupOpen = false;
            }

        }

        private void PART_TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Using the preview event means HandleKey runs before the text box itself processes
            // the key, so handled arrow keys never reach it.
            HandleKey(e);
        }

        private void PART_TextBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void PART_TextBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking into an empty box shows the suggestions; with text present the popup state
            // is left unchanged.
            if (string.IsNullOrEmpty(Text))
            {
                IsPopupOpen = true;
            }
        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            if (IsFocusedCtrl)
            {
                // Gives the inner text box keyboard focus on load when IsFocusedCtrl is set.
                PART_TextBox.Focus();
            }
        }
        #endregion
    }
}
