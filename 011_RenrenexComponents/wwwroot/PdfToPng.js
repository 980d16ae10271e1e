// Loads PDFs by id with pdf.js (from npm, copied into lib/pdfjs) and renders their pages onto canvases (PdfToPngClientService).
import * as pdfjsLib from '../../lib/pdfjs/pdf.min.mjs';

pdfjsLib.GlobalWorkerOptions.workerSrc = new URL('lib/pdfjs/pdf.worker.min.mjs', document.baseURI).href;

const c_Assembly = 'Renrenex.Components';
const m_Documents = new Map();

export async function loadPDF(pdfId, url) {
    const l_Task = pdfjsLib.getDocument({ url: url });
    l_Task.onProgress = fun => DotNet.invokeMethodAsync(c_Assembly, 'OnPdfFileLoadProgress', pdfId, fun.total ? fun.loaded / fun.total : 0);
    const l_Document = await l_Task.promise;
    m_Documents.set(pdfId, l_Document);
    await DotNet.invokeMethodAsync(c_Assembly, 'OnPdfFileLoaded', pdfId, l_Document.numPages);
}

export function unloadPDF(pdfId) {
    m_Documents.get(pdfId)?.destroy();
    m_Documents.delete(pdfId);
}

export function renderPDF(pdfId, page) {
    return renderPDFtoCanvasId(pdfId, page, `${pdfId}-${page}`);
}

export async function renderPDFtoCanvasId(pdfId, page, canvasId) {
    const l_Document = m_Documents.get(pdfId);
    if (!l_Document) return;
    const l_Page = await l_Document.getPage(page);
    const l_Size = l_Page.getViewport({ scale: 1 });
    const l_Scale = await DotNet.invokeMethodAsync(c_Assembly, 'OnPdfPagePreRendered', pdfId, page, canvasId, l_Size.width, l_Size.height, 1);
    const l_Viewport = l_Page.getViewport({ scale: l_Scale });
    const l_Canvas = document.getElementById(canvasId) ?? document.createElement('canvas');
    l_Canvas.width = l_Viewport.width;
    l_Canvas.height = l_Viewport.height;
    await l_Page.render({ canvas: l_Canvas, viewport: l_Viewport }).promise;
    await DotNet.invokeMethodAsync(c_Assembly, 'OnPdfPageRendered', pdfId, page, canvasId);
}
