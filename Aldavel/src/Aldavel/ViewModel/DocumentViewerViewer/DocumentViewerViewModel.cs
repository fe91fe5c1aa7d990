/*
 * Lists the image attachments of one document type and reference id, and lets the user add images
 * from disk or a webcam window, copy one to the desktop, delete one, and save them all. The
 * constructor starts LoadImages, which fills Images from ImageService, and the commands then
 * change Images and SelectedImage. Save replaces the stored copy of each listed image through the
 * business layer, passes the full list to OnClose and closes the window it was given. The webcam
 * window returns each captured file path through its own OnClose, which adds the image to Images.
 */
using CommonLib;
using Common;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ImageManagerApp.Services;
using Microsoft.Win32;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WebEye.Controls.Wpf;
using Aldavel.Service;
using Aldavel.Views.DocumentViewer;

namespace Aldavel.ViewModel.DocumentViewerViewer;

public partial class DocumentViewerViewModel : ObservableObject
{
	/// <summary>
	/// Backing field for Images. LoadImages adds stored images to this field directly.
	/// </summary>
	public ObservableCollection<ImageModelVM> _images;
	public ObservableCollection<ImageModelVM> Images { get => _images; set => SetProperty(ref _images, value); }
	/// <summary>
	/// LoadImages sets this service's DocumentType before each fetch, so its reads and deletes use
	/// the current document type.
	/// </summary>
	private readonly ImageService _imageService = new ImageService();
	private readonly CameraService _cameraService = new CameraService();

	/// <summary>
	/// The download and delete commands are enabled only while this is non-null, through
	/// CanDownloadOrDelete.
	/// </summary>
	[ObservableProperty] ImageModelVM _selectedImage;
	[ObservableProperty] bool _isCameraRunning;

	private readonly WebCameraControl _webCamera;
	private WebCameraId _camera;


	public DocumentType _documentType;
	/// <summary>
	/// When this is null or empty, LoadImages lists nothing and Save stores nothing. OnClose still
	/// receives the images.
	/// </summary>
	public string _refrenceId;
	/// <summary>
	/// Starts loading existing attachments; they are listed once the load completes.
	/// </summary>
	public DocumentViewerViewModel(DocumentType documentType, string refrenceInd)
	{
		_documentType = documentType;
		_refrenceId = refrenceInd;
		UiServices.SetBusyState();
		//Load attachments...		
		_ = LoadImages();
	}

	// Properties
	public DocumentType DocumentType
	{
		get => _documentType;
		set => _documentType = value;
	}

	public string RefrenceId
	{
		get => _refrenceId;
		set => _refrenceId = value;
	}

	/// <summary>
	/// Save raises OnClose with the models it built, including any bytes read from disk.
	/// </summary>
	public delegate void CloseDlg(List<ImageModel> images);
	public event CloseDlg? OnClose;
	public event EventHandler? Connect;
	public event EventHandler<string>? DeviceSelected;
	public event EventHandler? Disconnect;
	public event EventHandler? Load;
	public event EventHandler<string>? ResolutionSelected;
	public event EventHandler? SaveSnapShot;
	public event EventHandler? SnapShot;


	/// <summary>
	/// Both loops run over the same Images list. The first deletes each image's stored copy and
	/// waits for it, so every delete finishes before any add starts. The second loop adds each
	/// image again from its bytes. An item with no Id gets a different fresh GUID in each loop,
	/// because GetImageModel is called once per loop.
	/// </summary>
	[RelayCommand]
	private async Task Save(object parameter)
	{
		ICommonFuncDI commonFuncDI = new CommonFuncDI();
		// Any parameter that is not a Window does nothing: nothing is saved and no window is
		// closed.
		if (parameter is Window window)
		{
			List<ImageModel> images = new List<ImageModel>();
			foreach (var item in Images)
			{
				var model = GetImageModel(item);
				//Delete any attachments already saved...
				if (_documentType == DocumentType.Party && !string.IsNullOrEmpty(_refrenceId))
				{
					BusinessLayer.ManagePartyDocument.DeleteImageAsync(model).Wait();
				}
				if (_documentType == DocumentType.Transaction && !string.IsNullOrEmpty(_refrenceId))
				{
					BusinessLayer.Aldavel.ManageTransactionDocument.DeleteImageAsync(model).Wait();
				}
			}

			//Now save attachments to database...
			foreach (var item in Images)
			{
				var model = GetImageModel(item);
				// Images added from disk or the camera carry no bytes, so their bytes are read
				// from FilePath here.
				if (model.Data == null)
				{
					model.Data = WPFBasedCommon.ConvertImageToByteArray(item.FilePath);
				}
				images.Add(model);

				var companyId = commonFuncDI.GetSelectedCompanyId();
				if (_documentType == DocumentType.Party && !string.IsNullOrEmpty(_refrenceId))
				{
					await BusinessLayer.ManagePartyDocument.AddImageFromBytesAsync(model.Data, model.FileName, _refrenceId);
				}
				if (_documentType == DocumentType.Transaction && !string.IsNullOrEmpty(_refrenceId))
				{
					await BusinessLayer.Aldavel.ManageTransactionDocument.AddImageFromBytesAsync(model.Data, model.FileName, _refrenceId);
				}
			}

			//Call back to update document count on main window... File upload happens thru nested Windows
			//and we need to alert the main window telling it there are docs attached now.
			if (OnClose != null)
			{
				OnClose(images);
			}
			window.Close();
		}
	}

	/// <summary>
	/// Copies the view model's fields. An Id that is null or empty is replaced by a new GUID
	/// string.
	/// </summary>
	private static ImageModel GetImageModel(ImageModelVM item)
	{
		var model = new ImageModel
		{
			FilePath = item.FilePath,
			FileName = item.FileName,
			CreatedTime = item.CreatedTime,
			Data = item.Data,
			Id = item.Id
		};
		if (string.IsNullOrEmpty(item.Id))
		{
			model.Id = Guid.NewGuid().ToString();
		}

		return model;
	}

	[RelayCommand]
	private async Task UploadImage()
	{
		var openFileDialog = new OpenFileDialog();
		openFileDialog.Filter = "Image Files|*.jpg;*.png;*.jpeg;*.bmp";
		openFileDialog.Multiselect = true;
		// Several files can be chosen and are all appended. Selection then moves to the first
		// image in the whole list, not the first new one.
		if (openFileDialog.ShowDialog() == true)
		{
			foreach (var item in openFileDialog.FileNames)
			{
				var imageModel = GetImageModel(item);
				Images.Add(imageModel);
			}
			SelectedImage = Images.FirstOrDefault()!;
		}
	}

	/// <summary>
	/// The result has no Id and no Data; Save fills both in later.
	/// </summary>
	private ImageModelVM GetImageModel(string item)
	{
		return new ImageModelVM
		{
			FileName = Path.GetFileName(item),
			FilePath = item,
			PreviewImage = WPFBasedCommon.ConvertToBitmapImage(item)
		};
	}

	[RelayCommand(CanExecute = nameof(CanDownloadOrDelete))]
	private void DownloadImage()
	{
		if (SelectedImage == null)
		{
			return;
		}

		// The file is written to the desktop under its own name. File.WriteAllBytes replaces any
		// file there with the same name.
		var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), SelectedImage.FileName);
		var data = SelectedImage.Data ?? WPFBasedCommon.ConvertImageToByteArray(SelectedImage.FilePath);
		File.WriteAllBytes(filePath, data);
		NotificationProvider.Info(CommonInfo.Caption, $"Image copied to: {filePath}");
	}

	private bool CanDownloadOrDelete()
	{
		return SelectedImage is not null;
	}

	[RelayCommand(CanExecute = nameof(CanDownloadOrDelete))]
	private async Task DeleteImage()
	{
		if (SelectedImage == null)
		{
			return;
		}

		// After the delete, LoadImages clears the list and fetches it again. Images added in this
		// session but not yet saved are dropped from view.
		var result = System.Windows.MessageBox.Show("Delete selected image?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Warning);
		if (result == MessageBoxResult.Yes)
		{
			var model = ((ICommonFuncDI)new CommonFuncDI()).Map<ImageModel>(SelectedImage!);
			await _imageService.DeleteImage(model);
			await LoadImages();
		}
	}

	[RelayCommand]
	private void StartCamera()
	{
		try
		{
			// The capture window's view model gets this window so that Capture can close it. The
			// subscription below receives the saved file's path.
			WebCam camWindow = new WebCam();
			var viewModel = camWindow.webCamViewModel;
			viewModel.Window = camWindow;
			viewModel.OnClose += WebCamViewModel_OnClose;

			camWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			camWindow.WindowState = System.Windows.WindowState.Maximized;
			// Show is not modal, so this method returns while the camera window is still open.
			camWindow.Show();
		}
		catch (Exception ex)
		{
			System.Windows.MessageBox.Show(ex.Message, "Camera Error", MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}

	/// <summary>
	/// Adds the captured file as a new unsaved image and selects it.
	/// </summary>
	private void WebCamViewModel_OnClose(string filePath)
	{
		var item = GetImageModel(filePath);
		this.Images.Add(item);
		this.SelectedImage = item;
	}

	[RelayCommand]
	private void StopCamera()
	{
		_cameraService.StopCamera();
		IsCameraRunning = false;
	}

	/// <summary>
	/// Creates the collection on the first call and clears it on later ones. With no reference id
	/// the list stays empty. Each stored item is mapped to a view model, and its preview is built
	/// from the stored bytes.
	/// </summary>
	private async Task LoadImages()
	{
		if (Images == null)
		{
			Images = new ObservableCollection<ImageModelVM>();
		}
		Images.Clear();
		_imageService.DocumentType = _documentType;

		if (string.IsNullOrEmpty(_refrenceId))
		{
			return;
		}

		var images = await _imageService.GetAllImages(_refrenceId);
		foreach (var item in images)
		{
			var vm = ((ICommonFuncDI)new CommonFuncDI()).Map<ImageModelVM>(item);
			vm.PreviewImage = WPFBasedCommon.ConvertToBitmapImage(item.Data);
			_images.Add(vm);
		}
		Images = _images;
		// Selects the first image, or null when none were loaded.
		SelectedImage = Images.FirstOrDefault();
	}
}
