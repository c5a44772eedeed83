/*
 * Listens for category insert, update and delete events. For each one, it removes every
 * static-cache entry whose key starts with the plugin's category prefix, so later reads cannot
 * return category data cached before the change.
 */
using System.Threading.Tasks;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Events;
using Nop.Services.Events;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Cache
{
    public class CacheEventConsumer : IConsumer<EntityInsertedEvent<Category>>,
        IConsumer<EntityUpdatedEvent<Category>>,
        IConsumer<EntityDeletedEvent<Category>>
    {
        #region Properties

        private IStaticCacheManager CacheManager { get; }

        #endregion

        #region Constructors

        public CacheEventConsumer(IStaticCacheManager cacheManager)
        {
            CacheManager = cacheManager;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The event's category is not inspected. Any single category change clears all entries
        /// under the prefix, not just those built for that category.
        /// </summary>
        public async Task HandleEventAsync(EntityInsertedEvent<Category> eventMessage)
        {
            await CacheManager.RemoveByPrefixAsync(CacheKeys.AjaxFiltersProCategoriesCachePattern);
        }

        public async Task HandleEventAsync(EntityUpdatedEvent<Category> eventMessage)
        {
            await CacheManager.RemoveByPrefixAsync(CacheKeys.AjaxFiltersProCategoriesCachePattern);
        }

        public async Task HandleEventAsync(EntityDeletedEvent<Category> eventMessage)
        {
            await CacheManager.RemoveByPrefixAsync(CacheKeys.AjaxFiltersProCategoriesCachePattern);
        }

        #endregion
    }
}
