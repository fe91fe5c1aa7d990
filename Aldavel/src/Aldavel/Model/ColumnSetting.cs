/*
 * Holds one data-grid column's saved layout: display name, OrigianalName, optional visibility,
 * display index, and a width split into a numeric value and a DataGridLengthUnitType so the pair
 * can be rebuilt into a grid length. Each setter stores its value and calls OnPropertyChanged with
 * its own property name, without comparing against the old value.
 */
using Red_Inventory_Management.Model;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Visibility = System.Windows.Visibility;

namespace Aldavel.Model
{
    public class ColumnSetting : BindableBase
    { 
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public string OrigianalName 
        {
            get => _originalName;
            set
            {
                _originalName = value;
                OnPropertyChanged(nameof(OrigianalName));
            }
        }

        /// <summary>
        /// Nullable, so a setting can leave visibility unspecified; the using alias makes this type
        /// the WPF Visibility enum, not the property of the same name.
        /// </summary>
        public Visibility? Visibility
        {
            get => _visibility;
            set
            {
                _visibility = value;
                OnPropertyChanged(nameof(Visibility));
            }
        }
       
        public int DisplayIndex 
        {
            get => _displayIndex;
            set
            {
                _displayIndex = value;
                OnPropertyChanged(nameof(DisplayIndex));
            }
        }
        public double Width
        {
            get => _width;
            set
            {
                _width = value;
                OnPropertyChanged(nameof(Width));
            }
        }

        /// <summary>
        /// Read together with Width: Width 2 with Star means two star shares, while Width 2 with
        /// Pixel means two device-independent pixels.
        /// </summary>
        public DataGridLengthUnitType WidthUnitType
        {
            get => _widthUnitType;
            set
            {
                _widthUnitType = value;
                OnPropertyChanged(nameof(WidthUnitType));
            }
        }
        #region Private variables

        private string _name;

        private int _displayIndex;
        private double _width;

     
        private DataGridLengthUnitType _widthUnitType;

        private string _originalName;

        private Visibility? _visibility;

        #endregion

    }
}
