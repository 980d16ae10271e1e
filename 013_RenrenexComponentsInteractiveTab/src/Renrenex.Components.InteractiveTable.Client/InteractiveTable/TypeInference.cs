/*
 * Helpers that write a generic Blazor component into a render tree so that its type argument is
 * inferred from the arguments passed, rather than written out by the caller. Each method opens the
 * component at seq, adds each parameter under its own sequence number, then closes it. Parameters
 * must be added between the open and the close, and sequence numbers should stay the same across
 * renders so the diff can match frames.
 */
namespace __Blazor.Renrenex.Components.InteractiveTable.Client.InteractiveTable
{
    internal static class TypeInference
    {
        /// <summary>
        /// TValue is taken from the type of __arg0, so the value's static type decides which
        /// descendants receive the cascaded value.
        /// </summary>
        public static void CreateCascadingValue_0<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, global::Microsoft.AspNetCore.Components.RenderFragment __arg1)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.CascadingValue<TValue>>(seq);
        __builder.AddComponentParameter(__seq0, "Value", __arg0);
        __builder.AddComponentParameter(__seq1, "ChildContent", __arg1);
        __builder.CloseComponent();
        }
        public static void CreateCascadingValue_1<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, global::Microsoft.AspNetCore.Components.RenderFragment __arg1)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.CascadingValue<TValue>>(seq);
        __builder.AddComponentParameter(__seq0, "Value", __arg0);
        __builder.AddComponentParameter(__seq1, "ChildContent", __arg1);
        __builder.CloseComponent();
        }
        /// <summary>
        /// TItem is inferred from Items and ItemContent; the float ItemSize and the spacer element
        /// name feed the virtualizer's row measurement.
        /// </summary>
        public static void CreateVirtualize_2<TItem>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, int __arg0, int __seq1, global::System.Collections.Generic.ICollection<TItem> __arg1, int __seq2, global::System.String __arg2, int __seq3, global::System.Single __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment<TItem> __arg4, int __seq5, global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Web.Virtualization.PlaceholderContext> __arg5)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.Virtualization.Virtualize<TItem>>(seq);
        __builder.AddComponentParameter(__seq0, "OverscanCount", __arg0);
        __builder.AddComponentParameter(__seq1, "Items", __arg1);
        __builder.AddComponentParameter(__seq2, "SpacerElement", __arg2);
        __builder.AddComponentParameter(__seq3, "ItemSize", __arg3);
        __builder.AddComponentParameter(__seq4, "ItemContent", __arg4);
        __builder.AddComponentParameter(__seq5, "Placeholder", __arg5);
        __builder.CloseComponent();
        }
    }
}
