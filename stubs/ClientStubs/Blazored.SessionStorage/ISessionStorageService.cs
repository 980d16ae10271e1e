// Stand-in for the Blazored.SessionStorage package (not served here): the hub only takes the service in
// (RedirectoToLoginClientService) and calls none of its members, so it has none.
namespace Blazored.SessionStorage;

public interface ISessionStorageService
{
}

public class SessionStorageService : ISessionStorageService
{
}
