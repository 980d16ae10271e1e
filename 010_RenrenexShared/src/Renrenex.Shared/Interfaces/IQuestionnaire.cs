/*
 * Two empty interfaces; IApprovalQuestionnaire extends IQuestionnaire and adds nothing.
 */
namespace Renrenex.Shared;

public interface IQuestionnaire
{
}

public interface IApprovalQuestionnaire : IQuestionnaire
{
}
