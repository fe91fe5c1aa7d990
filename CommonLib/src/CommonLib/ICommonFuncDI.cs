/*
 * Declares shared helper operations: date and currency formatting, object cloning and mapping,
 * reading and writing XML setting attributes, and tracking the selected company and client id. It
 * also covers asynchronous web API calls, QR code generation and clean-up of strings for XML and
 * file names. Only signatures are declared, so results and failure behaviour depend on the
 * implementing class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Threading.Tasks;

using QRCoder;
namespace CommonLib
{
    public interface ICommonFuncDI
    {
        DateTime GetDateTime1159PM(DateTime date);
        /// <summary>
        /// Default arguments are fixed at each call site when compiled, so a caller that omits
        /// defaultDecimalPlaces passes 2 whatever the implementation's own settings.
        /// </summary>
        string ConvertNumberToCurrency(decimal number, CurrencyType currencyType, int defaultDecimalPlaces = 2);
        T Clone<T>(T input);
        bool AreEqual(object obj, object another);
        /// <summary>
        /// The new() constraint requires a public parameterless constructor on the target type.
        /// This overload takes the source as object, while the two-type-argument overload keeps its
        /// static type.
        /// </summary>
        TDATA Map<TDATA>(object oldObject) where TDATA : new();
        TDestination Map<TSource, TDestination>(TSource source) where TDestination : new();
        void SetAttributeValue(XmlDocument xdDoc, XmlNode xnParent, string nodeName, string attributeValue);
        void SetAttributeValue(XmlDocument xdDoc, XmlNode xnParent, string nodeName, string attributeValue, string attributeName);
        string GetSettingFileName(string storeType);
        /// <summary>
        /// The company setters come in int and string overloads, so 5 binds to the int version and
        /// "5" to the string one. GetSelectedCompanyId returns a string either way.
        /// </summary>
        void SetCompnaySetting(System.Xml.XmlDocument xdDoc, string compnayId);
        void SetCompnaySetting(System.Xml.XmlDocument xdDoc, int compnayId);
        void SetClientId(Guid clientId);
        Guid GetClientId();
        /// <summary>
        /// attributeName defaults to "value", the same text as Constant.VALUE, and defaultValue
        /// defaults to the empty string.
        /// </summary>
        string ReadeAttrAsStr(XmlNode node, string name, string attributeName = "value", string defaultValue = "");
        T ReadAttr<T>(XmlNode node, string name, string attributeName, T defaultValue = default);
        string GetSelectedCompanyId();
        bool IsIGSTVisible(string partyStateCode, string storeStateCode);
        void SetSelectedCompanyId(int companyId);
        void SetSelectedCompanyId(string companyId);
        Task<T> CallWebAPI<T>(string path, string parameter);
        string GetTempPath();
        string GetNodeName(TransactionSummaryType transactionType);
        /// <summary>
        /// transactionType is nullable here, unlike in GetTemplateFolderName, so callers may pass
        /// null. isTable defaults to false and className to "".
        /// </summary>
        string GetNodeName(TransactionType? transactionType, bool isTable = false, string className = "");
        string GetTemplateFolderName(TransactionType transactionType, bool isEWayBill = false);
        string GenerateQRCode(string data);
        string GenerateQRCodeForUPIPayment(string upiIdOrMobileNumber, string amount, bool isAmountChangeble);
        string ConvertYearToTwoDigit(string year);
        string ReplaceInvalidCharForXml(string xml);
        string ReplaceInvalidCharForFileName(string fileName);
        /// <summary>
        /// This boolean reader defaults to true, while the string ReadAttribute below defaults to
        /// the text "false".
        /// </summary>
        bool ReadeAttr(XmlNode xnMainNode, string name, bool defaultValue = true);
        void PrintHelpPage(string filePath);
        List<string> CollectDbNames(string dir);
        string GetYear(string databaseName);
        /// <summary>
        /// fileName defaults to the same text as Constant.COMMON_SETTING, but as a repeated literal
        /// baked into each call site, so changing one does not change the other.
        /// </summary>
        string ReadAttribute(string fileName = "common_setting.xml", string xpath = "", string attributeName = "value", string defaultValue = "false");
        T ReadAttribute<T>(string fileName = "common_setting.xml", string xpath = "", string attributeName = "value", T defaultValue = default(T));
        string ConvertNumberToIndianStandardWithoutRupeeSymbol(decimal number, int defaultDecimalPlaces = 2);

        void RoundAllDecimals(Object obj, int decimals = 2);
    }
}
