/*
 * User control with a text box that is read-only until the user asks to edit it. A button click or
 * a double-click turns editing on, focuses the box and puts the caret at the end. Losing focus
 * makes the box read-only again.
 */
using CommonLib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Aldavel.Views.CommonControls
{
    /// <summary>
    /// Interaction logic for EditableTextBox.xaml
    /// </summary>
    public partial class EditableTextBox : UserControl
    {

        /// <summary>
        /// Binds two-way by default, so edits flow back to the bound source without setting Mode in
        /// the binding.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBox), new FrameworkPropertyMetadata(string.Empty, 
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            ));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the control starts out read-only.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(EditableTextBox), new PropertyMetadata(true));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public EditableTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focus is set before the caret is moved, so the caret is placed at the end of the text in
        /// the focused box.
        /// </summary>
        private void EnableEditing()
        {
            IsReadOnly = false;
            txtValue.Focus(); // Optional: Set focus on the TextBox
            txtValue.CaretIndex = txtValue.Text.Length; // Move cursor to the end of the text
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            EnableEditing();
        }

        private void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EnableEditing();
        }

        /// <summary>
        /// Leaving the box always ends editing, whatever caused the loss of focus.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            IsReadOnly = true;
        }
    }
}
