/*
 * Bindable row for one product batch: an id, the owning product id, batch number, expiry and
 * manufacturing dates kept as text, purchase, sale and MRP prices, and opening stock, plus UI
 * flags for selection and editing. Each property setter stores its value and then raises
 * PropertyChanged with the property name. It does this even when the new value equals the old one,
 * so bound views refresh on every assignment. Writing the public underscore fields directly
 * bypasses the setters and raises no notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Aldavel.Model
{
 
    public class BatchNumberItem : INotifyPropertyChanged
    {
        private string _batchNumber;
        private bool _isEditing;

        private string _id;
        private string _productId;
        /// <summary>
        /// Stays null until assigned, because int? defaults to null rather than 0.
        /// </summary>
        private int? _selectionIndex;
        private bool _isSelected;

        /// <summary>
        /// These fields are public, so outside code can change them without PropertyChanged firing;
        /// go through the matching properties when a bound view must update.
        /// </summary>
        public string _expiryDate;
        public string _mfgDate;
        public decimal _purchasePrice;
        public decimal _salePrice;
        public decimal _mrp;
        public int _openingStock;

        /// <summary>
        /// Starts true, so a new item is editable even before the constructor body runs.
        /// </summary>
        private bool _isEditingEnabled = true;

        public BatchNumberItem()
        {
            // Re-assigning true raises PropertyChanged, but no handler can be attached yet, so the
            // null-conditional invoke in OnPropertyChanged does nothing.
            IsEditingEnabled = true;
        }
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        public string ProductId
        {
            get { return _productId; }
            set
            {
                _productId = value;
                OnPropertyChanged(nameof(ProductId));
            }
        }
        public int? SelectionIndex
        {
            get { return _selectionIndex; }
            set
            {
                _selectionIndex = value;
                OnPropertyChanged(nameof(SelectionIndex));
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public string BatchNumber
        {
            get { return _batchNumber; }
            set
            {
                _batchNumber = value;
                OnPropertyChanged(nameof(BatchNumber));
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                OnPropertyChanged(nameof(IsEditing));
            }
        }
        public string ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                _expiryDate = value;
                OnPropertyChanged(nameof(ExpiryDate));
            }
        }
        public string MFGDate
        {
            get { return _mfgDate; }
            set
            {
                _mfgDate = value;
                OnPropertyChanged(nameof(MFGDate));
            }
        }
        public decimal PurchasePrice
        {
            get { return _purchasePrice; }
            set
            {
                _purchasePrice = value;
                OnPropertyChanged(nameof(PurchasePrice));
            }
        }
        public decimal SalePrice
        {
            get { return _salePrice; }
            set
            {
                _salePrice = value;
                OnPropertyChanged(nameof(SalePrice));
            }
        }
        public decimal MRP
        {
            get { return _mrp; }
            set
            {
                _mrp = value;
                OnPropertyChanged(nameof(MRP));
            }
        }
        public int OpeningStock
        {
            get { return _openingStock; }
            set
            {
                _openingStock = value;
                OnPropertyChanged(nameof(OpeningStock));
            }
        }
        public bool IsEditingEnabled
        {
            get { return _isEditingEnabled; }
            set
            {
                _isEditingEnabled = value;
                OnPropertyChanged(nameof(IsEditingEnabled));
            }
        }
        /// <summary>
        /// Raises PropertyChanged with the given name; the setters pass nameof explicitly, and a
        /// call without an argument from inside a property gets that property's name through
        /// CallerMemberName. With no subscribers the event is null and nothing is raised.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
