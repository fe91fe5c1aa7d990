/*
 * Pairs a new party record with a list of images so both travel in one payload.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Party
{
    public class PartnerAndImageNewDTO
    {
        public PartyNewDTO Partner { get; set; }
        public List<ImageModel> Images { get; set; }
    }
}
