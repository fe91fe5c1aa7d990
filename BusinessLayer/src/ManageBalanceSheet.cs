/*
 * Stamps balance-sheet rows with the selected company, update time and user, then saves them in
 * one batch through BalanceSheetProvider. Removal of a transaction goes through
 * TransactionProvider by the head's Id.
 */
using Common;
using DataLayer;
using EntityLayer;
using EntityLayer.TableEntity;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;


namespace BusinessLayer
{
    public class ManageBalanceSheet
    {
        static Expression<Func<TransactionHeadEntity, bool>> GetExpressionForCompany()
        {
            CommonLib.ICommonFuncDI _commonFunc = new CommonLib.CommonFuncDI();
            bool isEveryCompanyHasSeparateCustomers = _commonFunc.ReadAttribute<bool>("common_setting.xml", "//Application/IsEveryCompanyHasSeparateCustomers", "value", true);
            string companyId = _commonFunc.GetSelectedCompanyId().ToString();
            // With the setting false, every head matches. With it true, only heads of the selected
            // company or with an empty CompanyId match.
            return x => !isEveryCompanyHasSeparateCustomers || (isEveryCompanyHasSeparateCustomers && (x.CompanyId == companyId || String.IsNullOrEmpty(x.CompanyId)));
        }

    
        public static List<BalanceSheetEntity> ListBody(Expression<Func<BalanceSheetEntity, bool>> codition)
        {
            return DataLayer.BalanceSheetProvider.ListBody(codition);
        }

        public static bool AddOrModifyTransaction(List<BalanceSheetEntity> body, bool autoSync = false)
        {
            CommonLib.ICommonFuncDI _commonFunc = new CommonLib.CommonFuncDI();
            string companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            // Every row is stamped with the same company id before the whole list and that id go
            // to the provider in one call.
            body.ForEach(x => UpdateCommonPropertiesForBody(x, companyId, autoSync));
            return DataLayer.BalanceSheetProvider.AddOrModifyBalanceSheet(body, companyId);
        }

        private static void UpdateCommonPropertiesForBody(BalanceSheetEntity x, string companyId, bool autoSync = false)
        {
            x.CompanyId = companyId;
            // Rows saved with autoSync get IsUpdated false; all others get true.
            x.IsUpdated = autoSync ? false : true;
            x.LastUpdatedTime = DateTime.Now;
            x.LastUpdatedBy = CommonInfo.LoggedInUserId == null ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;
            // by default their will be no GUID,
            // GUID gets created only when new category is added (or user is added). not when category is updated. 
            if (x.Id == "0" || String.IsNullOrEmpty(x.Id))
            {
                // Rows with Id "0" or empty are treated as new. They get creation stamps and two
                // separate fresh GUIDs, one stored in Guid and one as the Id string. CreatedBy
                // uses Environment.MachineName, while LastUpdatedBy uses CommonInfo.MachineName.
                x.CreatedBy = Environment.MachineName;
                x.CreatedTime = DateTime.Now;
                x.Guid = Guid.NewGuid();
                x.Id = Guid.NewGuid().ToString();

            }
        }

        public static bool RemoveTransaction(TransactionHeadEntity head)
        {
            // The second argument is passed as null; the head is matched only by its Id.
            return DataLayer.TransactionProvider.RemoveTransaction(p => p.Id == head.Id, null);
        }

        
    }
}
