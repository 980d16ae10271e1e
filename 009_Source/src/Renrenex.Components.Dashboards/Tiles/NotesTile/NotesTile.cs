/*
 * Gives the tile an inline rich-text editor whose content is saved back to the dashboard after
 * typing pauses. On the first render, OnAfterRender copies Tile.Notes into the backing field,
 * hooks the timer and builds the editor settings; the editor is rendered only once those settings
 * exist. Each change to Value restarts a 250 ms one-shot timer. When it fires, OnTimerElapsed
 * writes Value into Tile.Notes and passes the tile to ViewModel.UpdateTile, so a burst of edits
 * causes one save.
 */
using Renrenex.Components.Associates;
using Renrenex.Components.Dashboards.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Timers;
using TinyMCE.Blazor;

namespace Renrenex.Components.Dashboards.Tiles
{
    [Authorize(Policy = "authenticated")]
    [TileGalleryItem(Name = "notepad", Description = "a scratch pad for you to keep notes", Sort = 1, Height = 8, Width = 8, SchemaType = typeof(DashboardTile_Notes))]
    public class NotesTile : DashboardTileBase<DashboardTile_Notes>, IDisposable
    {
        [Inject] private AssociateClientService AssociateSrv { get; set; } = null;

        /// <summary>
        /// Defaults to a fresh GUID per instance, so several notepads on one page get distinct
        /// editor ids.
        /// </summary>
        [Parameter] public string Id { get; set; } = Guid.NewGuid().ToString();

        Dictionary<string, object> m_EditorConf;

        Dictionary<string, object> m_EditorAdditional;

        /// <summary>
        /// A one-shot 250 ms debounce timer; AutoReset false makes it fire once per Start.
        /// </summary>
        System.Timers.Timer m_Timer = new System.Timers.Timer(250d)
        {
            AutoReset = false,
            Enabled = false
        };

        private string m_Value;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Nothing renders until the first-render setup has filled in the editor settings.
            if (m_EditorConf != null)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "d-flex flex-column input-delayed-richtext-container");
                // Click and mouse-over/out events stop here, so they do not reach the elements
                // enclosing the tile.
                Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 2, "onclick", true);
                Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 3, "onmouseover", true);
                Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 4, "onmouseout", true);
                __builder.OpenElement(5, "div");
                __builder.AddAttribute(6, "class", "w-100 h-100 pe-2 overflow-auto input-delayed-richtext");
                __builder.OpenComponent<Editor>(7);
                __builder.AddComponentParameter(8, "Id", Id);
                __builder.AddComponentParameter(9, "ClassName", "input-delayed-richtext");
                __builder.AddComponentParameter(10, "Conf", m_EditorConf);
                __builder.AddComponentParameter(11, "AdditionalAttributes", m_EditorAdditional);
                __builder.AddComponentParameter(12, "Inline", true);
                __builder.AddComponentParameter(13, "Value", Value);
                // Edits made in the editor flow back through the Value setter, which schedules the
                // save.
                __builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, (string __value) => Value = __value, Value)));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }

        [Parameter]
        public string Value
        {
            get => m_Value;
            set
            {
                // Example: edits at 0, 100 and 200 ms each restart the timer, so it fires once at
                // about 450 ms. Setting the same text again does not restart it.
                if(m_Value != value)
                {
                    m_Value = value;
                    m_Timer.Stop();
                    m_Timer.Start();
                }
            }
        }

        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // Writes the field, not the property, so loading the stored notes does not
                // schedule a save.
                m_Value = Tile.Notes;
                m_Timer.Elapsed += OnTimerElapsed;

                m_EditorAdditional = new Dictionary<string, object>() { { "placeholder", "add notes here" } };
                m_EditorConf = new Dictionary<string, object>
                {
                    { "menubar", false },
                    { "toolbar",  new string[] {
                        "undo redo | fontsize | bold italic underline strikethrough | numlist bullist",
                        "alignleft aligncenter alignright | outdent indent | lineheight | forecolor backcolor | removeformat",
                        "table tabledelete | tableprops tablerowprops tablecellprops | tableinsertrowbefore tableinsertrowafter tabledeleterow | tableinsertcolbefore tableinsertcolafter tabledeletecol"
                    } },
                    { "toolbar_mode", "wrap" },
                    { "plugins", "lists table" },
                    { "browser_spellcheck", true },
                };
                // Re-renders so the editor appears now that its settings exist.
                StateHasChanged();
            }
            base.OnAfterRender(firstRender);
        }


        private async void OnTimerElapsed(object sender, ElapsedEventArgs args)
        {
            // Runs on the timer's thread-pool thread. The handler is async void, so the timer does
            // not wait for the save.
            Tile.Notes = Value;
            await ViewModel.UpdateTile(Tile);
        }

        public void Dispose()
        {
        }
    }
}
