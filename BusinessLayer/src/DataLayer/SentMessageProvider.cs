/*
 * Table access for sent messages, all inherited from TableProvider.
 */
using EntityLayer;

namespace DataLayer
{
    public class SentMessageProvider : TableProvider<SentMessageEntity> { }
}
