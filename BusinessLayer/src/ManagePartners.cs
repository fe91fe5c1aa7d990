/*
 * Reads and writes party rows through PartnerProvider. Every query joins the caller's filter to a
 * visibility filter through List or Page. That filter is built on each call from the shared
 * CommonInfo settings: the selected company when parties are kept per company, and the selected
 * client. Page also adds a lowercase name search and a people-type test taken from a SortData.
 * Saves first look for a visible party with the same name and stop with false when one exists.
 * They then stamp or fill in the row, write it, and only after that store or replace the party's
 * documents through ManagePartyDocument. Deletes go straight to PartnerProvider without the
 * visibility filter.
 */
using System.Linq.Expressions;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using EntityLayer;
using PagingControlProject;

namespace BusinessLayer
{
    /// <summary>
    /// Parties in the local database. With IsSeparatePartyForEveryCompany each company sees its own
    /// parties and the shared ones (empty CompanyId); without it, every party. With a client selected
    /// (CommonInfo.ClientId), only its parties and those of no client. Search matches the
    /// name, ignoring case. A party's name is unique among the parties the company sees, so a save
    /// that would repeat one gives false.
    /// </summary>
    public class ManagePartners : IManagePartners
    {
        /// <summary>
        /// The matching parties the selected company sees.
        /// </summary>
        private static Expression<Func<PartnerEntity, bool>> Visible(Expression<Func<PartnerEntity, bool>> where)
        {
            // A null companyId lifts the company restriction, so with separate parties switched
            // off every company's rows pass.
            string companyId = Common.CommonInfo.IsSeparatePartyForEveryCompany ? Convert.ToString(new CommonFuncDI().GetSelectedCompanyId()) : null;
            // Guid.Empty counts as no client selected, which lifts the client restriction.
            Guid? clientId = Common.CommonInfo.ClientId == Guid.Empty ? null : Common.CommonInfo.ClientId;
            // Rows with a null or empty CompanyId or ClientId pass under any selection, so shared
            // parties stay visible to every company and client.
            Expression<Func<PartnerEntity, bool>> company = p => (companyId == null || p.CompanyId == companyId || p.CompanyId == null || p.CompanyId == "")
                && (clientId == null || p.ClientId == null || p.ClientId == Guid.Empty || p.ClientId == clientId);
            // Expression.Invoke applies the visibility lambda to the caller's own parameter, so
            // the combined body refers to a single parameter and forms one lambda.
            var party = where.Parameters[0];
            return Expression.Lambda<Func<PartnerEntity, bool>>(Expression.AndAlso(Expression.Invoke(company, party), where.Body), party);
        }

        /// <summary>
        /// Internal so other classes of the layer can query parties under the same visibility
        /// rules.
        /// </summary>
        internal static List<PartnerEntity> List(Expression<Func<PartnerEntity, bool>> where) => PartnerProvider.List(Visible(where));

        /// <summary>
        /// One page of the parties whose name holds the search text (else the SortData's), of the
        /// SortData's people type: clients include parties without one, All or none takes every type.
        /// </summary>
        private static List<PartnerEntity> Page(Expression<Func<PartnerEntity, bool>> where, string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            var sort = sortData as SortData;
            // An empty searchText is not null, so it wins over the SortData's text. With null and
            // a SortData text "Ab", the search is "ab". With no text at all it is "", which every
            // name contains.
            string text = (searchText ?? sort?.SearchText ?? "").ToLower();
            // PeopleType.All, a null type or a sortData that is not a SortData all become null,
            // which turns the type test off.
            PeopleType? peopleType = sort?.PeopleType == PeopleType.All ? null : sort?.PeopleType;
            // Only a Client search also takes parties whose PeopleType is null; a search for any
            // other type does not.
            bool clients = peopleType == PeopleType.Client;
            Expression<Func<PartnerEntity, bool>> search = p => p.Name.ToLower().Contains(text) && (peopleType == null || p.PeopleType == peopleType || (clients && p.PeopleType == null));
            var party = where.Parameters[0];
            // The caller's condition comes first, then the search, and Visible wraps both, so all
            // three must hold.
            var both = Expression.Lambda<Func<PartnerEntity, bool>>(Expression.AndAlso(where.Body, Expression.Invoke(search, party)), party);
            return PartnerProvider.List(Visible(both), startingIndex, numberOfRecords, sortData);
        }

        public List<PartnerEntity> ListPartnersWithSelDateOfBirth(DateTime dateTime)
        {
            // Compares month and day only, so the birth year never matters. A party born on month
            // 3, day 5 of any year matches any date on month 3, day 5.
            return List(p => p.DateOfBirth != null && p.DateOfBirth.Value.Month == dateTime.Month && p.DateOfBirth.Value.Day == dateTime.Day);
        }

        public List<PartnerEntity> ListPartnersWithSelAnniversary(DateTime dateTime)
        {
            return List(p => p.AnniversaryDate != null && p.AnniversaryDate.Value.Month == dateTime.Month && p.AnniversaryDate.Value.Day == dateTime.Day);
        }

        public PartnerEntity IsDuplicateGSTNumber(string gstNumber, string id)
        {
            // Leaves out the party with the given id, so a party being edited does not match its
            // own GST number. Gives null when no other visible party has it.
            return List(p => p.GSTNumber == gstNumber && p.Id != id).FirstOrDefault();
        }

        /// <summary>
        /// Loads every visible party and counts them in memory.
        /// </summary>
        public int ListPartnersCount() => List(p => true).Count;

        public List<PartnerEntity> ListPartners(string searchText)
        {
            // Case-insensitive substring match; null gives every visible party.
            string text = (searchText ?? "").ToLower();
            return List(p => p.Name.ToLower().Contains(text));
        }

        public Task<List<PartnerEntity>> ListPartners(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            // Runs synchronously and hands back a completed task, while ListPartnersAsync runs the
            // same query on the thread pool.
            return Task.FromResult(Page(p => true, searchText, startingIndex, numberOfRecords, sortData));
        }

        public Task<List<PartnerEntity>> ListPartnersAsync(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            return Task.Run(() => Page(p => true, searchText, startingIndex, numberOfRecords, sortData));
        }

        public List<PartnerEntity> GetCustomer(string id) => GetParty(id);

        public List<PartnerEntity> GetParty(string id) => List(p => p.Id == id);

        public Task<List<PartnerEntity>> GetPartyByIdAsync(string id) => Task.Run(() => GetParty(id));

        /// <summary>
        /// Exact name match, ignoring case and surrounding spaces of the given name.
        /// </summary>
        public List<PartnerEntity> GetPartyByName(string partyName) => IsPartyAlreadyExistByName(partyName);

        public Task<List<PartnerEntity>> GetPartyByNameAsync(string partyName) => Task.Run(() => GetPartyByName(partyName));

        public List<PartnerEntity> ListCustomers() => List(p => p.Customer);

        public List<PartnerEntity> ListCustomers(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            return Page(p => p.Customer, searchText, startingIndex, numberOfRecords, sortData);
        }

        public List<PartnerEntity> ListDealers() => List(p => p.Supplier);

        public List<PartnerEntity> ListDealers(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            return Page(p => p.Supplier, searchText, startingIndex, numberOfRecords, sortData);
        }

        /// <summary>
        /// A new party without an Id gets one.
        /// </summary>
        public bool NewPartner(PartnerEntity partner)
        {
            // The name check comes before any change to the party, so a refused party is left as
            // given.
            if (IsPartyAlreadyExistByName(partner.Name).Count > 0)
                return false;
            API.ManagePartnersAPI.UpdateCommonProperties(partner);
            // An Id of "0" counts as unset, like an empty one.
            if (string.IsNullOrEmpty(partner.Id) || partner.Id == "0")
                partner.Id = Guid.NewGuid().ToString();
            return PartnerProvider.Add(partner);
        }

        /// <summary>
        /// Saves the party, then the documents picked for it.
        /// </summary>
        public bool NewPartner(PartnerEntity partner, List<ImageModel> images)
        {
            // Documents are saved only after the party row has been written; a false from the row
            // save stores none.
            if (!NewPartner(partner))
                return false;
            SaveImages(partner, images);
            return true;
        }

        public bool DeletePartner(PartnerEntity partner) => PartnerProvider.Remove(partner);

        public bool DeleteAllPartner() => PartnerProvider.RemoveAll();

        public bool ModifyPartner(PartnerEntity partner)
        {
            // Matches with the same Id are ignored, so keeping a party's current name passes.
            // Another visible party with that name in any case fails.
            if (IsPartyAlreadyExistByName(partner.Name).Any(p => p.Id != partner.Id))
                return false;
            partner.IsUpdated = true;
            partner.LastUpdatedTime = DateTime.Now;
            // With no logged-in user the machine name is recorded as the updater.
            partner.LastUpdatedBy = Common.CommonInfo.LoggedInUserId ?? Common.CommonInfo.MachineName;
            return PartnerProvider.Modify(partner);
        }

        /// <summary>
        /// Saves the party; its documents become the given ones.
        /// </summary>
        public bool ModifyPartner(PartnerEntity partner, List<ImageModel> images)
        {
            if (!ModifyPartner(partner))
                return false;
            // Blocks on each document call, removing every stored document of the party before the
            // given ones are added. A null list therefore leaves the party with no documents.
            foreach (var stored in ManagePartyDocument.GetImagesAsync(partner.Id).Result)
                ManagePartyDocument.DeleteImageAsync(stored).Wait();
            SaveImages(partner, images);
            return true;
        }

        public List<PartnerEntity> IsDealerAlreadyExistByName(string partnerId, string name)
        {
            // Narrows the name matches to suppliers other than partnerId, so the party being
            // edited is not reported as its own duplicate.
            return IsPartyAlreadyExistByName(name).Where(p => p.Supplier && p.Id != partnerId).ToList();
        }

        public List<PartnerEntity> IsCustomerAlreadyExistByName(string partnerId, string name)
        {
            return IsPartyAlreadyExistByName(name).Where(p => p.Customer && p.Id != partnerId).ToList();
        }

        public List<PartnerEntity> IsPartyAlreadyExistByName(string name)
        {
            // Only the given name is trimmed; stored names are lowered but compared untrimmed.
            string text = (name ?? "").Trim().ToLower();
            return List(p => p.Name.ToLower() == text);
        }

        private static void SaveImages(PartnerEntity partner, List<ImageModel> images)
        {
            // A null list adds nothing. Each document is stored under the party's Id and
            // CompanyId, one after another.
            foreach (var image in images ?? new List<ImageModel>())
                ManagePartyDocument.AddImageFromBytesAsync(image.Data, image.FileName, partner.Id, partner.CompanyId).Wait();
        }
    }
}
