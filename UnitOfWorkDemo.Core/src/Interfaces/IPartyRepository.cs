/*
 * Extends the generic PartnerEntity repository with an unpaged filtered GetAll, lookups by id or
 * search text, and saving a partner together with a list of ImageModel documents, with success
 * reported as a bool.
 */
using EntityLayer;
using PagingControlProject;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface IPartyRepository : IGenericRepository<PartnerEntity>
    {
        Task<IEnumerable<PartnerEntity>> GetAll(Expression<Func<PartnerEntity, bool>> condition);
        Task<IEnumerable<PartnerEntity>> GetParty(string id);
        Task<IEnumerable<PartnerEntity>> ListPartners(string searchText);
        Task<bool> AddPartnerWithDocuments(PartnerEntity partner,List<ImageModel> images);
        Task<bool> ModifyPartnerWithDocuments(PartnerEntity partner, List<ImageModel> images);

        /// <summary>
        /// A one-argument GetById call binds to the generic GetById&lt;M&gt;, not to this
        /// company-scoped overload.
        /// </summary>
        Task<PartnerEntity> GetById(string id, string companyId);
    }
}
