// The global functions the hub's parts call through IJSRuntime (index.html loads this script before Blazor).
(() => {
    const byId = id => document.getElementById(id);
    const elementOf = elementOrId => typeof elementOrId === 'string' ? byId(elementOrId) : elementOrId;
    const rectById = id => byId(id)?.getBoundingClientRect() ?? new DOMRect();

    // sizes and scrolling of an element
    Object.assign(window, {
        getClientHeight: element => element.clientHeight,
        getScrollHeight: element => element.scrollHeight,
        getScrollWidth: element => element.scrollWidth,
        getScrollTop: element => element.scrollTop,
        getScrollLeft: element => element.scrollLeft,
        getScrollOffset: element => element.scrollHeight - element.scrollTop - element.clientHeight,
        getOffsetHeight: element => element.offsetHeight,
        getOffsetWidth: element => element.offsetWidth,
        getScrollRight: id => { const l_Element = byId(id); return l_Element ? l_Element.offsetLeft + l_Element.offsetWidth : 0; },
        setScrollTop: (element, value) => { element.scrollTop = value; },
        setScrollLeft: (element, value) => { element.scrollLeft = value; },
        getComputedSize: element => { const l_Style = getComputedStyle(element); return `${l_Style.width},${l_Style.height}`; },
        getComputedSizeById: id => window.getComputedSize(byId(id)),
        getComputedHeight: element => getComputedStyle(element).height,
        getElementTopLeft: id => { const l_Box = rectById(id); return `${l_Box.left},${l_Box.top}`; },
        getElementRefTopLeft: element => { const l_Box = element.getBoundingClientRect(); return `${l_Box.top},${l_Box.left}`; },
        getOffsetTopDoubleById: id => rectById(id).top,
        getOffsetLeftDoubleById: id => rectById(id).left,
        getOffsetRightDoubleById: id => rectById(id).right,
        getOffsetBottomDoubleById: id => rectById(id).bottom,
        getOffsetWidthDoubleById: id => byId(id)?.offsetWidth ?? 0,
        getOffsetHeightDoubleById: id => byId(id)?.offsetHeight ?? 0,
        scrollElementIdIntoView: (id, block, behavior, inline) => byId(id)?.scrollIntoView({ block: block ?? 'start', behavior: behavior ?? 'auto', inline: inline ?? 'nearest' }),
        jumpElementIdIntoView: (id, block) => byId(id)?.scrollIntoView({ block: block ?? 'start', behavior: 'instant' }),
        // marks a sticky element with "is-stuck" while it sticks to the top of its scroll area
        observeStickyViewPort: element => new IntersectionObserver(([entry]) => entry.target.classList.toggle('is-stuck', entry.intersectionRatio < 1),
            { rootMargin: '-1px 0px 0px 0px', threshold: [1] }).observe(element),
        removeElement: element => element?.remove(),
        translateImage: (element, width, height, x, y, offsetX, offsetY) => {
            Object.assign(element.style, { width: width, height: height, transform: `translate(${x}, ${y}) translate(${offsetX}, ${offsetY})` });
        }
    });

    // text areas: Tab inserts a tab, the height follows the content
    Object.assign(window, {
        interceptTab: element => element.addEventListener('keydown', event => {
            if (event.key !== 'Tab') return;
            event.preventDefault();
            element.setRangeText('\t', element.selectionStart, element.selectionEnd, 'end');
            element.dispatchEvent(new Event('input', { bubbles: true }));
        }),
        expandToContent: element => {
            element.style.height = 'auto';
            element.style.height = `${element.scrollHeight + element.offsetHeight - element.clientHeight}px`;
        }
    });

    // clipboard, printing, windows, full screen
    Object.assign(window, {
        clipboardCopy: text => navigator.clipboard.writeText(text),
        clipboardCopyHtml: html => navigator.clipboard.write([new ClipboardItem({
            'text/html': new Blob([html], { type: 'text/html' }),
            'text/plain': new Blob([new DOMParser().parseFromString(html, 'text/html').body.innerText], { type: 'text/plain' })
        })]),
        printPage: () => window.print(),
        blazorOpenInTab: url => window.open(url, '_blank'),
        blazorOpenInWindow: url => window.open(url, '_blank', 'popup'),
        toggleFullScreen: () => document.fullscreenElement ? document.exitFullscreen() : document.documentElement.requestFullscreen(),
        enterFullScreen: id => byId(id)?.requestFullscreen(),
        exitFullScreen: id => document.fullscreenElement ? document.exitFullscreen() : null
    });

    // BrowserResizeClientService: the window was resized
    window.addEventListener('resize', () => DotNet.invokeMethodAsync('Renrenex.Components', 'OnBrowserResize'));

    // MouseCaptureClientService: pointer capture by element or element id
    Object.assign(window, {
        captureMouse: (elementOrId, pointerId) => { try { elementOf(elementOrId)?.setPointerCapture(pointerId); } catch { /* the pointer is no longer down */ } },
        releaseMouse: (elementOrId, pointerId) => { try { elementOf(elementOrId)?.releasePointerCapture(pointerId); } catch { /* not captured */ } }
    });

    // ClickedOutsideClientService: a pointer going down outside a monitored element reports that element's id
    const m_Monitored = new Set();
    document.addEventListener('pointerdown', event => {
        for (const l_Id of [...m_Monitored]) {
            const l_Element = byId(l_Id);
            if (l_Element && !l_Element.contains(event.target)) {
                DotNet.invokeMethodAsync('Renrenex.Components', 'OnClickedOutside', l_Id);
            }
        }
    }, true);
    Object.assign(window, {
        startClickedOutside: id => { m_Monitored.add(id); },
        stopClickedOutside: id => { m_Monitored.delete(id); }
    });

    // PdfJSClientService: PDFs by number, from a URL or bytes, rendered with pdf.js (from npm, copied into lib/pdfjs)
    const c_Assembly = 'Renrenex.Components';
    const m_Pdfs = new Map();
    let m_PdfJS = null;
    const pdfJS = async () => {
        m_PdfJS ??= import(new URL('lib/pdfjs/pdf.min.mjs', document.baseURI).href).then(fun => {
            fun.GlobalWorkerOptions.workerSrc = new URL('lib/pdfjs/pdf.worker.min.mjs', document.baseURI).href;
            return fun;
        });
        return m_PdfJS;
    };
    window.blazorPdfJS = {
        loadPDF: async (pdfId, pathOrBytes) => {
            const l_PdfJS = await pdfJS();
            const l_Document = await l_PdfJS.getDocument(typeof pathOrBytes === 'string' ? { url: pathOrBytes } : { data: pathOrBytes }).promise;
            m_Pdfs.set(pdfId, l_Document);
            await DotNet.invokeMethodAsync(c_Assembly, 'OnFileLoaded', pdfId, l_Document.numPages);
        },
        unloadPDF: pdfId => {
            m_Pdfs.get(pdfId)?.destroy();
            m_Pdfs.delete(pdfId);
        },
        renderPDF: async (pdfId, canvasId, page) => {
            const l_Document = m_Pdfs.get(pdfId);
            const l_Canvas = byId(canvasId);
            if (!l_Document || !l_Canvas) return;
            const l_Page = await l_Document.getPage(page);
            const l_Size = l_Page.getViewport({ scale: 1 });
            const l_Scale = await DotNet.invokeMethodAsync(c_Assembly, 'OnPagePreRendered', pdfId, page, canvasId, l_Size.width, l_Size.height, 1);
            const l_Viewport = l_Page.getViewport({ scale: l_Scale });
            l_Canvas.width = l_Viewport.width;
            l_Canvas.height = l_Viewport.height;
            await l_Page.render({ canvas: l_Canvas, viewport: l_Viewport }).promise;
            // the page's thumbnail (PDFViewer), when it has one
            const l_Thumb = byId(`${canvasId}-thumb`);
            if (l_Thumb) l_Thumb.src = l_Canvas.toDataURL('image/png');
            await DotNet.invokeMethodAsync(c_Assembly, 'OnPageRendered', pdfId, page, canvasId);
        },
        canvasToPng: canvasId => byId(canvasId).toDataURL('image/png')
    };
})();
