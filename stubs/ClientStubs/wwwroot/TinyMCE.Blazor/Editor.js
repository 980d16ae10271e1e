// Stand-in for TinyMCE.Blazor's script (see Editor.cs): loads the npm tinymce from lib/tinymce once and runs one editor per element id.
let m_Loading = null;

function loadTinyMCE() {
    m_Loading ??= new Promise((resolve, reject) => {
        const l_Script = document.createElement('script');
        l_Script.src = new URL('lib/tinymce/tinymce.min.js', document.baseURI).href;
        l_Script.onload = () => resolve(window.tinymce);
        l_Script.onerror = reject;
        document.head.appendChild(l_Script);
    });
    return m_Loading;
}

export async function init(dotNetRef, id, conf, inline, disabled, value) {
    const l_TinyMCE = await loadTinyMCE();
    const l_Element = document.getElementById(id);
    if (!l_Element) return;
    await l_TinyMCE.init({
        ...conf,
        target: l_Element,
        inline: inline,
        license_key: 'gpl',
        base_url: new URL('lib/tinymce', document.baseURI).href,
        suffix: '.min',
        setup: editor => {
            editor.on('init', () => {
                editor.setContent(value ?? '');
                editor.mode.set(disabled ? 'readonly' : 'design');
            });
            editor.on('input change undo redo', () => dotNetRef.invokeMethodAsync('OnContentChanged', editor.getContent()));
        }
    });
}

export function update(id, value, disabled) {
    const l_Editor = window.tinymce?.get(id);
    if (!l_Editor) return;
    if (l_Editor.getContent() !== (value ?? '')) l_Editor.setContent(value ?? '');
    l_Editor.mode.set(disabled ? 'readonly' : 'design');
}

export function remove(id) {
    window.tinymce?.get(id)?.remove();
}
