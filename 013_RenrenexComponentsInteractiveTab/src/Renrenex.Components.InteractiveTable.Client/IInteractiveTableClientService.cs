/*
 * Declares the data contract the table relies on: rows fetched a page at a time (with or without a
 * query), the distinct values of one column, a CSV export as bytes, and a reset of paging. It also
 * declares a contract for ordered column sorting that serializes to a string.
 */
using Renrenex.Shared;
using System.Threading.Tasks;

namespace Renrenex.Components.InteractiveTable.Client
{
    public interface IInteractiveTableClientService<T>
    {
        Task<string[]> PageDistictColumnValues(string property, InteractiveTableQuery query, int? page = null, int limit = 50, string? state = null);
        Task<T[]?> PageValues(int? page = null, int limit = 50, string? state = null);
        Task<T[]?> PageValues(InteractiveTableQuery query, int? page = null, int limit = 50, string? state = null);
        Task<byte[]?> DownloadCSV(InteractiveTableQuery query, string? state = null);
        void FlushPaged();
    }

    public interface ISortableColumns
    {
        bool? IsAscending(string columnName);
        string Serialize();
        void Add(string columnName, bool append = false, bool? assending = null);
    }
}
