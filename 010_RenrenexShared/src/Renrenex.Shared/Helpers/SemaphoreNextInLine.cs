/*
 * Hands out one shared SemaphoreSlim per queue key, so callers with the same int or Guid key take
 * turns, up to a fixed number at a time. m_NextInLine serializes access to the two
 * key-to-semaphore dictionaries. It is released before the wait on the key's semaphore, so a
 * caller waiting on one key never blocks callers of other keys. The caller must Release the
 * returned semaphore when its work is done, or later waiters on that key time out.
 */
namespace Renrenex.Shared
{
    public static class SemaphoreNextInLine
    {
        private static SemaphoreSlim m_NextInLine = new SemaphoreSlim(1, 1);
        private static Dictionary<int, SemaphoreSlim> m_Queue = new Dictionary<int, SemaphoreSlim>();

        private static Dictionary<Guid, SemaphoreSlim> m_GuidQueue = new Dictionary<Guid, SemaphoreSlim>();

        /// <summary>
        /// The first call for a key fixes its capacity, and later concurrentThreads values for that
        /// key are ignored. A wait longer than millisecondTimeout throws TimeoutException, and
        /// dictionary entries are never removed.
        /// </summary>
        public static async Task<SemaphoreSlim> WaitMyTurn(int queueNumber, int concurrentThreads = 1,  int millisecondTimeout = 10000)
        {
            await m_NextInLine.WaitAsync();

            if(m_Queue.TryGetValue(queueNumber, out var l_Return) == false)
            {
                m_Queue.Add(queueNumber, l_Return = new SemaphoreSlim(concurrentThreads, concurrentThreads));
            }

            m_NextInLine.Release();

            if (await l_Return.WaitAsync(millisecondTimeout) == false)
            {
                throw new TimeoutException("wait time for Semaphore exceeded");
            }

            return l_Return;
        }

        public static async Task<SemaphoreSlim> WaitMyTurn(Guid queueNumber, int concurrentThreads = 1, int millisecondTimeout = 10000)
        {
            await m_NextInLine.WaitAsync();

            if (m_GuidQueue.TryGetValue(queueNumber, out var l_Return) == false)
            {
                m_GuidQueue.Add(queueNumber, l_Return = new SemaphoreSlim(concurrentThreads, concurrentThreads));
            }

            m_NextInLine.Release();

            if (await l_Return.WaitAsync(millisecondTimeout) == false)
            {
                throw new TimeoutException("wait time for Semaphore exceeded");
            }

            return l_Return;
        }

        /// <summary>
        /// Works like the Guid overload, but the token also cancels both waits, which then throw
        /// OperationCanceledException; both Guid overloads share m_GuidQueue.
        /// </summary>
        public static async Task<SemaphoreSlim> WaitMyTurn(
            Guid queueNumber, 
            CancellationToken cancellationToken,
            int concurrentThreads = 1, 
            int millisecondTimeout = 10000
        )
        {
            await m_NextInLine.WaitAsync(cancellationToken);

            if (m_GuidQueue.TryGetValue(queueNumber, out var l_Return) == false)
            {
                m_GuidQueue.Add(queueNumber, l_Return = new SemaphoreSlim(concurrentThreads, concurrentThreads));
            }

            m_NextInLine.Release();

            if (await l_Return.WaitAsync(millisecondTimeout, cancellationToken) == false)
            {
                throw new TimeoutException("wait time for Semaphore exceeded");
            }

            return l_Return;
        }


    }
}
