/*
 * Bindable data for one attachment: its identity, file name and path, bytes when it was loaded
 * from storage, and a preview image. Only a change to PreviewImage notifies the view.
 */
using System;
using Red_Inventory_Management.Model;
using System.Windows.Media.Imaging;

namespace Aldavel.ViewModel.DocumentViewerViewer
{
	public class ImageModelVM : BindableBase
	{
		public string Id { get; set; }

		public string FileName { get; set; } = string.Empty;

		public string FilePath { get; set; } = string.Empty;

		public long Size { get; set; }

		public byte[]? Data { get; set; }

		public string? RefrenceId { get; set; }

		public DateTime? CreatedTime { get; set; }

		public BitmapImage? _previewImage;
		public BitmapImage? PreviewImage { get => _previewImage; set => SetProperty(ref _previewImage, value); }
	}
}
