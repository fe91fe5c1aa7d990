/*
 * Settings for a barcode label print run: the labels to print in Products, plus page and label
 * geometry. All of these values are kept as strings, so whatever consumes them must parse the
 * numbers, and Products stays null until assigned.
 */
using System.Collections.Generic;

namespace Aldavel.Model.ViewModelBase
{
    public class BarcodesModel
    {
        public List<BarcodeModel> Products { get; set; }

        public string LabelWidth { get; set; }

        public string LabelHeight { get; set; }
        public string PageWidth { get; set; }
        public string PageHeight { get; set; }
        public string NumberOfColumns { get; set; }
        public string PageLeftMargin { get; set; }
        public string PageTopMargin { get; set; }
        public string LabelRightMargin { get; set; }
        public string LabelBottomMargin { get; set; }


    }

    /// <summary>
    /// One label's printed text fields and the path to its barcode image.
    /// </summary>
    public class BarcodeModel 
    {
        public string Name { get; set; }

        public string Size { get; set; }

        public string MRP { get; set; }

        public string BarcodeImagePath { get; set; }
    }


}
