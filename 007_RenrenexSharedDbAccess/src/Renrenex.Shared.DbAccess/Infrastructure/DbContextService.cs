/*
 * Abstract base that stores an Entity Framework Core context and a logger, both passed to its
 * constructor, as get-only properties for derived services.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Renrenex.Shared.DbAccess {
    public abstract class DbContextService<T, D>
        where T : class
         where D : DbContext {
        public DbContextService(D appDBContext, ILogger logger) {
            DbContext = appDBContext;
            Logger = logger;
        }

        public ILogger Logger {
            get;
        }
        /// <summary>
        /// Only derived classes can reach the context, while the logger is public.
        /// </summary>
        protected D DbContext {
            get;
        }

    }
}
