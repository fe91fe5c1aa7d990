namespace UnitOfWorkDemo.Core.Models.Party
{
    /// <summary>
    /// Update payload of a party; Id selects the party and the other fields replace its own.
    /// </summary>
    public class PartyUpdateDTO : PartyNewDTO
    {
    }
}
