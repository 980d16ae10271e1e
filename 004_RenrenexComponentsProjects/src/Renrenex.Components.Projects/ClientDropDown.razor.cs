/*
 * A Blazor component that wraps InputDropDown<Client> to pick a client by its three-character
 * code, and can show or edit the client name beside it. OnInitializedAsync loads the clients from
 * ClientClientService and derives the first selection and validity from ClientCode. While the user
 * types, the dropdown calls OnSearchItems, which returns suggestions and also updates ClientCode,
 * ClientName, IsValid and m_IsExisingCode, raising ClientSelected. A pick from the list comes back
 * through SelectedItemChanged into the SelectedClient setter, which copies the code and name and
 * raises the binding callbacks. m_IsExisingCode decides whether the name renders as an editable
 * input or a label.
 */
using Renrenex.Components.Projects.Services;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Projects;

/// <summary>
/// client drop down list
/// </summary>
[Authorize("authenticated")]
public class ClientDropDown : ComponentBase
{
    /// <summary>
    /// Filled by the reference capture while rendering, so it is null until the first render has
    /// finished.
    /// </summary>
    private InputDropDown<Client> m_DropDown;
    /// <summary>
    /// Together with m_LastSearchResults, this caches the last search: the same text again returns
    /// the stored array with no side effects.
    /// </summary>
    private string m_LastSearch;
    private Client[] m_LastSearchResults;

    private Client m_SelectedClient;
    /// <summary>
    /// True when ClientCode belongs to a loaded client. With AllowNew, false switches the name area
    /// to an editable input.
    /// </summary>
    private bool m_IsExisingCode;
    private bool m_IsValid;
    private string m_ClientCode;
    private string m_ClientName;

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-row");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "client-dropdown-container");

        builder.OpenComponent<InputDropDown<Client>>(4);
        // IsValid is passed again on every render, and its setter calls StateHasChanged on a
        // change, so the dropdown picks up each new validity.
        builder.AddComponentParameter(5, "IsValid", (bool?)IsValid);
        builder.AddComponentParameter(6, "SearchItems", new Func<string, Task<Client[]>>(OnSearchItems));
        builder.AddComponentParameter(7, "AdditionalClasses", "text-uppercase");
        builder.AddComponentParameter(8, "PlaceHolder", "<client>");
        builder.AddComponentParameter(9, "Title", "client code (3 char)");
        builder.AddComponentParameter(10, "HasValidation", (bool?)IsRequired);
        // The dropdown displays the selected client's Code property as its text.
        builder.AddComponentParameter(11, "DisplayMember", typeof(Client).GetProperty(nameof(Client.Code)));
        builder.AddComponentParameter(12, "SelectedItem", SelectedClient);
        // A pick in the dropdown goes through the SelectedClient setter, which fills in the code
        // and name and raises the callbacks.
        builder.AddComponentParameter(13, "SelectedItemChanged",
            EventCallback.Factory.Create<Client>(this, value => { SelectedClient = value; }));
        // Each suggestion row shows the bold code, a dash and the name, plus an "(inactive)"
        // marker when Status is "I".
        builder.AddComponentParameter(14, "ItemTemplate", (RenderFragment<Client>)(client => itemBuilder =>
        {
            itemBuilder.OpenElement(15, "table");
            itemBuilder.OpenElement(16, "tr");

            itemBuilder.OpenElement(17, "td");
            itemBuilder.AddAttribute(18, "style", "width: 2rem;");
            itemBuilder.OpenElement(19, "div");
            itemBuilder.AddAttribute(20, "class", "fw-bold");
            itemBuilder.AddContent(21, client.Code);
            itemBuilder.CloseElement();
            itemBuilder.CloseElement();

            itemBuilder.AddMarkupContent(22, "<td class=\"px-1\">-</td>");

            itemBuilder.OpenElement(23, "td");
            itemBuilder.OpenElement(24, "div");
            itemBuilder.AddContent(25, client.Name);
            itemBuilder.CloseElement();
            itemBuilder.CloseElement();

            itemBuilder.OpenElement(26, "td");
            if (client.Status == "I")
                itemBuilder.AddMarkupContent(27, "<div class=\"ms-4 text-warning fs-x-small\">(inactive)</div>");
            itemBuilder.CloseElement();

            itemBuilder.CloseElement();
            itemBuilder.CloseElement();
        }));
        builder.AddComponentReferenceCapture(28, value => m_DropDown = (InputDropDown<Client>)value);
        builder.CloseComponent();

        // The message shows only for a required field whose code is not exactly three non-blank
        // characters, for example "AB".
        if (IsRequired && !IsClientCodeValid)
            builder.AddMarkupContent(29, "<div class=\"invalid-feedback\">client required</div>");

        builder.CloseElement();

        if (IncludeInlineName)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "ms-2 w-75");

            // The name becomes editable when new clients are allowed and the code is empty or not
            // a known client. Example: with AllowNew, typing "XYZ" with no match sets
            // m_IsExisingCode to false, so the input appears. Otherwise the name is a read-only
            // label.
            if (AllowNew && (string.IsNullOrWhiteSpace(ClientCode) || !m_IsExisingCode))
            {
                builder.OpenComponent<InputDelayed>(32);
                builder.AddComponentParameter(33, "HasValidation", true);
                builder.AddComponentParameter(34, "MinLength", (int?)5);
                builder.AddComponentParameter(35, "MaxLength", (int?)40);
                builder.AddComponentParameter(36, "Model", (object)this);
                builder.AddComponentParameter(37, "PropertyName", nameof(ClientName));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(38, "label");
                builder.AddAttribute(39, "class", "mt-2");
                builder.AddContent(40, ClientName);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is valid.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
    /// </value>
    public bool IsValid
    {
        get => m_IsValid;
        // The setter is private and skips repainting when the value is unchanged, which avoids
        // extra render passes.
        private set
        {
            if (m_IsValid == value)
                return;

            m_IsValid = value;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Determines if the user can enter a new client.
    /// </summary>
    [Parameter]
    public bool AllowNew { get; set; }

    /// <summary>
    /// Determines if in active clients (those that can only be used with dormant projects)
    /// </summary>
    [Parameter]
    public bool AllowInactive { get; set; }

    /// <summary>
    /// Gets or sets the selected client.
    /// This is useful for two-way databinding
    /// </summary>
    [Parameter]
    public Client SelectedClient
    {
        get => m_SelectedClient;
        set
        {
            // Returning early when the value is unchanged stops repeated binding assignments
            // during re-renders from raising the callbacks again.
            if (m_SelectedClient == value)
                return;

            m_SelectedClient = value;
            if (value is null)
            {
                // So this is a funky if-else structure, but the effectiveness is that event though this method may get called
                // a lot of times during validation, this will only respond to the first state change.
                if (ClientCode is not null)
                {
                    IsValid = false;
                    ClientName = ClientCode = "";
                }
            }
            else
            {
                m_IsExisingCode = true;
                IsValid = true;
                // The code is uppercased to match the uppercase comparisons used in initialization
                // and search.
                ClientCode = value.Code.ToUpper();
                ClientName = value.Name;

                // The callbacks are not awaited. StateHasChanged then re-renders, so the name
                // switches to the label view.
                _ = SelectedClientChanged.InvokeAsync(value);
                _ = ClientSelected.InvokeAsync(value);

                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// The callback that triggers when the selected client changs.
    /// Necessary for two-way binding to work.
    /// </summary>
    [Parameter]
    public EventCallback<Client> SelectedClientChanged { get; set; }

    /// <summary>
    /// Event for communicating the client has been selected.
    /// </summary>
    [Parameter]
    public EventCallback<Client> ClientSelected { get; set; }

    /// <summary>
    /// Client code in string format.
    /// </summary>
    [Parameter]
    public string ClientCode
    {
        get => m_ClientCode;
        set
        {
            // This equality guard keeps a parent that binds the value back from raising
            // ClientCodeChanged in a loop.
            if (m_ClientCode == value)
                return;

            m_ClientCode = value;
            _ = ClientCodeChanged.InvokeAsync(m_ClientCode);
        }
    }

    /// <summary>
    /// Event raised when the Client Code changes.
    /// </summary>
    [Parameter]
    public EventCallback<string> ClientCodeChanged { get; set; }

    /// <summary>
    /// Client name string.
    /// </summary>
    [Parameter]
    public string ClientName
    {
        get => m_ClientName;
        set
        {
            // The same guard as ClientCode, so that two-way binding of the name does not re-raise
            // ClientNameChanged.
            if (m_ClientName == value)
                return;

            m_ClientName = value;
            _ = ClientNameChanged.InvokeAsync(m_ClientName);
        }
    }

    /// <summary>
    /// Event raised when the Client Name changes.
    /// </summary>
    [Parameter]
    public EventCallback<string> ClientNameChanged { get; set; }

    /// <summary>
    /// Client is required to create the project number.
    /// </summary>
    [Parameter]
    public bool IsRequired { get; set; }

    /// <summary>
    /// Only the length is checked: "ABC" passes, while "AB" or whitespace fails.
    /// </summary>
    private bool IsClientCodeValid => !string.IsNullOrWhiteSpace(ClientCode) && ClientCode.Length == 3;

    [Inject]
    private ClientClientService ClientSrv { get; set; }
    /// <summary>
    /// Defaults to true, so the name column shows unless a caller turns it off.
    /// </summary>
    [Parameter] public bool IncludeInlineName { get; set; } = true;

    /// <inheritdoc />
    protected override async Task OnInitializedAsync()
    {
        // Clients must be loaded first, because ClientSrv.Clients is read right after this call.
        await ClientSrv.LoadClients();
        // The first suggestion list holds clients with Status "A" unless AllowInactive is set.
        m_LastSearchResults = ClientSrv.Clients.Where(fun => AllowInactive || fun.Status == "A").ToArray();
        // Known codes are uppercased but ClientCode is compared as supplied, so a match needs an
        // uppercase ClientCode.
        m_SelectedClient = ClientSrv.Clients.FirstOrDefault(fun => fun.Code.ToUpper() == ClientCode);

        // In the case where the client code exisits already
        // Set this here so that the OnSearchEvent doesn't set m_IsExisitingCode to false
        if (m_SelectedClient is not null)
            m_IsExisingCode = true;

        // If updating a client, but doesn't exist (in the list of clients, that is), 
        // and the new client code is valid.
        if (AllowNew && m_SelectedClient is null && ClientCode?.Length == 3)
        {
            IsValid = true;
        }
        else if (!AllowNew && m_SelectedClient is not null)
        {
            IsValid = true;
        } 

        await base.OnInitializedAsync();
    }

    /// <inheritdoc />
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The dropdown reference exists only from the first render on. A three-character code with
        // no matching client is pushed into it as text. Then any three-character code is marked
        // valid.
        if (firstRender)
        {
            if (m_SelectedClient is null)
                if (!string.IsNullOrWhiteSpace(ClientCode))
                    if (ClientCode.Length == 3)
                        m_DropDown?.SetValue(ClientCode);

            if (!string.IsNullOrWhiteSpace(ClientCode))
                if (ClientCode.Length == 3)
                    IsValid = true;
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// The dropdown calls this with its current text. It returns the suggestions and, as a side
    /// effect, sets the code, name and validity.
    /// </summary>
    private async Task<Client[]> OnSearchItems(string search)
    {
        if (m_LastSearch == search)
            return m_LastSearchResults;

        m_LastSearch = search;
        search = search?.ToUpper();

        // Only text of exactly three characters is treated as a code. Anything else, such as "AB",
        // goes to the else branch, which clears the code and name and marks the field invalid.
        if (search?.ToUpper().Length == 3)
        {
            // valid search parameters
            var client = ClientSrv.Clients.FirstOrDefault(fun => fun.Code.ToUpper() == search);

            // With AllowNew, any three-character code is valid. An unknown code yields a new
            // Client built from the typed code and the current name, and that client is passed to
            // ClientSelected.
            if (AllowNew)
            {
                IsValid = true;
                if (client is null)
                {
                    // The chained assignment also sets ClientCode, which raises ClientCodeChanged.
                    client = new Client { Code = ClientCode = search, Name = ClientName };
                    m_IsExisingCode = false;
                }
                else
                {
                    m_IsExisingCode = true;
                    ClientCode = client.Code;
                    ClientName = client.Name;
                }

                await ClientSelected.InvokeAsync(client);
            }
            else
            {
                // Without AllowNew, an unknown code clears both fields and raises ClientSelected
                // with null.
                if (client is null)
                {
                    m_IsExisingCode = IsValid = false;
                    ClientCode = "";
                    ClientName = "";

                    await ClientSelected.InvokeAsync(null);
                }
                else
                {
                    // on existing clients
                    m_IsExisingCode = IsValid = true;
                    ClientCode = client.Code;
                    ClientName = client.Name;

                    await ClientSelected.InvokeAsync(client);
                }
            }

        }
        else
        {
            m_IsExisingCode = IsValid = false;
            ClientCode = "";
            ClientName = "";
        }

        // Matching ignores case by uppercasing both sides: a code prefix or a name substring
        // qualifies. For example, "AC" matches code "ACM" and the name "Pacific". Clients with no
        // active concepts are left out unless AllowInactive is set, and DistinctBy keeps the first
        // client of each code.
        if (!string.IsNullOrWhiteSpace(search))
        {
            m_LastSearchResults = ClientSrv.Clients.Where(fun =>
                (AllowInactive || fun.ActiveConcepts > 0) &&
                (fun.Code.ToUpper().StartsWith(search) ||
                 fun.Name.ToUpper().Contains(search))).DistinctBy(fun => fun.Code).ToArray();

            return m_LastSearchResults;
        }

        // Blank text returns the whole filtered list with no text match.
        m_LastSearchResults = ClientSrv.Clients.Where(fun => (AllowInactive || fun.ActiveConcepts > 0)).DistinctBy(fun => fun.Code).ToArray();
        return m_LastSearchResults;
    }

    private async void OnItemSelected(Client client)
    {
        if (client is null)
        {
            if (ClientCode is not null)
            {
                ClientName = ClientCode = null;
                IsValid = false;
            }

            return;
        }
                
        ClientCode = client.Code.ToUpper();
        ClientName = client.Name;
        m_IsExisingCode = true;
        IsValid = true;

        await ClientSelected.InvokeAsync(client);
    }
}
