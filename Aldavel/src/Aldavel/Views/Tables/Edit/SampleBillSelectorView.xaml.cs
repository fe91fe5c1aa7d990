/*
 * Hosts a WebView2 control and, once its core finishes initializing, runs scripts in the current
 * page to hide scrollbars and reset zoom.
 */
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;

namespace Aldavel.Views.Tables.Edit
{
    public partial class SampleBillSelectorView : UserControl
    {
        public SampleBillSelectorView()
        {
            InitializeComponent();
        }

        private async void PdfWebView_OnInit(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // Skips both scripts when no core object is available.
            if (PdfWebView.CoreWebView2 != null)
            {
                // Setting overflow hidden on both body and the root element covers pages where
                // either one scrolls.
                string scriptToHideAllScrollbars = @"
                    document.body.style.overflow = 'hidden';
                    document.documentElement.style.overflow = 'hidden';
                ";
                await PdfWebView.CoreWebView2.ExecuteScriptAsync(scriptToHideAllScrollbars);

                await PdfWebView.ExecuteScriptAsync("document.body.style.zoom='100%';");
            }
        }
    }
}
