/*
 * Supplies partner lists to a view model by delegating to the injected partner-management service.
 * The async RefreshList fetches one search-filtered page, and FilterItems returns a list filtered
 * by the parameter's text. Failures in the async path are logged and absorbed rather than
 * rethrown.
 */
using BusinessLayer.Interface;
using EntityLayer;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using TelveVex.Tables.Interfaces;

namespace TelveVex.Tables
{
    public class PartnersViewModelHelper: IPartnersViewModelHelper
    {
        IManagePartners _managePartners;
        public PartnersViewModelHelper(IServiceProvider serviceProvider,IManagePartners managePartners)
        {
            _managePartners = managePartners;
        }

        public async Task<List<PartnerEntity>?> RefreshList(object? parameter, string searchText,int startingIndex, int numberOfRecords)
        {
            List<PartnerEntity>? List = null;
            try
            {
                // Set before the call, so if ListPartners throws, the catch returns this empty
                // list rather than null.
                List = new List<PartnerEntity>();
                log.Debug("Refresh Partner list");
                // Search text and paging window pass through unchanged, with null as the final
                // argument.
                List = await _managePartners.ListPartners(searchText,startingIndex, numberOfRecords, null);
                return List;
            }
            catch (Exception ex)
            {
                log.Error("PartnerViewModel-RefreshList", ex);
                return List;
            }
        }

        public List<PartnerEntity> FilterItems(object? parameter)
        {
            // A null parameter yields a null filter string, and any other object is filtered by
            // its ToString text.
            var parm = parameter?.ToString();
            return _managePartners.ListPartners(parm);
        }

        public List<PartnerEntity> RefreshList(object parameter, object searchText, object startingIndex, object numberOfRecords)
        {
            return new List<PartnerEntity>();
        }

        /// <summary>
        /// Static, so every instance shares this one logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
    }
}
