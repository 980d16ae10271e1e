/*
 * Print slip states, from created through printing to completed or canceled.
 */
namespace Renrenex.Shared;

public enum PrintSlipStatus
{
    Created = 0,
    Printing = 1,
    Completed = 2,
    Canceled = 3
}
