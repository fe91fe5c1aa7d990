/*
 * User control that shows suggestions from a list of CustomList items. When ItemSource is given a
 * real list, the control replaces its DataContext with a new SuggestionViewModel built on that
 * list. SelectedItem and SetText are also dependency properties, each with an empty-string
 * default.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Aldavel.ViewModel.CommonControls;

namespace Aldavel.Views.CommonControls
{
    /// <summary>
    /// Interaction logic for Suggestion.xaml
    /// </summary>
    public partial class Suggestion : UserControl
    {
        public Suggestion()
        {
            InitializeComponent();
        }

        #region ItemSource

        /// <summary>
        /// The default value is "", which is valid because string is IEnumerable; the change
        /// handler filters this placeholder out.
        /// </summary>
        public static readonly DependencyProperty ItemSourceProperty =
            DependencyProperty.Register("ItemSource", typeof(IEnumerable), typeof(Suggestion), new PropertyMetadata("", OnItemSourceChanged));

        public IEnumerable ItemSource
        {
            get { return (IEnumerable)base.GetValue(ItemSourceProperty); }
            set
            {
                base.SetValue(ItemSourceProperty, value);
            }
        }
        private static void OnItemSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Suggestion).OnItemSourceChanged(e);
        }
        /// <summary>
        /// Skips null and any value whose ToString is empty, including the "" default. Any other
        /// value must be an IEnumerable&lt;CustomList&gt;, or the cast throws InvalidCastException.
        /// Each new list replaces the DataContext with a fresh view model, dropping any state in
        /// the old one.
        /// </summary>
        private void OnItemSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if(e.NewValue != null && e.NewValue.ToString() != "")
            {
                var ItemSource = (IEnumerable<Aldavel.Model.CustomList>)e.NewValue;
                base.DataContext = new SuggestionViewModel(ItemSource);
            }
        }

        #endregion

        /// <summary>
        /// Typed as object with a "" default, so reading it before anything is set returns an empty
        /// string, not null.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(Suggestion), new PropertyMetadata("", OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return base.GetValue(SelectedItemProperty); }
            set
            {
                base.SetValue(SelectedItemProperty, value);
            }
        }
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// String property with an empty-string default; its change callback forwards to the
        /// instance handler below.
        /// </summary>
        public static readonly DependencyProperty SetTextProperty =
            DependencyProperty.Register("SetText", typeof(string), typeof(Suggestion), new PropertyMetadata("", OnSetTextChanged));

        public string SetText
        {
            get { return (string)base.GetValue(SetTextProperty); }
            set
            {
                base.SetValue(SetTextProperty, value);
            }
        }
        private static void OnSetTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Suggestion).OnSetTextChanged(e);
        }
        private void OnSetTextChanged(DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
