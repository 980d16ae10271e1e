using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Renrenex.Shared;

namespace Renrenex.Components.InteractiveTable.Client
{
    /// <summary>
    /// Sorting watching, setting, and managing for the interactive table
    /// </summary>
    public class InteractiveTableSort : ISortableColumns, IDisposable
    {
        /// <summary>
        /// The current sorting clauses that will be used
        /// </summary>
        public InteractiveSortClause[] Clauses { get => m_Columns.Values.ToArray(); }
        /// <summary>
        /// used to watch changes to sorting
        /// </summary>
        public event EventHandler? OnSortChanged;
        private Dictionary<int, InteractiveSortClause> m_Columns = new Dictionary<int, InteractiveSortClause>();
        /// <summary>
        /// Get if the column is sorted asscending, is null when there is no sorrting applied to this column.
        /// </summary>
        /// <param name="property">The property name</param>
        /// <returns></returns>
        public bool? IsAscending(string property)
        {
            int l_PropertyId = property.GetHashCode();
            if (m_Columns.TryGetValue(l_PropertyId, out InteractiveSortClause? l_SortClause))
            {
                return l_SortClause.Assending;
            }
            return null;
        }
        /// <summary>
        /// Get the current sorting the interactive table is using
        /// </summary>
        /// <returns></returns>
        public List<InteractiveSortClause> GetSort()
        {
            return m_Columns.Values.ToList();
        }
        /// <summary>
        /// Get the sorting as a string
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            return JsonSerializer.Serialize(m_Columns.Values.ToArray());
        }
        /// <summary>
        /// adds a column to the table to sort on
        /// </summary>
        /// <param name="property">The name of the property, not DisplayName of it</param>
        /// <param name="append">if should specifiy additional sortings. eg first sort by one column then sort by another</param>
        /// <param name="assending">Forcefully specify if its asscending or not regardless of its current state</param>
        public virtual void Add(string property, bool append = false, bool? assending = null)
        {
            int l_ColumnId = property.GetHashCode();
            InteractiveSortClause? l_Previous;
            m_Columns.TryGetValue(l_ColumnId, out l_Previous);
            if (m_Columns.Count == 0)
            {
                m_Columns.Add(l_ColumnId, new InteractiveSortClause(assending == null ? true : assending.Value, property));
            }
            else if (m_Columns.Count == 1 && l_Previous != null)
            {
                l_Previous!.Assending = assending == null ? !l_Previous.Assending : assending.Value;
            }
            else if (append)
            {
                if (l_Previous != null)
                {
                    l_Previous.Assending = assending == null ? !l_Previous.Assending : assending.Value;
                }
                else
                {
                    m_Columns.Add(l_ColumnId, new InteractiveSortClause(assending == null ? true : assending.Value, property));
                }
            }
            else
            {
                if (l_Previous != null)
                {
                    if (m_Columns.Count > 1)
                    {
                        //remove all others but this one
                        foreach (var previous in m_Columns.Values.Where(fun => fun.Property != property))
                        {
                            m_Columns.Remove(previous.Property.GetHashCode());
                        }
                    }
                    l_Previous.Assending = assending == null ? !l_Previous.Assending : assending.Value;
                }
                else
                {
                    m_Columns.Clear();
                    m_Columns.Add(l_ColumnId, new InteractiveSortClause(assending == null ? true : assending.Value, property));
                }
            }
            OnSortChanged?.Invoke(this, null!);
        }
        /// <summary>
        /// Remove a column from the sort
        /// </summary>
        /// <param name="property">The name of the property not the DisplayName of it.</param>
        public virtual void Remove(string property)
        {
            int l_ColumnId = property.GetHashCode();
            if (m_Columns.TryGetValue(l_ColumnId, out InteractiveSortClause? l_Previous))
            {
                m_Columns.Remove(l_ColumnId);
                OnSortChanged?.Invoke(this, null!);
            }
        }
        internal void Clear()
        {
            m_Columns.Clear();
            OnSortChanged?.Invoke(this, null!);
        }
        /// <summary>
        /// Standard Dispose functionality
        /// </summary>
        public void Dispose()
        {
            m_Columns.Clear();
            m_Columns = null!;
        }
    }

}
