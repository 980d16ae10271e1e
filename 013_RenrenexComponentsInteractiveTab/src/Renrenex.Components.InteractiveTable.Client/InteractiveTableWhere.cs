using System;
using System.Collections.Generic;
using System.Linq;
using Renrenex.Shared;

namespace Renrenex.Components.InteractiveTable.Client
{
    /// <summary>
    /// Filtering watching, setting, and managing for the interactive table
    /// </summary>
    /// <typeparam name="T">The type of the objects being sorted and filtered</typeparam>
    public class InteractiveTableWhere<T> : IDisposable
    {
        private Dictionary<int, InteractiveWhereClause> m_Filters = new Dictionary<int, InteractiveWhereClause>();
        /// <summary>
        /// Constructor. Used internally
        /// </summary>
        public InteractiveTableWhere(InteractiveTableEngine<T> engine)
        {
        }
        /// <summary>
        /// The current filtering clauses that will be used
        /// </summary>
        public InteractiveWhereClause[] Clauses { get => m_Filters.Values.ToArray(); }
        /// <summary>
        /// used to watch changes to filtering
        /// </summary>
        public event EventHandler? OnFilterChanged;
        /// <summary>
        /// Set a filter on the column
        /// </summary>
        /// <param name="property">The name of the property, not the DisplayName</param>
        /// <param name="filter">The filter you want</param>
        /// <param name="displayName">The display name of the property, as this first time will create the properties</param>
        public virtual void SetFilter(string property, string filter, string? displayName = null)
        {
            InteractiveWhereClause? l_Clause = Get(property, displayName);
            l_Clause.Filter = filter;
            OnFilterChanged?.Invoke(this, null!);
        }
        /// <summary>
        /// add a value to the filter on the given column
        /// </summary>
        /// <param name="property">The name of the property, not the DisplayName</param>
        /// <param name="value">the value to use as the filter</param>
        /// <param name="displayName">The display name of the property, as this first time will create the properties</param>
        public virtual void AddFilter(string property, string value, string? displayName = null)
        {
            bool l_ShouldInvoke = m_Filters.ContainsKey(property.GetHashCode());
            InteractiveWhereClause? l_ColumnFilter = Get(property, displayName);
            l_ColumnFilter.AddValue(value);
            if (l_ShouldInvoke || !string.IsNullOrEmpty(value))
            {
                OnFilterChanged?.Invoke(this, null!);
            }
        }
        /// <summary>
        /// remove a value from the filter on the given column
        /// </summary>
        /// <param name="property">The name of the property, not the DisplayName</param>
        /// <param name="value">the value to remove from the columns filters</param>
        /// <param name="displayName">The display name of the property, as this first time will create the properties</param>
        public virtual void RemoveFilter(string property, string value, string? displayName = null)
        {
            InteractiveWhereClause? l_ColumnFilter = Get(property, displayName);
            l_ColumnFilter.RemoveValue(value);
            if (!string.IsNullOrEmpty(value))
            {
                OnFilterChanged?.Invoke(this, null!);
            }
        }
        /// <summary>
        /// Remove a column from the filtering
        /// </summary>
        /// <param name="property">The name of the property, not the DisplayName</param>
        public virtual void Remove(string property)
        {
            InteractiveWhereClause? l_ColumnFilter = Get(property);
            bool l_ShouldInvoke = l_ColumnFilter.Values.Any(fun => !string.IsNullOrEmpty(fun))
                || !string.IsNullOrEmpty(l_ColumnFilter.Filter);
            m_Filters.Remove(property.GetHashCode());
            if (l_ShouldInvoke)
            {
                OnFilterChanged?.Invoke(this, null!);
            }
        }
        /// <summary>
        /// Clear all filters on all columns present
        /// </summary>
        public void ClearFilters()
        {
            m_Filters.Clear();
            OnFilterChanged?.Invoke(this, null!);
        }
        /// <summary>
        /// Gets the filter clause on the given property. eg if filters for a users first name, specify FirstName. If given a DisplayName it wont work as it looks for Clauses with the property FirstName.
        /// </summary>
        /// <param name="property">The property on the underling type <typeparamref name="T"/></param>
        /// <param name="displayName">The DisplayName of the property. only used because if the <paramref name="property"/> doesnt exist we need a display name. its rare to specify a <paramref name="displayName"/>.</param>
        /// <returns></returns>
        public InteractiveWhereClause Get(string property, string? displayName = null)
        {
            int l_ColumnId = property.GetHashCode();
            InteractiveWhereClause? l_ColumnWhere = null;
            if (!m_Filters.TryGetValue(l_ColumnId, out l_ColumnWhere))
            {
                m_Filters.Add(l_ColumnId, l_ColumnWhere = new InteractiveWhereClause(property, ""));
                l_ColumnWhere.DisplayName = displayName;
            }
            return l_ColumnWhere;
        }
        /// <summary>
        /// Notify the listeners that the filters have changed.
        /// </summary>
        public void NotifyFilterChanged()
        {
            OnFilterChanged?.Invoke(this, null!);
        }
        /// <summary>
        /// Standard Dispose function
        /// </summary>
        public void Dispose()
        {
            m_Filters.Clear();
            m_Filters = null!;
        }
    }

}
