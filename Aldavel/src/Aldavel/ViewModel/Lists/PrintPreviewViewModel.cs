/*
 * Opens an XPS file read-only and shows its fixed document sequence in the given DocumentViewer.
 * If opening or loading fails, the error is logged and the viewer's document is left unchanged.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Xps.Packaging;
using Red_Inventory_Management.Model;
using log4net;

namespace Aldavel.ViewModel.Lists
{
    public class PrintPreviewViewModel : BindableBase
    {
        /// <summary>
        /// The logger is named after the declaring type, so entries show this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PrintPreviewViewModel(string filePath, DocumentViewer documentViewer)
        {
            try
            {
                var doc = new XpsDocument(filePath, FileAccess.Read);
                documentViewer.Document = doc.GetFixedDocumentSequence();
            }
            catch (Exception ex)
            {
                log.Error("PrintPreviewViewModel-PrintPreviewViewModel", ex);
            }
        }
    }
}
