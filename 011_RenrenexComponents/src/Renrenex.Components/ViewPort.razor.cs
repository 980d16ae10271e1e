/*
 * Shows child content inside a wrapper element, scaled to fit on load, then lets the user pan it
 * by dragging and zoom it with the mouse wheel. ContentLoaded must run first: it measures both
 * elements through the JS function "getComputedSize", computes the fit scale and clears
 * m_LoadingImage, and until then every mouse handler returns at once. The handlers share the scale
 * and offset fields, and each ends by calling TranslateImage, which sends them through
 * ViewPortClientService. Offsets are kept in unscaled content units.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Renrenex.Components;

public partial class ViewPort : ComponentBase
{
	[Parameter]
	public RenderFragment? ChildContent { set; get; }

	[Parameter]
	public bool ForceCentered { set; get; }

	[Inject]
	private IJSRuntime JSRuntime { set; get; } = null!;

	[Inject]
	private ViewPortClientService ViewPortSrv { set; get; } = null!;

	private ElementReference m_Content;
	private bool m_LoadingImage = true;
	private ElementReference m_ContentWrapper;
	private double m_ScaleFactor = 1;
	private double m_ImageHeight = 0;
	private double m_ImageWidth = 0;
	private double m_WrapperHeight = 0;
	private double m_WrapperWidth = 0;
	private bool m_IsMouseDown = false;
	private double m_LastPointerPosX = 0;
	private double m_LastPointerPosY = 0;
	private double m_CurrentOffsetX = 0;
	private double m_CurrentOffsetY = 0;

	public async Task ContentLoaded()
	{
		// Nothing is done until the content element has been rendered, or once the content has
		// already been laid out.
		if (m_Content.Context is null || !m_LoadingImage)
		{
			return;
		}

		m_ScaleFactor = 1;
		m_ImageHeight = 0;
		m_ImageWidth = 0;
		m_CurrentOffsetX = 0;
		m_CurrentOffsetY = 0;

		await ViewPortSrv.ClearTranslation(m_Content);

		(double L_ImageWidth, double L_ImageHeight) l_ImageSize = await GetElementSize(m_Content);
		(double L_WrapperWidth, double L_WrapperHeight) l_WrapperSize = await GetElementSize(m_ContentWrapper);

		m_ImageWidth = l_ImageSize.L_ImageWidth;
		m_ImageHeight = l_ImageSize.L_ImageHeight;
		m_WrapperWidth = l_WrapperSize.L_WrapperWidth;
		m_WrapperHeight = l_WrapperSize.L_WrapperHeight;
		m_ScaleFactor = GetScaleFactor();

		await TranslateImage();
		m_LoadingImage = false;

		StateHasChanged();
	}

	private void OnMouseDown(MouseEventArgs e)
	{
		if (m_LoadingImage)
		{
			return;
		}

		m_IsMouseDown = true;
		m_LastPointerPosX = e.OffsetX;
		m_LastPointerPosY = e.OffsetY;
	}

	private void OnMouseUp(MouseEventArgs e)
	{
		if (m_LoadingImage)
		{
			return;
		}

		m_IsMouseDown = false;
	}

	private async Task OnMouseMove(MouseEventArgs e)
	{
		if (m_LoadingImage || !m_IsMouseDown)
		{
			return;
		}

		if (m_LastPointerPosX != e.OffsetX)
		{
			// Dividing by the scale turns screen pixels into content units: at scale 2, a 10px
			// drag adds 5 to the offset.
			m_CurrentOffsetX += (e.OffsetX - m_LastPointerPosX) / m_ScaleFactor;
			m_LastPointerPosX = e.OffsetX;
		}

		if (m_LastPointerPosY != e.OffsetY)
		{
			m_CurrentOffsetY += (e.OffsetY - m_LastPointerPosY) / m_ScaleFactor;
			m_LastPointerPosY = e.OffsetY;
		}

		await TranslateImage();
	}

	private async Task OnMouseWheel(WheelEventArgs e)
	{
		if (m_LoadingImage)
		{
			return;
		}

		// This is the content-space point under the pointer, measured from the wrapper centre. It
		// is recomputed after zooming, and the offset is shifted by the difference so the same
		// point stays under the pointer. Example with wrapper width 100, pointer at 70, offset 0:
		// at scale 1 the point is 20; at 1.2 it would be 16.67, so the offset becomes -3.33 and
		// (70-50+4)/1.2 gives 20 again.
		double l_MousePosX = (e.OffsetX - m_WrapperWidth * 0.5 - m_CurrentOffsetX * m_ScaleFactor) / (m_ScaleFactor);
		double l_MousePosY = (e.OffsetY - m_WrapperHeight * 0.5 - m_CurrentOffsetY * m_ScaleFactor) / (m_ScaleFactor);

		// A positive DeltaY zooms out by 0.8. Any other value, including zero, zooms in by 1.2.
		if (e.DeltaY > 0)
		{
			m_ScaleFactor *= 0.8;
		}
		else
		{
			m_ScaleFactor *= 1.2;
		}

		double l_NewMousePosX = (e.OffsetX - m_WrapperWidth * 0.5 - m_CurrentOffsetX * m_ScaleFactor) / (m_ScaleFactor);
		double l_NewMousePosY = (e.OffsetY - m_WrapperHeight * 0.5 - m_CurrentOffsetY * m_ScaleFactor) / (m_ScaleFactor);
		m_CurrentOffsetX += (l_NewMousePosX - l_MousePosX) / 1.0;
		m_CurrentOffsetY += (l_NewMousePosY - l_MousePosY) / 1.0;

		await TranslateImage();
	}

	/// <summary>
	/// The smaller of the two ratios makes the whole content fit. For a 400x200 image in a 200x200
	/// wrapper, the ratios are 0.5 and 1, so the result is 0.5.
	/// </summary>
	private double GetScaleFactor()
	{
		double l_WidthFactor;
		if (m_ImageWidth < m_WrapperWidth)
		{
			l_WidthFactor = m_WrapperWidth / m_ImageWidth;
		}
		else
		{
			l_WidthFactor = m_WrapperWidth / m_ImageWidth;
		}

		double l_HeightFactor;
		if (m_ImageHeight < m_WrapperHeight)
		{
			l_HeightFactor = m_WrapperHeight / m_ImageHeight;
		}
		else
		{
			l_HeightFactor = m_WrapperHeight / m_ImageHeight;
		}

		return Math.Min(l_WidthFactor, l_HeightFactor);
	}

	private async Task<(double L_ImageWidth, double L_ImageHeight)> GetElementSize(ElementReference element)
	{
		// The JS result is read as "width,height", with any "px" removed. It is parsed with the
		// invariant culture so the decimal point does not depend on the locale.
		string[] l_ContentSize = (await JSRuntime.InvokeAsync<string>("getComputedSize", element)).Split(',');
		return (double.Parse(l_ContentSize[0].Replace("px", ""), CultureInfo.InvariantCulture), double.Parse(l_ContentSize[1].Replace("px", ""), CultureInfo.InvariantCulture));
	}

	private async Task TranslateImage()
	{
		double l_ScaledWidth = m_ImageWidth * m_ScaleFactor;
		double l_ScaledHeight = m_ImageHeight * m_ScaleFactor;

		// This is the top-left corner of the scaled content when it is centred in the wrapper.
		double l_ImageBeginX = (m_WrapperWidth - l_ScaledWidth) * 0.5;
		double l_ImageBeginY = (m_WrapperHeight - l_ScaledHeight) * 0.5;

		// On an axis where the content is smaller than the wrapper, it is recentred. Otherwise the
		// offset is clamped so no gap opens at either edge.
		if (ForceCentered)
		{
			double l_StartX = l_ImageBeginX + m_CurrentOffsetX;
			double l_EndX = l_StartX + l_ScaledWidth;

			double l_StartY = l_ImageBeginY + m_CurrentOffsetY;
			double l_EndY = l_StartY + l_ScaledHeight;

			if (l_ScaledWidth < m_WrapperWidth)
			{
				m_CurrentOffsetX = 0;
			}
			else if (l_StartX > 0)
			{
				m_CurrentOffsetX -= l_StartX;
			}
			else if ((l_EndX - m_WrapperWidth) < 0)
			{
				m_CurrentOffsetX -= (l_EndX - m_WrapperWidth);
			}

			if (l_ScaledHeight <= m_WrapperHeight)
			{
				m_CurrentOffsetY = 0;
			}
			else if (l_StartY > 0)
			{
				m_CurrentOffsetY -= l_StartY;
			}
			else if ((l_EndY - m_WrapperHeight) < 0)
			{
				m_CurrentOffsetY -= (l_EndY - m_WrapperHeight);
			}
		}

		await ViewPortSrv.Translate(m_Content, m_ScaleFactor, l_ImageBeginX, l_ImageBeginY, m_CurrentOffsetX, m_CurrentOffsetY);
	}
}
