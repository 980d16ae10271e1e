/*
 * Renders a Blazor input bound by reflection to one property of a model object, and validates and
 * writes back the value only after typing pauses. Each edit goes through the Value setter, which
 * raises ValueChanged at once and restarts a one-shot timer. When the timer elapses, the value is
 * checked against the property's data-annotation attributes and, if no messages result, converted
 * and written to the model. Depending on parameters it renders a TinyMCE rich-text editor, a
 * clickable reading view that swaps to an editor, a textarea, or a number, date-time or text
 * input. Timers, editor settings and the reflected property are only set up on first render, and
 * an Observable model's PropertyChanged events pull outside changes back in.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;

using Blazored.SessionStorage;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;

using Renrenex.Shared;
using Microsoft.AspNetCore.Components.Web;

using Timer = System.Timers.Timer;
using TinyMCE.Blazor;

namespace Renrenex.Components
{
    [Authorize("authenticated")]
    public class InputDelayed : ComponentBase, IAsyncDisposable
    {
        [Inject]
        private MouseCaptureClientService MouseCapSrv { get; set;} = null!;

        [Inject]
        private IJSRuntime JSRuntime { get; set; } = null!;

        [Inject]
        private ClickedOutsideClientService ClickedOutsideSrv { get; set;} = null!;

        /// <summary>
        /// Gets or sets the child content to be rendered inside this <see cref="InputDelayed" />.
        /// </summary>
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Defaults to a fresh GUID per instance. It is used as the element id, the editor Id and
        /// the key given to ClickedOutsideSrv, and OnClickedOutside compares incoming ids against
        /// it.
        /// </summary>
        [Parameter]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Model and PropertyName together select the property that is read and written by
        /// reflection. If either is missing, GetPropertyInfo returns false and m_Property stays
        /// null, so Validate does nothing and no write-back happens.
        /// </summary>
        [Parameter]
        public object? Model { get; set; }

        [Parameter]
        public string? PropertyName { get; set; }

        [Parameter]
        public EventCallback OnFocused { get; set; }

        [Parameter]
        public EventCallback OnLostFocused { get; set; }

        [Parameter]
        public EventCallback<string> OnValueChanged { get; set; }

        [Parameter]
        public EventCallback<bool> OnValueValidated { get; set; }

        /// <summary>
        /// Raised by Validate for a VerifiedAttribute. After the handler completes, the code reads
        /// IsValid on the args, and a false value adds the attribute's message.
        /// </summary>
        [Parameter]
        public EventCallback<DelayedInputValidationArgs> OnValidate { get; set; }

        /// <summary>
        /// Raised for a UniqueAttribute only when the value is non-blank and differs, ignoring
        /// case, from the value seen at first render.
        /// </summary>
        [Parameter]
        public EventCallback<DelayedInputValidationArgs> OnValidateUnique { get; set; }

        /// <summary>
        /// When false, Validate skips every check and clears the valid/invalid CSS class, and no
        /// messages are rendered.
        /// </summary>
        [Parameter]
        public bool HasValidation { get; set; } = true;

        //m_value is set separately because we don't want to invoke the property changed event
        private string? m_Value;

        /// <summary>
        /// Parent parameter updates, the input binder and the rich-text editor all assign through
        /// this setter, so every source takes the same debounce path.
        /// </summary>
        [Parameter]
        public string? Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // An unchanged value returns early, so a parent echoing back the value it just
                // received through ValueChanged neither re-raises the event nor restarts the
                // timer.
                if (m_Value == value)
                {
                    return;
                }

                m_Value = value;

                // Not awaited, so the setter returns before parent handlers finish.
                ValueChanged.InvokeAsync(value);

                // The timer is null until first render, so earlier assignments only store the
                // value.
                if (m_SearchTimer != null)
                {
                    // Stop followed by Start resets the countdown, so validation fires Delay ms
                    // after the last change. For example, three keystrokes 100 ms apart with a 500
                    // ms delay give one validation, 500 ms after the third.
                    m_SearchTimer.Stop();
                    m_SearchTimer.Start();
                }
            }
        }

        [Parameter]
        public EventCallback<string?> ValueChanged { get; set; }

        [Parameter]
        public EventCallback<string?> DelayedValueChanged { get; set; }

        /// <summary>
        /// Overwritten by Validate on every run. ProcessValidation only writes to the model when
        /// this is null or empty.
        /// </summary>
        [Parameter]
        public List<string>? InvalidMessages { get; set; }

        [Parameter]
        public string? PlaceHolder { get; set; }

        [Parameter]
        public string? AdditionalClasses { get; set; }

        [Parameter]
        public string? AdditionalContentContainerClasses { get; set; }

        [Parameter]
        public string? AdditionalReaderClasses { get; set; } = "text-secondary";

        [Parameter]
        public string? AdditionalRichTextClasses { get; set; }

        [Parameter]
        public bool FitReaderContent { get; set; } = true;

        [Parameter]
        public string Type { get; set; } = "text";

        [Parameter]
        public string Step { get; set; } = "any";

        /// <summary>
        /// Passed as strings straight to the number input's min and max attributes.
        /// </summary>
        [Parameter]
        public string Min { get; set; } = "-1000000000";

        [Parameter]
        public string Max { get; set; } = "1000000000";

        /// <summary>
        /// Only read at first render: values below 1 become 500 ms, and later changes do not alter
        /// the timer's interval.
        /// </summary>
        [Parameter]
        public double Delay { get; set; }

        [Parameter]
        public bool IsInputArea { get; set; }

        [Parameter]
        public bool IsReadOnly { get; set; }

        [Parameter]
        public bool SetFocusOnLoad { get; set; } = false;

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public bool Trim { get; set; } = true;

        [Parameter]
        public string TextAreaHeight { get; set; } = "6rem";

        /// <summary>
        /// When null, text inputs and textareas render maxlength as int.MaxValue.
        /// </summary>
        [Parameter]
        public int? MaxLength { get; set; }

        /// <summary>
        /// Checked in Validate alongside the attributes, with a built-in message.
        /// </summary>
        [Parameter]
        public int? MinLength { get; set; }

        [Parameter]
        public string? Title { get; set; }

        /// <summary>
        /// Is the user visiting or actively interacting with this input?
        /// </summary>
        [Parameter]
        public bool IsReadingView { get; set; }

        /// <summary>
        /// Starts true and is set by Validate. OnValueValidated fires only when it flips, so a
        /// value that is valid from the start raises no event.
        /// </summary>
        [Parameter]
        public bool IsValid { get; set; } = true;

        /// <summary>
        /// Applied in the reading view only when the value parses as a double. The empty default
        /// gives the number's default ToString output.
        /// </summary>
        [Parameter]
        public string? NumberFormat { get; set; } = "";
        
        [Parameter]
        public bool IsRichTextEditor { get; set; }

        [Parameter]
        public bool RichTextFloatingToolbar { get; set; } = true;

        [Parameter]
        public bool RichTextPasteImages { get; set; } = true;

        /// <summary>
        /// When set, the editor configuration also gets inline mode and this fixed toolbar
        /// container.
        /// </summary>
        [Parameter]
        public string? RichTextFloatingToolbarContainer { get; set; }

        /// <summary>
        /// One-shot retry timer for SetFocusOnLoad. It is cleared to null after it fires.
        /// </summary>
        private Timer? m_SetFocusTimer;
        private ElementReference m_ReadingText;

        /// <summary>
        /// m_Input is only captured by the plain input branches, so in rich-text mode or the
        /// reading view the call can fail. Every exception is swallowed.
        /// </summary>
        public async Task FocusAsync()
        {
            try
            {
                await m_Input.FocusAsync();
            }
            catch { }
        }

        /// <summary>
        /// Used by the reading view, the rich-text container and every plain input. It first enters
        /// edit mode (a no-op if already editing) and then raises OnFocused.
        /// </summary>
        private async void OnFocusIn()
        {
            await OnReadingClicked();
            await OnFocused.InvokeAsync();
        }
        
        /// <summary>
        /// Starts the finish timer rather than leaving edit mode at once. Before first render the
        /// timer is null, so only OnLostFocused is raised.
        /// </summary>
        private async void OnFocusOut()
        {
            if (m_FinishReadingEditTimer != null)
            {
                m_FinishReadingEditTimer.Start();
            }

            await OnLostFocused.InvokeAsync();
        }

        /// <summary>
        /// Built on first render. BuildRenderTree draws the rich-text editor only once m_EditorConf
        /// is non-null, so the editor appears from the render requested at the end of first-render
        /// setup.
        /// </summary>
        private Dictionary<string, object?>? m_EditorConf;
        private Dictionary<string, object?>? m_EditorAdditional;

        /// <summary>
        /// Set to the reading text's measured height plus 1rem when editing starts, and used as the
        /// textarea's inline height.
        /// </summary>
        private string m_ContentHeight = "auto";

        /// <summary>
        /// True while the reading view is replaced by an editor. m_Last_IsReadingEditing holds the
        /// value seen at the previous render, so OnAfterRenderAsync can spot the switch back to
        /// false.
        /// </summary>
        private bool m_IsReadingEditing = false;
        private bool m_Last_IsReadingEditing = false;

        /// <summary>
        /// Delay this so when we click out it won't flick back to reading mode
        /// </summary>
        private Timer? m_FinishReadingEditTimer;

        /// <summary>
        /// First render builds the editor settings, reads the property, runs an initial validation,
        /// creates the timers and hooks model change events. Later renders only detect the end of
        /// reading-mode editing and a swapped model.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Passed to the editor as extra attributes. In "disabled", an empty string marks
                // the attribute present and false leaves it off.
                m_EditorAdditional = new Dictionary<string, object?>
                {
                    { "placeholder" , PlaceHolder },
                    { "disabled" , Disabled ? "" : false },
                    { "readonly" , IsReadOnly },
                    { "forced_root_block" , "div" }
                };

                m_EditorConf = new Dictionary<string, object?>
                {
                    { "statusbar", false },
                    { "menubar", false },
                    { "toolbar" , new [] 
                    { 
                        "undo redo | fontsize | bold italic underline strikethrough | numlist bullist | alignleft aligncenter alignright | outdent indent | lineheight | forecolor backcolor | removeformat | link",
                        "table tabledelete | tableprops tablerowprops tablecellprops | tableinsertrowbefore tableinsertrowafter tabledeleterow | tableinsertcolbefore tableinsertcolafter tabledeletecol",
                    } },
                    { "toolbar_mode", "sliding" },
                    { "plugins" , "lists table autolink link" },
                    { "browser_spellcheck", true },
                    { "relative_urls", false },
                    { "remove_script_host", false },
                    { "link_context_toolbar", true },
                    { "paste_data_images", RichTextPasteImages },
                    { "document_base_url", "https://hub.example/" }
                };
            
                // Inline editing with a fixed toolbar container is switched on only when a
                // container is given.
                if (!string.IsNullOrEmpty(RichTextFloatingToolbarContainer))
                {
                    m_EditorConf.Add("inline", true);
                    m_EditorConf.Add("fixed_toolbar_container", RichTextFloatingToolbarContainer);
                }

                // Must run before Validate, which returns early while m_Property is null. It also
                // loads m_Value from the model without going through the setter.
                GetPropertyInfo();

                // Baseline for the unique check. If the model held "Alice" at first render, typing
                // "alice" skips OnValidateUnique.
                m_FirstRunValue = m_Value;

                // Validation also runs once on load, so DelayedValueChanged and possibly
                // OnValueValidated fire before any user input.
                await Validate();

                if (Delay < 1)
                {
                    Delay = 500;
                }

                // AutoReset false makes each restart fire at most once.
                m_SearchTimer = new Timer(Delay)
                {
                    AutoReset = false,
                    Enabled = false
                };

                // Elapsed is raised on a thread-pool thread, so the handler marshals back through
                // InvokeAsync.
                m_SearchTimer.Elapsed += SearchTimer_Elapsed;

                // Needed so the rich-text editor, which depends on m_EditorConf, and the first
                // validation result are rendered.
                StateHasChanged();

                // Calls page-level JavaScript functions by name, and only for plain textareas. The
                // Context checks skip the calls while no element has been captured.
                if (IsInputArea && !IsRichTextEditor)
                {
                    try
                    {
                        if (m_Input.Context != null)
                        {
                            await JSRuntime.InvokeVoidAsync("interceptTab", m_Input);
                        }

                        if (m_Input.Context != null)
                        {
                            await JSRuntime.InvokeVoidAsync("expandToContent", m_Input);
                        }
                    }
                    catch 
                    {
                        // Timing issue, not sure how to solve  
                    }
                }

                // When the model is an Observable, outside changes to the bound property are
                // pulled into the input.
                if (Model != null && Model.GetType().IsAssignableTo(typeof(Observable)))
                {
                    // Sync with outside events
                    Observable l_Observable = (Observable)Model;

                    // Only events for PropertyName react. The value is reloaded as a string
                    // straight into m_Value, ValueChanged is raised, and the timer restarts so
                    // validation and write-back follow.
                    l_Observable.PropertyChanged += (a, b) =>
                    {
                        if (b.PropertyName == PropertyName)
                        {
                            // Assumes GetPropertyInfo found the property. A null property value
                            // gives a null m_Value.
                            m_Value = m_Property!.GetValue(Model)?.ToString();
                            ValueChanged.InvokeAsync(m_Value);
                            
                            if (m_SearchTimer != null)
                            {
                                m_SearchTimer.Stop();
                                m_SearchTimer.Start();
                                StateHasChanged();
                            }
                        }
                    };
                }

                // Finish editing when we click outside us on another element
                m_FinishReadingEditTimer = new Timer()
                {
                    AutoReset = false,
                    Enabled = false,
                    Interval = 250
                };

                // Stops outside-click monitoring and leaves edit mode. The next OnAfterRenderAsync
                // sees the switch and raises OnLostFocused.
                m_FinishReadingEditTimer.Elapsed += async (a, b) =>
                {
                    m_FinishReadingEditTimer.Stop();

                    await ClickedOutsideSrv.StopMonitoring(Id);

                    m_IsReadingEditing = false;
                    StateHasChanged();
                };

                // Focus is tried right away and once more 300 ms later.
                if (SetFocusOnLoad)
                {
                    await FocusAsync();

                    // Sometimes the first time doesn't work, so after a small delay we try again
                    m_SetFocusTimer = new Timer(300)
                    {
                        AutoReset = false,
                        Enabled = false
                    };

                    m_SetFocusTimer.Elapsed += async (a, b) =>
                    {
                        m_SetFocusTimer.Stop();
                        m_SetFocusTimer = null;
                        await FocusAsync();
                    };

                    m_SetFocusTimer.Start();
                }
            }

            // Only meaningful in the reading view. m_Last_IsReadingEditing is updated first, so
            // each transition is handled once.
            if (IsReadingView && m_Last_IsReadingEditing != m_IsReadingEditing)
            {
                m_Last_IsReadingEditing = m_IsReadingEditing;

                if (!m_IsReadingEditing)
                {
                    // Ending edit
                    await OnLostFocused.InvokeAsync();
                }
            }

            // Runs after every render. The stored hash starts at 0, so the first check after first
            // render normally reports a change and reloads the value. The StateHasChanged here
            // triggers one more render, in which the hash matches and nothing repeats.
            if (ModalHasChanged())
            {
                GetPropertyInfo();
                StateHasChanged();
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Called when the model has been changed externally and we need to sync
        /// </summary>
        public async Task PropertyUpdated()
        {
            // Validation and write-back run only when the model's value actually differs from the
            // input's current value.
            if (GetPropertyInfo())
            {
                await ProcessValidation();
            }
        }

        /// <summary>
        /// Marshals onto the renderer's synchronization context, because ProcessValidation raises
        /// callbacks and requests renders.
        /// </summary>
        private async void SearchTimer_Elapsed(Object? p_Sender, ElapsedEventArgs p_Args)
        {
            m_SearchTimer!.Stop();
            await InvokeAsync(ProcessValidation);
        }

        /// <summary>
        /// Validates, writes to the model only when there are no messages, and then raises
        /// OnValueChanged whether or not the write happened.
        /// </summary>
        private async Task ProcessValidation()
        {
            await Validate();

            if (m_Property != null)
            {
                if (InvalidMessages == null || InvalidMessages.Count == 0)
                {
                    try
                    {
                        // String properties take Value as is. Other types go through their
                        // TypeDescriptor converter, so "42" becomes 42 for an int. A failed
                        // conversion, such as "abc" for an int, is ignored and leaves the model
                        // unchanged.
                        m_Property.SetValue(Model, m_Property.PropertyType == typeof(string) ? Value : System.ComponentModel.TypeDescriptor.GetConverter(m_Property.PropertyType).ConvertFromString(Value!));
                    }
                    catch { /* nop */ }
                }
            }

            await OnValueChanged.InvokeAsync(Value);
        }

        private System.Reflection.PropertyInfo? m_Property;

        /// <summary>
        /// Searches public, non-public, instance and static members. It returns true only when the
        /// value read differs from m_Value, and it sets m_Value directly, so ValueChanged is not
        /// raised and the timer does not restart.
        /// </summary>
        private bool GetPropertyInfo()
        {
            if (Model == null || string.IsNullOrEmpty(PropertyName))
            {
                return false;
            }

            m_Property = Model.GetType().GetProperty(PropertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

            // Stays "" when both reads throw, for example when the getter itself throws.
            string? l_Value = "";
            
            try
            {
                // The direct string cast fails for non-string properties, so the fallback uses
                // ToString. An int 5 becomes "5". A missing property gives null.
                l_Value = (string?)m_Property?.GetValue(Model);
            }
            catch
            {
                try
                {
                    l_Value = m_Property?.GetValue(Model)?.ToString();
                }
                catch { }
            }

            if (m_Value != l_Value)
            {
                m_Value = l_Value;
                return true;
            }

            return false;
        }

        private string m_IsValidCSS = "";

        private int m_HashCode = 0;
        /// <summary>
        /// Detects a different model by comparing GetHashCode with the value stored at the last
        /// call. A model whose hash depends on its content also reports a change after edits.
        /// </summary>
        private bool ModalHasChanged()
        {
            if (Model == null)
            {
                return false;
            }

            bool l_HasChanged = false;

            int l_NewHashCode = Model.GetHashCode();

            if (m_HashCode != l_NewHashCode)
            {
                l_HasChanged = true;
            }

            m_HashCode = l_NewHashCode;

            return l_HasChanged;
        }

        /// <summary>
        /// Records the model's value at first render. It is used only by the unique check.
        /// </summary>
        private string? m_FirstRunValue = null!;

        /// <summary>
        /// Attributes are matched by exact type, so subclasses and other validation attributes are
        /// skipped. "{property}" in a message is replaced with PropertyName.
        /// </summary>
        private async Task Validate()
        {
            if (m_Property == null)
            {
                return;
            }

            if (HasValidation)
            {
                var l_ErrorMessages = new List<string>();

                foreach (var l_Attribute in m_Property.GetCustomAttributes<System.ComponentModel.DataAnnotations.ValidationAttribute>())
                {
                    if (l_Attribute.GetType().Equals(typeof(System.ComponentModel.DataAnnotations.RequiredAttribute)))
                    {
                        // A Required attribute without an ErrorMessage never adds a failure here.
                        if (string.IsNullOrWhiteSpace(m_Value) && !string.IsNullOrWhiteSpace(l_Attribute.ErrorMessage))
                        {
                            l_ErrorMessages.Add(l_Attribute.ErrorMessage!.Replace("{property}", PropertyName));
                        }
                    }
                    else if (l_Attribute.GetType().Equals(typeof(UniqueAttribute)) && !string.IsNullOrWhiteSpace(m_Value) && !Value!.Equals(m_FirstRunValue, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Reached only for a non-blank value that differs from the first-render
                        // value, ignoring case.
                        var l_Args = new DelayedInputValidationArgs(Value!);
                        await OnValidateUnique.InvokeAsync(l_Args);

                        if (!l_Args.IsValid)
                        {
                            l_ErrorMessages.Add(l_Attribute.ErrorMessage!.Replace("{property}", PropertyName));
                        }
                    }
                    else if (l_Attribute.GetType().Equals(typeof(VerifiedAttribute)))
                    {
                        // Raised for every validation run, blank values included.
                        var l_Args = new DelayedInputValidationArgs(Value!);
                        await OnValidate.InvokeAsync(l_Args);

                        if (!l_Args.IsValid)
                        {
                            l_ErrorMessages.Add(l_Attribute.ErrorMessage!.Replace("{property}", PropertyName));
                        }
                    }
                    else if (l_Attribute.GetType().Equals(typeof(System.ComponentModel.DataAnnotations.StringLengthAttribute)))
                    {
                        var l_StrLength = (System.ComponentModel.DataAnnotations.StringLengthAttribute)l_Attribute;

                        // A null value always fails. With a minimum of 2 and a maximum of 5,
                        // "abcdef" (length 6) fails and "abc" passes.
                        if (m_Value == null || m_Value.Length < l_StrLength.MinimumLength || m_Value.Length > l_StrLength.MaximumLength)
                        {
                            l_ErrorMessages.Add(l_Attribute.ErrorMessage?.Replace("{property}", PropertyName)!);
                        }
                    }
                }

                if (MinLength != null)
                {
                    // With MinLength 3, "ab" adds "Name must have a length of at least 3" when
                    // PropertyName is "Name".
                    if (m_Value == null || (MinLength!.Value > m_Value.Length))
                    {
                        l_ErrorMessages.Add($"{PropertyName} must have a length of at least {MinLength.Value}");
                    }
                }

                // Either way the parameter is replaced by a new list, so an empty list means
                // valid.
                if (l_ErrorMessages.Count > 0)
                {
                    InvalidMessages = l_ErrorMessages;
                }
                else
                {
                    InvalidMessages = new List<string>();
                }

                // The CSS class follows every run, but OnValueValidated fires only on a change of
                // state.
                var l_New_IsValid = InvalidMessages.Count == 0;
                m_IsValidCSS = l_New_IsValid ? "is-valid" : "is-invalid";

                if (IsValid != l_New_IsValid)
                {
                    IsValid = l_New_IsValid;
                    await OnValueValidated.InvokeAsync(IsValid);
                }
            }
            else
            {
                m_IsValidCSS = "";
            }

            StateHasChanged();

            // Raised after every validation that gets past the m_Property check, including when
            // HasValidation is false.
            await DelayedValueChanged.InvokeAsync(Value);
        }

        /// <summary>
        /// Enter validates and writes back at once, without waiting for the timer, and then raises
        /// EnterPressed. A pending timer may still fire and run validation again.
        /// </summary>
        public async Task OnKeyDown(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "NumpadEnter")
            {
                await ProcessValidation();
                await EnterPressed.InvokeAsync();
            }
        }

        private Timer? m_SearchTimer;
        private ElementReference m_Input;
        private Editor m_RichInput = null!;
        /// <summary>
        /// A letters-and-digits string from GetRandomFileName with its dot removed, fixed per
        /// instance and used as the autocomplete value on text and number inputs.
        /// </summary>
        private string m_RandomAutoComplete = System.IO.Path.GetRandomFileName().Replace(".", "");

        [Parameter]
        public EventCallback EnterPressed { get; set; }

        /// <summary>
        /// Measures the reading text and switches to edit mode. It then waits 25 ms so the new
        /// render can capture m_Input, and for plain inputs resizes it, starts outside-click
        /// monitoring and focuses it. Rich text only sets the flag.
        /// </summary>
        private async Task OnReadingClicked()
        {
            if (m_IsReadingEditing)
            {
                return;
            }

            if (m_ReadingText.Context != null)
            {
                try
                {
                    var l_Height = await JSRuntime.InvokeAsync<string>("getComputedHeight", m_ReadingText);
                    // A measured "24px" becomes "calc(24px + 1rem)". Any JavaScript failure falls
                    // back to "auto".
                    m_ContentHeight = $"calc({l_Height} + 1rem)";
                }
                catch { m_ContentHeight = "auto"; }
            }
            else
            {
                m_ContentHeight = "auto";
            }

            m_IsReadingEditing = true;
            StateHasChanged();

            await Task.Delay(25);

            try
            {
                if (!IsRichTextEditor && m_Input.Context != null)
                {
                    await JSRuntime.InvokeVoidAsync("expandToContent", m_Input);

                    await ClickedOutsideSrv.StartMonitoring(Id, OnClickedOutside);

                    await m_Input.FocusAsync(true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Called back by ClickedOutsideSrv. The exit timer starts only for this component's Id or
        /// the editor container selector.
        /// </summary>
        private void OnClickedOutside(string id)
        {
            if (id == Id ||
                id == ".tox.tox-tinymce")
            {
                // Exit us
                m_FinishReadingEditTimer!.Start();
            }
        }

        /// <summary>
        /// While editing from the reading view, Escape starts the finish timer, so edit mode ends
        /// 250 ms later.
        /// </summary>
        public void OnKeyPress(KeyboardEventArgs args)
        {
            if (IsReadingView)
            {
                if (m_IsReadingEditing)
                {
                    if (args.Key == "Escape")
                    {
                        m_FinishReadingEditTimer!.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Resizes the textarea on each key release and then applies the Escape handling.
        /// </summary>
        private async Task OnTextAreaKeyUp(KeyboardEventArgs args)
        {
            await JSRuntime.InvokeVoidAsync("expandToContent", m_Input);
            OnKeyPress(args);
        }

        /// <summary>
        /// Type "date" is rendered by BuildTextInput, which does attach these pointer handlers, so
        /// this check is what skips capture for it.
        /// </summary>
        private async Task OnPointerDown(PointerEventArgs args)
        {
            if (Type != "date")
            {
                await MouseCapSrv.CaptureMouse(m_Input, args.PointerId);
            }
        }

        private async Task OnPointerUp(PointerEventArgs args)
        {
            if (Type != "date")
            {
                await MouseCapSrv.ReleaseMouse(m_Input, args.PointerId);
            }
        }

        /// <summary>
        /// Each branch uses its own fixed range of sequence numbers, and the helpers take
        /// consecutive numbers from the base they are given: three for stop-propagation and value
        /// binding, two for focus and pointer handlers. Keep new numbers from overlapping those
        /// ranges.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Rich-text mode renders nothing until first-render setup has built m_EditorConf.
            if (IsRichTextEditor)
            {
                if (m_EditorConf != null)
                {
                    BuildRichTextEditor(builder);
                }

                return;
            }

            if (IsReadingView && !m_IsReadingEditing)
            {
                BuildReadingView(builder);
                return;
            }

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "input-delayed-content-container " + AdditionalContentContainerClasses);
            AddStopPropagation(builder, 42);

            // IsInputArea takes precedence over Type, and Type is compared in lower case. For
            // example, "DATE" and "email" both fall through to BuildTextInput.
            if (IsInputArea)
            {
                BuildTextArea(builder);
            }
            else if (Type.ToLower() == "number")
            {
                BuildNumberInput(builder);
            }
            else if (Type.ToLower() == "datetime-local" || Type.ToLower() == "time")
            {
                BuildDateTimeInput(builder);
            }
            else
            {
                BuildTextInput(builder);
            }

            builder.AddContent(200, ChildContent);
            builder.CloseElement();

            // Messages render as siblings after the container, one invalid-feedback div each.
            if (InvalidMessages != null && HasValidation)
            {
                foreach (var l_Message in InvalidMessages)
                {
                    builder.OpenElement(201, "div");
                    builder.AddAttribute(202, "class", "invalid-feedback");
                    builder.AddContent(203, l_Message);
                    builder.CloseElement();
                }
            }
        }

        private void BuildRichTextEditor(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column input-delayed-richtext-container" + (IsReadOnly ? " read-only" : "") + " " + (string.IsNullOrWhiteSpace(AdditionalRichTextClasses) ? "" : AdditionalRichTextClasses));
            builder.AddAttribute(2, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocusIn));
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReadingClicked));
            AddStopPropagation(builder, 4);

            builder.OpenComponent<Editor>(7);
            builder.AddComponentParameter(8, "Id", Id);
            builder.AddComponentParameter(9, "ClassName", "input-delayed-richtext");
            builder.AddComponentParameter(10, "Conf", m_EditorConf);
            builder.AddComponentParameter(11, "AdditionalAttributes", m_EditorAdditional);
            builder.AddComponentParameter(12, "Inline", RichTextFloatingToolbar);
            builder.AddComponentParameter(13, "Disable", IsReadOnly);
            builder.AddComponentParameter(14, "Value", Value);
            // Editor changes go through the Value setter and so follow the same debounce and
            // write-back path as the plain inputs.
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Value = value));
            builder.AddComponentReferenceCapture(16, component => m_RichInput = (Editor)component);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void BuildReadingView(RenderTreeBuilder builder)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "reading-input hover-link " + AdditionalReaderClasses + " break-spaces " + (FitReaderContent ? "w-fc" : ""));
            builder.AddAttribute(22, "tabindex", "0");
            builder.AddAttribute(23, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocusIn));
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReadingClicked));
            AddStopPropagation(builder, 25);
            builder.AddElementReferenceCapture(28, element => m_ReadingText = element);

            // A blank value shows the placeholder in italics. A value that parses as a double is
            // shown through NumberFormat, and anything else as raw text.
            if (string.IsNullOrWhiteSpace(Value))
            {
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "fst-italic");
                builder.AddContent(31, PlaceHolder);
                builder.CloseElement();
            }
            else if (double.TryParse(Value, out var l_Number))
            {
                builder.AddContent(32, l_Number.ToString(NumberFormat));
            }
            else
            {
                builder.AddContent(33, Value);
            }

            builder.CloseElement();
        }

        private void BuildTextArea(RenderTreeBuilder builder)
        {
            builder.OpenElement(50, "textarea");
            builder.AddAttribute(51, "id", Id);
            builder.AddAttribute(52, "class", "input-delayed-textarea form-control " + m_IsValidCSS + " " + AdditionalClasses);
            builder.AddAttribute(53, "type", Type);
            builder.AddAttribute(54, "placeholder", PlaceHolder);
            builder.AddAttribute(55, "readonly", IsReadOnly);
            // An empty string renders the disabled attribute, and false leaves it off.
            builder.AddAttribute(56, "disabled", Disabled ? "" : (object)false);
            builder.AddAttribute(57, "maxlength", MaxLength ?? int.MaxValue);
            builder.AddAttribute(58, "title", Title);
            builder.AddAttribute(59, "autocomplete", "off");
            builder.AddAttribute(60, "aria-autocomplete", "list");
            builder.AddAttribute(61, "style", "height: " + m_ContentHeight + ";");
            builder.AddAttribute(62, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnTextAreaKeyUp));
            AddFocusHandlers(builder, 63);
            AddPointerCapture(builder, 65);
            AddValueBinding(builder, 67);
            builder.CloseElement();
        }

        private void BuildNumberInput(RenderTreeBuilder builder)
        {
            builder.OpenElement(80, "input");
            builder.AddAttribute(81, "id", Id);
            builder.AddAttribute(82, "class", "form-control " + m_IsValidCSS + " " + AdditionalClasses);
            builder.AddAttribute(83, "type", Type);
            builder.AddAttribute(84, "min", Min);
            builder.AddAttribute(85, "max", Max);
            builder.AddAttribute(86, "step", Step);
            builder.AddAttribute(87, "placeholder", PlaceHolder);
            builder.AddAttribute(88, "readonly", IsReadOnly);
            builder.AddAttribute(89, "disabled", Disabled ? "" : (object)false);
            builder.AddAttribute(90, "title", Title);
            builder.AddAttribute(91, "autocomplete", m_RandomAutoComplete);
            builder.AddAttribute(92, "aria-autocomplete", "list");
            AddFocusHandlers(builder, 93);
            builder.AddAttribute(95, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            AddPointerCapture(builder, 96);
            builder.AddAttribute(98, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyPress));
            AddValueBinding(builder, 99);
            builder.CloseElement();
        }

        private void BuildDateTimeInput(RenderTreeBuilder builder)
        {
            builder.OpenElement(110, "input");
            builder.AddAttribute(111, "id", Id);
            builder.AddAttribute(112, "class", "form-control " + m_IsValidCSS + " " + AdditionalClasses);
            builder.AddAttribute(113, "type", Type);
            builder.AddAttribute(114, "readonly", IsReadOnly);
            builder.AddAttribute(115, "disabled", Disabled ? "" : (object)false);
            builder.AddAttribute(116, "title", Title);
            AddFocusHandlers(builder, 117);
            builder.AddAttribute(119, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            builder.AddAttribute(120, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyPress));
            AddValueBinding(builder, 121);
            builder.CloseElement();
        }

        private void BuildTextInput(RenderTreeBuilder builder)
        {
            builder.OpenElement(130, "input");
            builder.AddAttribute(131, "id", Id);
            builder.AddAttribute(132, "class", "form-control " + m_IsValidCSS + " " + AdditionalClasses);
            builder.AddAttribute(133, "type", Type);
            builder.AddAttribute(134, "placeholder", PlaceHolder);
            builder.AddAttribute(135, "readonly", IsReadOnly);
            builder.AddAttribute(136, "disabled", Disabled ? "" : (object)false);
            builder.AddAttribute(137, "maxlength", MaxLength ?? int.MaxValue);
            builder.AddAttribute(138, "title", Title);
            builder.AddAttribute(139, "autocomplete", m_RandomAutoComplete);
            builder.AddAttribute(140, "aria-autocomplete", "list");
            AddFocusHandlers(builder, 141);
            builder.AddAttribute(143, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            AddPointerCapture(builder, 144);
            builder.AddAttribute(146, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyPress));
            AddValueBinding(builder, 147);
            builder.CloseElement();
        }

        private static void AddStopPropagation(RenderTreeBuilder builder, int sequence)
        {
            // Click and mouse-over/out events stop at this element and do not reach parent
            // handlers.
            builder.AddEventStopPropagationAttribute(sequence, "onclick", true);
            builder.AddEventStopPropagationAttribute(sequence + 1, "onmouseover", true);
            builder.AddEventStopPropagationAttribute(sequence + 2, "onmouseout", true);
        }

        private void AddFocusHandlers(RenderTreeBuilder builder, int sequence)
        {
            builder.AddAttribute(sequence, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocusIn));
            builder.AddAttribute(sequence + 1, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocusOut));
        }

        private void AddPointerCapture(RenderTreeBuilder builder, int sequence)
        {
            builder.AddAttribute(sequence, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerDown));
            builder.AddAttribute(sequence + 1, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerUp));
        }

        /// <summary>
        /// Binds on oninput, so Value, and with it the debounce timer, updates on every keystroke
        /// rather than on change. SetUpdatesAttributeName tells the renderer this event updates the
        /// value attribute. The reference capture is what makes m_Input usable for focus and
        /// JavaScript calls.
        /// </summary>
        private void AddValueBinding(RenderTreeBuilder builder, int sequence)
        {
            builder.AddAttribute(sequence, "value", Value);
            builder.AddAttribute(sequence + 1, "oninput", EventCallback.Factory.CreateBinder(this, (string? value) => Value = value, Value));
            builder.SetUpdatesAttributeName("value");
            builder.AddElementReferenceCapture(sequence + 2, element => m_Input = element);
        }

        public delegate string ValueChangedHandler(string value);

        public async ValueTask DisposeAsync()
        {
            if (m_RichInput != null)
            {
                await Task.CompletedTask;
            }
        }
    }
}
