// Moves an element to the end of <body> (so pop-ups and dialogs stand above the page), and removes it again.
export function moveToEnd(element) {
    if (element) document.body.appendChild(element);
}

export function moveToEndById(id) {
    moveToEnd(document.getElementById(id));
}

export function removeElementById(id) {
    document.getElementById(id)?.remove();
}
