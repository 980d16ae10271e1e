/*
 * Two empty interfaces; implementing types need supply no members.
 */
namespace Renrenex.Shared;

public interface IQuestion
{
}

public interface IDraggable
{
}
