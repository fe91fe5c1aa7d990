/*
 * A view model exposing one InvoiceModel through a plain get/set property, raising no change
 * notification on assignment.
 */
using System.Collections.Generic;
using Aldavel.Model.ViewModelBase;

namespace task_2_sample.ViewModel
{
    public class Sample_1ViewModel
    {
        InvoiceModel sample_1Model;
        List<Product> _product;

        public InvoiceModel Sample_1Model
        {
            get { return sample_1Model; }
            set
            {
                sample_1Model = value;
            }
        }
    }

}
