/*
 * Bindable row for one product code, with its id, owning product id, code text, a sold-out flag
 * and UI flags for selection and editing. Each property setter stores its value and then raises
 * PropertyChanged with the property name, even when the value is unchanged, so bound views refresh
 * on every assignment. All backing fields are private, so changes always go through the notifying
 * setters.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Aldavel.Model
{
    public class ProductCodeItem : INotifyPropertyChanged
    {
        private string _code;
        private bool _isEditing;

        private string _id;
        private string _productId;
        /// <summary>
        /// Stays null until assigned, because int? defaults to null rather than 0.
        /// </summary>
        private int? _selectionIndex;
        private bool _isSelected;
      
        private bool _isSoldOut;
        /// <summary>
        /// Starts true, so a new code is editable even before the constructor body runs.
        /// </summary>
        private bool _isEditingEnabled = true;
        public ProductCodeItem()
        {
            // Re-assigning true raises PropertyChanged, but no handler can be attached yet, so the
            // null-conditional invoke does nothing.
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
            set { 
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
        public bool IsSoldOut
        {
            get { return _isSoldOut; }
            set
            {
                _isSoldOut = value;
                OnPropertyChanged(nameof(IsSoldOut));
            }
        }
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                OnPropertyChanged(nameof(Code));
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
        public bool IsEditingEnabled 
        {
            get { return _isEditingEnabled;}
            set
            {
                _isEditingEnabled = value;
                OnPropertyChanged(nameof(IsEditingEnabled));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters pass nameof explicitly; a call without an argument from inside a property
        /// gets that property's name through CallerMemberName.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
