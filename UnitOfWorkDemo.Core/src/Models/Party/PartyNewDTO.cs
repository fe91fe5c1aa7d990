using EntityLayer;

namespace UnitOfWorkDemo.Core.Models.Party
{
    /// <summary>
    /// Create payload of a party: the partner's fields, filled by name from PartnerEntity, and
    /// whether each company keeps its own parties.
    /// </summary>
    public class PartyNewDTO : PartnerEntity
    {
        public bool? isSeparatePartyForEveryCompany { get; set; }
    }
}
