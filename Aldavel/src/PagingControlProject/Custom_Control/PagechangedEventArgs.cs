/*
 * Routed event data for a page change: the page left, the page now shown and the total page count.
 * All three are set once in the constructor and are read-only after, and the routed event is
 * passed to RoutedEventArgs.
 */
using System.Windows;

namespace PagingControlProject.Custom_Control
{
    public class PageChangedEventArgs : RoutedEventArgs
    {
        private int _OldPage;
        public int OldPage
        {
            get { return _OldPage; }
        }

        private int _NewPage;
        public int NewPage
        {
            get { return _NewPage; }
        }

        private int _TotalPages;
        public int TotalPages
        {
            get { return _TotalPages; }
        }

        public PageChangedEventArgs(RoutedEvent EventToRaise, int OldPage, int NewPage, int TotalPages)
            : base(EventToRaise)
        {
            _OldPage = OldPage;
            _NewPage = NewPage;
            _TotalPages = TotalPages;
        }
    }
}
