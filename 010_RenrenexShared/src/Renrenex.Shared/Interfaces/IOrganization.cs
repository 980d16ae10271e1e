/*
 * Three empty interfaces; implementing types need supply no members.
 */
namespace Renrenex.Shared;

public interface IOrganization
{
}

public interface IAddress
{
}

public interface IAddressee
{
}
