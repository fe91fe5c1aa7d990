/*
 * Edits one product category in a dialog. Save checks the name and calls the store's new or modify
 * method according to NewRecord, and its result tells the caller whether the edit was saved.
 */
using BusinessLayer.Interface;
using EntityLayer;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// The edit window of one product category (EditProductCategoryView): its name, saved through
    /// IManageProductCategory.
    /// </summary>
    public class EditProductCategoryViewModel : EditItemModel<ProductCategoryEntity>
    {
        private readonly IManageProductCategory _manageProductCategory;

        public EditProductCategoryViewModel(ProductCategoryEntity item, bool newRecord, string itemName, IManageProductCategory manageProductCategory)
            : base(item, newRecord, itemName)
        {
            // This item has no settings, so the settings button is hidden and OpenSetting does
            // nothing.
            SettingVisibility = System.Windows.Visibility.Collapsed;
            _manageProductCategory = manageProductCategory;
        }

        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        protected override bool Close(object parameter)
        {
            // A window passed as the command parameter is closed directly; otherwise only
            // CloseWindowFlag is set.
            if (parameter is System.Windows.Window window)
                window.Close();
            else
                CloseWindowFlag = true;
            return true;
        }

        protected override bool Save(object parameter)
        {
            // A blank or whitespace-only name is rejected before the store is called.
            if (string.IsNullOrWhiteSpace(Item.Category))
            {
                NotificationProvider.Error(((NewRecord) ? "New" : "Edit") + " product category error", "Please fill the category field.");
                return false;
            }
            bool saveResult = NewRecord ? _manageProductCategory.NewProductCategory(Item) : _manageProductCategory.ModifyProductCategory(Item);
            // A false result from the store is reported as a duplicate name.
            if (!saveResult)
                NotificationProvider.Error(((NewRecord) ? "New" : "Edit") + " product category error", "Category name already exist.");
            return saveResult;
        }
    }
}
