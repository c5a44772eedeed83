// Stand-in for the shop host's core (Nop.Core): a plain stand-in written from what the plug-in and
// the start call, not the host rebuilt.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Data;

namespace Nop.Core
{
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public class NopException : Exception
    {
        public NopException(string message) : base(message)
        {
        }
    }

    public class Store : BaseEntity
    {
    }

    /// <summary>
    /// One page of a list; TotalCount counts the whole list.
    /// </summary>
    public class PagedList<T> : List<T>
    {
        public PagedList(IList<T> source, int pageIndex, int pageSize)
        {
            TotalCount = source.Count;
            // Unlike nopCommerce's PagedList, which raises a page size below 1 to 1 and keeps
            // PageIndex, PageSize and TotalPages, this one uses the page size as given, so 0 gives
            // an empty page.
            AddRange(source.Skip(pageIndex * pageSize).Take(pageSize));
        }

        public int TotalCount { get; }
    }

    public interface IStoreContext
    {
        Task<Store> GetCurrentStoreAsync();

        Task<int> GetActiveStoreScopeConfigurationAsync();
    }

    /// <summary>
    /// The current store is named by the configuration key StoreId (1 when unset), the admin's store
    /// scope by StoreScope (0, all stores, when unset).
    /// </summary>
    public class StoreContext : IStoreContext
    {
        private readonly IConfiguration _configuration;

        public StoreContext(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Task<Store> GetCurrentStoreAsync()
        {
            // nopCommerce picks the current store by the request's host. This stub reads a
            // configuration key and sets only the Id.
            return Task.FromResult(new Store { Id = _configuration.GetValue("StoreId", 1) });
        }

        public Task<int> GetActiveStoreScopeConfigurationAsync()
        {
            return Task.FromResult(_configuration.GetValue("StoreScope", 0));
        }
    }

    public interface IWorkContext
    {
        Task<Customer> GetCurrentCustomerAsync();

        Task<Language> GetWorkingLanguageAsync();
    }

    /// <summary>
    /// The shopper is the catalog's first customer and works in its first language.
    /// </summary>
    public class WorkContext : IWorkContext
    {
        private readonly IRepository<Customer> _customerRepository;
        private readonly IRepository<Language> _languageRepository;

        public WorkContext(IRepository<Customer> customerRepository, IRepository<Language> languageRepository)
        {
            _customerRepository = customerRepository;
            _languageRepository = languageRepository;
        }

        public Task<Customer> GetCurrentCustomerAsync()
        {
            return Task.FromResult(_customerRepository.Table.First());
        }

        public Task<Language> GetWorkingLanguageAsync()
        {
            return Task.FromResult(_languageRepository.Table.First());
        }
    }
}

namespace Nop.Core.Caching
{
    public class CacheKey
    {
        public CacheKey(string key, params string[] prefixes)
        {
            Key = key;
            Prefixes = prefixes;
        }

        public string Key { get; }

        public string[] Prefixes { get; }
    }

    public interface IStaticCacheManager
    {
        CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters);

        Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire);

        Task RemoveByPrefixAsync(string prefix);
    }

    /// <summary>
    /// Keeps each entry in memory until it is removed by a prefix of its key.
    /// </summary>
    public class StaticCacheManager : IStaticCacheManager
    {
        private readonly ConcurrentDictionary<string, object> _entries = new();

        /// <summary>
        /// Fills the key's placeholders in order; a list of ids fills one with the ids joined by commas.
        /// </summary>
        public CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters)
        {
            // nopCommerce sorts and hashes an id list and puts an entity's Id in its place. Here
            // ids are joined in the given order, so ids 3,1 and 1,3 make different keys.
            var parameters = cacheKeyParameters.Select(p => p is IEnumerable<int> ids ? string.Join(",", ids) : p).ToArray();

            // nopCommerce also fills the prefixes' placeholders with the same values. Here the
            // prefixes stay as given.
            return new CacheKey(string.Format(cacheKey.Key, parameters), cacheKey.Prefixes);
        }

        public async Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire)
        {
            if (_entries.TryGetValue(key.Key, out var value))
            {
                return (T)value;
            }

            var result = await acquire();
            _entries[key.Key] = result;

            return result;
        }

        public Task RemoveByPrefixAsync(string prefix)
        {
            foreach (var key in _entries.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)))
            {
                _entries.TryRemove(key, out _);
            }

            return Task.CompletedTask;
        }
    }
}

namespace Nop.Core.Configuration
{
    public interface ISettings
    {
    }
}

namespace Nop.Core.Domain.Configuration
{
    /// <summary>
    /// One stored setting value: Name is the settings class and property ("WidgetSettings.ActiveWidgetSystemNames"),
    /// StoreId 0 the value shared by all stores.
    /// </summary>
    public class Setting : BaseEntity
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public int StoreId { get; set; }
    }
}

namespace Nop.Core.Domain.Catalog
{
    public class Category : BaseEntity
    {
        public string Name { get; set; }

        public int ParentCategoryId { get; set; }

        public int DisplayOrder { get; set; }
    }

    public class Manufacturer : BaseEntity
    {
        public string Name { get; set; }

        public bool Published { get; set; }

        public bool Deleted { get; set; }

        public int DisplayOrder { get; set; }
    }

    public class SpecificationAttribute : BaseEntity
    {
        public string Name { get; set; }
    }

    public class SpecificationAttributeOption : BaseEntity
    {
        public string Name { get; set; }

        public int SpecificationAttributeId { get; set; }

        public int DisplayOrder { get; set; }
    }

    public class Product : BaseEntity
    {
        public string Name { get; set; }

        public bool Published { get; set; }

        public List<int> CategoryIds { get; set; } = new();

        public List<int> ManufacturerIds { get; set; } = new();

        public List<int> SpecificationAttributeOptionIds { get; set; } = new();
    }

    public class CatalogSettings : ISettings
    {
        public bool ShowProductsFromSubcategories { get; set; }
    }
}

namespace Nop.Core.Domain.Cms
{
    public class WidgetSettings : ISettings
    {
        public List<string> ActiveWidgetSystemNames { get; set; } = new();
    }
}

namespace Nop.Core.Domain.Customers
{
    public class Customer : BaseEntity
    {
        public List<int> CustomerRoleIds { get; set; } = new();
    }
}

namespace Nop.Core.Domain.Localization
{
    public class Language : BaseEntity
    {
        public string Name { get; set; }

        public string UniqueSeoCode { get; set; }
    }

    public class LocalizationSettings : ISettings
    {
        public bool SeoFriendlyUrlsForLanguagesEnabled { get; set; }
    }
}

namespace Nop.Core.Events
{
    public class EntityInsertedEvent<T> where T : BaseEntity
    {
        public EntityInsertedEvent(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }

    public class EntityUpdatedEvent<T> where T : BaseEntity
    {
        public EntityUpdatedEvent(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }

    public class EntityDeletedEvent<T> where T : BaseEntity
    {
        public EntityDeletedEvent(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }
}

namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// Resolves services from the program's root service provider, handed over by the start.
    /// </summary>
    public class EngineContext
    {
        private readonly IServiceProvider _serviceProvider;

        private EngineContext(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public static EngineContext Current { get; private set; }

        public static void Create(IServiceProvider serviceProvider)
        {
            Current = new EngineContext(serviceProvider);
        }

        public T Resolve<T>()
        {
            // nopCommerce resolves from the current request's services when there is a request,
            // and gives null for a missing service. This stub always uses the root provider and
            // throws.
            return _serviceProvider.GetRequiredService<T>();
        }
    }
}
