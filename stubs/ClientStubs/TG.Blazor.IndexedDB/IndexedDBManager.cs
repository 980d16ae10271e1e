// Stand-in for the TG.Blazor.IndexedDB package (not served here): keeps records in the browser's IndexedDB through
// wwwroot/TG.Blazor.IndexedDB/IndexedDB.js (database "hub", one store per name, created on first use, keyed by the record's "id").
// Only the members the hub calls.
using Microsoft.JSInterop;

namespace TG.Blazor.IndexedDB;

public class StoreRecord<T>
{
    public string Storename { get; set; }

    public T Data { get; set; }
}

public class IndexedDBManager
{
    private readonly Lazy<Task<IJSObjectReference>> m_Module;

    public IndexedDBManager(IJSRuntime jsRuntime)
    {
        m_Module = new(() => jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/ClientStubs/TG.Blazor.IndexedDB/IndexedDB.js").AsTask());
    }

    public async Task<List<T>> GetRecords<T>(string storeName) => await (await m_Module.Value).InvokeAsync<List<T>>("getRecords", storeName);

    public async Task<T> GetRecordById<TKey, T>(string storeName, TKey id) => await (await m_Module.Value).InvokeAsync<T>("getRecordById", storeName, id);

    public async Task AddRecord<T>(StoreRecord<T> recordToAdd) => await (await m_Module.Value).InvokeVoidAsync("addRecord", recordToAdd.Storename, recordToAdd.Data);

    public async Task DeleteRecord<TKey>(string storeName, TKey id) => await (await m_Module.Value).InvokeVoidAsync("deleteRecord", storeName, id);
}
