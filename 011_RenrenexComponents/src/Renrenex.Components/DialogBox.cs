/*
 * Renders a draggable modal dialog whose Yes/Ok, No and Cancel buttons depend on DialogType, and
 * reports the chosen button or an Escape key mapping through DialogResponce without closing
 * itself. Callers open and close it with ShowDialogAsync and CloseDialogAsync, which step
 * m_DisplayAttribute through its states: empty renders nothing, "opacity-0" renders invisibly,
 * "show" displays the body, and "show opacity-0" fades out before removal. Pointer handlers on the
 * header add pointer movement to m_OffsetX and m_OffsetY, which become inline left and top styles,
 * while MouseCaptureClientService holds the pointer during a drag. A LocationChanged subscription
 * removes a still-shown dialog's element through JS after navigation.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;


namespace Renrenex.Components;
[Authorize("authenticated")]
public class DialogBox : ComponentBase, IDisposable
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string? AdditionalDialogClasses { get; set; }

    [Parameter]
    public string? AdditionalContentClasses { get; set; }

    [Parameter]
    public string Title { get; set; } = "modal title";

    /// <summary>
    /// This has no default. The DialogType setter fills it when it is null or empty.
    /// </summary>
    [Parameter]
    public string ButtonYesOkTitle { get; set; }

    [Parameter]
    public string ButtonNoTitle { get; set; } = "No";

    [Parameter]
    public string ButtonCancelTitle { get; set; } = "cancel";

    /// <summary>
    /// The setter fills ButtonYesOkTitle only while it is empty, so the first type decides it. For
    /// example, setting Ok gives "ok", and a later change to YesNo still leaves "ok". An explicitly
    /// passed ButtonYesOkTitle wins whichever order the parameters arrive in.
    /// </summary>
    [Parameter]
    public DialogTypes DialogType 
    { 
        
        get
        {
            return m_Type;
        }

        set 
        { 
            m_Type = value;

            if (string.IsNullOrEmpty(ButtonYesOkTitle))
            {
                if (m_Type == DialogTypes.YesNo || m_Type == DialogTypes.YesNoCancel)
                {
                    ButtonYesOkTitle = "yes";
                }
                else
                {
                    ButtonYesOkTitle = "ok";
                }
            }
        }
    }

    /// <summary>
    /// This is the dialog's only outcome channel, raised by the three buttons and by Escape in
    /// HandleOnKeyPress.
    /// </summary>
    [Parameter]
    public EventCallback<DialogResults> DialogResponce { get; set; }

    [Parameter]
    public bool FocusMainOnLoad { get; set; } = true;


    /// <summary>
    /// When true, ShowDialogAsync imports a JS module and moves the root element to the end of the
    /// document before showing it.
    /// </summary>
    [Parameter]
    public bool PushToEndOfDOM { get; set; } = true;

    [Parameter]
    public object? Parameter { get; set; }

    /// <summary>
    /// This value is empty while hidden, which makes BuildRenderTree emit nothing. It is appended
    /// to the root's class list otherwise.
    /// </summary>
    private string m_DisplayAttribute = "";

    /// <summary>
    /// Drag state: m_LastX and m_LastY hold the last pointer client position, and the offsets hold
    /// the accumulated pixel shift from the centred position.
    /// </summary>
    private bool m_IsPointerDown;
    private bool m_IsDragging;
    private double m_LastX;
    private double m_LastY;
    private double m_MovedDistance;
    private double m_OffsetX;
    private double m_OffsetY;

    /// <summary>
    /// This is assigned in OnInitialized and used as the root element's id.
    /// </summary>
    private string m_Id;

    /// <summary>
    /// This CSS class is appended to the Yes/Ok and No buttons. FlashYesOkButton toggles it between
    /// "activated" and empty.
    /// </summary>
    private string m_Flash = "";

    private bool m_YesOkDisabled;
    private bool m_CancelDisabled;
    private bool m_NoDisabled;
    private DialogTypes m_Type;

    private ElementReference m_Main;
    private ElementReference m_Drag;

    private ElementReference m_CancelButton;

    /// <summary>
    /// Forms the header id "border-drag-header-{guid}", which the render tree and both capture
    /// calls must build identically for pointer capture to target the header.
    /// </summary>
    private string m_InstanceId = Guid.NewGuid().ToString();

    private ElementReference m_ModalBody;

    [Parameter]
    public bool YesOkButtonDisabled
    {
        get
        {
            return m_YesOkDisabled;
        }

        // Re-renders only on an actual change. Going from disabled to enabled also flashes the
        // Yes/Ok buttons once.
        set 
        { 
            if (m_YesOkDisabled != value)
            {
                m_YesOkDisabled = value;
                StateHasChanged();

                if (m_YesOkDisabled == false)
                {
                    FlashYesOkButton();
                }
            }
        }
    }

    [Parameter]
    public bool CancelButtonDisabled
    {
        get
        {
            return m_CancelDisabled;
        }

        set
        {
            if (m_CancelDisabled != value)
            {
                m_CancelDisabled = value;
                StateHasChanged();
            }
        }
    }

    [Parameter]
    public bool NoButtonDisabled
    {

        get
        {
            return m_NoDisabled;
        }

        set
        {
            if (m_NoDisabled != value)
            {
                m_NoDisabled = value;
                StateHasChanged();
            }
        }

    }

    [Inject]
    private NavigationManager? NavManager { get; set; }

    [Parameter]
    public bool FocusCancelButtonOnLoad { get; set; }


    [Parameter]
    public EventCallback<KeyboardEventArgs> OnKeyboardEvent { get; set; }


    [Inject]
    private IJSRuntime? jsRuntime { get; set; }

    [Inject]
    private MouseCaptureClientService? MouseCaptureSrv { get; set; }
    /// <summary>
    /// This is true from the start of ShowDialogAsync until the start of CloseDialogAsync. Both
    /// methods use it to ignore repeated calls.
    /// </summary>
    public bool Shown
    {
        get; private set;
    }

    /// <summary>
    /// The sequence numbers are fixed literals so the diff can match elements across renders. With
    /// no display state, no element exists and the captured element references are not refreshed.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (m_DisplayAttribute == "")
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", m_Id);
        builder.AddAttribute(2, "class", "dialog-box modal fade fw-bold text-secondary " + m_DisplayAttribute);
        builder.AddAttribute(3, "tabindex", "0");
        builder.AddAttribute(4, "role", "dialog");
        builder.AddAttribute(5, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleOnKeyPress));
        // Stopping propagation keeps key and mouse events inside the dialog from reaching handlers
        // on enclosing page elements.
        builder.AddEventStopPropagationAttribute(6, "onkeyup", true);
        builder.AddEventStopPropagationAttribute(7, "onmousedown", true);
        builder.AddEventStopPropagationAttribute(8, "onmouseup", true);
        builder.AddEventStopPropagationAttribute(9, "onmouseenter", true);
        builder.AddEventStopPropagationAttribute(10, "onmouseleave", true);
        builder.AddEventStopPropagationAttribute(11, "onmouseover", true);
        builder.AddEventStopPropagationAttribute(12, "onclick", true);
        builder.AddElementReferenceCapture(13, value => m_Main = value);

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "modal-dialog modal-dialog-centered " + AdditionalDialogClasses);
        // Invariant formatting keeps a dot as the decimal separator, so an offset of 12.5 becomes
        // "12.5px" in every culture.
        builder.AddAttribute(16, "style", FormattableString.Invariant($"left: {m_OffsetX}px; top: {m_OffsetY}px;"));

        builder.OpenElement(17, "div");
        // The border colour signals whether Yes/Ok is enabled: success when enabled, primary when
        // disabled.
        builder.AddAttribute(18, "class", "modal-content " + (YesOkButtonDisabled ? "border-primary" : "border-success") + " " + AdditionalContentClasses);

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "id", "border-drag-header-" + m_InstanceId);
        builder.AddAttribute(21, "class", "modal-header cursor-pointer noselect");
        builder.AddAttribute(22, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerDown));
        builder.AddAttribute(23, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerUp));
        builder.AddAttribute(24, "onpointermove", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerMove));
        builder.AddAttribute(25, "onpointerleave", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerLeave));
        builder.AddElementReferenceCapture(26, value => m_Drag = value);
        builder.AddContent(27, Title);
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "modal-body");
        builder.AddElementReferenceCapture(30, value => m_ModalBody = value);
        // ChildContent is created only while the state contains "show". It is absent during the
        // invisible pre-show render but still present during the "show opacity-0" fade-out.
        if (m_DisplayAttribute.Contains("show"))
        {
            builder.AddContent(31, ChildContent);
        }
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "modal-footer");

        // Yes/Ok appears for YesNoCancel, YesNo, Ok and OkCancel, No appears for YesNoCancel and
        // YesNo, and Cancel appears for Unknown, OkCancel and YesNoCancel.
        if (DialogType == DialogTypes.YesNoCancel || DialogType == DialogTypes.YesNo || DialogType == DialogTypes.Ok || DialogType == DialogTypes.OkCancel)
        {
            builder.OpenElement(34, "button");
            builder.AddAttribute(35, "type", "button");
            builder.AddAttribute(36, "class", "btn btn-info text-lowercase " + m_Flash);
            builder.AddAttribute(37, "disabled", YesOkButtonDisabled);
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                // The flag is re-checked at click time, so a click delivered while the button is
                // disabled raises nothing.
                if (!YesOkButtonDisabled)
                {
                    await DialogResponce.InvokeAsync(DialogResults.YesOk);
                }
            }));
            builder.AddEventStopPropagationAttribute(39, "onclick", true);
            builder.AddEventStopPropagationAttribute(40, "onmousedown", true);
            builder.AddEventStopPropagationAttribute(41, "onmouseup", true);
            builder.AddContent(42, ButtonYesOkTitle);
            builder.CloseElement();
        }

        if (DialogType == DialogTypes.YesNoCancel || DialogType == DialogTypes.YesNo)
        {
            builder.OpenElement(43, "button");
            builder.AddAttribute(44, "type", "button");
            builder.AddAttribute(45, "class", "btn btn-warning text-lowercase " + m_Flash);
            builder.AddAttribute(46, "disabled", NoButtonDisabled);
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                if (!NoButtonDisabled)
                {
                    await DialogResponce.InvokeAsync(DialogResults.No);
                }
            }));
            builder.AddEventStopPropagationAttribute(48, "onclick", true);
            builder.AddEventStopPropagationAttribute(49, "onmousedown", true);
            builder.AddEventStopPropagationAttribute(50, "onmouseup", true);
            builder.AddContent(51, ButtonNoTitle);
            builder.CloseElement();
        }

        if (DialogType == DialogTypes.Unknown || DialogType == DialogTypes.OkCancel || DialogType == DialogTypes.YesNoCancel)
        {
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "type", "button");
            builder.AddAttribute(54, "class", "btn btn-dark text-lowercase");
            builder.AddAttribute(55, "disabled", CancelButtonDisabled);
            builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                if (!CancelButtonDisabled)
                {
                    await DialogResponce.InvokeAsync(DialogResults.Cancel);
                }
            }));
            builder.AddEventStopPropagationAttribute(57, "onclick", true);
            builder.AddEventStopPropagationAttribute(58, "onmousedown", true);
            builder.AddEventStopPropagationAttribute(59, "onmouseup", true);
            builder.AddContent(60, ButtonCancelTitle);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        m_Id = Guid.NewGuid().ToString();
        // This is removed again in Dispose and in ClearOrphaned.
        NavManager!.LocationChanged += ClearOrphaned;

        base.OnInitialized();
    }

    /// <summary>
    /// Only acts while the dialog is shown. It unsubscribes first, so a second navigation does not
    /// repeat the JS removal of m_Main.
    /// </summary>
    private async void ClearOrphaned(object? sender, EventArgs args)
    {
        if (Shown)
        {
            NavManager!.LocationChanged -= ClearOrphaned;

            await jsRuntime!.InvokeVoidAsync("removeElement", m_Main);
        }
    }

    /// <summary>
    /// A fire-and-forget wrapper for callers that cannot await. Completion and errors are not
    /// returned to them.
    /// </summary>
    public async void ShowDialog()
    {
        await ShowDialogAsync();
    }

    public async Task ShowDialogAsync()
    {
        if (Shown) return;

        // Resets the drag position so each showing starts at the centred position.
        m_OffsetX = m_OffsetY = m_LastX = m_LastY = 0;
        Shown = true;

        // Renders the root invisibly first, so m_Main refers to a real element before moveToEnd
        // relocates it. Only then is "show" applied.
        m_DisplayAttribute = "opacity-0";
        StateHasChanged();

        if (PushToEndOfDOM)
        {
            var l_Module = await jsRuntime!.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/MoveToEndOfDOM.js");
            await l_Module!.InvokeVoidAsync("moveToEnd", m_Main);
        }
        m_DisplayAttribute = "show";
        StateHasChanged();

        // Focus failures are ignored so showing still completes. When both flags are set, the root
        // is focused last and keeps focus.
        try
        {
            if (FocusCancelButtonOnLoad)
            {
                await m_ModalBody.FocusAsync();
            }

            if (FocusMainOnLoad)
            {
                await m_Main.FocusAsync();
            }
        }
        catch
        {
            // do nothing
        }
    }

    /// <summary>
    /// Escape maps to Cancel for YesNoCancel, OkCancel and Unknown, to No for YesNo, and to YesOk
    /// for Ok. Every key, Escape included, is then forwarded to OnKeyboardEvent.
    /// </summary>
    public async Task HandleOnKeyPress(KeyboardEventArgs args)
    {
        if (args.Key == "Escape")
        {
            if (DialogType == DialogTypes.YesNoCancel || DialogType == DialogTypes.OkCancel || DialogType == DialogTypes.Unknown)
            {
                await DialogResponce.InvokeAsync(DialogResults.Cancel);
            }
            else if (DialogType == DialogTypes.YesNo)
            {
                await DialogResponce.InvokeAsync(DialogResults.No);
            }
            else if (DialogType == DialogTypes.Ok)
            {
                await DialogResponce.InvokeAsync(DialogResults.YesOk);
            }

        }

        await OnKeyboardEvent.InvokeAsync(args);
        await Task.CompletedTask;
    }

    public async void CloseDialog()
    {
        await CloseDialogAsync();
    }

    public async Task CloseDialogAsync()
    {
        if (!Shown) return;

        Shown = false;
        // Keeping "show" while adding opacity-0 leaves the content in place during the fade. The
        // 150 ms wait gives the transition time before the tree is emptied.
        m_DisplayAttribute = "show opacity-0";
        StateHasChanged();

        await Task.Delay(150);

        m_DisplayAttribute = "";

        // Clears the drag state too, so closing in the middle of a drag leaves no pointer marked
        // as down for the next showing.
        m_OffsetX = m_OffsetY = m_LastX = m_LastY = 0;
        m_IsDragging = m_IsPointerDown = false;
        StateHasChanged();
    }

    /// <summary>
    /// One cycle adds "activated" for 250 ms and then clears it and waits another 250 ms, about 500
    /// ms in total.
    /// </summary>
    private async void FlashYesOkButton()
    {
        var l_Flashes = 1; 
        var l_FlashDelay = 250;

        for (int i = 0; i < l_Flashes; ++i)
        {
            m_Flash = "activated";
            StateHasChanged();
            await Task.Delay(l_FlashDelay);

            m_Flash = "";
           StateHasChanged();
           await Task.Delay(l_FlashDelay);
        }
    }

    private async void OnPointerLeave(PointerEventArgs args)
    {
        // Applies a final move only when the pointer is down but no drag is in progress.
        if (!m_IsPointerDown || m_IsDragging)
            return;

        OnPointerMove(args);
    }

    /// <summary>
    /// Records the start position and captures the pointer on the header by its id, so move events
    /// keep arriving after the pointer leaves the header.
    /// </summary>
    private async void OnPointerDown(PointerEventArgs args)
    {
        m_IsPointerDown = true;
        m_LastX = args.ClientX;
        m_LastY = args.ClientY;
        m_IsDragging = true;

        await MouseCaptureSrv!.CaptureMouse("border-drag-header-" + m_InstanceId, args.PointerId);
        StateHasChanged();

    }
    private async void OnPointerUp(PointerEventArgs args)
    {
        if (!m_IsPointerDown)
            return;

        // Zeroing the last position is harmless because the next pointer-down overwrites it before
        // any move is applied.
        m_LastX = 0;
        m_LastY = 0;

        m_IsPointerDown = false;

        if (m_IsDragging)
        {
            m_IsDragging = false;
            await MouseCaptureSrv!.ReleaseMouse("border-drag-header-" + m_InstanceId, args.PointerId);
        }
        StateHasChanged();
    }

    /// <summary>
    /// Adds the movement since the last event to the offsets. For example, last (100,50) and
    /// pointer (130,40) add 30 to m_OffsetX and -10 to m_OffsetY, and (130,40) becomes the new last
    /// position.
    /// </summary>
    private void OnPointerMove(PointerEventArgs args)
    {
        if (!m_IsPointerDown)
            return;

        var l_DistanceMovedX = args.ClientX - m_LastX;
        var l_DistanceMovedY = args.ClientY - m_LastY;

        m_LastX = args.ClientX;
        m_LastY = args.ClientY;

        m_OffsetX += l_DistanceMovedX;
        m_OffsetY += l_DistanceMovedY;

        StateHasChanged();
    }

    /// <summary>
    /// Unsubscribes so a navigation after the component is gone no longer calls ClearOrphaned.
    /// </summary>
    public void Dispose()
    {
        NavManager!.LocationChanged -= ClearOrphaned;
    }
}
