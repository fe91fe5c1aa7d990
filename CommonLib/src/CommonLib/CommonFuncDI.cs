using Barcodegen;
using Common;
using Newtonsoft.Json;
using QRCoder;
using QuaraLix;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security;
using System.Threading.Tasks;
using System.Xml;

namespace CommonLib
{
    /// <summary>
    /// The shared helpers of ICommonFuncDI. The settings live in XML files under SystemFilePath:
    /// common_setting.xml (Document/Application/NAME value="...") for the whole program, and one
    /// file per store type (Document/NODE/NAME visibility="..." value="...") for the screens.
    /// </summary>
    public class CommonFuncDI : ICommonFuncDI
    {
        private const string VISIBILITY = "visibility";
        private const string VALUE = "value";

        public DateTime GetDateTime1159PM(DateTime date)
        {
            return CommonFunc.GetDateTime1159PM(date);
        }

        /// <summary>
        /// The amount with its currency symbol; rupees are grouped the Indian way (1,23,456.00).
        /// </summary>
        public string ConvertNumberToCurrency(decimal number, CurrencyType currencyType, int defaultDecimalPlaces = 2)
        {
            string symbol = currencyType switch
            {
                CurrencyType.Rupees => CommonInfo.RupeeSymbol,
                CurrencyType.Dollar => "$",
                CurrencyType.Euro => "€",
                CurrencyType.Yuan => "¥",
                _ => ""
            };
            var format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            if (currencyType == CurrencyType.Rupees)
                format.NumberGroupSizes = new[] { 3, 2 };
            return symbol + number.ToString("N" + defaultDecimalPlaces, format);
        }

        public string ConvertNumberToIndianStandardWithoutRupeeSymbol(decimal number, int defaultDecimalPlaces = 2)
        {
            return ConvertNumberToCurrency(number, CurrencyType.Rupees, defaultDecimalPlaces).Replace(CommonInfo.RupeeSymbol, "");
        }

        /// <summary>
        /// A deep copy through JSON, of the object's own type.
        /// </summary>
        public T Clone<T>(T input)
        {
            if (input == null)
                return default;
            return (T)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(input), input.GetType());
        }

        /// <summary>
        /// Equal when both serialize to the same JSON.
        /// </summary>
        public bool AreEqual(object obj, object another)
        {
            return JsonConvert.SerializeObject(obj) == JsonConvert.SerializeObject(another);
        }

        public TDATA Map<TDATA>(object oldObject) where TDATA : new()
        {
            if (oldObject == null)
                return default;
            return (TDATA)typeof(ObjectMapper).GetMethod(nameof(ObjectMapper.Map))
                .MakeGenericMethod(oldObject.GetType(), typeof(TDATA))
                .Invoke(new ObjectMapper(), new[] { oldObject });
        }

        public TDestination Map<TSource, TDestination>(TSource source) where TDestination : new()
        {
            return new ObjectMapper().Map<TSource, TDestination>(source);
        }

        public void SetAttributeValue(XmlDocument xdDoc, XmlNode xnParent, string nodeName, string attributeValue)
        {
            SetAttributeValue(xdDoc, xnParent, nodeName, attributeValue, VISIBILITY);
        }

        /// <summary>
        /// Sets the attribute of the element nodeName under xnParent, adding the element when it
        /// is missing.
        /// </summary>
        public void SetAttributeValue(XmlDocument xdDoc, XmlNode xnParent, string nodeName, string attributeValue, string attributeName)
        {
            var element = xnParent.SelectSingleNode(nodeName) as XmlElement;
            if (element == null)
            {
                element = xdDoc.CreateElement(nodeName);
                xnParent.AppendChild(element);
            }
            element.SetAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// The settings file of a store type, e.g. "MedicalStore_setting.xml".
        /// </summary>
        public string GetSettingFileName(string storeType)
        {
            return storeType?.Replace(" ", "") + "_setting.xml";
        }

        /// <summary>
        /// Records the company the settings document belongs to (CompanyEdit/PrimaryCompanyId).
        /// </summary>
        public void SetCompnaySetting(XmlDocument xdDoc, string compnayId)
        {
            var node = xdDoc.SelectSingleNode("//" + Constant.COMPANY_EDIT);
            if (node == null)
            {
                node = xdDoc.CreateElement(Constant.COMPANY_EDIT);
                xdDoc.DocumentElement.AppendChild(node);
            }
            SetAttributeValue(xdDoc, node, Constant.PRIMARY_COMPANY_ID, compnayId, VALUE);
        }

        public void SetCompnaySetting(XmlDocument xdDoc, int compnayId)
        {
            SetCompnaySetting(xdDoc, compnayId.ToString());
        }

        public void SetClientId(Guid clientId)
        {
            WriteApplicationSetting(Constant.CLIENT_INFO, Constant.CLIENT_ID, clientId.ToString());
        }

        /// <summary>
        /// The client id kept in common_setting.xml, Guid.Empty when there is none.
        /// </summary>
        public Guid GetClientId()
        {
            var value = ReadAttribute<string>(Constant.COMMON_SETTING, "//Application/" + Constant.CLIENT_INFO, Constant.CLIENT_ID);
            return Guid.TryParse(value, out var clientId) ? clientId : Guid.Empty;
        }

        /// <summary>
        /// The attribute attributeName of the element name under the node, or defaultValue when
        /// the node, element or attribute is missing.
        /// </summary>
        public string ReadeAttrAsStr(XmlNode node, string name, string attributeName = VALUE, string defaultValue = "")
        {
            var attribute = node?.SelectSingleNode(name)?.Attributes?[attributeName];
            return attribute != null ? attribute.Value : defaultValue;
        }

        public T ReadAttr<T>(XmlNode node, string name, string attributeName, T defaultValue = default)
        {
            var value = ReadeAttrAsStr(node, name, attributeName, null);
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Whether the element is shown: its visibility attribute, defaultValue when missing.
        /// </summary>
        public bool ReadeAttr(XmlNode xnMainNode, string name, bool defaultValue = true)
        {
            return ReadAttr(xnMainNode, name, VISIBILITY, defaultValue);
        }

        /// <summary>
        /// The company chosen last (common_setting.xml), else the one in CommonInfo.
        /// </summary>
        public string GetSelectedCompanyId()
        {
            return ReadAttribute<string>(Constant.COMMON_SETTING, "//Application/" + Constant.PRIMARY_COMPANY_ID, VALUE, CommonInfo.SelectedCompanyId);
        }

        public void SetSelectedCompanyId(int companyId)
        {
            SetSelectedCompanyId(companyId.ToString());
        }

        public void SetSelectedCompanyId(string companyId)
        {
            CommonInfo.SelectedCompanyId = companyId;
            WriteApplicationSetting(Constant.PRIMARY_COMPANY_ID, VALUE, companyId);
        }

        /// <summary>
        /// IGST applies when the party is in another state than the store.
        /// </summary>
        public bool IsIGSTVisible(string partyStateCode, string storeStateCode)
        {
            return !string.IsNullOrEmpty(partyStateCode) && partyStateCode != storeStateCode;
        }

        /// <summary>
        /// GETs the web API path with the parameter appended and reads the JSON answer as T.
        /// </summary>
        public async Task<T> CallWebAPI<T>(string path, string parameter)
        {
            using var client = new HttpClient();
            var json = await client.GetStringAsync(new FileConfig().BaseUrlAPI + path + parameter);
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// The program's own Temp folder under SystemFilePath, created on use: the prints clear it,
        /// so it must never be the system's temp folder.
        /// </summary>
        public string GetTempPath()
        {
            return Directory.CreateDirectory(Path.Combine(CommonInfo.SystemFilePath, "Temp")).FullName;
        }

        public string GetNodeName(TransactionSummaryType transactionType)
        {
            return transactionType + "Edit";
        }

        /// <summary>
        /// The element of a screen in the store's settings file: "SaleEdit" for the sale entry,
        /// "SaleTable" for its list; a screen with no transaction type is named by className.
        /// </summary>
        public string GetNodeName(TransactionType? transactionType, bool isTable = false, string className = "")
        {
            return (transactionType?.ToString() ?? className) + (isTable ? "Table" : "Edit");
        }

        /// <summary>
        /// The folder under Templates holding the print templates of a transaction type; also the
        /// settings element that keeps the chosen template.
        /// </summary>
        public string GetTemplateFolderName(TransactionType transactionType, bool isEWayBill = false)
        {
            if (isEWayBill)
                return "EWayBillTemplates";
            switch (transactionType)
            {
                case TransactionType.Purchase:
                case TransactionType.PurchaseReturn:
                case TransactionType.PurchaseOrder:
                    return "PurchaseTemplates";
                case TransactionType.DeliveryChallan:
                    return "DeliveryChallanTemplates";
                case TransactionType.Payment:
                    return "PaymentTemplates";
                default:
                    return "InvoiceTemplates";
            }
        }

        /// <summary>
        /// Writes a QR code of the data as a PNG in the temp folder and returns its path.
        /// </summary>
        public string GenerateQRCode(string data)
        {
            using var generator = new QRCodeGenerator();
            var png = new PngByteQRCode(generator.CreateQrCode(data ?? "", QRCodeGenerator.ECCLevel.Q)).GetGraphic(20);
            return WriteImage(png);
        }

        /// <summary>
        /// Writes the UPI payment QR code as a PNG in the temp folder and returns its path; null
        /// without a UPI id.
        /// </summary>
        public string GenerateQRCodeForUPIPayment(string upiIdOrMobileNumber, string amount, bool isAmountChangeble)
        {
            var base64 = UpiQRGenerator.GenerateUPIQRCodeBase64(upiIdOrMobileNumber, amount, isAmountChangeble);
            return base64 == null ? null : WriteImage(Convert.FromBase64String(base64));
        }

        private string WriteImage(byte[] png)
        {
            var path = Path.Combine(GetTempPath(), "QR_" + Guid.NewGuid() + ".png");
            File.WriteAllBytes(path, png);
            return path;
        }

        /// <summary>
        /// "12/2025" gives "12/25"; other text is returned as it is.
        /// </summary>
        public string ConvertYearToTwoDigit(string year)
        {
            var date = CommonFunc.ConvertMMYYYYtoDate(year);
            return date == default ? year : date.ToString("MM/yy", CultureInfo.InvariantCulture);
        }

        public string ReplaceInvalidCharForXml(string xml)
        {
            return SecurityElement.Escape(xml);
        }

        public string ReplaceInvalidCharForFileName(string fileName)
        {
            return fileName == null ? null : string.Join("_", fileName.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Opens the file with the program the system has for it (the browser for HTML).
        /// </summary>
        public void PrintHelpPage(string filePath)
        {
            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        }

        /// <summary>
        /// The years of the database files in the folder: "Database-2024-25.db" gives "2024-25".
        /// </summary>
        public List<string> CollectDbNames(string dir)
        {
            return Directory.GetFiles(dir, Constant.DATABASE_PREFIX + "*.db")
                .Select(x => GetYear(Path.GetFileNameWithoutExtension(x))).OrderBy(x => x).ToList();
        }

        public string GetYear(string databaseName)
        {
            return databaseName?.Replace(Constant.DATABASE_PREFIX, "");
        }

        public string ReadAttribute(string fileName = "common_setting.xml", string xpath = "", string attributeName = "value", string defaultValue = "false")
        {
            return ReadAttribute<string>(fileName, xpath, attributeName, defaultValue);
        }

        /// <summary>
        /// An attribute of the node at xpath in the settings file under SystemFilePath, or in the
        /// copy shipped with the program while there is none; defaultValue when missing.
        /// </summary>
        public T ReadAttribute<T>(string fileName = "common_setting.xml", string xpath = "", string attributeName = "value", T defaultValue = default(T))
        {
            string filePath = Path.Combine(CommonInfo.SystemFilePath, fileName);
            if (!File.Exists(filePath))
                filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (!File.Exists(filePath))
                return defaultValue;
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(filePath);
            var value = xmlDocument.SelectSingleNode(xpath)?.Attributes?[attributeName]?.Value;
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rounds every decimal property of the object.
        /// </summary>
        public void RoundAllDecimals(object obj, int decimals = 2)
        {
            foreach (var property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.PropertyType == typeof(decimal) && x.CanRead && x.CanWrite))
            {
                property.SetValue(obj, Math.Round((decimal)property.GetValue(obj), decimals));
            }
        }

        /// <summary>
        /// Sets an attribute of Document/Application/nodeName in common_setting.xml under
        /// SystemFilePath, creating what is missing.
        /// </summary>
        private void WriteApplicationSetting(string nodeName, string attributeName, string value)
        {
            string filePath = Path.Combine(CommonInfo.SystemFilePath, Constant.COMMON_SETTING);
            var xmlDocument = new XmlDocument();
            if (File.Exists(filePath))
                xmlDocument.Load(filePath);
            else
                xmlDocument.LoadXml("<Document></Document>");
            var application = xmlDocument.DocumentElement.SelectSingleNode(Constant.APPLICATION_SETTING);
            if (application == null)
            {
                application = xmlDocument.CreateElement(Constant.APPLICATION_SETTING);
                xmlDocument.DocumentElement.AppendChild(application);
            }
            SetAttributeValue(xmlDocument, application, nodeName, value, attributeName);
            xmlDocument.Save(filePath);
        }
    }
}
