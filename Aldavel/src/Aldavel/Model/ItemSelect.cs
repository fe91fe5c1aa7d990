/*
 * Selectable list entry: Name and Id are plain auto-properties with no notification, while
 * IsSelected raises PropertyChanged on each assignment so bound views see selection changes.
 */
using Red_Inventory_Management.Model;
using System.ComponentModel;

namespace Aldavel.Model
{
    public class ItemSelect : BindableBase
    {

        public string Name { get; set; }

        public string Id { get; set; }
      
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }
}
