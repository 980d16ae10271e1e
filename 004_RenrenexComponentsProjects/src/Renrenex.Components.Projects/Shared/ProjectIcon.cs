/*
 * Renders a project's client logo, trying a five-character-prefix image, then a
 * three-character-prefix image, then a generic fallback. Setting ProjectNumber resets the attempt
 * state and calls SetImageSrc to choose the first source. The image's onerror handler walks down
 * that chain, and its onload handler records which prefix worked. Those results go into a static
 * dictionary shared by every instance, so later icons with the same prefixes can start at the
 * known image or skip straight to the Buildings icon.
 */
using Renrenex.Components.Icons;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;

namespace Renrenex.Components.Projects.Shared;

[Authorize(Policy = "authenticated")]
public class ProjectIcon : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute on every element this component renders.
    /// </summary>
    private const string ScopeAttribute = "b-cwj3wx973e";

    private string? m_CurrentImage;
    /// <summary>
    /// Attempt state: 0 means the five-character image is being tried, 1 the three-character image,
    /// 2 no logo (Buildings is shown), and 3 a source taken from the cache.
    /// </summary>
    private int m_CurrentImageError;
    private string? m_ProjectNumber;

    /// <summary>
    /// Keyed by the hash of "ProjectIcon" plus a prefix, so the five- and three-character entries
    /// never share a key string.
    /// </summary>
    private static Dictionary<int, bool> m_ExistImages = [];

    /// <summary>
    /// Stays false until a ProjectNumber differing from the current one is set, so the Buildings
    /// placeholder shows first.
    /// </summary>
    private bool m_ShowIcon = false;
    private bool m_IconLoaded;

    [Parameter]
    public string? ProjectNumber
    {
        get => m_ProjectNumber;

        set
        {
            if (m_ProjectNumber != value)
            {
                m_ProjectNumber = value;
                // Restarts the fallback chain for the new number.
                m_CurrentImageError = 0;

                SetImageSrc();
                StateHasChanged();
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "client-logo-container");
        builder.AddAttribute(2, ScopeAttribute);

        if (m_ShowIcon && m_CurrentImageError != 2)
        {
            // The image stays hidden until onload fires, so a broken image is never seen while
            // fallbacks are tried.
            var imageClass = "client-logo" + (m_IconLoaded ? "" : " invisible");

            builder.OpenElement(3, "img");
            builder.AddAttribute(4, "class", imageClass);
            builder.AddAttribute(5, "src", m_CurrentImage);
            builder.AddAttribute(6, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, OnImageLoaded));
            builder.AddAttribute(7, "onerror", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, OnImageError));
            builder.AddAttribute(8, ScopeAttribute);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "style", "width: 21px");
            builder.AddAttribute(11, ScopeAttribute);
            builder.OpenComponent<Buildings>(12);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private bool HasProjectPrefix()
    {
        // Requires at least six characters so both Substring(0, 5) and Substring(0, 3) are in
        // range.
        return !string.IsNullOrWhiteSpace(ProjectNumber) && ProjectNumber.Length > 5;
    }

    private void OnImageLoaded()
    {
        if (HasProjectPrefix())
        {
            int lightHash = ("ProjectIcon" + ProjectNumber!.Substring(0, 3)).GetHashCode();
            int boldHash = ("ProjectIcon" + ProjectNumber.Substring(0, 5)).GetHashCode();

            // With "ABC12-7", state 0 means ABC12.png loaded. State 1 means ABC12.png failed and
            // ABC.png loaded, so both outcomes are recorded.
            if (m_CurrentImageError == 0)
            {
                m_ExistImages.TryAdd(boldHash, true);
            }
            else if (m_CurrentImageError == 1)
            {
                m_ExistImages.TryAdd(boldHash, false);
                m_ExistImages.TryAdd(lightHash, true);
            }
        }

        m_IconLoaded = true;
        StateHasChanged();
    }

    private void OnImageError()
    {
        if (!HasProjectPrefix())
        {
            m_CurrentImage = "clientlogos/VALVOLIO.png";
            return;
        }

        // The post-increment tests the old value: the first failure moves from 0 to 1 and retries
        // with the three-character prefix.
        if (m_CurrentImageError++ == 0)
        {
            m_CurrentImage = "clientlogos/" + ProjectNumber!.Substring(0, 3) + ".png";
            return;
        }

        int lightHash = ("ProjectIcon" + ProjectNumber!.Substring(0, 3)).GetHashCode();
        int boldHash = ("ProjectIcon" + ProjectNumber.Substring(0, 5)).GetHashCode();

        // TryAdd keeps any existing entry, so results cached earlier are not overwritten.
        m_ExistImages.TryAdd(boldHash, false);
        m_ExistImages.TryAdd(lightHash, false);

        m_CurrentImage = "clientlogos/VALVOLIO.png";
    }

    private async void SetImageSrc()
    {
        if (string.IsNullOrWhiteSpace(ProjectNumber) || ProjectNumber.Length <= 5)
        {
            m_CurrentImage = "clientlogos/VALVOLIO.png";
        }
        else
        {
            int lightHash = ("ProjectIcon" + ProjectNumber.Substring(0, 3)).GetHashCode();
            int boldHash = ("ProjectIcon" + ProjectNumber.Substring(0, 5)).GetHashCode();

            // A cache hit sets state 3 or 2; a miss leaves state 0, so onerror starts the chain
            // from the top.
            if (m_ExistImages.TryGetValue(boldHash, out var boldExist))
            {
                if (boldExist)
                {
                    m_CurrentImageError = 3;
                    m_CurrentImage = "clientlogos/" + ProjectNumber.Substring(0, 5) + ".png";
                }
                else
                {
                    if (m_ExistImages.TryGetValue(lightHash, out var lightExist) && lightExist)
                    {
                        m_CurrentImageError = 3;
                        m_CurrentImage = "clientlogos/" + ProjectNumber.Substring(0, 3) + ".png";
                    }
                    else
                    {
                        // State 2 makes BuildRenderTree draw the Buildings icon instead of an img.
                        m_CurrentImageError = 2;
                        m_CurrentImage = "clientlogos/valvolio.png";
                    }
                }
            }
            else
            {
                m_CurrentImage = "clientlogos/" + ProjectNumber.Substring(0, 5) + ".png";
            }
        }

        m_ShowIcon = true;
        StateHasChanged();
    }

    public void Dispose()
    {
    }
}
