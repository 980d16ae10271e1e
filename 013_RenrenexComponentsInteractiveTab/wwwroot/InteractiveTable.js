// Interactive table: tells .NET when a table's paging footer (or the pre-footer just above it) scrolls into view,
// so the next page loads; and downloads a file made from bytes (the CSV of the results).
const m_Observers = {};

export function observe(id) {
    unobserve(id);
    const l_Observer = new IntersectionObserver(entries => {
        for (const l_Entry of entries.filter(fun => fun.isIntersecting))
            DotNet.invokeMethodAsync('Renrenex.Components.InteractiveTable.Client', 'OnInteractiveTablePageData', l_Entry.target.id, l_Entry.intersectionRatio);
    });
    for (const l_Suffix of ['-paging-pre-footer', '-paging-footer']) {
        const l_Element = document.getElementById(id + l_Suffix);
        if (l_Element) l_Observer.observe(l_Element);
    }
    m_Observers[id] = l_Observer;
}

export function unobserve(id) {
    m_Observers[id]?.disconnect();
    delete m_Observers[id];
}

export function DownloadFile(name, contentType, bytes) {
    const l_Url = URL.createObjectURL(new Blob([bytes], { type: contentType }));
    const l_Link = document.createElement('a');
    l_Link.href = l_Url;
    l_Link.download = name;
    l_Link.click();
    URL.revokeObjectURL(l_Url);
}
