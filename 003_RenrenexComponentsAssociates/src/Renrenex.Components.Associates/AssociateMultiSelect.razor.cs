/*
 * Keeps a selection of associates in single or multi mode, and turns quick-search text into
 * first-name and last-name filters on an interactive table. Setting QuickSearch runs
 * CheckSerchString, which splits the text into terms and passes each one to CheckFilter.
 * CheckFilter compares the term with the lowercase value it last stored for that property, and
 * only calls the table's filter engine when the term has changed. Setting SelectedAssociate
 * updates the selection, raises the matching change callback, redraws the table and re-renders. A
 * non-empty search needs m_InteractiveTable to be set, because CheckFilter dereferences it without
 * a null check.
 */
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Associates
{

    public partial class AssociateMultiSelect : ComponentBase
    {
        private InteractiveTable<Associate>? m_InteractiveTable;
        private string? m_QuickSearch;
        /// <summary>
        /// Last applied lowercase term per property, keyed by the hash of the property name, so
        /// CheckFilter can skip repeated terms.
        /// </summary>
        private Dictionary<int, PreviousValue> m_PreviousValues = new Dictionary<int, PreviousValue>();
        private Associate? m_Associate;
        /// <summary>
        /// Backing list for SelectedAssociates; in single mode it holds at most the one selected
        /// associate.
        /// </summary>
        private List<Associate> m_SelectedAssociates = new List<Associate>();

        [Inject] private AssociateClientService? AssociateSrv { get; set; } = null;
        [Inject] private OfficeAddresssClientService? OfficeAddressSrv { get; set; } = null;
        public string? QuickSearch { 
            get => m_QuickSearch;
            set {
                m_QuickSearch = value;
                CheckSerchString();
            }
        }
        /// <summary>
        /// A List passed in is kept as the same instance, so toggles in SelectedAssociate also
        /// change the caller's list; any other list is copied, and null becomes an empty list.
        /// </summary>
        [Parameter] public IReadOnlyList<Associate>? SelectedAssociates { get => m_SelectedAssociates; set => m_SelectedAssociates = value as List<Associate> ?? value?.ToList() ?? new List<Associate>(); }
        [Parameter] public EventCallback<IReadOnlyList<Associate>?> SelectedAssociatesChanged { get; set; }
        [Parameter] public Associate? SelectedAssociate {
            get => m_Associate;
            set
            {
                // Each assignment toggles membership: assigning A twice adds it and then removes
                // it. m_Associate is left unchanged in this branch.
                if (MultiSelect)
                {
                    if (m_SelectedAssociates.Contains(value))
                        m_SelectedAssociates.Remove(value);
                    else
                        m_SelectedAssociates.Add(value);

                    SelectedAssociatesChanged.InvokeAsync(m_SelectedAssociates);
                }
                else
                {
                    // Assigning null while nothing is selected does nothing and raises no
                    // callback.
                    if (m_Associate != null || value != null)
                    {
                        m_SelectedAssociates.Clear();
                        // Assigning the associate that is already selected clears the selection,
                        // and the callback then receives null.
                        if (m_Associate == value)
                            m_Associate = null;
                        else
                        {
                            m_Associate = value;
                            m_SelectedAssociates.Add(value);
                        }

                        SelectedAssociateChanged.InvokeAsync(m_Associate);
                    }
                }

                // The table may not exist yet, hence the null-conditional call.
                m_InteractiveTable?.Redraw();
                StateHasChanged();
            }
        }
        [Parameter] public EventCallback<Associate?> SelectedAssociateChanged { get; set; }
        [Parameter] public bool MultiSelect { get; set; }
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
        }


        private void CheckSerchString()
        {
            // Empty or whitespace-only text clears both name filters.
            if (string.IsNullOrWhiteSpace(QuickSearch))
            {
#pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
                CheckFilter(nameof(Associate.FirstName), null);
#pragma warning restore CS8625 // Cannot convert null literal to non-nullable reference type.
#pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
                CheckFilter(nameof(Associate.LastName), null);
#pragma warning restore CS8625 // Cannot convert null literal to non-nullable reference type.
            }
            else
            {
                // "Ann Lee" filters first name "Ann" and last name "Lee"; "Ann" or "Ann Marie Lee"
                // filters only first name "Ann" and clears the last-name filter. Text that reaches
                // this line has a non-space character, so splitted[0] exists.
                var splitted = QuickSearch.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                CheckFilter(nameof(Associate.FirstName), splitted[0]);
                if (splitted.Length == 2)
                    CheckFilter(nameof(Associate.LastName), splitted[1]);
                else
#pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
                    CheckFilter(nameof(Associate.LastName), null);
#pragma warning restore CS8625 // Cannot convert null literal to non-nullable reference type.
            }
        }

        private void CheckFilter(string property, string? value)
        {
            var hash = property.GetHashCode();

            PreviousValue? previous = null;
            if (!m_PreviousValues.TryGetValue(hash, out previous))
                m_PreviousValues.Add(hash, previous = new PreviousValue());

            // Applies only a non-empty term that differs from the stored one, so retyping the same
            // term in another case changes nothing.
            if (!string.IsNullOrWhiteSpace(value) && (string.IsNullOrWhiteSpace(previous!.Value) || previous.Value! != value.ToLower()))
            {
                var where = m_InteractiveTable!.Engine.Filter.Get(property, null);
#pragma warning disable CS8604 // Possible null reference argument.
                foreach (var keyValue in where!.Values.Where(fun => fun.ToLower() != value!.ToLower()).ToList())
                    m_InteractiveTable!.Engine.Filter.SetFilter(property, null!, null);

                // The term is added only when no existing filter value equals it, ignoring case.
                if (!where!.Values.Any(fun => fun.ToLower() == value!.ToLower()))
                    m_InteractiveTable!.Engine.Filter.SetFilter(property, value!, null!);
#pragma warning restore CS8604 // Possible null reference argument.
                // Stored lowercase so the comparison above ignores case.
                previous.Value = value.ToLower();
            }
            else if (string.IsNullOrWhiteSpace(value) && !string.IsNullOrWhiteSpace(previous.Value))
            {
                // Reached when the term is now empty but one was applied before: resets the filter
                // and empties the memory, so a later term is applied again.
                m_InteractiveTable!.Engine.Filter.SetFilter(property, (null!),null!);
                previous.Value = "";
            }
        }

        private class PreviousValue
        {
            public string? Value { get; set; }
        }
    }
}
