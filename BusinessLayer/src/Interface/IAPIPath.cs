/*
 * Declares builders that return API path strings for product lists and filtered product searches,
 * both paged by start index and record count.
 */
namespace BusinessLayer.Interface
{
    public interface IAPIPath
    {
        string GetAPIPathForProducts(string productName, int startIndex, int numberOfRecords);
        string GetAPIPathForProductSearchWithCategory(int startIndex, int numberOfRecords, string categoryId, string subCategoryId, string searchText, string companyId);
    }
}
