/*
 * Gives UserEntity rows TableProvider's table operations, declaring no members of its own.
 */
using EntityLayer;

namespace DataLayer
{
    public class UserProvider : TableProvider<UserEntity>
    {
    }
}
