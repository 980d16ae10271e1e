// Places the ViewPort's content: moved to (left, top), scaled, then shifted by the offset in content units.
export function translateViewPort(element, scale, left, top, offsetX, offsetY) {
    element.style.transformOrigin = '0 0';
    element.style.transform = `translate(${left}, ${top}) scale(${scale}) translate(${offsetX}, ${offsetY})`;
}

export function clearViewPortTranslation(element) {
    element.style.transform = '';
}
