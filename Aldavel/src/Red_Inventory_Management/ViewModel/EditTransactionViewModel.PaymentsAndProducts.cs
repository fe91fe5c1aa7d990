/*
 * Saves the payments linked to a bill and reconciles the bill's line items with the product
 * catalogue. It also opens the e-way bill window, imports a parsed invoice file, reports
 * validation errors and exposes bindable grid settings. SavePayment and SaveSecondPayment each
 * build a payment head, hand it to an EditPartyPaymentTransactionViewModel with the deposit,
 * partner, payment type, account type and a temporary invoice, and then call DoSave. AddProducts
 * uses GetProductListEntity to merge a row with its linked product, and IsNewProduct to decide
 * between creating and modifying. Validation errors live in _errorsByPropertyName, which AddError
 * and ClearErrors change, ErrorsChanged announces, and GetErrors and HasErrors read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;
using GSTRAPI;
using LiveCharts.Wpf;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Red_Inventory_Management.Views;
using Aldavel.Service;
using Aldavel.ViewModel.Tables.Edit;
using Aldavel.ViewModel;

namespace Red_Inventory_Management.ViewModel;

public partial class EditTransactionViewModel : EditTransactionBaseViewModel, INotifyDataErrorInfo, IDisposable
{
    #region Private Methods

    /// <summary>
    /// The first payment is created or updated, and the id that DoSave leaves in receiptId is
    /// stored in Item.Head.PaymentTransactionId. Any exception is only logged, so a failed save
    /// leaves the stored link as it was.
    /// </summary>
    private void SavePayment()
    {
        try
        {
            string receiptId;
            TransactionHeadListEntity? paymentTransactionHeadListEntity = null;
            bool isNewPayment = false;
            // "0", empty and null all mean the bill has no linked payment yet, so a new head with
            // a fresh GUID is built.
            if (Item.Head.PaymentTransactionId == "0" || string.IsNullOrEmpty(Item.Head.PaymentTransactionId) ||
                Item.Head.PaymentTransactionId == null)
            {
                paymentTransactionHeadListEntity = new TransactionHeadListEntity();
                paymentTransactionHeadListEntity.Head = new TransactionHeadEntity();
                receiptId = Guid.NewGuid().ToString();
                paymentTransactionHeadListEntity.Head.Id = receiptId;
                paymentTransactionHeadListEntity.Head.VehicleNumber = _vehicleNumber;
                isNewPayment = true;
            }
            else
            {
                // An existing payment head is loaded, so DoSave updates it instead of adding a
                // second payment.
                paymentTransactionHeadListEntity =
                    _manageTransactions.GetSingleHeadById(Item.Head.PaymentTransactionId);
                paymentTransactionHeadListEntity.Head.VehicleNumber = _vehicleNumber;
            }

            if (paymentTransactionHeadListEntity == null)
            {
                return;
            }

            var fileConfigGst = new FileConfigGst();
            var fileConfig = new FileConfig();
            // Both branches pass the head's own Id into DoSave by ref.
            receiptId = paymentTransactionHeadListEntity.Head.Id;

            // Enum.Parse throws when _selectedPaymentType is not a PaymentType name; the outer
            // catch logs it and nothing is saved.
            Item.Head.PaymentType =
                (PaymentType)Enum.Parse(typeof(PaymentType), _selectedPaymentType);
            // A typed party name is copied only when no partner is selected; a selected partner is
            // handed to the payment view model further down instead.
            if (_selectedPartner == null)
            {
                paymentTransactionHeadListEntity.Head.PartyName = _partyName;
            }

            paymentTransactionHeadListEntity.Head.TransactionType = TransactionType.Payment;
            paymentTransactionHeadListEntity.Head.ReferenceTransactionType = _transactionTypes;
            var editPartyPaymentTransactionBaseViewModel =
                ActivatorUtilities.CreateInstance<EditPartyPaymentTransactionViewModel>(_serviceProvider,
                    paymentTransactionHeadListEntity, isNewPayment, "Payment", TransactionType.Payment
                );
            // Date and reference type are set only for a new payment, so editing an existing
            // payment keeps its stored date.
            if (Item.Head.PaymentTransactionId == "0" || string.IsNullOrEmpty(Item.Head.PaymentTransactionId) ||
                Item.Head.PaymentTransactionId == null)
            {
                editPartyPaymentTransactionBaseViewModel.TransactionDate = TransactionDate;
                editPartyPaymentTransactionBaseViewModel.SelRefReceiptType = _transactionTypes.ToString();
            }

            // An empty or non-numeric amount fails TryParse and leaves receivedAmount at 0, so the
            // deposit saved is 0.
            decimal.TryParse(_receivedAmount, out decimal receivedAmount);
            editPartyPaymentTransactionBaseViewModel.Deposit = receivedAmount;
            if (_selectedPartner != null)
            {
                editPartyPaymentTransactionBaseViewModel.SelectedPartner = _selectedPartner;
            }

            editPartyPaymentTransactionBaseViewModel.SelectedPaymentType = _selectedPaymentType;
            editPartyPaymentTransactionBaseViewModel.SelAccountType =
                _isMarkNShowGST ? AccountType.GST.ToString() : AccountType.NonGST.ToString();

            // The invoice number falls back to the receipt number; for example, an empty
            // _invoiceNumber with _receiptNumber "R12" gives InvoiceNumber "R12". The bill amount
            // is FinalPrice.
            var tempInvoice = new InvoiceListEntity
                { InvoiceNumber = string.IsNullOrEmpty(_invoiceNumber) ? _receiptNumber : _invoiceNumber, ReceiptNumber = _receiptNumber, BillAmount = FinalPrice };
            editPartyPaymentTransactionBaseViewModel.SelectedInvoice = tempInvoice;
            // DoSave takes receiptId by ref; whatever id it leaves there becomes the bill's
            // payment link on the next line.
            editPartyPaymentTransactionBaseViewModel.DoSave(ref receiptId, isNewPayment);
            //Upon save of transaction, create a payment item with deposited amount and link this head with the transaction.
            Item.Head.PaymentTransactionId = receiptId;
        }
        catch (Exception exception)
        {
            log.Error(exception.Message);
        }
    }

    /// <summary>
    /// Records the optional second payment, looked up through the bill's own receipt number.
    /// </summary>
    private void SaveSecondPayment(PaymentType paymentType, string amount)
    {
        // Nothing is saved while the second payment is hidden, even if an amount was typed.
        if (!_showSecondPayment)
        {
            return;
        }

        string receiptId;
        bool isNewPayment = false;
        TransactionHeadListEntity? paymentTransactionHeadListEntity = null;

        // The first check assumes that there is no duplicate payment type entered
        paymentTransactionHeadListEntity =
            _manageTransactions.ListHeadPaymentByUPI(Item.Head.ReceiptNumber);
        // When no second payment exists yet and the amount is empty, nothing is created. Otherwise
        // a new head gets a fresh GUID.
        if (paymentTransactionHeadListEntity == null)
        {
            if (string.IsNullOrEmpty(amount))
                return;

            receiptId = Guid.NewGuid().ToString();
            paymentTransactionHeadListEntity = new TransactionHeadListEntity();
            paymentTransactionHeadListEntity.Head = new TransactionHeadEntity();
            paymentTransactionHeadListEntity.Head.PaymentType = paymentType;
            paymentTransactionHeadListEntity.Head.Id = receiptId;
            isNewPayment = true;
        }

        if (paymentTransactionHeadListEntity == null)
        {
            return;
        }

        var fileConfigGst = new FileConfigGst();
        var fileConfig = new FileConfig();

        if (_selectedPartner == null)
        {
            paymentTransactionHeadListEntity.Head.PartyName = _partyName;
        }

        // For an existing second payment this is its stored Id, so DoSave updates that record.
        receiptId = paymentTransactionHeadListEntity.Head.Id;

        paymentTransactionHeadListEntity.Head.ReferenceReceiptNumber = Item.Head.ReceiptNumber;
        paymentTransactionHeadListEntity.Head.TransactionType = TransactionType.Payment;
        paymentTransactionHeadListEntity.Head.ReferenceTransactionType = _transactionTypes;
        // The payment type always comes from the parameter, so it overwrites the type on an
        // existing second payment.
        paymentTransactionHeadListEntity.Head.PaymentType = paymentType;
        var editPersonTransactionBaseViewModel =
            ActivatorUtilities.CreateInstance<EditPartyPaymentTransactionViewModel>(_serviceProvider,
                paymentTransactionHeadListEntity, true, "Payment", TransactionType.Payment, true);
        if (string.IsNullOrEmpty(paymentTransactionHeadListEntity.Head.Id))
        {
            editPersonTransactionBaseViewModel.TransactionDate = TransactionDate;
            editPersonTransactionBaseViewModel.SelRefReceiptType = _transactionTypes.ToString();
        }

        // An existing second payment with an empty amount is still saved, with a deposit of 0.
        decimal.TryParse(amount, out decimal receivedAmount);
        editPersonTransactionBaseViewModel.Deposit = receivedAmount;
        if (_selectedPartner != null)
        {
            editPersonTransactionBaseViewModel.SelectedPartner = _selectedPartner;
        }

        // The payment type name comes from the parameter, not from the first payment's dropdown.
        editPersonTransactionBaseViewModel.SelectedPaymentType = paymentType.ToString();
        editPersonTransactionBaseViewModel.SelAccountType =
            _isMarkNShowGST ? AccountType.GST.ToString() : AccountType.NonGST.ToString();

        var tempInvoice = new InvoiceListEntity
            { InvoiceNumber = string.IsNullOrEmpty(_invoiceNumber) ? _receiptNumber : _invoiceNumber, ReceiptNumber = _receiptNumber, BillAmount = FinalPrice };
        editPersonTransactionBaseViewModel.SelectedInvoice = tempInvoice;
        editPersonTransactionBaseViewModel.DoSave(ref receiptId, isNewPayment);
    }

    /// <summary>
    /// Paid when the deposit covers the bill, otherwise Unpaid; for example, 500 against 500 is
    /// Paid and 499.99 against 500 is Unpaid.
    /// </summary>
    private TransactionStatus GetTransactionStatus(decimal deposit, decimal billAmount)
    {
        if (deposit >= billAmount)
        {
            return TransactionStatus.Paid;
        }

        if (deposit < billAmount)
        {
            return TransactionStatus.Unpaid;
        }

        return TransactionStatus.Select_Status;
    }

    /// <summary>
    /// A row without a linked product counts as a product; a linked item counts only when its
    /// ProductType is Product.
    /// </summary>
    private static bool IsItProduct(Model.BindableTransactionBodyListEntity record)
    {
        if (record.Item.Product == null)
        {
            return true;
        }

        return record.Item.Product.ProductType == ProductType.Product;
    }

    /// <summary>
    /// The relay command is created on the first get and reused afterwards; the setter replaces it
    /// and raises change notification.
    /// </summary>
    public ICommand EWayBillCommand
    {
        get
        {
            if (_eWayBillCommand == null)
            {
                _eWayBillCommand = new Model.RelayCommand(GenerateEwayBill);
            }

            return _eWayBillCommand;
        }

        set { this.SetProperty(ref _eWayBillCommand, value); }
    }

    /// <summary>
    /// Unsaved edits block generation. When the bill has no e-way bill number yet, Save runs first,
    /// before the e-way bill view model is built from Item.
    /// </summary>
    private void GenerateEwayBill(object obj)
    {
        try
        {
            if (_isEdited)
            {
                Notifications.NotificationProvider.Error("Saving", "Please save changes first.");
                return;
            } 

            if (string.IsNullOrEmpty(Item.Head.EWayBillNumber))
            {
                Save("");
            }

            Model.EditItemModel<TransactionHeadListEntity> ETVM = null;
            // TotalValue is the price less discount, e.g. 1000 - 50 = 950, while TotalInVoiceValue
            // is FinalPrice.
            ETVM = new EWayBillViewModel(Item, false, "EWayBill",
                _transactionTypes, _commonFuncDI, _fileConfigGst, _fileConfig,
                _manageTransactions, _gstr1OfflineJsonService, _managePartner,
                _serviceProvider, _manageTrasactionSetting, _manageEWayBillAPI, _waitService)
                { TotalInVoiceValue = FinalPrice, TotalValue = (TotalPrice - TotalDiscount), CESS = _CESS,TransactionBody = _transactionBody};
            //Subscribe to action events

            ETVM.OnSave += ETVM_OnSave;
            // Both handlers recompute IseWayBillGenerated from the stored e-way bill number once
            // the window saves or closes.
            ETVM.OnClose += ETVM_OnClose;

            //Open window in max state
            ETVM.WindowState = WindowState.Maximized;

            var EIV = new EditItemWindow
            {
                DataContext = ETVM
            };
            Aldavel.ViewModel.CommonAldavel.TopMostWindow(EIV);
            // On close the handlers are detached and the DataContext is cleared, so the window's
            // view model no longer holds references to this view model.
            EIV.Closed += (s, e) =>
            {
                ETVM.OnSave -= ETVM_OnSave;
                ETVM.OnClose -= ETVM_OnClose;
                EIV.DataContext = null;
            };
            // Show is non-modal, so this method returns while the window is open; results arrive
            // only through the OnSave and OnClose handlers.
            EIV.Show();
        }
        catch (Exception exe)
        {
            // The details go to the log, and the user sees a generic notification.
            log.Error(exe.Message + " Inner Exception " + exe.InnerException + "  " + exe.StackTrace);
            Notifications.NotificationProvider.Error("EWayBill", "There is some issue in creating eway bill.");
        }
        
    }

    /// <summary>
    /// Reads this bill's own Item; once a number exists, the name column becomes read-only.
    /// </summary>
    private void ETVM_OnClose()
    {
        IseWayBillGenerated = !string.IsNullOrEmpty(Item.Head.EWayBillNumber);
        NameColumnIsReadOnly = IseWayBillGenerated;
    }

    /// <summary>
    /// The parameter hides the Item property, so the number is read from the entity the e-way bill
    /// window saved.
    /// </summary>
    private void ETVM_OnSave(TransactionHeadListEntity Item)
    {
        IseWayBillGenerated = !string.IsNullOrEmpty(Item.Head.EWayBillNumber);
        NameColumnIsReadOnly = IseWayBillGenerated;
    }

    /// <summary>
    /// The result is false if any record fails the product name check. Otherwise it is whatever
    /// the last record that touched the flag set.
    /// </summary>
    private bool IsAllProductsUpdateValid(IEnumerable<TransactionBodyListEntity> transactions,
        bool isProductUpdateValid)
    {
        // Rows without a product set isProductUpdateValid back to true, so this separate flag
        // keeps a failed name check. For example, a failing row followed by a row with no product
        // still returns false.
        bool hasInvalidProduct = false;
        foreach (TransactionBodyListEntity record in transactions)
        {
            if (record.Product == null)
            {
                isProductUpdateValid = true;
            }
            else if (!string.IsNullOrEmpty(record.Body.ProductId) && string.IsNullOrEmpty(record.Body.BatchNumber))
            {
                isProductUpdateValid = false;
            }
            else
            {
                if (string.IsNullOrEmpty(record.Body.ProductId) || string.IsNullOrEmpty(record.Body.BatchNumber))
                {
                    isProductUpdateValid = true;
                }

                // The name check runs only when the values in the row differ from the linked
                // product.
                var tempProL = GetProductListEntity(record.Body, record.Product);
                var tempProD = ProductProvider.ConvertToProduct(tempProL);
                if (!record.Product.Equals(tempProD))
                {
                    if (!IsUpdateValidForProduct(record))
                    {
                        isProductUpdateValid = false;
                        hasInvalidProduct = true;
                    }
                }
            }
        }

        return isProductUpdateValid && !hasInvalidProduct;
    }

    /// <summary>
    /// Each row's product is created, or modified when its row values differ. Returns true when at
    /// least one existing product was modified.
    /// </summary>
    private bool AddProducts(IEnumerable<TransactionBodyListEntity> transactions)
    {
        bool isProductEdited = false;
        foreach (TransactionBodyListEntity record in transactions)
        {
            var productListEntity = GetProductListEntity(record.Body, record.Product);
            List<ProductListEntity>? products = null;

            // Stored products are looked up only for Medical_Store and Other_Store. For other
            // store types, products stays null, so every row takes the new-product path below.
            if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ||
                Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Other_Store))
            {
                if (record.Product?.Id != null)
                {
                    // A purchase row without a batch number is looked up by product id alone;
                    // every other row is looked up by id and batch number.
                    if (record.Product?.Id != null && _transactionTypes == TransactionType.Purchase &&
                        string.IsNullOrEmpty(record.Body.BatchNumber))
                    {
                        products = _manageProducts.GetProductById(record.Product.Id);
                    }
                    else
                    {
                        products = _manageProducts.GetProductByBatchNumber(record.Product.Id, record.Body.BatchNumber);
                    }
                }
            }

            // A row is treated as new when it has no linked product id or the lookup found
            // nothing.
            if (record.Product?.Id == null || IsNewProduct(products))
            {
                // With a batch number and _allowDuplicate, each batch becomes its own product
                // record with a new GUID and the row's batch, expiry and MFG dates. Without
                // _allowDuplicate, the existing id is kept and nothing is written.
                if (!string.IsNullOrEmpty(record.Body.BatchNumber))
                {
                    if (_allowDuplicate)
                    {
                        productListEntity.Id = Guid.NewGuid().ToString();
                        productListEntity.BatchNumber = record.Body.BatchNumber;
                        productListEntity.ExpiryDate = record.Body.ExpiryDate;
                        productListEntity.MFGDate = record.Body.MFGDate;
                        _manageProducts.NewProduct(productListEntity);
                    }
                    else
                    {
                        productListEntity.Id = record.Product?.Id;
                    }
                }
                else if (string.IsNullOrEmpty(record.Body.ProductCode))
                {
                    // A product created from a sale marks its sell price as tax-inclusive per
                    // _newProductWithTax; one created from a purchase marks its cost price.
                    if (_transactionTypes == TransactionType.Sale)
                    {
                        productListEntity.IsTaxIncludedInSellPrice = _newProductWithTax;
                    }
                    else if (_transactionTypes == TransactionType.Purchase)
                    {
                        productListEntity.IsTaxIncludedInCostPrice = _newProductWithTax;
                    }

                    productListEntity.Id = Guid.NewGuid().ToString();
                    _manageProducts.NewProduct(productListEntity);
                }
                else
                {
                    var productCode = record.Body?.ProductCode;
                    AddProductWithProductCode(record, productListEntity, productCode);
                }

                // The row is pointed at the resulting product id and at a product built from the
                // merged values.
                record.Body.ProductId = productListEntity.Id;
                record.Product = ProductProvider.ConvertToProduct(productListEntity);
            }
            else
            {
                var product = ProductProvider.ConvertToProduct(productListEntity);
                // Sales never change a catalogue product. Other types overwrite the stored product
                // with the row's merged values, keeping its id.
                if (_transactionTypes != TransactionType.Sale && !record.Product.Equals(product))
                {
                    var dialogResult = MessageBoxResult.Yes;
                    if (_transactionTypes == TransactionType.Sale)
                    {
                        dialogResult = MessageBoxResult.No;
                    }

                    if (dialogResult == MessageBoxResult.Yes)
                    {
                        isProductEdited = true;
                        productListEntity.Id = record.Product.Id;
                        _manageProducts.ModifyProduct(productListEntity);
                    }
                }
            }
        }

        return isProductEdited;
    }

    /// <summary>
    /// With an existing product id, the new code is added to the product's stored codes and the
    /// product is modified. Otherwise a new product is created with a fresh id that carries the
    /// code.
    /// </summary>
    private void AddProductWithProductCode(TransactionBodyListEntity record, ProductListEntity productListEntity,
        string productCode)
    {
        List<ProductCodeEntity> productCodeEntities = new List<ProductCodeEntity>();
        if (record.Product != null && !string.IsNullOrEmpty(record.Product.Id))
        {
            productCodeEntities.Add(new ProductCodeEntity
            {
                ProductId = record.Product.Id, Code = productCode, Id = Guid.NewGuid().ToString()
            });
        }

        if (record.Product == null || string.IsNullOrEmpty(record.Product.Id))
        {
            productListEntity.Id = Guid.NewGuid().ToString();
            // The list is always empty on this path, since the first block adds a code only for an
            // existing id, so the code is tied to the new id.
            if (productCodeEntities.Count == 0)
            {
                productCodeEntities.Add(new ProductCodeEntity
                {
                    ProductId = productListEntity.Id, Code = productCode, Id = Guid.NewGuid().ToString()
                });
            }

            _manageProducts.NewProduct(productListEntity, productCodeEntities);
        }

        else
        {
            // The stored codes are appended, so ModifyProduct receives the new code plus every
            // existing one.
            var extraProductCode = _manageProductCodes.GetProductCodeByProductId(record.Product.Id);
            productCodeEntities.AddRange(extraProductCode);
            // The product is rebuilt from record.Product, not from the merged entity, so only the
            // code list changes here.
            _manageProducts.ModifyProduct(new ProductListEntity(record.Product), productCodeEntities);
        }
    }

    /// <summary>
    /// record.Product must be non-null. The expiry string goes through
    /// CommonFunc.ConvertMMYYYYtoDate, and the batch is attached to a new or existing product.
    /// </summary>
    private void AddProductWithBatchNumber(TransactionBodyListEntity record, ProductListEntity productListEntity,
        string batchNumber, string expiry)
    {
        List<BatchNumberEntity> batchNumbers = new List<BatchNumberEntity>();
        batchNumbers.Add(new BatchNumberEntity
        {
            ProductId = record.Product.Id, BatchNo = batchNumber, Id = Guid.NewGuid().ToString(),
            ExpiryDate = CommonFunc.ConvertMMYYYYtoDate(expiry)
        });

        if (string.IsNullOrEmpty(record.Product.Id))
        {
            productListEntity.Id = Guid.NewGuid().ToString();
           _manageProducts.NewProduct(productListEntity, null, batchNumbers);
        }
        else
        {
            _manageProducts.ModifyProduct(new ProductListEntity(record.Product),null, batchNumbers);
        }
    }

    /// <summary>
    /// Returns false only when a product with this name already exists, as reported by
    /// IsProductAlreadyExistByName for the product id and row name. Medical stores always pass. For
    /// a stored batch, the check runs only when the row differs from the linked product.
    /// </summary>
    private bool IsUpdateValidForProduct(TransactionBodyListEntity record)
    {
        if (IsNewProduct(_manageProducts.GetProductByBatchNumber(record.Product.Id, record.Body.BatchNumber)))
        {
            var tempProL = GetProductListEntity(record.Body, record.Product);
            if(CommonFunc.IsMedicalStore(Common.CommonInfo.StoreType))
            {
                return true;
            }
            if (_manageProducts.IsProductAlreadyExistByName(record.Product.Id, record.Body.ProductName).Count > 0)
            {
                return false;
            }

            return true;
        }
        else
        {
            var tempProL = GetProductListEntity(record.Body, record.Product);
            var tempProD = ProductProvider.ConvertToProduct(tempProL);
            if (!record.Product.Equals(tempProD))
            {
                tempProL.Id = record.Product.Id;
                if (CommonFunc.IsMedicalStore(Common.CommonInfo.StoreType))
                {
                    return true;
                }
                if (_manageProducts.IsProductAlreadyExistByName(record.Product.Id, record.Body.ProductName).Count > 0)
                {
                    return false;
                }

                return true;
            }
        }

        return true;
    }

    /// <summary>
    /// A null or empty lookup result both mean no stored product matched.
    /// </summary>
    private static bool IsNewProduct(List<ProductListEntity> product)
    {
        if (product == null)
        {
            return true;
        }

        if (product.Count == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The row is merged over the stored product. Purchases take cost price and discount from the
    /// row. Sales and proforma invoices write the row price only into the sell price that matches
    /// SelectPriceCategory; for example, PriceB with a row price of 120 sets SellPriceB to 120 and
    /// keeps A and C. GST slab, pack and unit stay the stored values when the product has an Id and
    /// come from the row otherwise. A null old product is replaced by an empty one, so a new row
    /// takes the row's values.
    /// </summary>
    private ProductListEntity GetProductListEntity(TransactionBodyEntity transactionBodyEntity,
        ProductEntity oldProductEntity)
    {
        if (oldProductEntity == null)
        {
            oldProductEntity = new ProductEntity();
        }

        var product = new ProductListEntity
        {
            Name = transactionBodyEntity.ProductName, CostPrice = _transactionTypes == TransactionType.Purchase ? transactionBodyEntity.Price : oldProductEntity.CostPrice,
            Discount = _transactionTypes == TransactionType.Purchase ? transactionBodyEntity.Discount : oldProductEntity.Discount, ExpiryDate = transactionBodyEntity.ExpiryDate,
            GSTTaxSlab = oldProductEntity.Id != null ? oldProductEntity.GSTTaxSlab : transactionBodyEntity.GSTTaxSlab,
            IsTaxIncludedInCostPrice = oldProductEntity.IsTaxIncludedInCostPrice,
            IsTaxIncludedInSellPrice = oldProductEntity.IsTaxIncludedInSellPrice,
            MRP = transactionBodyEntity.MRP, 
            HSNCode = transactionBodyEntity.HSNCode,
            SellPriceA = (_transactionTypes == TransactionType.Sale || _transactionTypes == TransactionType.PerformaInvoice) && SelectPriceCategory == PriceCategoryEnum.PriceA.ToString() ? transactionBodyEntity.Price : oldProductEntity.SellPriceA,
            SellPriceB = (_transactionTypes == TransactionType.Sale || _transactionTypes == TransactionType.PerformaInvoice) && SelectPriceCategory == PriceCategoryEnum.PriceB.ToString() ? transactionBodyEntity.Price : oldProductEntity.SellPriceB,
            SellPriceC = (_transactionTypes == TransactionType.Sale || _transactionTypes == TransactionType.PerformaInvoice) && SelectPriceCategory == PriceCategoryEnum.PriceC.ToString() ? transactionBodyEntity.Price : oldProductEntity.SellPriceC, 
            Pack = oldProductEntity?.Id != null ? oldProductEntity.Pack : transactionBodyEntity.Pack,
            Unit = oldProductEntity?.Id != null ? oldProductEntity.Unit : transactionBodyEntity.Unit,
            OpeningStock = oldProductEntity?.OpeningStock,
            Category = _manageProductCategory.GetCategoryById(oldProductEntity.CategoryId)?.Category,
            RemainingQuantity = oldProductEntity?.RemainingQuantity,
            AverageCostPrice = oldProductEntity?.AverageCostPrice
        };
        return product;
    }

    /// <summary>
    /// Returns true only when exactly one party matches _partyName or a newly added party is found.
    /// alreadyAsked makes the prompt or the add-partner dialog appear once; later calls with an
    /// empty or unknown name return false silently.
    /// </summary>
    private bool AddNewParty()
    {
        var partyType = _transactionTypes == TransactionType.Sale || _transactionTypes == TransactionType.PerformaInvoice? "Customer" : "Supplier";
        if (string.IsNullOrEmpty(_partyName))
        {
            if (!alreadyAsked)
            {
                MessageBox.Show("Please select " + partyType + ". By pressing F3 you can search. For new customer press F2.", Common.CommonInfo.Caption);
            }

            alreadyAsked = true;
            return false;
        }

        var partners = _managePartner.IsPartyAlreadyExistByName(_partyName);
        if (partners.Count == 0 && !alreadyAsked)
        {
            alreadyAsked = true;
            // The add-partner flow runs before the lookup is repeated; if the party still does not
            // exist, the method falls through to false.
            AddNewPartner(null);
            partners = _managePartner.IsPartyAlreadyExistByName(_partyName);
            if (partners.Count > 0)
            {
                SelectedPartner = partners[0];
                return true;
            }
        }
        else if (partners.Count > 1)
        {
            // Several parties with the same name are ambiguous, so the bill is not accepted.
            return false;
        }
        else if (partners.Count == 1)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Rows with no product name are dropped. The Where is lazy, so it reflects TransactionBody at
    /// the time it is enumerated.
    /// </summary>
    private IEnumerable<Model.BindableTransactionBodyListEntity> RemoveBlankFromTransactionBody()
    {
        return TransactionBody.Where(x => !string.IsNullOrEmpty(x.Item.Body.ProductName));
    }

    /// <summary>
    /// Returns the first transaction other than this one, matched by Id when this bill has one and
    /// by receipt number otherwise. Returns null when only this bill is in the list.
    /// </summary>
    private TransactionHeadListEntity ExceptCurrentTransaction(List<TransactionHeadListEntity> transaction)
    {
        if (Item.Head.Id != null)
        {
            return transaction.Where(x => x.Head.Id != Item.Head.Id).FirstOrDefault();
        }

        return transaction.Where(x => x.Head.ReceiptNumber != Item.Head.ReceiptNumber).FirstOrDefault();
    }

    /// <summary>
    /// The chosen file is parsed by the invoice API into _transactionHeadNBodyReturn, and OnEdit is
    /// then called. The finally block closes the wait service even when the dialog is cancelled,
    /// and parse exceptions propagate after it closes.
    /// </summary>
    public override async Task ImportPDF(CancellationToken token)
    {
        OpenFileDialog OfDialog = new OpenFileDialog();
        OfDialog.Title = "Select a File";
        OfDialog.Filter = "All Files (*.*)|*.*";
        OfDialog.Multiselect = false;
        try
        {
            if (OfDialog.ShowDialog() == true)
            {
                UiServices.SetBusyState();
                _waitService.Show();
                // A missing client id is sent as the empty id.
                _transactionHeadNBodyReturn = await _manageInvoiceAPI.ParseInvoice(OfDialog.FileName, _transactionTypes, Common.CommonInfo.SelectedCompanyId, Common.CommonInfo.ClientId ?? Guid.Empty);
                OnEdit();
            }
        }
        finally
        {
            _waitService.Close();
        }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Every key in _errorsByPropertyName holds at least one error, because AddError adds one when
    /// it creates a key and ClearErrors removes the whole key.
    /// </summary>
    public bool HasErrors => _errorsByPropertyName.Any();

    public bool IsDropDownOpen
    {
        get => _isDropDownOpen;
        set => this.SetProperty(ref _isDropDownOpen, value);
    }

    /// <summary>
    /// Each get builds a new RelayCommand and stores it in the backing field.
    /// </summary>
    public ICommand FocusNewRowCommandOnGSTCheckBox => _focusNewRowCommandOnGSTCheckBox
        = new Model.RelayCommand(
            param =>
            {
                FocusNewRowGSTCheckBox();
            });

    public ICommand FocusNewRowCommand => _focusNewRowCommand = new Model.RelayCommand(
        param => { FocusNewRowOnGSTTextBox(); });
    /// <summary>
    /// Moves the selection to the first row, or to the next row unless the last row is selected;
    /// this happens only while GST is not shown. With nothing selected, TransactionBody must be
    /// non-empty, and Index must match each row's position.
    /// </summary>
    private void FocusNewRowGSTCheckBox()
    {
        if (!_isMarkNShowGST)
        {
            if (SelectedBody == null)
            {
                SelectedBody = TransactionBody[0];
            }
            else if (SelectedBody.Index + 1 < TransactionBody.Count)
            {
                SelectedBody = TransactionBody[SelectedBody.Index + 1];
            }
        }
    }

    public ICommand FocusNewRowCommandOnGSTTextBox => _focusNewRowCommandOnGSTTextBox = new Model.RelayCommand(
        param =>
        {
            FocusNewRowOnGSTTextBox();
        });

    /// <summary>
    /// Same row stepping as the checkbox version, but it runs whether or not GST is shown.
    /// </summary>
    private void FocusNewRowOnGSTTextBox()
    {
        if (SelectedBody == null)
        {
            SelectedBody = TransactionBody[0];
        }
        else if (SelectedBody.Index + 1 < TransactionBody.Count)
        {
            SelectedBody = TransactionBody[SelectedBody.Index + 1];
        }
    }

    #endregion

    #region INotifyDataErrorInfo interface implementation

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    #endregion

    #region INotifyDataErrorInfo interface implementation

    /// <summary>
    /// Returns null for an empty property name or one with no errors; otherwise it returns the
    /// stored list itself, not a copy.
    /// </summary>
    public IEnumerable GetErrors(string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName))
            return null;

        if (!_errorsByPropertyName.ContainsKey(propertyName))
            return null;

        return _errorsByPropertyName[propertyName];
    }

    #endregion

    #region Validation implementation

    private void OnErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }

    /// <summary>
    /// A repeated error is ignored and raises no event, so a property never lists the same message
    /// twice.
    /// </summary>
    private void AddError(string propertyName, string error)
    {
        if (!_errorsByPropertyName.ContainsKey(propertyName))
            _errorsByPropertyName[propertyName] = new List<string>();

        if (!_errorsByPropertyName[propertyName].Contains(error))
        {
            _errorsByPropertyName[propertyName].Add(error);
            OnErrorsChanged(propertyName);
        }
    }

    /// <summary>
    /// Raises ErrorsChanged only when the property actually had errors.
    /// </summary>
    private void ClearErrors(string propertyName)
    {
        if (_errorsByPropertyName.ContainsKey(propertyName))
        {
            _errorsByPropertyName.Remove(propertyName);
            OnErrorsChanged(propertyName);
        }
    }

    #endregion
    #region New Code

    public bool ShowBatch
    {
        get => _showBatch;
        set => this.SetProperty(ref _showBatch, value);
    }

    public bool ShowRequestedQuantityColumn
    {
        get => _showRequestedQuantityColumn;
        set => this.SetProperty(ref _showRequestedQuantityColumn, value);
    }

    public string NameColumnHeaderText
    {
        get => _nameColumnHeaderText;
        set => this.SetProperty(ref _nameColumnHeaderText, value);
    }

    /// <summary>
    /// Set together with IseWayBillGenerated by the e-way bill handlers, so names lock once a
    /// number exists.
    /// </summary>
    public bool NameColumnIsReadOnly
    {
        get => _nameColumnIsReadOnly;
        set => this.SetProperty(ref _nameColumnIsReadOnly, value);
    }

    /// <summary>
    /// Recomputed from Item's e-way bill number whenever the e-way bill window saves or closes.
    /// </summary>
    public bool IseWayBillGenerated
    {
        get => _isEWayBillGenerated;
        set => this.SetProperty(ref _isEWayBillGenerated, value);
    }
    public string RateColumnHeaderText
    {
        get => _rateColumnHeaderText;
        set => this.SetProperty(ref _rateColumnHeaderText, value);
    }

    public string NonTaxableRateColumnHeaderText
    {
        get => _nonTaxableRateColumnHeaderText;
        set => this.SetProperty(ref _nonTaxableRateColumnHeaderText, value);
    }

    public string NonTaxableAmountColumnHeaderText
    {
        get => _nonTaxableAmountColumnHeaderText;
        set => this.SetProperty(ref _nonTaxableAmountColumnHeaderText, value);
    }

    public string QuantityColumnHeaderText
    {
        get => _quantityColumnHeaderText;
        set => this.SetProperty(ref _quantityColumnHeaderText, value);
    }

    public string WeightColumnHeaderText
    {
        get => _weightColumnHeaderText;
        set => this.SetProperty(ref _weightColumnHeaderText, value);
    }

    public string DiscountText
    {
        get => _discountText;
        set => this.SetProperty(ref _discountText, value);
    }

    public bool ShowGstPerItem
    {
        get => _showGstPerItem;
        set => this.SetProperty(ref _showGstPerItem, value);
    }

    public bool ShowMRP
    {
        get => _showMRP;
        set => this.SetProperty(ref _showMRP, value);
    }

    public bool ShowNetRate
    {
        get => _showNetRate;
        set => this.SetProperty(ref _showNetRate, value);
    }

    public bool ShowRate
    {
        get => _showRate;
        set => this.SetProperty(ref _showRate, value);
    }

    public bool ShowNonTaxableRateColumn
    {
        get => _showNonTaxableRateColumn;
        set => this.SetProperty(ref _showNonTaxableRateColumn, value);
    }
    #endregion
}
