/*
 * Collects batch numbers for one product in an editing dialog and hands them, as entities, to
 * whoever subscribes to OnSave. SubmitCommand adds entries one at a time. It trims the input and
 * rejects blank numbers and numbers already in the list, ignoring case. RemoveCommand drops an
 * entry. Saving, through either SaveAllCommand or the base Save override, checks the whole list
 * again for blanks and duplicates before it builds the entities, and every built entity copies the
 * current ProductId.
 */
using Common;
using CommunityToolkit.Mvvm.Input;
using EntityLayer;
using EntityLayer.TableEntity;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Aldavel.Model;
using CommonLib;
using System.Reflection.Metadata.Ecma335;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class EditBatchNumberViewModel : EditItemModel<BatchNumberEntity>
    {
        /// <summary>
        /// Receives the full list built by SaveAllBatchNumbers; this view model does not store the
        /// batches anywhere itself.
        /// </summary>
        public delegate void SaveDelegate(IEnumerable<BatchNumberEntity> list);
        public event SaveDelegate? OnSave;

        public ICommand RemoveCommand => new RelayCommand<BatchNumberItem>(item =>
        {
            if (item != null)
            {
                EnteredBatchNumbers.Remove(item);
            }
        });

        /// <summary>
        /// Copied into every entity's ProductId on save, so it has to be set before saving.
        /// </summary>
        public string _productId;
        public string ProductId
        {
            get => _productId;
            set => _productId = value;
        }

        public string BatchNo { get; set; }
        public string ExpiryDate { get; set; }
        public string MFG { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal SalePrice { get; set; }
        public decimal MRP { get; set; }
        public int OpeningStock { get; set; }
        public bool IsEditingEnabled { get; set; } = true;        
        public bool IsEditing { get; set; }

        public ICommand SubmitCommand { get; }
        public ICommand ToggleEditCommand { get; }
        public ICommand SaveAllCommand { get; }

        private ObservableCollection<BatchNumberItem> _enteredBatchNumbers;
        private ObservableCollection<BatchNumberItem> _fullList;
        public ObservableCollection<BatchNumberItem> EnteredBatchNumbers
        {
            get => _enteredBatchNumbers;
            set => SetProperty(ref _enteredBatchNumbers, value);
        }

        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        /// <summary>
        /// Closes the window when one is passed, and sets CloseWindowFlag when the parameter is
        /// null. A non-null parameter that is not a Window does nothing, and the result is true in
        /// every case.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is Window win)
                {
                    win.Close();
                }
            }
            else
                CloseWindowFlag = true;

            return true;
        }

        /// <summary>
        /// Passes null to the base constructor and starts with an empty list, so the collection is
        /// never null when the commands run.
        /// </summary>
        public EditBatchNumberViewModel() : base(null)
        {
            _enteredBatchNumbers = new ObservableCollection<BatchNumberItem>();
            SubmitCommand = new RelayCommand(AddBatchNumbers);
            ToggleEditCommand = new RelayCommand(() => IsEditing = !IsEditing);
            SaveAllCommand = new RelayCommand(() => SaveAllBatchNumbers());
        }

        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        protected override bool Save(object parameter)
        {
            return SaveAllBatchNumbers();
        }
        /// <summary>
        /// Returns false without calling OnSave when validation fails. Returns true when it passes,
        /// even if no handler is attached.
        /// </summary>
        private bool SaveAllBatchNumbers()
        {
            // Check for empty batch numbers
            if (EnteredBatchNumbers.Any(p => string.IsNullOrWhiteSpace(p.BatchNumber)))
            {
                // This check has to run first, because the grouping below calls ToLower on each
                // number and would throw on a null one.
                NotificationProvider.Error($"{Common.CommonInfo.Caption}", $"Some batch number are empty.");
                return false;
            }

            // Detect duplicate batch numbers (case-insensitive)
            var duplicateBatchNumbers = EnteredBatchNumbers
                .GroupBy(p => p.BatchNumber.ToLower())
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();

            // If duplicates found, show error and prevent saving
            if (duplicateBatchNumbers.Any())
            {
                // Example: entries ab1, AB1 and x group under the lowered key ab1 with a count of
                // two, so the message names ab1 in lower case.
                NotificationProvider.Error(
                    $"{Common.CommonInfo.Caption}",
                    $"Duplicate batch number found: {string.Join(", ", duplicateBatchNumbers)}"
                );
                return false;
            }

            //Gather and Save
            if (OnSave != null)
            {
                // MFG and expiry text go through ConvertMMYYYYtoDate, while company and client ids
                // come from the shared CommonInfo rather than from the item.
                var list = new List<BatchNumberEntity>();
                foreach (var item in EnteredBatchNumbers)
                {
                    list.Add(new BatchNumberEntity()
                    {
                        BatchNo = item.BatchNumber,
                        PurchasePrice = item.PurchasePrice,
                        MFGDate = CommonFunc.ConvertMMYYYYtoDate(item.MFGDate),
                        MRP = item.MRP,
                        ExpiryDate = CommonFunc.ConvertMMYYYYtoDate(item.ExpiryDate),
                        CompanyId = CommonInfo.SelectedCompanyId,
                        Id = item.Id,
                        SalePrice = item.SalePrice,
                        ProductId = _productId,
                        OpeningStock = item.OpeningStock,
                        ClientId = CommonInfo.ClientId
                    });
                }
                OnSave(list);
            }
            return true;
        }
        /// <summary>
        /// Trims the typed text and ignores blank input. It also rejects a number already in the
        /// list using an ordinal case-insensitive comparison, so ' B1 ' is refused when b1 exists.
        /// </summary>
        private void AddBatchNumbers()
        {
            var trimmed = BatchNo?.Trim();
            if (!string.IsNullOrWhiteSpace(trimmed))
            {
                if (EnteredBatchNumbers.Any(c => c.BatchNumber.Equals(trimmed, StringComparison.OrdinalIgnoreCase)))
                {
                    NotificationProvider.Error("BatchNumber", "Batch number already exists.");
                    return;
                }

                // Each new entry gets a fresh GUID string as its Id, and that Id becomes the
                // entity Id on save.
                var item = new BatchNumberItem { BatchNumber = trimmed, Id = Guid.NewGuid().ToString() };
                EnteredBatchNumbers.Add(item);

                if (_fullList == null)
                {
                    _fullList = new ObservableCollection<BatchNumberItem>();
                }
                _fullList.Add(item);
                // The field is cleared only after a successful add, ready for the next entry.
                BatchNo = string.Empty;
            }
        }
    }
}
