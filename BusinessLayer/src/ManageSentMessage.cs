/*
 * Reads and writes sent-message records through SentMessageProvider. Each list and lookup method
 * calls CommonBusniess.IsEveryCompanyHasSeparateCustomers on every call. When it returns false,
 * messages of all companies are visible; when it returns true, only the selected company's
 * messages and shared ones with an empty CompanyId are. NewMessage stamps the selected company and
 * audit fields before adding. IsMessageAlreadySent reports whether a party already received a
 * given message type within a calendar year.
 */
using BusinessLayer.Interface;
using CommonLib;
using Common;
using DataLayer;
using EntityLayer;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BusinessLayer
{
    public class ManageSentMessage
    {
        IFileConfig _fileConfig;
        public ManageSentMessage(IFileConfig fileConfig) 
        {
            this._fileConfig= fileConfig;
        }
        /// <summary>
        /// With separate customer lists, the result is the selected company's messages plus shared
        /// ones; otherwise it is every message.
        /// </summary>
        public static List<SentMessageEntity> ListSentMessage(int CategoryId=0)
        {
            bool everyCompanyHasSeparateCustomerList = CommonBusniess.IsEveryCompanyHasSeparateCustomers();
            if (!everyCompanyHasSeparateCustomerList)
            {
                return SentMessageProvider.List(p => true);
            }
            else
            {
                CommonFuncDI CommFunc = new CommonFuncDI();
                string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
                return SentMessageProvider.List(p => true && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
            }
        }
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        	                                  
        /// <summary>
        /// Only the year of SentDate is compared, so a matching message sent on any day of that
        /// year gives true, and one dated in the previous year gives false.
        /// </summary>
        public static bool IsMessageAlreadySent(string partyId,int year,MessageType messageType) 
        {
            bool everyCompanyHasSeparateCustomerList = CommonBusniess.IsEveryCompanyHasSeparateCustomers();
            if (!everyCompanyHasSeparateCustomerList)
            {
                // The whole matching list is fetched and then tested with Count != 0.
                return SentMessageProvider.List(p => p.ReceipientPartyId == partyId && p.MessageType == messageType && p.SentDate.Year == year).Count!=0;
            }
            else
            {
                CommonFuncDI CommFunc = new CommonFuncDI();
                string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
                return SentMessageProvider.List(p => p.ReceipientPartyId == partyId && p.MessageType == messageType && p.SentDate.Year == year && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))).Count != 0;
            }
        }

        public static List<SentMessageEntity> ListSentMessage(string searchText)
        {
            bool everyCompanyHasSeparateCustomerList = CommonBusniess.IsEveryCompanyHasSeparateCustomers();          
            if (!everyCompanyHasSeparateCustomerList) 
            {
                // A null searchText returns the unfiltered list instead of throwing, and an empty
                // one matches every message through Contains("").
                if (searchText == null)
                    return SentMessageProvider.List(p => true);
                searchText = searchText.ToLower();
                return SentMessageProvider.List(p => p.Message.ToLower().Contains(searchText));
            }
            else 
            {
                CommonFuncDI CommFunc = new CommonFuncDI();
                string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
                if (searchText == null)
                    return SentMessageProvider.List(p => true && (p.CompanyId==companyId || string.IsNullOrEmpty(p.CompanyId)));
                searchText = searchText.ToLower();
                return SentMessageProvider.List(p => p.Message.ToLower().Contains(searchText) && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
            }
        }
        public static bool NewMessage(SentMessageEntity message)
        {
            // The company id is read once here and passed in, rather than being read inside the
            // stamping method.
            string companyId = Convert.ToString(new CommonFuncDI().GetSelectedCompanyId());
            UpdateCommonProperties(message, companyId);
            return SentMessageProvider.Add(message);
        }
        /// <summary>
        /// Stamps the message the same way the category managers do. Only an Id of "0", null or
        /// empty gets a new Guid.
        /// </summary>
        private static void UpdateCommonProperties(SentMessageEntity product, string companyId)
        {
            product.CompanyId = companyId;
            product.IsUpdated = true;
            product.LastUpdatedTime = DateTime.Now;
            product.LastUpdatedBy = Common.CommonInfo.LoggedInUserId == null ? Common.CommonInfo.MachineName : Common.CommonInfo.LoggedInUserId;

            if (product.Id == "0" || string.IsNullOrEmpty(product.Id))
                product.Guid = System.Guid.NewGuid();
        }
        /// <summary>
        /// Removes the message as given, with no company check.
        /// </summary>
        public static bool DeleteProduct(SentMessageEntity product)
        {
            return SentMessageProvider.Remove(product);
        }

        /// <summary>
        /// Saves the message as given, without refreshing CompanyId, IsUpdated or the update time.
        /// </summary>
        public static bool ModifyProduct(SentMessageEntity product)
        {
            return SentMessageProvider.Modify(product);
        }




        public static List<SentMessageEntity> ListSentMessage(int startingIndex, int numberOfRecords, object sortData)
        {
            string searchText = string.Empty;
            // searchText stays empty when sortData or its SearchText is null. An empty searchText
            // short-circuits the Message test and keeps every row.
            if (sortData !=null && ((PagingControlProject.SortData)sortData).SearchText != null)
              searchText = ((PagingControlProject.SortData)sortData).SearchText.ToLower();
            // Rows are filtered by searchText and, when each company keeps a separate customer
            // list, by company.
            bool everyCompanyHasSeparateCustomerList = CommonBusniess.IsEveryCompanyHasSeparateCustomers();
            if (!everyCompanyHasSeparateCustomerList)
                return SentMessageProvider.List(b => string.IsNullOrEmpty(searchText) || b.Message.ToLower().Contains(searchText), startingIndex, numberOfRecords, sortData);
            string companyId = Convert.ToString(new CommonFuncDI().GetSelectedCompanyId());
            return SentMessageProvider.List(b => (string.IsNullOrEmpty(searchText) || b.Message.ToLower().Contains(searchText)) && (b.CompanyId == companyId || string.IsNullOrEmpty(b.CompanyId)), startingIndex, numberOfRecords, sortData);
        }
        /// <summary>
        /// A group holding one product with RemainingQuantity 4.5 gives 4.5. A group of two
        /// products, or one product whose RemainingQuantity is null, gives null.
        /// </summary>
        private static decimal? GetRemainingQuantity(IGrouping<string, ProductListEntity> x)
        {
            if (IsSingleProduct(x))
                return IsOldProduct(x) ? null : x.FirstOrDefault()?.RemainingQuantity;
            else
            {
                return null;
            }
        }
        private static bool IsOldProduct(IGrouping<string, ProductListEntity> x)
        {
            // Called only after IsSingleProduct has confirmed one element, so FirstOrDefault
            // returns that element here.
            return x.FirstOrDefault().RemainingQuantity == null;
        }
        private static bool IsSingleProduct(IGrouping<string, ProductListEntity> x)
        {
            // Copies the group into an array to count its elements.
            return x.ToArray().Count() == 1;
        }
    }
}
