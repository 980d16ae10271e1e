/*
 * Contract for types exposing GetPropertiesHashCode, which returns an int.
 */
namespace Renrenex.Shared;

public interface IObservable
{
    int GetPropertiesHashCode();
}
