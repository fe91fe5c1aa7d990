/*
 * Table access for clients, all inherited from TableProvider.
 */
using EntityLayer;

namespace DataLayer
{
    public class ClientProvider : TableProvider<ClientEntity>
    {
    }
}
