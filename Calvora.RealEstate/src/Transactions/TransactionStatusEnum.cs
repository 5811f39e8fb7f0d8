/*
 * Transaction states stored as integers 0 through 7, with ALL set apart at 100.
 */
namespace Calvora.RealEstate.Transactions
{
    public enum TransactionStatusEnum
    {
        Open = 0
        , Closed = 1
        , FirmWritten = 2
        , PartiallyClosed = 3
        , FallenThroughBecauseOfCondition = 4
        , FallenThrough = 5
        , Archived = 6
        , Deleted = 7
        , ALL = 100
    }
}
