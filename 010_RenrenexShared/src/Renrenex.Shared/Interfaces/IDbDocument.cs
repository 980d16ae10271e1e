/*
 * Contract for records that expose a settable integer Id.
 */
namespace Renrenex.Shared;

public interface IDbDocument
{
    int Id { get; set; }
}
