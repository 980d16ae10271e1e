/*
 * Serves as the base for documents that SignalSync keeps in step between the server and its
 * clients. It holds the Guid key and who created and last changed the document. The two-argument
 * constructor stamps creation and modification alike; the parameterless one leaves every field at
 * its default for code that fills them in itself.
 */
namespace Renrenex.Components.SignalSync.Shared
{
    #region Include
    using Renrenex.Shared;
    using System.ComponentModel.DataAnnotations;
    #endregion

    // A stored document kept in sync between the server and its clients.
    public abstract class DbSyncDocument : Observable, IDisposable, IAsyncDisposable
    {
        #region Constructors
        protected DbSyncDocument()
        {
        }

        protected DbSyncDocument(string userId, string emailAddress)
        {
            // Both times come from one UtcNow call, so a new document's Created and Modified are
            // equal until Modified is set again.
            Created = Modified = DateTime.UtcNow;
            CreatedBy = ModifiedBy = emailAddress;
            CreatedByUid = ModifiedByUid = userId;
        }
        #endregion

        #region Properties
        [Key]
        public Guid Id { get; set; }

        public DateTime Created { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedByUid { get; set; }

        public DateTime Modified { get; set; }
        public string ModifiedBy { get; set; }
        public string ModifiedByUid { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Neither disposer releases anything. They are virtual so that a derived document can add
        /// its own clean-up.
        /// </summary>
        public virtual void Dispose() => GC.SuppressFinalize(this);

        public virtual ValueTask DisposeAsync() => ValueTask.CompletedTask;
        #endregion
    }
}
