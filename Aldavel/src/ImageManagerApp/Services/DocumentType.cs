/*
 * Tells documents tied to a party apart from those tied to a transaction.
 */
namespace ImageManagerApp.Services;

public enum DocumentType
{
    Party,

    Transaction
}
