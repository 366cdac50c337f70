/*
 * Pooled scroll list of mailbox posts, each shown by a UIMailItem.
 */
using BPProtocol;

public class UIMailList : PooledScrollRect<UIMailData, UIMailItem>
{
}
