using Microsoft.Extensions.Logging;

namespace Renrenex.Shared;

/// <summary>
/// Base of the client services that report their failures to a logger.
/// </summary>
public abstract class LoggingClientService
{
    protected LoggingClientService(ILogger logger) => Logger = logger;

    protected ILogger Logger { get; }
}
