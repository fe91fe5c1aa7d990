/*
 * Holds the string keys, file names and a few default values that the rest of the library uses to
 * name settings, XML nodes and attributes, so that callers share one text instead of repeating
 * literals. Most members are const, and the C# compiler copies a const value into every assembly
 * that reads it, so a changed value takes effect there only after those assemblies are rebuilt.
 * The few members declared static instead of const are ordinary mutable fields read at run time,
 * so an assignment anywhere in the process changes what every later reader sees.
 */
namespace CommonLib
{
    public static class Constant
    {
        /// <summary>
        /// Each Show... key names one on/off option. Wherever these are used as keys, the string
        /// value is what gets compared, and the identifier exists only in source. Renaming an
        /// identifier therefore changes nothing at run time, while editing a string changes which
        /// stored entry is matched.
        /// </summary>
        public const string SHOW_OPENING_STOCK = "ShowOpeningStock";
        public const string SHOW_QUANTITY = "ShowQuantity";
        public const string SHOW_PRICE = "ShowPrice";
        public const string SHOW_NAME = "ShowName";
        public const string SHOW_LAST_SOLD_PRICE = "ShowLastSoldPrice";
        public const string SHOW_ADVERTIZE = "ShowAdvertize";
        public const string BODY_FONT_SIZE = "BodyFontSize";
        public const string TAX_TYPE = "TaxType";
        public const string HEADER_COLOR = "HeaderColor";
        public const string HEADER_FONT_SIZE = "HeaderFontSzie";
        public const string SHOW_AMOUNT_IN_QRCODE = "ShowAmountInQRCode";
        public const string SECRET_KEY = "<SECRET_KEY>";
        /// <summary>
        /// A nine-character bracketed token rather than a bare comma. Wherever it joins or splits
        /// values, only this exact sequence matches, so ordinary commas inside a value are left
        /// alone.
        /// </summary>
        public const string SEPRATOR = "[~COMMA~]";
        public const string SHOW_PRODUCT_TYPE = "ShowProductType";
        public const string PRODUCT_EDIT = "ProductEdit";
        public const string BARCODE_EDIT = "BarcodeEdit";
        public const string SHOW_DUE_DATE = "ShowDueDate";
        /// <summary>
        /// From here on several identifiers do not read the same as their text, for example this
        /// one, AUTO_SAVE, TRANSACTION_EDIT and FIRST_TRANSACTION_DATE. Search by the string value,
        /// not the identifier, when tracing where a key is stored or read.
        /// </summary>
        public const string DEFAULT_VALUE_FOR_DIVIDE_BY = "Amount_Divide_By";
        public const string DEFAULT_VALUE_FOR_DECIMAL_PLACES = "DefaultValueForDecimalPlaces";
        /// <summary>
        /// Declared static, not const, so it can be reassigned at run time. 'dd' is a two-digit
        /// day, 'MM' a two-digit month and 'yyyy' a four-digit year. 'MM' must stay upper case
        /// because lower-case 'mm' means minutes in .NET format strings.
        /// </summary>
        public static string DATE_FORMAT = "dd-MM-yyyy";
        /// <summary>
        /// Same day-month-year order, but with slashes. In .NET custom formats '/' stands for the
        /// culture's date separator, so under a culture whose separator is not '/' the output uses
        /// that culture's character unless the invariant culture is passed.
        /// </summary>
        public static string EWAY_BILL_DATE_FORMAT = "dd/MM/yyyy";
        public const string WebsiteName = "https://billing-vendor.example";

        /// <summary>
        /// Mutable static ints rather than constants. They are read when the code runs, so changing
        /// them here or at run time needs no rebuild of callers.
        /// </summary>
        public static int TrialVersionDuration = 14;
        public static int LicensedVersionDuration = 365;
        /// <summary>
        /// SYNC_PREFFIX has no trailing separator, so appended text follows directly: "Sync" +
        /// "Data" gives "SyncData".
        /// </summary>
        public static string SYNC_PREFFIX = "Sync";
        public static string KEY_VALIDATION_FILE_NAME = "KeyValidation.txt";
        public const string APPLICATION_SETTING = "Application";
        /// <summary>
        /// Three separate per-company flags with similar wording but distinct texts (Customers,
        /// Product, Party). Each is its own key, so setting one does not imply the others.
        /// </summary>
        public const string IS_EVERY_COMPANY_HAS_SEPARATE_CUSTOMERS = "IsEveryCompanyHasSeparateCustomers";
        public const string IS_SEPARATE_PRODUCT_FOREVERY_COMPANY = "IsSeparateProductForEveryCompany";
        public const string IS_SEPARATE_PARTY_FOREVERY_COMPANY = "IsSeparatePartyForEveryCompany";
        public const string SHOW_WITH_OR_WITHOUT_TAX = "ShowWithOrWithoutTax";
        /// <summary>
        /// Declared static rather than const, unlike its neighbours. It is a writable field and
        /// cannot be used where a compile-time constant is required, such as a case label or an
        /// attribute argument.
        /// </summary>
        public static string NEW_PRODUCT_WITH_TAX = "NewProductWithTax";
        public const string SHOW_PURCHASE_WITH_OR_WITHOUT_TAX = "ShowPurchaseWithOrWithoutTax";
        public const string SHOW_ALIAS = "ShowAlias";
        public const string SHOW_FRIST_UNIT = "ShowFristUnit";
        public const string SHOW_SECOND_UNIT = "ShowSecondUnit";
        public const string SHOW_HSN_CODE = "ShowHsnCode";
        public const string SHOW_WHOLE_SELL_PRICEA = "ShowWholeSellPriceA";
        public const string SHOW_WHOLE_SELL_PRICEC = "ShowWholeSellPriceC";
        public const string SHOW_WHOLE_SELL_PRICEB = "ShowWholeSellPriceB";
        public const string SHOW_DISCOUNT = "ShowDiscount";
        public const string SHOW_HEADER_DISCOUNT = "ShowHeaderDiscount";
        /// <summary>
        /// This pair differs only by the Show prefix. Here the identifiers equal their text instead
        /// of following the upper-case style used elsewhere.
        /// </summary>
        public const string UseWeightForMultiplication = "UseWeightForMultiplication";
        public const string ShowUseWeightForMultiplication = "ShowUseWeightForMultiplication";
        public const string SHOW_PACKING = "ShowPacking";
        public const string SHOW_BATCH_NUMBER = "ShowBatchNumber";
        public const string SHOW_PRODUCT_CATEGORY = "ShowProductCategory";
        public const string SHOW_GST_TAX_SLAB_FIELD = "ShowGSTTaxSlabField";
        public const string SHOW_GST_NUMBER_ON_RECEIPT = "ShowGSTNumberOnReceipt";
        public const string SHOW_COST_PRICE = "ShowCostPrice";
        public const string DEFAULT_HSN_CODE = "DefaultHSNCode";
        public const string SHOW_AMOUNT_AFTER_DISCOUNT = "ShowAmountAfterDiscount";
        public const string INVOICE_POSTFIX = "InvoicePostfix";
        public const string DEBIT_NOTE_PREFIX = "DebitNotePrefix";
        public const string CREDIT_NOTE_PREFIX = "CreditNotePrefix";
        public const string SHOW_DISPATCH_FROM = "ShowDispatchFrom";
        public const string ARE_ALL_PRICE_SAME = "AreAllPriceSame";
        public const string DEFAULT_VALUE_OF_DISCOUNT_TYPE = "DefaultValueOfDiscountType";
        public const string DEFAULT_VALUE_FOR_QUANTITY = "DefaultValueForQuantity";
        public const string SHOW_SHIP_TO_NAME = "ShowShipToName";
        public const string SHOW_SHIP_TO_ADDRESS = "ShowShipToAddress";
        public const string SHOW_REMAINING_QUANTITY = "ShowRemainingQuantity";
        public const string DEFAULT_TAX_SLAB = "DefaultTaxSlab";
        /// <summary>
        /// Keys for remote folder and file records. The folder and the database file each have an
        /// Info group key plus Id and Name keys, while the sync file has only Id and Name.
        /// </summary>
        public const string GOOGLE_DRIVE_FOLDER_INFO = "GoogleDriveFolderInfo";
        public const string GOOGLE_DRIVE_FOLDER_ID = "GoogleDriveFolderId";
        public const string GOOGLE_DRIVE_FOLDER_NAME = "GoogleDriveFolderName";
        public const string GOOGLE_DRIVE_DATABSE_FILE_INFO = "GoogleDriveFileInfo";
        public const string GOOGLE_DATABSE_FILE_ID = "GoogleDriveFileId";
        public const string GOOGLE_SYNC_FILE_ID = "GoogleDriveSyncFileId";
        public const string GOOGLE_SYNC_FILE_NAME = "GoogleDriveSyncFileName";
        public const string GOOGLE_DATABSE_FILE_NAME = "GoogleDriveFileName";
        public const string SHOW_REFERENCE_NUMBER = "ShowReferenceNumber";
        public const string CREATE_COPY = "CreateCopy";
        public const string SAVE_N_NEW = "SaveNNew";
        public const string AUTO_SAVE = "AuotSate";
        public const string SHOW_SHIPPED_TO_NAME = "ShowShippedToName";
        public const string SHOW_SHIPPED_TO_ADDRESS = "ShowShippedToAddress";
        public const string SHOW_EXPIRY_DATE = "ShowExpiryDate";
        public const string SHOW_MFG_DATE = "ShowMFGDate";
        public const string SHOW_AMOUNT_WITH_TAX = "ShowAmountWithTax";
        public const string SHOW_COMPANY_NAME = "ShowCompanyName";
        public const string SELECT_IS_TAX_INCLUDED_IN_SELL_PRICE = "SelectIsTaxIncludedInSellPrice";
        public const string PARTNER_EDIT = "PartnerEdit";
        public const string COMPANY_EDIT = "CompanyEdit";
        public const string CLIENT_INFO = "ClientInfo";
        public const string PARTY_PAYMENT_EDIT_PAYMENT_IN = "PartyPaymentEdit";
        public const string PARTY_PAYMENT_EDIT_PAYMENT_OUT = "PartyPaymentOutEdit";
        public const string SHOW_LICENSE_NUMBER = "ShowLicenseNumber";
        public const string PRIMARY_COMPANY_ID = "PrimaryCompanyId";
        public const string CLIENT_ID = "ClientId";
        public const string SHOW_ADDRESS = "ShowAddress";
        public const string SHOW_PINCODE = "ShowPincode";
        public const string SHOW_PHONE_NUMBER = "ShowPhoneNumber";
        public const string SHOW_EMAIL_ADDRESS = "ShowEmailAddress";
        public const string SHOW_GST_TAX_SLAB_COLUMN = "ShowGstTaxSlabColumn";
        public const string SHOW_GST_TAX_SLAB_COLUMN_ON_RECEIPT = "ShowGSTTaxSlabColumnOnReceipt";
        public const string NEW_FORMAT = "NewFormat";
        public const string SHOW_NET_RATE_COLUMN = "ShowNetRateColumn";
        public const string TRANSACTION_EDIT = "Transactiondit";
        public const string SHOW_Gst_text = "ShowGsttext";
        public const string DEFAULT_VALUE_FOR_BILL_WITH_GST = "DefaultValueForBillWithGst";
        public const string SHOW_Free = "ShowFree";
        public const string SHOW_MRP = "ShowMRP";
        public const string SHOW_NET_RATE = "ShowNetRate";
        public const string SHOW_AMOUNT = "ShowAmount";
        public const string SHOW_AMOUNT5 = "ShowAmount5";
        public const string SHOW_AMOUNT12 = "ShowAmount12";
        public const string SHOW_AMOUNT18 = "ShowAmount18";
        public const string SHOW_SR_NUMBER = "ShowSrNumber";
        public const string SHOW_PLACE_OF_SUPPLY_VISIBLE = "ShowPlaceOfSupplyVisible";
        public const string SHOW_TRANSPORTER = "ShowTransporter";
        public const string SHOW_VEHICLE_NUMBER = "ShowVehicleNumber";
        public const string SHOW_ORDER_DATE = "ShowOrderDate";
        public const string SHOW_DATE_OF_SUPPLY = "ShowDateOfSupply";
        public const string SHOW_IMAGE = "ShowImage";
        public const string SHOW_BRAND = "ShowBrand";
        public const string SHOW_WEIGHT = "ShowWeight";
        public const string SHOW_SIZE_NAME = "ShowSizeName";
        /// <summary>
        /// Bare field words without the Show prefix, so they are distinct keys from SHOW_NAME and
        /// SHOW_QUANTITY.
        /// </summary>
        public const string NAME = "Name";
        public const string QUANTITY = "Quantity";
        public const string RATE = "Rate";
        public const string SHOW_NON_TAXABLE_RATE = "ShowNonTaxableRate";
        public const string SHOW_NON_TAXABLE_AMOUNT = "ShowNonTaxableAmount";
        public const string SHOW_FOOTER = "ShowFooter";
        public const string SHOW_PARTY_NAME = "ShowPartyName";
        public const string SHOW_UNIT_OF_MANUFACTURE = "ShowUnitOfManufacture";
        public const string SHOW_COMPONENTS_OF = "ShowComponentsOf";
        /// <summary>
        /// Lower camel case, unlike most keys here. XML names and the default .NET string
        /// comparisons are case sensitive, so 'headerText' and 'HeaderText' would count as
        /// different keys.
        /// </summary>
        public const string HEADER_TEXT = "headerText";
        public const string HEADER_POSITION = "headerPosition";
        public const string IS_READ_ONLY = "IsReadOnly";
        public const string EWayBill = "EWayBill";
        public const string ICWIN_FILE_NAME = "icwin.dll";
        public const string SHOW_Ad_Cess = "ShowAdCess";
        public const string Show_Description = "ShowDescription";
        public const string Description_Text = "DescriptionText";
        public const string Show_Document = "ShowDocument";
        public const string SHOW_AVERAGE_PRICE = "ShowAveragePrice";
        public const string USE_LAST_SOLD_PRICE = "UseLastSoldPrice";
        public const string SALE_TEMPLATE = "SaleTemplate";
        public const string PURCHASE_TEMPLATE = "PurchaseTemplate";
        public const string EWAY_BILL_TEMPLATE = "EWayBillTemplate";
        /// <summary>
        /// Same text that ICommonFuncDI.ReadAttribute uses as its default fileName, but the
        /// interface repeats it as a literal. Changing this value does not change that default, or
        /// the reverse.
        /// </summary>
        public const string COMMON_SETTING = "common_setting.xml";
        public const string ROUND_OFF_TOTAL = "RoundOffTotal";
        public const string ROUND_OFF_PLACES = "RoundOffPlaces";
        public const string SHOW_Gst_Per_Item = "ShowGstPerItem";
        public const string USE_FIRST_PRODCUT_DISCOUNT_FOR_ALL = "UseFirstProductDiscountForAll";
        /// <summary>
        /// Lower case like VALUE and VISIBILITY_FOR_PRINT further down, which sets these
        /// attribute-style names apart from the capitalised option keys.
        /// </summary>
        public const string VISIBILITY = "visibility";
        public const string SHOW_STATE = "ShowState";
        /// <summary>
        /// A fixed absolute path; the doubled backslash is the C# escape for one backslash in a
        /// regular string literal.
        /// </summary>
        public const string TEST_SYSTEM_PATH = "C:\\SystemTest";
        /// <summary>
        /// SystemFilesPath, FilesPath and ReportFolderPath are the same texts that FileConfig
        /// passes as literals to UserConfigManager.GetValue and ConfigurationManager.AppSettings,
        /// so a change here has to be mirrored there by hand. BACKUP_FOLDER_PATH's text is
        /// FilesPath, the entry FileConfig exposes as BackupFilePath.
        /// </summary>
        public const string SYSTEM_FILES_PATH = "SystemFilesPath";
        public const string BACKUP_FOLDER_PATH = "FilesPath";
        public const string REPORT_FOLDER_PATH = "ReportFolderPath";
        public const string LOG_FILE_PATH = "LogFolderPath";
        /// <summary>
        /// Capitalised words. An ordinal, case-sensitive comparison against user or file text would
        /// not match 'yes' or 'NONE'.
        /// </summary>
        public const string NONE = "None";
        public const string SETTINGS_KEY = "DataGridColumnSettings";
        public const string NO = "No";
        public const string YES = "Yes";
        /// <summary>
        /// Ends with a space so a caller can append the item: Confirm_Text + "Invoice" + "?" gives
        /// "Do You Want to Delete Invoice?".
        /// </summary>
        public const string Confirm_Text = "Do You Want to Delete ";
        /// <summary>
        /// Ends with a hyphen so an appended part follows it directly: "Database-" + "X" gives
        /// "Database-X".
        /// </summary>
        public const string DATABASE_PREFIX = "Database-";
        public const string UNIT = "Unit";
        public const string AMOUNT5 = "Amunt5";
        public const string AMOUNT12 = "Amunt12";
        public const string AMOUNT18 = "Amunt18";
        public const string TRANSPORTER = "Transporter";
        public const string PLACE_OF_SUPPLY = "PlaceOfSupply";
        public const string ORDER_DATE = "OrderDate";
        public const string DATE_AND_TIME_OF_SUPPLY = "Date&TimeOfSupply";
        public const string SHIPPED_TO_NAME = "ShippedToName";
        public const string SHIPPED_TO_ADDRESS = "ShippedToAddress";
        public const string SHOW_COMMISSION = "ShowCommission";
        public const string ALLOW_DUPLICATE = "AllowDuplicate";
        public const string SHOW_RECEIPT_NUMBER = "ShowReceiptNumber";
        /// <summary>
        /// Numbering keys come as prefix, starting counter and padding, once for invoices and once
        /// for payments. IS_PREFIX_SAME_FOR_GST_NONGST_INVOICE is a separate flag placed between
        /// the two groups.
        /// </summary>
        public const string INVOICE_PREFIX = "invoicePrefix";
        public const string INVOICE_COUNTER_START = "invoiceCounterStart";
        public const string INVOICE_NUMBER_PADDING = "invoiceNumberPadding";

        public const string IS_PREFIX_SAME_FOR_GST_NONGST_INVOICE = "isPrefixSameForGSTNonGSTInvoice";
        public const string PAYMENT_PREFIX = "paymentPrefix";
        public const string PAYMENT_COUNTER_START = "paymentCounterStart";
        public const string PAYMENT_NUMBER_PADDING = "paymentNumberPadding";
        public const string SHOW_TRANSACTION = "ShowTransaction";
        public const string SHOW_PAYMENT_TYPE = "ShowPaymentType";
        public const string SHOW_WORK_ORDER_NUMBER = "ShowWorkOrderNumber";
        public const string SHOW_PURCHASE_INVOICE_NUMBER = "ShowPurchaseInvoiceNumber";
        public const string SHOW_DESCRIPTION_TEXT = "ShowDescriptionText";
        public const string SHOW_INVOICE_NUMBER = "ShowInvoiceNumber";
        public const string SHOW_REFERENCE_INVOICE_NUMBER = "ShowReferenceInvoiceNumber";
        public const string SHOW_ACCOUNT_TYPE = "ShowAccountType";
        public const string SHOW_CHEQUE_INFO = "ShowChequeInfo";
        public const string TRIAL_SHEET = "TrialSheet";
        public const string LICENSE_SHEET = "LicenseSheet";
        public const string SHEET_ID = "SheetId";
        public const string ScreenType = "SCREEN_TYPE";
        public const string SHOW_LOGIN_SCREEN = "ShowLoginScreen";
        public const string KEYBOARD_BASED = "KeyboardBased";
        public const string SHOW_PREVIOUS_BALANCE = "ShowPreviousBalance";
        /// <summary>
        /// Equals the default attributeName of ICommonFuncDI.ReadeAttrAsStr and ReadAttribute, so
        /// calls that omit that argument read the same attribute as code that passes VALUE.
        /// </summary>
        public const string VALUE = "value";
        public const string VISIBILITY_FOR_PRINT = "visibilityForPrint";
        public const string ORIGINAL_VALUE = "OriginalValue";
        /// <summary>
        /// Cess settings come in Show and _Text pairs numbered 1 to 3. ADCESS_TEXT and
        /// INSURANCE_TEXT follow the same _Text form, with SHOW_Ad_Cess and SHOW_INSURANCE as their
        /// show flags.
        /// </summary>
        public const string SHOW_CESS1 = "ShowCess1";
        public const string CESS1_TEXT = "CESS1_Text";
        public const string CESS3_TEXT = "CESS3_Text";
        public const string ADCESS_TEXT = "ADCESS_Text";
        public const string CESS2_TEXT = "CESS2_Text";
        public const string INSURANCE_TEXT = "Insurance_Text";
        public const string SHOW_CESS2 = "ShowCess2";
        public const string SHOW_CESS3 = "ShowCess3";
        public const string SHOW_TOTAL_DISCOUNT = "ShowTotalDiscount";
        public const string SHOW_TOTAL_PRICE = "ShowTotalPrice";

        public const string MERGE_ALL_INVOICES_IN_GST_REPORT = "MergeAllInvoicesInGSTReport";
        public const string SHOW_INSURANCE = "ShowInsurance";
        public const string SHOW_PRICE_CATEGORY = "ShowPriceCategory";
        public const string SHOW_ENTRY_DATE = "ShowEntryDate";
        /// <summary>
        /// Page and label layout keys. Only the key names are fixed here; no value or default is
        /// given.
        /// </summary>
        public const string PAGE_TOP_MARGIN = "PageTopMargin";
        public const string PAGE_LEFT_MARGIN = "PageLeftMargin";
        public const string PAGE_WIDTH = "PageWidth";
        public const string LABEL_RIGHT_MARGIN = "LabelRightMargin";
        public const string LABEL_BOTTOM_MARGIN = "LabelBottomMargin";
        public const string DEFAULT_UNIT = "DefaultUnit";
        public const string CONVERT_HTML_TO_PDF = "ConvertHtmlToPDF";
        public const string SEND_TO_PRINT_DIRECT = "SendToPrintDirect";
        public const string FIRST_TRANSACTION_DATE = "FirtTransactionDate";
        public const string SHOW_PRODUCT_CODE = "ShowProductCode";
        public const string SHOW_PRODUCT_NAME = "ShowProductName";
        public const string SHOW_PRODUCT_SUBCATEGORY = "ShowProductSubcategory";
        public const string SHOW_ADVANCE_PAYMENT_DISCOUNT = "ShowAdvancePaymentDiscount";
        public const string SHOW_DATE_OF_BIRTH = "ShowDateOfBirth";
        public const string SHOW_DATE_OF_ANNIVERSARY = "ShowDateOfAnniversary";

        public const string SHOW_BOTTOM_AD = "ShowBottomAD";
        /// <summary>
        /// Unlike the surrounding keys, these two are actual default values (template names) rather
        /// than key names.
        /// </summary>
        public const string DEFAULT_TEMPLATE_NAME_FOR_OTHER = "Other-2";
        public const string DEFAULT_TEMPLATE_NAME_FOR_MEDICAL = "Medical-2";
        public const string SORT_COLUMN_NAME = "SortColumnName";
        public const string SHOW_HORIZONTAL_LINE = "ShowHorizontalLine";
        public const string SHOW_WATER_MARK = "ShowWaterMark";
        public const string SHOW_SECOND_PAYMENT = "ShowSecondPayment";
        /// <summary>
        /// A short prefix ending in an underscore, so "AD_" + "12" gives "AD_12".
        /// </summary>
        public const string ADVANCE_PAYMENT_PREFIX = "AD_";
        public const string ONLINE = "Online";



    }
}
