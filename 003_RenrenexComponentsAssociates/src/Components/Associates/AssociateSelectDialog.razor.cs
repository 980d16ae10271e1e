/*
 * Drives a Blazor dialog that lets the user pick associates from an interactive table, narrowed by
 * a quick-search box. The selection lives in fields, and the property setters redraw the table and
 * re-render the component. ShowDialog clears the selection before opening the dialog box.
 * Quick-search text is split into first and last name. Each part goes to CheckFilter, which
 * remembers the last value per column so the table's filter engine is only touched when a value
 * actually changes.
 */
#pragma warning disable 1591

using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;


namespace Renrenex.Components.Associates
{
    public partial class AssociateSelectDialog : ComponentBase
    {
        #region instance variables

        DialogBox m_DialogBox;
        /// <summary>
        /// Starts as an empty list, so readers never see null. ShowDialog resets it by assigning
        /// the field directly, which skips the setter's redraw.
        /// </summary>
        IReadOnlyList<Associate> m_SelectedAssociates = new List<Associate>();
        Associate m_SelectedAssociate;
        InteractiveTable<Associate> m_InteractiveTable;
        InputDelayed m_FirstNameSearch_Input;
        string m_QuickSearch;

        #region local private classes

        /// <summary>
        /// Holds the last lowercased filter value for each column, keyed by the hash of the column
        /// name. Entries are created the first time a column is checked.
        /// </summary>
        Dictionary<int, PreviousValue> m_PreviousValues = new Dictionary<int, PreviousValue>();

        private class PreviousValue
        {
            public string Value { get; set; }
        }

        #endregion local private classes

        #endregion instance variables


        #region notification properties
        /// <summary>
        /// dialog box title
        /// </summary>
        [Parameter]
        public string Title { get; set; } = "select sender";
        [Inject]
        AssociateClientService AssociateSrv { get; set; } = null;
        [Inject]
        OfficeAddresssClientService OfficeAddressSrv { get; set; } = null;
        [Parameter]
        public bool MultiSelect { get; set; } = false;
        /// <summary>
        /// current selected associate
        /// </summary>
        Associate SelectedAssociate
        {
            get => m_SelectedAssociate;
            set
            {
                // Compares by reference, so assigning the same object again causes no redraw and
                // no re-render.
                if (!ReferenceEquals(m_SelectedAssociate, value))
                {
                    m_SelectedAssociate = value;
                    m_InteractiveTable?.Redraw();
                    StateHasChanged();
                }
            }
        }
        /// <summary>
        /// current selected associates
        /// </summary>
        public IReadOnlyList<Associate> SelectedAssociates
        {
            get => m_SelectedAssociates;
            private set
            {
                if (!ReferenceEquals(m_SelectedAssociates, value))
                {
                    m_SelectedAssociates = value;
                }
                // These run even when the same list is assigned again, so every set redraws the
                // table.
                m_InteractiveTable?.Redraw();
                StateHasChanged();
            }
        }
        /// <summary>
        /// current search string
        /// </summary>
        public string QuickSearch
        {
            get => m_QuickSearch;
            set
            {
                m_QuickSearch = value;
                // Each assignment re-evaluates both name filters at once; unchanged values are
                // skipped inside CheckFilter.
                CheckSerchString();
            }
        }

        #endregion notification properties


        #region ctor

        #endregion ctor


        #region set/get properties
        /// <summary>
        /// called when select button is clicked
        /// </summary>
        [Parameter]
        public EventCallback<Associate> AssociateSelected { get; set; }
        #endregion set/get properties


        #region public methods
        /// <summary>
        /// show the dialog box
        /// </summary>
        /// <returns></returns>
        public async Task ShowDialog()
        {
            m_SelectedAssociates = new List<Associate>();
            // Goes through the setter, so the table redraws only if an associate was selected
            // before.
            SelectedAssociate = null;
            if (!m_DialogBox.Shown)
                m_DialogBox.ShowDialog();
            await Task.CompletedTask;
        }
        #endregion public methods


        #region private methods
        /// <summary>
        /// handler -  fired when table row is clicked
        /// </summary>
        /// <param name="associate"></param>
        void OnAssociateSelected(Associate associate)
        {
            SelectedAssociate = associate;
        }
        /// <summary>
        /// looks at the quick serch string and adjusts the filter accordingly
        /// </summary>
        void CheckSerchString()
        {
            if (string.IsNullOrWhiteSpace(QuickSearch))
            {
                CheckFilter("FirstName", "");
                CheckFilter("LastName", "");
            }
            else
            {
                // Example: "Ann Lee" gives FirstName "Ann" and LastName "Lee". Both "Ann" and "Ann
                // Marie Lee" clear the LastName filter, because only exactly two words set it.
                // parts[0] always exists, since whitespace-only text took the first branch.
                string[] parts = QuickSearch.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                CheckFilter("FirstName", parts[0]);
                if (parts.Length == 2)
                    CheckFilter("LastName", parts[1]);
                else
                    CheckFilter("LastName", "");
            }
        }
        /// <summary>
        /// checks if the value has changed and resets the filter
        /// </summary>
        /// <param name="property"></param>
        /// <param name="value"></param>
        void CheckFilter(string property, string value)
        {
            var key = property.GetHashCode();
            PreviousValue previousValue = null;

            if (!m_PreviousValues.TryGetValue(key, out previousValue))
                m_PreviousValues.Add(key, previousValue = new PreviousValue());
            // A nonblank value is applied only when nothing is remembered or the remembered value
            // differs from value.ToLower(). Typing "ANN" after "ann" therefore changes nothing.
            if (!string.IsNullOrWhiteSpace(value) &&
                (string.IsNullOrWhiteSpace(previousValue.Value) ||
                previousValue.Value != value.ToLower()))
            {
                var filteredValues = m_InteractiveTable.Engine.Filter.Get(property);
                // ToList takes a snapshot of the differing values before the SetFilter calls run
                // in the loop.
                foreach (var where in filteredValues.Values
                    .Where(fun => fun.ToLower() != value.ToLower()).ToList())
                {
                    m_InteractiveTable.Engine.Filter.SetFilter(property, null, null);
                }
                // The new value is added as a filter only when no existing filter value equals it,
                // ignoring case.
                if (!filteredValues.Values
                   .Any(fun => fun.ToLower() == value.ToLower()))
                {
                    m_InteractiveTable.Engine.Filter.SetFilter(property, value, null);
                }
                previousValue.Value = value.ToLower();
            }
            else if (string.IsNullOrWhiteSpace(value) && !string.IsNullOrWhiteSpace(previousValue.Value))
            {
                m_InteractiveTable.Engine.Filter.SetFilter(property, null, null);
                previousValue.Value = "";
            }
        }
        #endregion private methods
    }
}
