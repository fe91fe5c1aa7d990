/*
 * Lists product codes through ProductCodeProvider, either unfiltered by company or scoped to the
 * selected company, depending on whether every company keeps separate customers. Each query method
 * builds a predicate and passes it to the provider, with optional paging and sorting. In the
 * company-scoped branch, a fresh CommonFuncDI supplies the selected company id. Rows whose
 * CompanyId is null or empty are shared and match every company.
 */
using DataLayer;
using PagingControlProject;
using System.Reflection;
using CommonLib;
using BusinessLayer.Interface;
using EntityLayer.TableEntity;


namespace BusinessLayer
{
    public class ManageProductCodes: IManageProductCodes
    {
      
        /// <summary>
        /// Injected dependencies, kept for the lifetime of the instance.
        /// </summary>
        private IFileConfig _fileConfig;
        private IManageTransactions _manageTransactions;
        public ManageProductCodes(IFileConfig fileConfig, IManageTransactions manageTransactions) {

            _fileConfig = fileConfig;

            _manageTransactions = manageTransactions;
        }
        public List<ProductCodeEntity>? ListProductCodes(string? searchText)
        {
            // When companies share customers, no company condition is added and codes from every
            // company are returned.
            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {
                // A null searchText returns all codes; an empty string also matches every code,
                // because Contains("") is always true.
                if (searchText == null)
                    return ProductCodeProvider.List(p => true);
                else
                {
                    // Both the search text and each Code are lowercased, so the match ignores
                    // case: "AB" becomes "ab" and matches a code such as "xAbc".
                    searchText
                        = searchText.ToLower();

                    return ProductCodeProvider.List(p => p.Code.ToLower().Contains(searchText));
                }
            }
            else
            
            {

                ICommonFuncDI companyStore = new CommonFuncDI();

                // The id is converted to a string because CompanyId on the entity is compared as a
                // string.
                string companyId = Convert.ToString(companyStore.GetSelectedCompanyId());

                if (searchText == null)
                    return ProductCodeProvider.List(p => true && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
                else
                {
                    searchText
                        = searchText.ToLower();

                    return ProductCodeProvider.List(p => p.Code.ToLower().Contains(searchText) && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
                }
            }
                
        }


        /// <summary>
        /// Returns every code for the product, using the same company scoping as ListProductCodes.
        /// </summary>
        public List<ProductCodeEntity>? GetProductCodeByProductId(string productId)
        {
            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {

                return ProductCodeProvider.List(p => p.ProductId == productId);
            }
            else
            {
                ICommonFuncDI companyStore = new CommonFuncDI();

                string companyId = Convert.ToString(companyStore.GetSelectedCompanyId());
                return ProductCodeProvider.List(p => p.ProductId == productId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
            }
        }
        /// <summary>
        /// The paged overload takes startIndex and numberOfRecords, and passes sortData through to
        /// the provider unchanged.
        /// </summary>
        public List<ProductCodeEntity>? GetProductCodeByProductId(string productId, int startIndex, int numberOfRecords, object sortData)
        {
            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {

                return ProductCodeProvider.List(p => p.ProductId == productId, startIndex, numberOfRecords, sortData);
            }
            else
            {
                ICommonFuncDI companyStore = new CommonFuncDI();

                string companyId = Convert.ToString(companyStore.GetSelectedCompanyId());
                return ProductCodeProvider.List(p => p.ProductId == productId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)), startIndex, numberOfRecords, sortData);
            }
        }

        /// <summary>
        /// The product and company filter is built here, and GetUnSoldProductCode applies the
        /// unsold condition on top of it.
        /// </summary>
        public List<ProductCodeEntity>? GetUnsoldProductCodeByProductId(string productId)
        {
            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {

                return ProductCodeProvider.GetUnSoldProductCode(p => p.ProductId == productId);
            }
            else
            {
                ICommonFuncDI companyStore = new CommonFuncDI();

                string companyId = Convert.ToString(companyStore.GetSelectedCompanyId());
                return ProductCodeProvider.GetUnSoldProductCode(p => p.ProductId == productId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
            }
        }

        /// <summary>
        /// This mirrors the unsold query, but calls GetSoldProductCode to get the sold rows.
        /// </summary>
        public List<ProductCodeEntity>? GetSoldProductCodeByProductId(string productId)
        {
            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {

                return ProductCodeProvider.GetSoldProductCode(p => p.ProductId == productId);
            }
            else
            {
                ICommonFuncDI companyStore = new CommonFuncDI();

                string companyId = Convert.ToString(companyStore.GetSelectedCompanyId());
                return ProductCodeProvider.GetSoldProductCode(p => p.ProductId == productId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
            }
        }
        /// <summary>
        /// A strongly typed SortData overload whose body matches the object-typed overload above.
        /// </summary>
        public List<ProductCodeEntity>? GetProductCodeByProductId(string productId, int startIndex, int numberOfRecords, SortData? sortData)
        {
            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {

                return ProductCodeProvider.List(p => p.ProductId == productId, startIndex, numberOfRecords, sortData);
            }
            else
            {
                ICommonFuncDI companyStore = new CommonFuncDI();

                string companyId = Convert.ToString(companyStore.GetSelectedCompanyId());
                return ProductCodeProvider.List(p => p.ProductId == productId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)), startIndex, numberOfRecords, sortData);
            }
        }

        /// <summary>
        /// A log4net logger named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog log =
               log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

     }
}
