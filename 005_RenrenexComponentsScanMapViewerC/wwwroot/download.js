// Saves bytes as a file: the browser downloads a Blob of them under fileName.
export function downloadBlob(bytes, fileName) {
    const l_Url = URL.createObjectURL(new Blob([bytes], { type: 'application/pdf' }));
    const l_Anchor = document.createElement('a');
    l_Anchor.href = l_Url;
    l_Anchor.download = fileName;
    document.body.appendChild(l_Anchor);
    l_Anchor.click();
    l_Anchor.remove();
    URL.revokeObjectURL(l_Url);
}
