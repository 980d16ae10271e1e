/*
 * Names an authorisation policy and lists its roles, as a positional record.
 */
namespace Renrenex.Shared;

public record AuthPolicy(string Name, string[] Roles);
