using System.Windows.Controls;

namespace Aldavel.Views.GST
{
    /// <summary>
    /// The GSTR-1 invoice lists; shows the B2B, B2CL and B2CS view models.
    /// </summary>
    public partial class GSTR1InvoicesView : UserControl
    {
        public GSTR1InvoicesView()
        {
            InitializeComponent();
        }
    }
}
