/*
 * Holds a picked color and exposes it as a hex string and a brush for binding.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Aldavel.ViewModel.CommonControls
{
    public partial class ColorPickerViewModel : ObservableObject
    {
        [ObservableProperty]
        Color? selectedColor = Color.FromRgb(22,36,235);

        /// <summary>
        /// CommunityToolkit generates SelectedColor and calls this hook on each change, so bindings
        /// to the two derived properties refresh too.
        /// </summary>
        partial void OnSelectedColorChanged(Color? value)
        {
            OnPropertyChanged(nameof(SelectedColorHex));
            OnPropertyChanged(nameof(SelectedColorBrush));
        }

        /// <summary>
        /// Alpha is dropped. The default color 22,36,235 gives "#1624EB", and no color gives an
        /// empty string.
        /// </summary>
        public string SelectedColorHex =>
            SelectedColor.HasValue ?
            $"#{SelectedColor.Value.R:X2}{SelectedColor.Value.G:X2}{SelectedColor.Value.B:X2}" :
            string.Empty;

        public Brush SelectedColorBrush => SelectedColor.HasValue ?
            new SolidColorBrush(SelectedColor.Value) :
                    Brushes.Transparent;
    }
}
