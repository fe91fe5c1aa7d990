using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer.TableEntity
{
    /// <summary>
    /// A barcode label for one product, with the page and label layout it is printed in. The
    /// sizes are kept as text, as the label template takes them.
    /// </summary>
    [Table("Barcode")]
    public class BarcodeEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public string Id { get; set; }
        public string Name { get; set; }
        public string ProductId { get; set; }
        public string Size { get; set; }
        public string MRP { get; set; }
        /// <summary>
        /// Null means the image is drawn from the product's code when printed.
        /// </summary>
        public byte[]? BarcodeImage { get; set; }
        public string PageWidth { get; set; }
        public string PageHeight { get; set; }
        public string PageTopMargin { get; set; }
        public string PageLeftMargin { get; set; }
        public string NumberOfColumns { get; set; }
        public string LabelWidth { get; set; }
        public string LabelHeight { get; set; }
        public string LabelRightMargin { get; set; }
        public string LabelBottomMargin { get; set; }
    }
}
