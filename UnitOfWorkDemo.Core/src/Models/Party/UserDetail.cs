/*
 * Holds a party's address data: trade name, address, pincode, state and city as plain strings.
 * EWayBillPostModel uses it for both the party and the ship-to details.
 */
namespace UnitOfWorkDemo.Core.Models.Party
{
    public class UserDetail
    {
        public string Address { get; set; }
        public string Pincode { get; set; }
        public string State { get; set; }
        public string TradeName { get; set; }
        public string City { get; set; }
    }
}
