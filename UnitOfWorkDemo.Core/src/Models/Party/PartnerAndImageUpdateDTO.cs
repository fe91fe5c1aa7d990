/*
 * Pairs a party update record with a list of images so both travel in one payload.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Party
{
    public class PartnerAndImageUpdateDTO
    {
        public PartyUpdateDTO Partner { get; set; }
        public List<ImageModel> Images { get; set; }
    }
}
