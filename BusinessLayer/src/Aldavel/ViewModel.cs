/*
 * Declares an empty TransactionEntity class, nested inside ViewModel.Login, with no members.
 */
namespace Aldavel
{
    public class ViewModel
    {
        public class Login
        {
            public class TransactionEntity
            {
            }
        }
    }
}
