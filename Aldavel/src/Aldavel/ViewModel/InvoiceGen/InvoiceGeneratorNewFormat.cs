/*
 * Opens a print preview for an invoice. Each GenerateInvoice overload wraps the model in a new
 * Sample_2ViewModel, sets it as the DataContext of a new PrintWindow and shows the window without
 * waiting for it to close.
 */
using Aldavel.Model.ViewModelBase;
using CommonLib;
using static System.Net.Mime.MediaTypeNames;
using Aldavel.Model;
using WebEye.Controls.Wpf;
using System.Windows;
using QRCoder;
using System.Windows.Media;
using BusinessLayer;
using System.Printing;
using System.Drawing.Printing;
using System.IO.Packaging;
using PaperKind = System.Drawing.Printing.PaperKind;
using PageOrientation = System.Printing.PageOrientation;
using System.Windows.Threading;
using Aldavel.Views.Tables.Edit;
using Aldavel.ViewModel.Lists.ListDetails;
using task_2_sample.ViewModel;

namespace Aldavel.ViewModel.InvoiceGen
{
    class InvoiceGeneratorNewFormat 
    {
        private ICommonFuncDI _commonFuncDI; 
        #region Public and Protected Members
        public InvoiceGeneratorNewFormat()
        {
            _commonFuncDI = new CommonFuncDI();
        }

        public void GenerateInvoice(InvoiceModel invoiceModel)
        {
            var invoice = new Sample_2ViewModel();
            invoice.Sample_2Model = invoiceModel;

            var printWindow = new PrintWindow();
            printWindow.DataContext = invoice;
            printWindow.Show();
        }

        public void GenerateInvoice<I>( I invoiceModel)
        {
            var invoice = new Sample_2ViewModel();
            invoice.Sample_2Model = invoiceModel as InvoiceModel;

            var printWindow = new PrintWindow();
            printWindow.DataContext = invoice;
            printWindow.Show();
        }
        #endregion
    }
}
