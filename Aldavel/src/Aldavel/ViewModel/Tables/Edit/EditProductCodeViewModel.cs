/*
 * View model for a panel in which product codes are added, edited and removed in memory, and the
 * whole list is then passed to any subscriber of OnSave. Codes are compared case-insensitively
 * when one is added, when an edit is confirmed, and again before saving, where empty codes also
 * block the save. Search text is debounced by a one-second timer. With a product id set, the
 * filter queries the stored codes for that product; without one, it filters a cached full list in
 * memory. Closing either closes a Window passed in or sets CloseWindowFlag.
 */
using BusinessLayer.Interface;
using CommunityToolkit.Mvvm.Input;
using EntityLayer.TableEntity;
using PagingControlProject;
using Red_Inventory_Management.Model;
using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Aldavel.Model;
using Aldavel.ViewModel;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class EditProductCodeViewModel : EditItemModel<ProductCodeEntity>
    {
        private string _productCode;
        private string _productName;
        private string _companyId;
        private string _productId;
        /// <summary>
        /// One-shot debounce timer, replaced on every change to SearchText.
        /// </summary>
        private Timer _timerSearch;
        private string _searchText;
        /// <summary>
        /// Unfiltered set of codes used for in-memory filtering. It is created on the first add or
        /// the first filter, and kept in step by adds and removes.
        /// </summary>
        private ObservableCollection<ProductCodeItem> _fullList;
      

        public string ProductCode
        {
            get => _productCode;
            set => SetProperty(ref _productCode, value);
        }

        public string ProductName
        {
            get => _productName;
            set => SetProperty(ref _productName, value);
        }

        public string CompanyId
        {
            get { return _companyId; }
            set { _companyId = value; }
        }
        /// <summary>
        /// Decides which path FilterItems takes and is stamped on every entity handed to OnSave. It
        /// is set without raising a change notification.
        /// </summary>
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Each keystroke replaces the pending one-shot timer, so only the value left
                // unchanged for one second reaches FilterItems.
                _timerSearch?.Dispose();
                // Created disarmed, then armed for a single 1000 ms shot. The callback runs on a
                // thread-pool thread, and FilterItems reads _searchText rather than the state
                // value.
                _timerSearch = new Timer(FilterItems, value, Timeout.Infinite, Timeout.Infinite);
                _timerSearch.Change(1000, Timeout.Infinite);
                SetProperty(ref _searchText, value);
            }
        }
        private void FilterItems(object state)
        {
            PagingControlProject.SortData sortData = new PagingControlProject.SortData("Code", System.ComponentModel.ListSortDirection.Ascending, _searchText)
            {
                ClientId = Common.CommonInfo.ClientId.GetValueOrDefault(),
                CompanyId = Common.CommonInfo.SelectedCompanyId,
                SearchText = _searchText
            };
            // A product id sends the search to stored data, with paging arguments 0 and 20;
            // otherwise the filter runs in memory.
            if (!string.IsNullOrEmpty(_productId))
            {
                var listEntity = _manageProductCodes.GetProductCodeByProductId(_productId, 0, 20, sortData);
                List<Model.ProductCodeItem> items = new List<ProductCodeItem>();
                foreach (var item in listEntity)
                {
                    items.Add(new ProductCodeItem { Code = item.Code, Id = item.Id, ProductId = item.ProductId });
                }
                EnteredProductCodes = CommonLib.CommonFunc.ConvertListToObservableCollection(items);
            }
            else
            {
                // The first in-memory filter snapshots whatever list is shown as the full list, so
                // later filters start from it rather than from a filtered result.
                if (_fullList == null)
                {
                    _fullList = EnteredProductCodes;
                }
                // Case-insensitive substring match: "ab" keeps "XAB1" and drops "X1". An empty
                // search keeps every code.
                EnteredProductCodes = CommonLib.CommonFunc.ConvertListToObservableCollection(_fullList.Where(x => x.Code.ToLower().Contains(_searchText.ToLower())).ToList());
            }
        }
        private ObservableCollection<Model.ProductCodeItem> _enteredProductCodes;
        public ObservableCollection<Model.ProductCodeItem> EnteredProductCodes
        {
            get => _enteredProductCodes;
            set => SetProperty(ref _enteredProductCodes, value);
        }
        public ICommand SubmitCommand { get; }
        public ICommand RemoveCommand { get; }
        public ICommand ToggleEditCommand { get; }

        public delegate void SaveDelegate(IEnumerable<ProductCodeEntity> list);
        /// <summary>
        /// Nothing is persisted here; with no subscriber, SaveAllProductCodes validates and then
        /// does nothing.
        /// </summary>
        public event SaveDelegate OnSave;
        public ICommand SaveAllCommand { get; }
        private IManageProductCodes _manageProductCodes;
        /// <summary>
        /// The base receives a null item; the codes live only in EnteredProductCodes and _fullList.
        /// </summary>
        public EditProductCodeViewModel(IManageProductCodes manageProductCodes) : base(null)
        {
            ProductName = "Product Entry Panel";
            EnteredProductCodes = new ObservableCollection<ProductCodeItem>();
            _manageProductCodes = manageProductCodes;
            SubmitCommand = new RelayCommand(AddProductCode, CanSubmit);
            RemoveCommand = new RelayCommand<ProductCodeItem>(RemoveProductCode);
            ToggleEditCommand = new RelayCommand<ProductCodeItem>(ToggleEditMode);
            SaveAllCommand = new RelayCommand(SaveAllProductCodes);
        }
        /// <summary>
        /// Checks run in order: empty codes first, then duplicates, and only a list that passes
        /// both is converted and raised through OnSave.
        /// </summary>
        private void SaveAllProductCodes()
        {
            // Validation: no empty codes
            if (EnteredProductCodes.Any(p => string.IsNullOrWhiteSpace(p.Code)))
            {
                MessageBox.Show("Some product codes are empty.");
                return;
            }

            // Validation: no duplicates (case-insensitive)
            var duplicates = EnteredProductCodes
                .GroupBy(p => p.Code.ToLower())
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();

            if (duplicates.Any())
            {
                MessageBox.Show("Duplicate codes found: " + string.Join(", ", duplicates));
                return;
            }
            if (OnSave != null)
            {
                var list = new List<ProductCodeEntity>();
                foreach (var item in EnteredProductCodes)
                {
                    // Company and client come from the current session and ProductId from
                    // _productId. A code added in this session keeps the GUID string assigned to
                    // it in AddProductCode.
                    list.Add(new ProductCodeEntity { Code = item.Code, CompanyId = Common.CommonInfo.SelectedCompanyId, Id = item.Id, IsSoldOut = item.IsSoldOut, ProductId = _productId, ClientId = Common.CommonInfo.ClientId.GetValueOrDefault() });
                }
                OnSave.Invoke(list);
            }
        }
        /// <summary>
        /// The input is trimmed, blank input is ignored, and a code already in EnteredProductCodes
        /// (compared case-insensitively) is rejected. A new code gets a fresh GUID Id and is added
        /// to both lists.
        /// </summary>
        private void AddProductCode()
        {
            string trimmed = ProductCode?.Trim();
            if (string.IsNullOrWhiteSpace(trimmed))
            {
                return;
            }

            if (EnteredProductCodes.Any(c => c.Code.Equals(trimmed, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show("Product code already exists.");
                return;
            }
            var code = new ProductCodeItem
            {
                Code = trimmed,
                Id = Guid.NewGuid().ToString()
            };
            EnteredProductCodes.Add(code);
            if (_fullList == null)
            {
                _fullList = new ObservableCollection<ProductCodeItem>();
            }
            _fullList.Add(code);
            // Clears the input box for the next code.
            ProductCode = string.Empty;
        }
        private bool CanSubmit() => true;

        private void RemoveProductCode(ProductCodeItem item)
        {
            if (item != null && EnteredProductCodes.Contains(item))
            {
                // Removed from the shown list and from _fullList, so it stays gone after the next
                // in-memory filter.
                EnteredProductCodes.Remove(item);
                _fullList?.Remove(item);
            }
        }

        /// <summary>
        /// Switches an item between viewing and editing. On confirming an edit, a duplicate keeps
        /// the item in edit mode and its code unchanged.
        /// </summary>
        private void ToggleEditMode(ProductCodeItem item)
        {
            if (item == null)
            {
                return;
            }

            if (item.IsEditing)
            {
                // Trim and validate duplicates when confirming edit
                string trimmed = item.Code.Trim();
                bool exists = EnteredProductCodes.Count(c => c.Code.Equals(trimmed, StringComparison.OrdinalIgnoreCase)) > 1;
                if (exists) // exclude self
                {
                    MessageBox.Show("Duplicate code found.");
                    return;
                }
                item.Code = trimmed;
            }

            item.IsEditing = !item.IsEditing;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Returns true even when validation stops SaveAllProductCodes before OnSave is raised.
        /// </summary>
        protected override bool Save(object parameter)
        {
            SaveAllProductCodes();
            return true;
        }
        protected override bool OpenSetting(object parameter)
        {
            return true;
        }
        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }
        /// <summary>
        /// A Window parameter is closed, and null sets CloseWindowFlag instead. Any other non-null
        /// parameter leaves everything as it is.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is Window window)
                {
                    window.Close();
                }
            }
            else
            {
                CloseWindowFlag = true;
            }
            return true;
        }
    }
    
}
