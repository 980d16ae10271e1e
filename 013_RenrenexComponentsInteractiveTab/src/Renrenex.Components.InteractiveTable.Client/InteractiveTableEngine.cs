using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Renrenex.Shared;
#nullable enable
namespace Renrenex.Components.InteractiveTable.Client
{
    /// <summary>
    /// The main handler for watching, setting, and managing filters for the interactive table
    /// </summary>
    /// <typeparam name="T">The Type of object we are sorting and filtering</typeparam>
    public class InteractiveTableEngine<T> : IDisposable
    {
        private IInteractiveTableClientService<T> m_FilterableService;
        private IUserSettingsClientService m_UserSettingsService;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filterableService">The database service used to filter</param>
        /// <param name="userSettingService">The user setting service used to save user settings</param>
        /// <param name="id">Id to create the table at, NULLABLE. if you dont give this, the filter saving feature will be disabled. but when you use an ID, we can have 
        /// multiple interactive tables on the same page each with their own filters that dont clash</param>
        public InteractiveTableEngine(IInteractiveTableClientService<T> filterableService, IUserSettingsClientService userSettingService, string? id = null)
        {
            m_FilterableService = filterableService;
            m_UserSettingsService = userSettingService;
            Id = id;
            Filter = new InteractiveTableWhere<T>(this);
        }
        /// <summary>
        /// The identifier of the interactive table
        /// </summary>
        public string? Id { get; }
        /// <summary>
        /// The default sorts of the table, non user overidden. Must have atleast 1 clause in it to be considered for sorting.
        /// </summary>
        public InteractiveTableSort DefaultSort { get; private set; } = new InteractiveTableSort();
        /// <summary>
        /// The sorting for the table used to watch, set, and manage the sorting
        /// </summary>
        public InteractiveTableSort Sort { get; private set; } = new InteractiveTableSort();
        /// <summary>
        /// The filtering used to watch, set, and manage the filtering
        /// </summary>
        public InteractiveTableWhere<T> Filter { get; private set; }
        /// <summary>
        /// Should changes to the filter create a save of the new filters (user settings)
        /// </summary>
        [JsonIgnore] public bool SaveFilterChanges { get; set; } = true;
        /// <summary>
        /// Should changes to the sorting create a save of the new sorts (user settings)
        /// </summary>
        [JsonIgnore] public bool SaveSortChanges { get; set; } = true;
        /// <summary>
        /// The properties that can be searched on
        /// </summary>
        public List<InteractiveColumn<T>> FilterableProperties { get; private set; } = new List<InteractiveColumn<T>>();
        /// <summary>
        /// used to track how big the browser says the interactive table is currently so when its time to render it later it knows what the item size should be so our paging can work. 
        /// It also removes the initial render flicker
        /// </summary>
        [JsonIgnore] public double TableHeight { get; set; }
        /// <summary>
        /// As above but this is the height of the table without the header in it.
        /// </summary>
        [JsonIgnore] public double BodyHeight { get; set; }
        /// <summary>
        /// The current state passed along with every query to the service, used to filter results or validate access
        /// </summary>
        [JsonIgnore] public string? State { get; set; }
        /// <summary>
        /// Raised when the paged results have been flushed
        /// </summary>
        public event EventHandler? PageFlushed;
        private void Filter_OnFilterChanged(object? sender, EventArgs e)
        {
            SaveTableSettings();
        }
        private void Sort_OnSortChanged(object? sender, EventArgs e)
        {
            if (Sort.Clauses.Length == 0)
            {
                foreach (var sortClause in DefaultSort.Clauses)
                {
                    Sort.Add(sortClause.Property, true, sortClause.Assending);
                }
            }
            SaveTableSettings();
        }
        /// <summary>
        /// Get the distinct values for a column
        /// </summary>
        /// <param name="property">The property name, not the display name</param>
        /// <param name="pageNext">if the function should get the next 50 values that havent been returned already or if it should reset back to 0 and return the first 50 values</param>
        /// <param name="additionalWhere">A where clause that should be applied additionally</param>
        /// <returns>An array of distinct values that can fill the filtering text box on the interactive table. (type returned in dropdown, max 50)</returns>
        public async Task<string[]> PageDistictColumnValues(string property, bool pageNext = true, InteractiveWhereClause? additionalWhere = null)
        {
            return await m_FilterableService.PageDistictColumnValues(property, BuildQuery(additionalWhere), pageNext ? null : 0, 50, State);
        }
        /// <summary>
        /// Get the values (rows) that should be displayed on the interactive table
        /// </summary>
        /// <param name="page">the page of the results to return (null = next page)</param>
        /// <returns>An array of type <typeparamref name="T"/> of values, max 50 values in the array</returns>
        public async Task<T[]> PageValues(int? page = null)
        {
            return await m_FilterableService.PageValues(BuildQuery(), page, state: State);
        }
        private InteractiveTableQuery BuildQuery(InteractiveWhereClause? additionalWhere = null, bool includeSort = true, bool includeWhere = true)
        {
           List<InteractiveWhereClause> whereClauses = Filter.Clauses
                    .Where(fun => fun.HasFilters && (additionalWhere == null || fun.Property != additionalWhere.Property))
                    .ToList();
            if (additionalWhere != null && additionalWhere.HasFilters)
            {
                whereClauses.Add(additionalWhere);
            }
            return new InteractiveTableQuery
            {
                SortClauses = includeSort ? Sort.Clauses : new InteractiveSortClause[] { },
                WhereClauses = includeWhere ? whereClauses.ToArray() : new InteractiveWhereClause[] { }
            };
        }
        /// <summary>
        /// Get the values as a csv of the results show. 
        /// </summary>
        /// <returns>Return the filters results as the bytes of a csv file. You will need to do something with the bytes eg download the file in the browser or save
        /// the csv to your documents, or do whatever you please with the content</returns>
        public async Task<byte[]> DownloadResults()
        {
            return await m_FilterableService.DownloadCSV(BuildQuery(), State);
        }
        /// <summary>
        /// Clear All Filters, then sets default sort of table and clears the saved user settings.
        /// </summary>
        public void ClearFilters()
        {
            if (Filter == null)
            {
                Filter = new InteractiveTableWhere<T>(this);
                Filter.OnFilterChanged += Filter_OnFilterChanged;
            }
            else
            {
                Filter.ClearFilters();
            }
            Sort.Clear();
            foreach (var sortClause in DefaultSort.Clauses)
            {
                Sort.Add(sortClause.Property, true, sortClause.Assending);
            }
            FlushPaged();
            HasUserOverrides = false;
            m_UserSettingsService.Set<T>("InteractiveTable", default, Id);
        }
        /// <summary>
        ///  as above but doesnt reset filters
        /// </summary>
        public void FlushPaged()
        {
            m_FilterableService.FlushPaged();
            PageFlushed?.Invoke(this, null!);
        }
        private void SaveTableSettings()
        {
            if (string.IsNullOrEmpty(Id))
            {
                return;
            }
            m_UserSettingsService.Set("InteractiveTable", BuildQuery(includeSort: SaveSortChanges, includeWhere: SaveFilterChanges), Id);
        }
        internal bool HasUserOverrides { get; private set; }
        /// <summary>
        /// Call function in on initialize of the Interactive Compnent of choice, this gets the last saved user filters, on the last used Id of this table
        /// </summary>
        public async Task LoadTableSettings()
        {
            if(string.IsNullOrEmpty(Id))
            {
                return;
            }
            InteractiveTableQuery? l_Saved = await m_UserSettingsService.Get<InteractiveTableQuery>("InteractiveTable", Id);
            if (l_Saved != null)
            {
                HasUserOverrides = true;
                foreach (var whereClause in l_Saved.WhereClauses)
                {
                    if (!string.IsNullOrWhiteSpace(whereClause.Filter))
                    {
                        Filter.SetFilter(whereClause.Property, whereClause.Filter);
                    }
                    foreach (var value in whereClause.Values.Where(fun => !string.IsNullOrWhiteSpace(fun)))
                    {
                        Filter.AddFilter(whereClause.Property, value);
                    }
                }
                foreach (var sortClause in l_Saved.SortClauses)
                {
                    Sort.Add(sortClause.Property, true, sortClause.Assending);
                }
            }
            if (Sort.Clauses.Length == 0)
            {
                foreach (var sortClause in DefaultSort.Clauses)
                {
                    Sort.Add(sortClause.Property, true, sortClause.Assending);
                }
            }
            Sort.OnSortChanged += Sort_OnSortChanged;
            Filter.OnFilterChanged += Filter_OnFilterChanged;
        }
        /// <summary>
        /// Standard dispose functionality
        /// </summary>
        public void Dispose()
        {
            Sort.OnSortChanged -= Sort_OnSortChanged;
            Filter.OnFilterChanged -= Filter_OnFilterChanged;
            Sort.Dispose();
            Sort = null!;

            Filter.Dispose();
            Filter = null!;
        }
    }
}
