/*
 * Lists the grid kinds a view can show, plus a contract to load grid data for a date range.
 */
using System;

namespace Aldavel.ViewModel.GST
{
    public enum GridType
    {

        CTINDetail,
        B2CLInvoices,
        B2CSInvoices,
        InvoiceDetail,
        Items,
        ItemDetail
    }

    public interface IGSTR1ViewModel
    {
        void ShowGridData(DateTime fromDate, DateTime toDate);
    }
}
