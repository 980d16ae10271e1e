/*
 * Approval states of a form; None is the default zero.
 */
namespace Renrenex.Shared;

public enum FormsApprovalStatus
{
    None = 0,
    Pending = 1,
    Approved = 2,
    Rejected = 3
}
