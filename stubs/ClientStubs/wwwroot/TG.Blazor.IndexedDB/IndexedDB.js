// Stand-in for TG.Blazor.IndexedDB's script (see IndexedDBManager.cs): database "hub", one store per name, keyed by "id".
const c_DbName = 'hub';

function openStore(storeName) {
    return new Promise((resolve, reject) => {
        const l_Request = indexedDB.open(c_DbName);
        l_Request.onerror = () => reject(l_Request.error);
        l_Request.onsuccess = () => {
            const l_Db = l_Request.result;
            if (l_Db.objectStoreNames.contains(storeName)) {
                resolve(l_Db);
                return;
            }
            // a new store needs a new version of the database
            const l_Version = l_Db.version + 1;
            l_Db.close();
            const l_Upgrade = indexedDB.open(c_DbName, l_Version);
            l_Upgrade.onerror = () => reject(l_Upgrade.error);
            l_Upgrade.onupgradeneeded = () => l_Upgrade.result.createObjectStore(storeName, { keyPath: 'id' });
            l_Upgrade.onsuccess = () => resolve(l_Upgrade.result);
        };
    });
}

async function run(storeName, mode, action) {
    const l_Db = await openStore(storeName);
    return new Promise((resolve, reject) => {
        const l_Request = action(l_Db.transaction(storeName, mode).objectStore(storeName));
        l_Request.onsuccess = () => { l_Db.close(); resolve(l_Request.result ?? null); };
        l_Request.onerror = () => { l_Db.close(); reject(l_Request.error); };
    });
}

export const getRecords = storeName => run(storeName, 'readonly', fun => fun.getAll());
export const getRecordById = (storeName, id) => run(storeName, 'readonly', fun => fun.get(id));
export const addRecord = (storeName, data) => run(storeName, 'readwrite', fun => fun.put(data));
export const deleteRecord = (storeName, id) => run(storeName, 'readwrite', fun => fun.delete(id));
