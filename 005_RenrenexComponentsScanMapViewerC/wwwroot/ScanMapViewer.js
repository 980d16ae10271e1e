// Scan-map editor: draws a site plan image and its graphics (scanner tags, icon tags, rectangles) on a canvas, places
// new graphics on a click while a command runs, moves them by dragging, resizes a rectangle by its corner, pans and
// zooms the plan, and tells ScanMapViewerClientService (static .NET methods) of each change.
const c_Assembly = 'Renrenex.Components.ScanMapViewer.Client';
const c_TagSize = 128;      // a scanner or icon tag is 8rem wide at scale 1
const c_Handle = 24;        // the resize handle of a rectangle, in screen pixels

let m_Viewer = null;

const callDotNet = (method, ...args) => DotNet.invokeMethodAsync(c_Assembly, method, ...args);
const graphicJson = graphic => JSON.stringify(graphic);

function newViewer(container) {
    const l_Canvas = document.createElement('canvas');
    l_Canvas.className = 'w-100 h-100 d-block';
    container.appendChild(l_Canvas);
    return {
        container, canvas: l_Canvas, context: l_Canvas.getContext('2d'),
        image: null, graphics: new Map(), icons: new Map(), scanMapId: null, iconScale: 1, highlight: false,
        zoom: 1, offsetX: 0, offsetY: 0, mode: null, activeScanner: null, activeIcon: null,
        selected: null, drag: null, dirty: true, frames: 0, lastFps: performance.now(), running: true
    };
}

// plan image pixels <-> canvas pixels
const toPlan = (event) => {
    const l_Rect = m_Viewer.canvas.getBoundingClientRect();
    return { x: (event.clientX - l_Rect.left - m_Viewer.offsetX) / m_Viewer.zoom, y: (event.clientY - l_Rect.top - m_Viewer.offsetY) / m_Viewer.zoom };
};
const tagSize = graphic => c_TagSize * (graphic.scale || 1) * m_Viewer.iconScale;
const isRectangle = graphic => graphic.discriminatorName === 'RectangleGraphic';
const additionalInfo = graphic => graphic.additionInfo || graphic.additionalInfo;

function iconImage(fileId) {
    if (!m_Viewer.icons.has(fileId)) {
        const l_Image = new Image();
        l_Image.onload = () => m_Viewer.dirty = true;
        l_Image.src = `api/storageblob/download?fileId=${encodeURIComponent(fileId)}`;
        m_Viewer.icons.set(fileId, l_Image);
    }
    return m_Viewer.icons.get(fileId);
}

function hitTest(point) {
    const l_Graphics = [...m_Viewer.graphics.values()].reverse();
    for (const l_Graphic of l_Graphics.filter(fun => !isRectangle(fun))) {
        const l_Half = tagSize(l_Graphic) / 2;
        if (Math.abs(point.x - l_Graphic.location.x) <= l_Half && Math.abs(point.y - l_Graphic.location.y) <= l_Half)
            return { graphic: l_Graphic, resize: false };
    }
    const l_Handle = c_Handle / m_Viewer.zoom;
    for (const l_Graphic of l_Graphics.filter(isRectangle)) {
        const l_Right = l_Graphic.location.x + l_Graphic.width, l_Bottom = l_Graphic.location.y + l_Graphic.height;
        if (Math.abs(point.x - l_Right) <= l_Handle && Math.abs(point.y - l_Bottom) <= l_Handle)
            return { graphic: l_Graphic, resize: true };
        if (point.x >= l_Graphic.location.x && point.x <= l_Right && point.y >= l_Graphic.location.y && point.y <= l_Bottom)
            return { graphic: l_Graphic, resize: false };
    }
    return null;
}

// #region Drawing
function drawScannerTag(context, graphic) {
    const l_Size = tagSize(graphic), l_Radius = l_Size / 2, { x, y } = graphic.location;
    const l_Color = graphic.scanner?.colorString || 'gray';
    context.lineWidth = l_Size / 16;
    if (graphic.isPackageStart) {
        context.strokeStyle = 'black';
        context.beginPath(); context.arc(x, y, l_Radius * 1.6, 0, 2 * Math.PI); context.stroke();
    }
    if (graphic.isBadScan) {
        context.setLineDash([l_Size / 10, l_Size / 10]);
        context.strokeStyle = 'red';
        context.beginPath(); context.arc(x, y, l_Radius * 1.3, 0, 2 * Math.PI); context.moveTo(x - l_Radius * 1.3, y + l_Radius * 1.3); context.lineTo(x + l_Radius * 1.3, y - l_Radius * 1.3); context.stroke();
        context.setLineDash([]);
    }
    context.globalAlpha *= 0.7;
    context.fillStyle = l_Color;
    context.beginPath(); context.arc(x, y, l_Radius, 0, 2 * Math.PI); context.fill();
    context.globalAlpha /= 0.7;
    context.strokeStyle = l_Color;
    if (graphic.isAboveCeiling)
        context.setLineDash([l_Size / 12, l_Size / 20]);
    context.stroke();
    context.setLineDash([]);
    if (graphic.hasMarker) {
        context.fillStyle = 'black';
        context.beginPath(); context.moveTo(x, y - l_Radius * 1.25); context.lineTo(x - l_Radius / 4, y - l_Radius * 0.85); context.lineTo(x + l_Radius / 4, y - l_Radius * 0.85); context.fill();
    }
    context.fillStyle = 'white';
    context.font = `bold ${l_Size * 0.55}px sans-serif`;
    context.textAlign = 'center'; context.textBaseline = 'middle';
    context.fillText(String(graphic.index), x, y + l_Size * 0.03);
}

function drawRectangle(context, graphic) {
    const [, r, g, b] = (graphic.colorString || '255,79,194,248').split(',').map(fun => parseInt(fun));
    context.fillStyle = `rgb(${r},${g},${b})`;
    context.fillRect(graphic.location.x, graphic.location.y, graphic.width, graphic.height);
}

function drawGraphic(context, graphic) {
    context.save();
    context.globalAlpha = graphic.transparency ?? 1;
    if (isRectangle(graphic))
        drawRectangle(context, graphic);
    else if (graphic.discriminatorName === 'ScannerTagGraphic')
        drawScannerTag(context, graphic);
    else {
        const l_Size = tagSize(graphic), l_Image = iconImage(graphic.icon?.fileId);
        if (l_Image.complete && l_Image.naturalWidth)
            context.drawImage(l_Image, graphic.location.x - l_Size / 2, graphic.location.y - l_Size / 2, l_Size, l_Size);
    }
    context.restore();

    const l_Box = isRectangle(graphic)
        ? [graphic.location.x, graphic.location.y, graphic.width, graphic.height]
        : [graphic.location.x - tagSize(graphic) / 2, graphic.location.y - tagSize(graphic) / 2, tagSize(graphic), tagSize(graphic)];
    if (m_Viewer.highlight && additionalInfo(graphic)) {
        context.strokeStyle = 'orange'; context.lineWidth = 6 / m_Viewer.zoom;
        context.strokeRect(l_Box[0] - 8, l_Box[1] - 8, l_Box[2] + 16, l_Box[3] + 16);
    }
    if (m_Viewer.selected === graphic.id) {
        context.strokeStyle = '#0d6efd'; context.lineWidth = 3 / m_Viewer.zoom;
        context.setLineDash([8 / m_Viewer.zoom, 6 / m_Viewer.zoom]);
        context.strokeRect(...l_Box);
        context.setLineDash([]);
        if (isRectangle(graphic)) {
            context.fillStyle = '#0d6efd';
            const l_Handle = c_Handle / m_Viewer.zoom;
            context.fillRect(l_Box[0] + l_Box[2] - l_Handle / 2, l_Box[1] + l_Box[3] - l_Handle / 2, l_Handle, l_Handle);
        }
    }
}

function render(l_Viewer) {
    if (!l_Viewer.running)
        return;
    l_Viewer.frames++;
    const l_Now = performance.now();
    if (l_Now - l_Viewer.lastFps >= 1000) {
        callDotNet('OnFPS', l_Viewer.frames * 1000 / (l_Now - l_Viewer.lastFps));
        l_Viewer.frames = 0; l_Viewer.lastFps = l_Now;
    }
    const l_Canvas = l_Viewer.canvas;
    if (l_Canvas.width !== l_Canvas.clientWidth || l_Canvas.height !== l_Canvas.clientHeight) {
        l_Canvas.width = l_Canvas.clientWidth; l_Canvas.height = l_Canvas.clientHeight;
        l_Viewer.dirty = true;
    }
    if (l_Viewer.dirty) {
        l_Viewer.dirty = false;
        const l_Context = l_Viewer.context;
        l_Context.setTransform(1, 0, 0, 1, 0, 0);
        l_Context.fillStyle = '#e9ecef';
        l_Context.fillRect(0, 0, l_Canvas.width, l_Canvas.height);
        l_Context.setTransform(l_Viewer.zoom, 0, 0, l_Viewer.zoom, l_Viewer.offsetX, l_Viewer.offsetY);
        if (l_Viewer.image)
            l_Context.drawImage(l_Viewer.image, 0, 0);
        const l_Graphics = [...l_Viewer.graphics.values()];
        l_Graphics.filter(isRectangle).forEach(fun => drawGraphic(l_Context, fun));
        l_Graphics.filter(fun => !isRectangle(fun)).forEach(fun => drawGraphic(l_Context, fun));
    }
    requestAnimationFrame(() => render(l_Viewer));
}
// #endregion

// #region Pointer
function select(graphic) {
    const l_Previous = m_Viewer.graphics.get(m_Viewer.selected);
    if (graphic?.id === m_Viewer.selected)
        return;
    m_Viewer.selected = graphic?.id ?? null;
    m_Viewer.dirty = true;
    if (l_Previous)
        callDotNet('OnGraphicUnselected', graphicJson(l_Previous));
    if (graphic)
        callDotNet('OnGraphicSelected', graphicJson(graphic));
}

async function insertAt(point) {
    let l_Created = null;
    if (m_Viewer.mode === 'scanner') {
        const l_Scanner = m_Viewer.activeScanner;
        l_Created = await callDotNet('OnScannerTagAdded', {
            discriminatorName: 'ScannerTagGraphic', parentId: m_Viewer.scanMapId, location: point, scale: 1, scanner: l_Scanner,
            index: GetLastScannerTagIndex(l_Scanner.id) + 1
        });
    }
    else if (m_Viewer.mode === 'icon')
        l_Created = await callDotNet('OnIconTagAdded', { discriminatorName: 'IconTagGraphic', parentId: m_Viewer.scanMapId, location: point, scale: 1, icon: m_Viewer.activeIcon });
    else if (m_Viewer.mode === 'rectangle')
        l_Created = await callDotNet('OnRectangleAdded', point.x, point.y);
    if (l_Created?.id)
        addTag(l_Created);
}

function onPointerDown(event) {
    const l_Point = toPlan(event);
    m_Viewer.canvas.setPointerCapture(event.pointerId);
    if (m_Viewer.mode) {
        insertAt(l_Point);
        return;
    }
    const l_Hit = hitTest(l_Point);
    select(l_Hit?.graphic);
    m_Viewer.drag = l_Hit
        ? { graphic: l_Hit.graphic, resize: l_Hit.resize, start: l_Point, origin: { ...l_Hit.graphic.location }, size: { width: l_Hit.graphic.width, height: l_Hit.graphic.height }, moved: false }
        : { pan: true, startX: event.clientX - m_Viewer.offsetX, startY: event.clientY - m_Viewer.offsetY };
}

function onPointerMove(event) {
    const l_Drag = m_Viewer.drag;
    if (!l_Drag)
        return;
    if (l_Drag.pan) {
        m_Viewer.offsetX = event.clientX - l_Drag.startX;
        m_Viewer.offsetY = event.clientY - l_Drag.startY;
    }
    else {
        const l_Point = toPlan(event), l_Dx = l_Point.x - l_Drag.start.x, l_Dy = l_Point.y - l_Drag.start.y;
        l_Drag.moved = true;
        if (l_Drag.resize) {
            l_Drag.graphic.width = Math.max(10, l_Drag.size.width + l_Dx);
            l_Drag.graphic.height = Math.max(10, l_Drag.size.height + l_Dy);
        }
        else
            l_Drag.graphic.location = { x: l_Drag.origin.x + l_Dx, y: l_Drag.origin.y + l_Dy };
    }
    m_Viewer.dirty = true;
}

function onPointerUp() {
    const l_Drag = m_Viewer.drag;
    m_Viewer.drag = null;
    if (!l_Drag?.moved)
        return;
    const l_Graphic = l_Drag.graphic;
    if (l_Drag.resize)
        callDotNet('OnGraphicResized', l_Graphic.parentId, l_Graphic.id, l_Graphic.location.x, l_Graphic.location.y, l_Graphic.width, l_Graphic.height, l_Graphic.discriminatorName);
    else
        callDotNet('OnGraphicMoved', l_Graphic.parentId, l_Graphic.id, l_Graphic.location.x, l_Graphic.location.y, l_Graphic.discriminatorName);
    // the side panel shows the graphic's new place
    if (m_Viewer.selected === l_Graphic.id)
        callDotNet('OnGraphicSelected', graphicJson(l_Graphic));
}

function onWheel(event) {
    event.preventDefault();
    const l_Point = toPlan(event), l_Factor = event.deltaY < 0 ? 1.1 : 1 / 1.1;
    m_Viewer.zoom *= l_Factor;
    const l_Rect = m_Viewer.canvas.getBoundingClientRect();
    m_Viewer.offsetX = event.clientX - l_Rect.left - l_Point.x * m_Viewer.zoom;
    m_Viewer.offsetY = event.clientY - l_Rect.top - l_Point.y * m_Viewer.zoom;
    m_Viewer.dirty = true;
}

const onVisibilityChanged = () => callDotNet('OnVisiblityChanged', document.hidden);
const onError = event => {
    if (m_Viewer)
        callDotNet('HandleJavaScriptWarning', `${event.message} (${event.filename}:${event.lineno})`);
};
// #endregion

// #region Exports
export function load(containerId) {
    unload(containerId);
    const l_Container = document.getElementById(containerId);
    if (!l_Container)
        return;
    m_Viewer = newViewer(l_Container);
    m_Viewer.canvas.addEventListener('pointerdown', onPointerDown);
    m_Viewer.canvas.addEventListener('pointermove', onPointerMove);
    m_Viewer.canvas.addEventListener('pointerup', onPointerUp);
    m_Viewer.canvas.addEventListener('wheel', onWheel, { passive: false });
    document.addEventListener('visibilitychange', onVisibilityChanged);
    window.addEventListener('error', onError);
    const l_Viewer = m_Viewer;
    requestAnimationFrame(() => render(l_Viewer));
}

export function unload(containerId) {
    if (!m_Viewer)
        return;
    m_Viewer.running = false;
    m_Viewer.canvas.remove();
    document.removeEventListener('visibilitychange', onVisibilityChanged);
    window.removeEventListener('error', onError);
    m_Viewer = null;
}

// loads the plan image and every graphic of the map, then tells the service each scanner's last index
export async function setScanMap(fileId, iconScale, scanMapId) {
    const l_Viewer = m_Viewer;
    l_Viewer.scanMapId = scanMapId;
    l_Viewer.iconScale = iconScale;
    const l_Image = new Image();
    l_Image.src = `api/storageblob/download?fileId=${encodeURIComponent(fileId)}`;
    const [l_Response] = await Promise.all([fetch(`api/fieldservices/graphics/${encodeURIComponent(scanMapId)}`), l_Image.decode()]);
    const l_Graphics = await l_Response.json();

    l_Viewer.image = l_Image;
    l_Viewer.graphics = new Map(l_Graphics.map(fun => [fun.id, fun]));
    l_Viewer.zoom = Math.min(l_Viewer.canvas.clientWidth / l_Image.naturalWidth, l_Viewer.canvas.clientHeight / l_Image.naturalHeight) || 1;
    l_Viewer.offsetX = (l_Viewer.canvas.clientWidth - l_Image.naturalWidth * l_Viewer.zoom) / 2;
    l_Viewer.offsetY = (l_Viewer.canvas.clientHeight - l_Image.naturalHeight * l_Viewer.zoom) / 2;
    l_Viewer.dirty = true;

    const l_LastIndices = {};
    l_Graphics.filter(fun => fun.discriminatorName === 'ScannerTagGraphic' && fun.scanner)
        .forEach(fun => l_LastIndices[fun.scanner.id] = Math.max(l_LastIndices[fun.scanner.id] ?? 0, fun.index));
    await callDotNet('OnSiteMapLoaded', l_LastIndices);
}

export function addTag(graphic) {
    m_Viewer.graphics.set(graphic.id, graphic);
    m_Viewer.dirty = true;
}

export function updateTag(graphic) {
    m_Viewer.graphics.set(graphic.id, graphic);
    m_Viewer.dirty = true;
}

export function deleteTag(id) {
    m_Viewer.graphics.delete(id);
    if (m_Viewer.selected === id)
        m_Viewer.selected = null;
    m_Viewer.dirty = true;
}

export function GetLastScannerTagIndex(scannerId) {
    return [...m_Viewer.graphics.values()].filter(fun => fun.discriminatorName === 'ScannerTagGraphic' && fun.scanner?.id === scannerId)
        .reduce((last, fun) => Math.max(last, fun.index), 0);
}

function startCommand(mode) {
    select(null);
    m_Viewer.mode = mode;
    m_Viewer.canvas.style.cursor = mode ? 'crosshair' : '';
}

export function startInsertingScanTags(scanner) { m_Viewer.activeScanner = scanner; startCommand('scanner'); }
export function finisheInsertingScanTags() { startCommand(null); }
export function startInsertingIconTags(iconTag) { m_Viewer.activeIcon = iconTag; startCommand('icon'); }
export function finisheInsertingIconTags() { startCommand(null); }
export function startInsertingRectangle() { startCommand('rectangle'); }
export function finishInsertingRectangle() { startCommand(null); }

export function updateScale(iconScale) {
    m_Viewer.iconScale = iconScale;
    m_Viewer.dirty = true;
}

export function HighlightAdditionalInfo(highlight) {
    m_Viewer.highlight = highlight;
    m_Viewer.dirty = true;
}
// #endregion
