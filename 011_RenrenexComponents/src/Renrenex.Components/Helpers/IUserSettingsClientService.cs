/*
 * Declares typed reads and writes of settings addressed by a key plus an optional additional
 * string, with a force flag on reads.
 */
namespace Renrenex.Components
{
    public interface IUserSettingsClientService
    {
        Task<T> Get<T>(string key, string additional = "", bool force = false);

        void Set<T>(string key, T value, string additional = "");

        Task SetAsync<T>(string key, T value, string additional = "");
    }
}
