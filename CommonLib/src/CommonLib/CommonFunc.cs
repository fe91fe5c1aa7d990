using Aldavel.Model;
using Aldavel.Utility;
using Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Xml;

namespace CommonLib
{
    /// <summary>
    /// Static helpers shared by every part: financial-year text, receipt numbers, states, GST
    /// amounts, enum texts, dates, backups and the settings files.
    /// </summary>
    public static class CommonFunc
    {
        private static string _currentReceiptNumberForPayment;

        #region Financial year and database settings

        /// <summary>
        /// The financial year (April to March) of a date in short form: 10 May 2024 gives "24-25",
        /// 10 Feb 2025 also gives "24-25".
        /// </summary>
        public static string ToFinancialYearShort(DateTime date)
        {
            int startYear = date.Month >= 4 ? date.Year : date.Year - 1;
            return $"{startYear % 100:00}-{(startYear + 1) % 100:00}";
        }

        /// <summary>
        /// Reads this machine's database settings file: one "Name=value" per line, "Server" the
        /// folder of the database files and "Database" its name, e.g. "Database=Database-2024-25".
        /// A value missing from the file leaves its argument as it was.
        /// </summary>
        public static void ReadDbSettings(ref string server, ref string databaseName, string filePath)
        {
            if (!File.Exists(filePath))
                return;
            foreach (var line in File.ReadAllLines(filePath))
            {
                int index = line.IndexOf('=');
                if (index < 0)
                    continue;
                var name = line.Substring(0, index).Trim();
                var value = line.Substring(index + 1).Trim();
                if (name.Equals("Server", StringComparison.OrdinalIgnoreCase))
                    server = value;
                else if (name.Equals("Database", StringComparison.OrdinalIgnoreCase))
                    databaseName = value;
            }
        }

        /// <summary>
        /// Financial years from 2017-18, when GST began, up to the current one; Id is the start year.
        /// </summary>
        public static ObservableCollection<CustomList> FillFinancialYears()
        {
            var years = new ObservableCollection<CustomList>();
            int current = DateTime.Now.Month >= 4 ? DateTime.Now.Year : DateTime.Now.Year - 1;
            for (int year = 2017; year <= current; year++)
                years.Add(new CustomList($"{year}-{(year + 1) % 100:00}", year));
            return years;
        }

        /// <summary>
        /// The four quarters of a financial year, Id 1 (April to June) to 4 (January to March).
        /// </summary>
        public static ObservableCollection<CustomList> FillQuarters()
        {
            return new ObservableCollection<CustomList>
            {
                new CustomList("Apr-Jun", 1), new CustomList("Jul-Sep", 2),
                new CustomList("Oct-Dec", 3), new CustomList("Jan-Mar", 4)
            };
        }

        /// <summary>
        /// The months of a financial year, April first, by full name; Id is the month number.
        /// </summary>
        public static ObservableCollection<CustomList> FillPeriodsAllMonth()
        {
            var months = new ObservableCollection<CustomList>();
            for (int i = 0; i < 12; i++)
            {
                int month = (i + 3) % 12 + 1;
                months.Add(new CustomList(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month), month));
            }
            return months;
        }

        #endregion

        #region Receipt numbers

        /// <summary>
        /// The next number after receiptNumber for the type: its prefix, the number one higher and
        /// the postfix. When receiptNumber does not carry the current prefix (none yet, or one from
        /// the previous financial year) the series restarts at the counter start.
        /// </summary>
        public static string IncreamentReceiptNumber(TransactionType transactionType, string receiptNumber)
        {
            var node = ReadSettingNode(new CommonFuncDI().GetNodeName(transactionType));
            return Increament(receiptNumber, node, GetDefaultPrefix(transactionType));
        }

        /// <summary>
        /// Sales with and without GST share the invoice prefix unless the sale setting
        /// isPrefixSameForGSTNonGSTInvoice is false; then the non-GST series uses its own prefix.
        /// </summary>
        public static string IncreamentReceiptNumberForSale(string receiptNumber, bool isGstInvoice)
        {
            var node = ReadSettingNode(new CommonFuncDI().GetNodeName(TransactionType.Sale));
            if (isGstInvoice || Convert.ToBoolean(ReadAttribute(Constant.SHOW_RECEIPT_NUMBER, Constant.IS_PREFIX_SAME_FOR_GST_NONGST_INVOICE, "true")))
                return Increament(receiptNumber, node, GetDefaultPrefix(TransactionType.Sale));
            return Increament(receiptNumber, node, CommonInfo.NON_GST_INVOICE_PREFIX, CommonInfo.NON_GST_INVOICE_PREFIX);
        }

        /// <summary>
        /// Summary documents number from their own settings element ("B2BEdit"), with no default
        /// prefix.
        /// </summary>
        public static string IncreamentReceiptNumber(TransactionSummaryType transactionType, string receiptNumber)
        {
            return Increament(receiptNumber, ReadSettingNode(new CommonFuncDI().GetNodeName(transactionType)), "");
        }

        public static string IncreamentReceiptNumberForPurchase(string receiptNumber)
        {
            return IncreamentReceiptNumber(TransactionType.Purchase, receiptNumber);
        }

        /// <summary>
        /// Payments in (for sales) and out have separate series, set in PartyPaymentEdit and
        /// PartyPaymentOutEdit.
        /// </summary>
        public static string IncreamentReceiptNumberForPayment(string receiptNumber, bool isPaymentIn)
        {
            return isPaymentIn
                ? Increament(receiptNumber, ReadSettingNode(Constant.PARTY_PAYMENT_EDIT_PAYMENT_IN), CommonInfo.PAYMENT_IN_PREFIX)
                : Increament(receiptNumber, ReadSettingNode(Constant.PARTY_PAYMENT_EDIT_PAYMENT_OUT), CommonInfo.PAYMENT_OUT_PREFIX);
        }

        public static string GetCurrentReceiptNumberForPayment()
        {
            return _currentReceiptNumberForPayment;
        }

        public static void SetCurrentReceiptNumberForPayment(string receiptNumber)
        {
            _currentReceiptNumberForPayment = receiptNumber;
        }

        /// <summary>
        /// The invoice prefix set for the type in the store's settings file, else its built-in
        /// prefix (e.g. "A25-26" for a sale in 2025-26).
        /// </summary>
        public static string GetPrefix(TransactionType transactionType)
        {
            var node = ReadSettingNode(new CommonFuncDI().GetNodeName(transactionType));
            return new CommonFuncDI().ReadeAttrAsStr(node, Constant.SHOW_RECEIPT_NUMBER, Constant.INVOICE_PREFIX, GetDefaultPrefix(transactionType));
        }

        public static string GetInvoicePostfix()
        {
            return ReadAttribute(Constant.SHOW_RECEIPT_NUMBER, Constant.INVOICE_POSTFIX, "");
        }

        /// <summary>
        /// Returns an error text when the prefix starts with a number, else null.
        /// </summary>
        public static string PrefixValidation(string value, string name)
        {
            if (!string.IsNullOrEmpty(value) && char.IsDigit(value[0]))
                return name + " can't be start with a number.";
            return null;
        }

        private static string Increament(string receiptNumber, XmlNode node, string defaultPrefix, string prefix = null)
        {
            var commonFuncDI = new CommonFuncDI();
            prefix ??= commonFuncDI.ReadeAttrAsStr(node, Constant.SHOW_RECEIPT_NUMBER, Constant.INVOICE_PREFIX, defaultPrefix);
            var postfix = commonFuncDI.ReadeAttrAsStr(node, Constant.SHOW_RECEIPT_NUMBER, Constant.INVOICE_POSTFIX, "");
            int start = Convert.ToInt32(commonFuncDI.ReadeAttrAsStr(node, Constant.SHOW_RECEIPT_NUMBER, Constant.INVOICE_COUNTER_START, "1"));
            int padding = Convert.ToInt32(commonFuncDI.ReadeAttrAsStr(node, Constant.SHOW_RECEIPT_NUMBER, Constant.INVOICE_NUMBER_PADDING, "4"));
            int next = start;
            if (!string.IsNullOrEmpty(receiptNumber) && receiptNumber.StartsWith(prefix) && receiptNumber.EndsWith(postfix)
                && receiptNumber.Length >= prefix.Length + postfix.Length
                && int.TryParse(receiptNumber.Substring(prefix.Length, receiptNumber.Length - prefix.Length - postfix.Length), out int last))
            {
                next = last + 1;
            }
            return prefix + next.ToString().PadLeft(padding, '0') + postfix;
        }

        private static string GetDefaultPrefix(TransactionType transactionType)
        {
            switch (transactionType)
            {
                case TransactionType.Sale: return CommonInfo.INVOICE_PREFIX;
                case TransactionType.Purchase: return CommonInfo.BILL_PREFIX;
                case TransactionType.Payment: return CommonInfo.PAYMENT_IN_PREFIX;
                case TransactionType.Expense: return CommonInfo.EXPENSE_PREFIX;
                case TransactionType.SaleReturn: return CommonInfo.SALE_RETURN_PREFIX;
                case TransactionType.Quotation: return CommonInfo.QUOTATION_PREFIX;
                case TransactionType.PurchaseReturn: return CommonInfo.PURCHASE_RETURN_PREFIX;
                case TransactionType.DebitNote: return CommonInfo.DEBIT_NOTE_PREFIX;
                case TransactionType.CreditNote: return CommonInfo.CREDIT_NOTE_PREFIX;
                case TransactionType.DeliveryChallan: return CommonInfo.DELIVERY_CHALLAN_PREFIX;
                case TransactionType.PurchaseOrder: return CommonInfo.PURCHASE_ORDER_PREFIX;
                case TransactionType.BillOfMaterial: return CommonInfo.BILL_OF_MATERIAL_PREFIX;
                case TransactionType.WorkOrderEntry: return CommonInfo.WORK_ORDER_ENTRY_PREFIX;
                case TransactionType.PerformaInvoice: return CommonInfo.PERFORMA_INVOICE_PREFIX;
                default: return "";
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// The node of the store's settings file (SystemFilePath, named by store type), or null
        /// when the file or node is missing.
        /// </summary>
        private static XmlNode ReadSettingNode(string nodeName)
        {
            string filePath = Path.Combine(CommonInfo.SystemFilePath, new CommonFuncDI().GetSettingFileName(CommonInfo.StoreType));
            if (!File.Exists(filePath))
                return null;
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(filePath);
            return xmlDocument.SelectSingleNode("//" + nodeName);
        }

        /// <summary>
        /// Reads an attribute of an element of the sale settings, e.g. ShowReceiptNumber's
        /// isPrefixSameForGSTNonGSTInvoice.
        /// </summary>
        public static string ReadAttribute(string name, string attributeName, string defaultValue)
        {
            var node = ReadSettingNode(new CommonFuncDI().GetNodeName(TransactionType.Sale));
            return new CommonFuncDI().ReadeAttrAsStr(node, name, attributeName, defaultValue);
        }

        /// <summary>
        /// A user setting from User.config, else app settings, else defaultValue.
        /// </summary>
        public static string ReadSetting(string key, string defaultValue = null)
        {
            return UserConfigManager.GetValue(key) ?? defaultValue;
        }

        public static void SetSetting(string key, string value)
        {
            UserConfigManager.SetValue(key, value);
        }

        /// <summary>
        /// The grid column settings file of a transaction type, e.g.
        /// ColumngSetting\DataGridColumnSettingsSale.json; the folder is created on first use.
        /// </summary>
        public static string GetSettingFilePath(string systemFilePath, TransactionType transactionType)
        {
            string directory = Path.Combine(systemFilePath, "ColumngSetting");
            Directory.CreateDirectory(directory);
            return Path.Combine(directory, Constant.SETTINGS_KEY + transactionType + ".json");
        }

        public static string GetSyncFilePath()
        {
            return Path.Combine(CommonInfo.SystemFilePath, CommonInfo.SYNC_FileName);
        }

        public static bool IsMedicalStore(string storeType)
        {
            return storeType == GetEnumDescription(CommonInfo.StoreTypes.Medical_Store);
        }

        public static bool IsImperialScreen()
        {
            return CommonInfo.ScreenType == GetEnumDescription(ScreenTypes.Imperial);
        }

        #endregion

        #region States

        private static readonly Dictionary<string, string> States = new Dictionary<string, string>
        {
            ["Jammu and Kashmir"] = "01", ["Himachal Pradesh"] = "02", ["Punjab"] = "03", ["Chandigarh"] = "04",
            ["Uttarakhand"] = "05", ["Haryana"] = "06", ["Delhi"] = "07", ["Rajasthan"] = "08",
            ["Uttar Pradesh"] = "09", ["Bihar"] = "10", ["Sikkim"] = "11", ["Arunachal Pradesh"] = "12",
            ["Nagaland"] = "13", ["Manipur"] = "14", ["Mizoram"] = "15", ["Tripura"] = "16",
            ["Meghalaya"] = "17", ["Assam"] = "18", ["West Bengal"] = "19", ["Jharkhand"] = "20",
            ["Odisha"] = "21", ["Chhattisgarh"] = "22", ["Madhya Pradesh"] = "23", ["Gujarat"] = "24",
            ["Daman and Diu"] = "25", ["Dadra and Nagar Haveli and Daman and Diu"] = "26", ["Maharashtra"] = "27",
            ["Andhra Pradesh (Old)"] = "28", ["Karnataka"] = "29", ["Goa"] = "30", ["Lakshadweep"] = "31",
            ["Kerala"] = "32", ["Tamil Nadu"] = "33", ["Puducherry"] = "34", ["Andaman and Nicobar Islands"] = "35",
            ["Telangana"] = "36", ["Andhra Pradesh"] = "37", ["Ladakh"] = "38", ["Other Territory"] = "97",
        };

        /// <summary>
        /// State name to its two-digit GST state code, e.g. "Maharashtra" to "27".
        /// </summary>
        public static Dictionary<string, string> GetAllStates()
        {
            return new Dictionary<string, string>(States);
        }

        /// <summary>
        /// The state name of a GST state code, or null for an unknown code.
        /// </summary>
        public static string GetStateNameByValue(string stateCode)
        {
            return States.FirstOrDefault(x => x.Value == stateCode).Key;
        }

        /// <summary>
        /// The GST state code of a state name, or null for an unknown name.
        /// </summary>
        public static string GetStateCodeByName(string stateName)
        {
            return stateName != null && States.TryGetValue(stateName, out var code) ? code : null;
        }

        #endregion

        #region GST and totals

        /// <summary>
        /// The GST in price × quantity less the discount (a percentage of it, or an amount). With
        /// tax included it is the part of that amount that is tax, otherwise the slab applied on
        /// it: 1000 less 10% at 18% gives 162 excluded, 900 × 18 / 118 = 137.29 included.
        /// calucationForGST rounds the result to 2 places, as GST figures are reported.
        /// </summary>
        public static decimal GetGSTPerItem(decimal price, bool isTaxIncludedInPrice, decimal quantity, GSTTaxSlabEnum gstTaxSlab,
            decimal discount, DiscountTypeEnum discountTypeEnum, bool calucationForGST = false)
        {
            decimal rate = Convert.ToDecimal(GetEnumDescription(gstTaxSlab), CultureInfo.InvariantCulture);
            decimal amount = price * quantity;
            decimal discountAmount = discountTypeEnum == DiscountTypeEnum.Percentage ? amount * discount / 100 : discount;
            amount -= Math.Round(discountAmount, 2);
            decimal gst = isTaxIncludedInPrice ? amount * rate / (100 + rate) : amount * rate / 100;
            return calucationForGST ? Math.Round(gst, 2) : gst;
        }

        /// <summary>
        /// The GST held in a tax-inclusive price, see GetGSTPerItem.
        /// </summary>
        public static decimal GetGSTAmount(decimal price, decimal quantity, decimal discount, DiscountTypeEnum discountTypeEnum,
            GSTTaxSlabEnum gstTaxSlab, bool calucationForGST = false)
        {
            return GetGSTPerItem(price, true, quantity, gstTaxSlab, discount, discountTypeEnum, calucationForGST);
        }

        /// <summary>
        /// The bill before round-off: total less discount, plus GST, the cess amounts and insurance.
        /// </summary>
        public static decimal GetFinalPriceWithOutRoundOff(decimal totalPrice, decimal gst, decimal cess, decimal cess1, decimal cess2,
            decimal totalDiscount, decimal insuranceAmount, int decimalPlaces)
        {
            return Math.Round(totalPrice - totalDiscount + gst + cess + cess1 + cess2 + insuranceAmount, decimalPlaces);
        }

        /// <summary>
        /// What brings the amount to the nearest whole rupee, halves up: 1234.60 gives 0.40,
        /// 1234.40 gives -0.40.
        /// </summary>
        public static decimal GetRoundOff(decimal amount)
        {
            return Math.Round(amount, 0, MidpointRounding.AwayFromZero) - amount;
        }

        public static bool IsValidDecimal(this string value, out decimal result)
        {
            return decimal.TryParse(value, out result);
        }

        #endregion

        #region Enums and lists

        /// <summary>
        /// The Description of an enum member, or its name when it has none; null for null.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            if (value == null)
                return null;
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
            return attribute?.Description ?? value.ToString();
        }

        public static List<string> GetEnumDescriptions(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().Select(x => x.GetEnumDescription()).ToList();
        }

        public static List<string> GetEnumValues(Type enumType)
        {
            return Enum.GetNames(enumType).ToList();
        }

        /// <summary>
        /// The members described "Medical" (the medical-store units).
        /// </summary>
        public static List<string> GetEnumValuesForMedical(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().Where(x => x.GetEnumDescription() == "Medical").Select(x => x.ToString()).ToList();
        }

        public static List<string> GetEnumValuesForOther(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().Where(x => x.GetEnumDescription() != "Medical").Select(x => x.ToString()).ToList();
        }

        /// <summary>
        /// The GST unit quantity codes (UQC), description to code.
        /// </summary>
        public static Dictionary<string, string> GetUnitList()
        {
            return new Dictionary<string, string>
            {
                ["BAGS"] = "BAG", ["BALE"] = "BAL", ["BUNDLES"] = "BDL", ["BUCKLES"] = "BKL", ["BILLION OF UNITS"] = "BOU",
                ["BOX"] = "BOX", ["BOTTLES"] = "BTL", ["BUNCHES"] = "BUN", ["CANS"] = "CAN", ["CUBIC METERS"] = "CBM",
                ["CUBIC CENTIMETERS"] = "CCM", ["CENTIMETERS"] = "CMS", ["CARTONS"] = "CTN", ["DOZENS"] = "DOZ",
                ["DRUMS"] = "DRM", ["GREAT GROSS"] = "GGK", ["GRAMMES"] = "GMS", ["GROSS"] = "GRS", ["GROSS YARDS"] = "GYD",
                ["KILOGRAMS"] = "KGS", ["KILOLITRE"] = "KLR", ["KILOMETRE"] = "KME", ["LITRES"] = "LTR", ["MILILITRE"] = "MLT",
                ["METERS"] = "MTR", ["METRIC TON"] = "MTS", ["NUMBERS"] = "NOS", ["OTHERS"] = "OTH", ["PACKS"] = "PAC",
                ["PIECES"] = "PCS", ["PAIRS"] = "PRS", ["QUINTAL"] = "QTL", ["ROLLS"] = "ROL", ["SETS"] = "SET",
                ["SQUARE FEET"] = "SQF", ["SQUARE METERS"] = "SQM", ["SQUARE YARDS"] = "SQY", ["TABLETS"] = "TBS",
                ["TEN GROSS"] = "TGM", ["THOUSANDS"] = "THD", ["TONNES"] = "TON", ["TUBES"] = "TUB", ["US GALLONS"] = "UGS",
                ["UNITS"] = "UNT", ["YARDS"] = "YDS",
            };
        }

        public static ObservableCollection<T> ConvertListToObservableCollection<T>(this IEnumerable<T> list)
        {
            return new ObservableCollection<T>(list);
        }

        public static List<T> ConvertObservablecollectionToList<T>(this ObservableCollection<T> collection)
        {
            return collection.ToList();
        }

        /// <summary>
        /// The object as JSON without its null properties, read back as a plain object to send.
        /// </summary>
        public static object ConvertToObjectWithoutPropertiesWithNullValues<T>(T model)
        {
            var json = JsonConvert.SerializeObject(model, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return JsonConvert.DeserializeObject<ExpandoObject>(json, new ExpandoObjectConverter());
        }

        #endregion

        #region Dates

        /// <summary>
        /// The same day at the end-of-day bound, CommonInfo.TO_DATE_HOUR:TO_DATE_MINUTE (23:59).
        /// </summary>
        public static DateTime GetDateTime1159PM(this DateTime date)
        {
            return date.Date.AddHours(CommonInfo.TO_DATE_HOUR).AddMinutes(CommonInfo.TO_DATE_MINUTE);
        }

        public static DateTime GetDateTime1159PMForCurrentTime(DateTime date)
        {
            return GetDateTime1159PM(date);
        }

        /// <summary>
        /// The same day at the start-of-day bound, CommonInfo.FROM_DATE_HOUR:FROM_DATE_MINUTE.
        /// </summary>
        public static DateTime GetDateTime1201AMForCurrentTime(DateTime date)
        {
            return date.Date.AddHours(CommonInfo.FROM_DATE_HOUR).AddMinutes(CommonInfo.FROM_DATE_MINUTE);
        }

        /// <summary>
        /// Month/year text, "MM/yy" or "MM/yyyy" (also with '-'), as the last day of that month;
        /// default(DateTime) for text that is not such a date.
        /// </summary>
        public static DateTime ConvertMMYYYYtoDate(string monthYear)
        {
            var parts = (monthYear ?? "").Trim().Split('/', '-');
            if (parts.Length != 2 || !int.TryParse(parts[0], out int month) || !int.TryParse(parts[1], out int year)
                || month < 1 || month > 12 || (parts[1].Length != 2 && parts[1].Length != 4))
                return default;
            if (parts[1].Length == 2)
                year += 2000;
            return new DateTime(year, month, DateTime.DaysInMonth(year, month));
        }

        /// <summary>
        /// The month and year of a date as text, two-digit year when CommonInfo.IsExpYearInTwoDigit;
        /// empty for default(DateTime).
        /// </summary>
        public static string ConvertDateToMMYYYY(DateTime date)
        {
            if (date == default)
                return "";
            return date.ToString(CommonInfo.IsExpYearInTwoDigit ? "MM/yy" : "MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// False, with the message, when the expiry date has passed.
        /// </summary>
        public static bool ValidateExpiryDate(DateTime expiryDate, out string message)
        {
            message = "";
            if (expiryDate.Date < DateTime.Today)
            {
                message = "Expiry date " + ConvertDateToMMYYYY(expiryDate) + " has passed.";
                return false;
            }
            return true;
        }

        #endregion

        #region Validation

        /// <summary>
        /// An Indian mobile number (country code 91) has 10 digits starting with 6 to 9; others 6
        /// to 15 digits.
        /// </summary>
        public static bool IsValidMobileNumber(string mobileNumber, string countryCode)
        {
            return Regex.IsMatch(mobileNumber ?? "", countryCode == "91" ? @"^[6-9]\d{9}$" : @"^\d{6,15}$");
        }

        public static bool IsValidEmailUsingRegex(string email)
        {
            return Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static bool IsValidEmailUsingMailAddessClass(string email)
        {
            return MailAddress.TryCreate(email, out var address) && address.Address == email;
        }

        #endregion

        #region Files, backups and network

        /// <summary>
        /// Copies the files of a template folder under the program folder (e.g.
        /// Templates//InvoiceTemplates//sample1) next to the generated HTML file, so its relative
        /// links resolve. The template's own HTML files are not copied.
        /// </summary>
        public static void CopyTemplateFiles(string htmlFilePath, string templateFolder)
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, templateFolder);
            string target = Path.GetDirectoryName(htmlFilePath);
            if (!Directory.Exists(source))
                return;
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories).Where(x => !x.EndsWith(".html", StringComparison.OrdinalIgnoreCase)))
            {
                var destination = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                File.Copy(file, destination, true);
            }
        }

        /// <summary>
        /// Zips the file into the backup folder and keeps the zip's path for GetZipFilePath.
        /// </summary>
        public static string ZipFiles(string filePath)
        {
            Directory.CreateDirectory(CommonInfo.BackupFilePath);
            string zipFilePath = Path.Combine(CommonInfo.BackupFilePath, Path.GetFileNameWithoutExtension(filePath) + "_" + CommonInfo.TimePostFix + ".zip");
            using (var zip = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
            }
            CommonInfo.ZipFilePath = zipFilePath;
            return zipFilePath;
        }

        /// <summary>
        /// Zips the folder into "name.zip" beside it and returns the zip's path.
        /// </summary>
        public static string ZipDirectory(string directoryPath, string name)
        {
            string zipFilePath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar)), name + ".zip");
            File.Delete(zipFilePath);
            ZipFile.CreateFromDirectory(directoryPath, zipFilePath);
            return zipFilePath;
        }

        public static string GetZipFilePath()
        {
            return CommonInfo.ZipFilePath;
        }

        /// <summary>
        /// Backs up the SQLite database file (SystemFilePath\DatabaseName.db) as a zip.
        /// </summary>
        public static void CopyDBFile()
        {
            ZipFiles(Path.Combine(CommonInfo.SystemFilePath, CommonInfo.GetDatabaseName() + ".db"));
        }

        /// <summary>
        /// Backs up the server database's data file (SystemFilePath\DatabaseName.mdf) as a zip.
        /// </summary>
        public static void CopyMDFFile()
        {
            ZipFiles(Path.Combine(CommonInfo.SystemFilePath, CommonInfo.GetDatabaseName() + ".mdf"));
        }

        /// <summary>
        /// The connection string of the provider the settings pick, as the local database does:
        /// SQL Server on the server (null: CommonInfo.ServerName), MySQL on the mySqlConnectionString
        /// server, else SQLite (the default) with the file databaseName.db in filePath.
        /// </summary>
        public static string GetConnectionString(string server, string databaseName, string filePath)
        {
            if (CommonInfo.UseSqlServerProvider)
                return $"Server={server ?? CommonInfo.ServerName};Database={databaseName};Trusted_Connection=True;TrustServerCertificate=True";
            if (!CommonInfo.UseSqlLiteProvider && CommonInfo.UseMySQLProvider)
                return new FileConfig().MySqlConnectionString + ";Database=" + databaseName;
            return $"Data Source={Path.Combine(filePath, databaseName + ".db")}";
        }

        public static string GetDeviceId()
        {
            return PermanentHardwareId.GetPermanentHardwareId();
        }

        /// <summary>
        /// True when the page the CheckNetUrl setting names can be fetched within five seconds.
        /// </summary>
        public static bool CheckNet()
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
                return client.GetAsync(System.Configuration.ConfigurationManager.AppSettings["CheckNetUrl"]).Result.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
