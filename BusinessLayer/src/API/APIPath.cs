/*
 * Builds full request URLs: a path template from app settings is appended to the configured base
 * URL, and each {token} placeholder is replaced with a URL-escaped argument. The templates come
 * from one ConfigReadTransaction created in the constructor, and that class reads all its keys on
 * creation, so constructing APIPath throws if any of them is absent.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using CommonLib;

namespace BusinessLayer.API
{
    public class APIPath : IAPIPath
    {
        private IFileConfig _fileConfig;
        private readonly ConfigReadTransaction _config;

        public APIPath(IFileConfig fileConfig)
        {
            _fileConfig = fileConfig;
            _config = new();
        }

        /// <summary>
        /// For example, productName "A&amp;B", startIndex 0 and numberOfRecords 20 fill the tokens
        /// with "A%26B", "0" and "20"; a null productName becomes an empty value.
        /// </summary>
        public string GetAPIPathForProducts(string? productName, int startIndex, int numberOfRecords)
        {
            return (_fileConfig.BaseUrlAPI + _config.ListProductsWithRemainingQuantityForBatchNumber)
                    .Replace("{startIndex}", Uri.EscapeDataString(startIndex.ToString()))
                    .Replace("{numberOfRecords}", Uri.EscapeDataString(numberOfRecords.ToString()))
                    .Replace("{productName}", Uri.EscapeDataString(productName ?? string.Empty));
        }
        /// <summary>
        /// Values are escaped before they are inserted, so search text holding a literal
        /// "{startIndex}" becomes "%7BstartIndex%7D" and a later Replace does not touch it. The
        /// company id is appended after every Replace with a leading '&amp;', so it extends the
        /// template's query string rather than starting one.
        /// </summary>
        public string GetAPIPathForProductSearchWithCategory(int startIndex, int numberOfRecords, string? categoryId, string? subCategoryId, string? searchText, string companyId)
        {
            return (_fileConfig.BaseUrlAPI + _config.ListProductsWithRemainingQuantity)
                .Replace("{categoryId}", Uri.EscapeDataString(categoryId ?? ""))
                .Replace("{subCategoryId}", Uri.EscapeDataString(subCategoryId ?? ""))
                .Replace("{searchText}", Uri.EscapeDataString(searchText ?? "")).Replace("{startIndex}", Uri.EscapeDataString(startIndex.ToString()))
                .Replace("{numberOfRecords}", Uri.EscapeDataString(numberOfRecords.ToString()))
                + "&companyId=" + Uri.EscapeDataString(companyId.ToString());
        }
    }
}
