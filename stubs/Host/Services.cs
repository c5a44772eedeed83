// Stand-in for the shop host's services (Nop.Services): each answers from the rows the repositories
// hold; a plain stand-in written from what the plug-in and the start call, not the host rebuilt.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Localization;

namespace Nop.Services.Catalog
{
    public interface ICategoryService
    {
        Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0, bool showHidden = false);

        Task<Category> GetCategoryByIdAsync(int categoryId);

        Task<string> GetFormattedBreadCrumbAsync(Category category, IList<Category> allCategories = null, string separator = ">>", int languageId = 0);
    }

    public interface IManufacturerService
    {
        Task<IList<Manufacturer>> GetAllManufacturersAsync();

        Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId);
    }

    public interface ISpecificationAttributeService
    {
        Task<SpecificationAttributeOption> GetSpecificationAttributeOptionByIdAsync(int specificationAttributeOptionId);
    }

    /// <summary>
    /// The catalog holds no hidden categories and no store mappings, so storeId and showHidden
    /// narrow nothing.
    /// </summary>
    public class CatalogService : ICategoryService, IManufacturerService, ISpecificationAttributeService
    {
        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<Manufacturer> _manufacturerRepository;
        private readonly IRepository<SpecificationAttributeOption> _specificationAttributeOptionRepository;
        private readonly ILocalizationService _localizationService;

        public CatalogService(IRepository<Category> categoryRepository,
            IRepository<Manufacturer> manufacturerRepository,
            IRepository<SpecificationAttributeOption> specificationAttributeOptionRepository,
            ILocalizationService localizationService)
        {
            _categoryRepository = categoryRepository;
            _manufacturerRepository = manufacturerRepository;
            _specificationAttributeOptionRepository = specificationAttributeOptionRepository;
            _localizationService = localizationService;
        }

        /// <summary>
        /// The categories in tree order: each after its parent, children in display order.
        /// </summary>
        public Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0, bool showHidden = false)
        {
            var categories = _categoryRepository.Table.OrderBy(c => c.DisplayOrder).ToList();
            IEnumerable<Category> GetTree(int parentCategoryId) => categories
                .Where(c => c.ParentCategoryId == parentCategoryId)
                .SelectMany(c => GetTree(c.Id).Prepend(c));

            return Task.FromResult<IList<Category>>(GetTree(0).ToList());
        }

        public Task<Category> GetCategoryByIdAsync(int categoryId)
        {
            return Task.FromResult(_categoryRepository.Table.FirstOrDefault(c => c.Id == categoryId));
        }

        /// <summary>
        /// The names from the top-level category down to this one, joined by the separator between spaces.
        /// </summary>
        public async Task<string> GetFormattedBreadCrumbAsync(Category category, IList<Category> allCategories = null, string separator = ">>", int languageId = 0)
        {
            allCategories ??= await GetAllCategoriesAsync();
            var names = new List<string>();
            for (var current = category; current != null; current = allCategories.FirstOrDefault(c => c.Id == current.ParentCategoryId))
            {
                names.Insert(0, await _localizationService.GetLocalizedAsync(current, c => c.Name));
            }

            return string.Join($" {separator} ", names);
        }

        /// <summary>
        /// Published manufacturers that are not deleted, in display order.
        /// </summary>
        public Task<IList<Manufacturer>> GetAllManufacturersAsync()
        {
            return Task.FromResult<IList<Manufacturer>>(_manufacturerRepository.Table
                .Where(m => m.Published && !m.Deleted)
                .OrderBy(m => m.DisplayOrder).ToList());
        }

        public Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId)
        {
            return Task.FromResult(_manufacturerRepository.Table.FirstOrDefault(m => m.Id == manufacturerId));
        }

        public Task<SpecificationAttributeOption> GetSpecificationAttributeOptionByIdAsync(int specificationAttributeOptionId)
        {
            return Task.FromResult(_specificationAttributeOptionRepository.Table.FirstOrDefault(o => o.Id == specificationAttributeOptionId));
        }
    }
}

namespace Nop.Services.Customers
{
    public interface ICustomerService
    {
        Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false);
    }

    /// <summary>
    /// The catalog holds no inactive roles, so showHidden narrows nothing.
    /// </summary>
    public class CustomerService : ICustomerService
    {
        public Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false)
        {
            return Task.FromResult(customer.CustomerRoleIds.ToArray());
        }
    }
}

namespace Nop.Services.Localization
{
    public interface ILocalizationService
    {
        Task<string> GetLocalizedAsync<TEntity>(TEntity entity, Func<TEntity, string> keySelector) where TEntity : BaseEntity;

        Task<string> GetResourceAsync(string resourceKey);

        Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources);
    }

    /// <summary>
    /// The catalog holds no translations of entity names, so an entity's localized name is its own.
    /// Resource strings are those the plug-ins install; one that is missing reads as its key.
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        private readonly ConcurrentDictionary<string, string> _resources = new(StringComparer.OrdinalIgnoreCase);

        public Task<string> GetLocalizedAsync<TEntity>(TEntity entity, Func<TEntity, string> keySelector) where TEntity : BaseEntity
        {
            return Task.FromResult(keySelector(entity));
        }

        public Task<string> GetResourceAsync(string resourceKey)
        {
            return Task.FromResult(_resources.TryGetValue(resourceKey, out var value) ? value : resourceKey);
        }

        public Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources)
        {
            foreach (var resource in resources)
            {
                _resources[resource.Key] = resource.Value;
            }

            return Task.CompletedTask;
        }
    }

    public static class LocalizedUrlExtensions
    {
        /// <summary>
        /// Whether the URL's first segment, after the path base when it is a raw path, is the SEO
        /// code of one of the catalog's languages, and that language.
        /// </summary>
        public static Task<(bool IsLocalized, Language Language)> IsLocalizedUrlAsync(this string url, PathString pathBase, bool isRawPath)
        {
            var firstSegment = (isRawPath ? RemovePathBase(url, pathBase) : url).TrimStart('/').Split('/', '?', '#')[0];
            var language = EngineContext.Current.Resolve<IRepository<Language>>().Table
                .FirstOrDefault(l => l.UniqueSeoCode.Equals(firstSegment, StringComparison.OrdinalIgnoreCase));

            return Task.FromResult((language != null, language));
        }

        /// <summary>
        /// Puts the language's SEO code in front of the URL, after the path base when it is a raw path.
        /// </summary>
        public static string AddLanguageSeoCodeToUrl(this string url, PathString pathBase, bool isRawPath, Language language)
        {
            var localizedUrl = $"/{language.UniqueSeoCode}{(isRawPath ? RemovePathBase(url, pathBase) : url)}";

            return isRawPath ? pathBase + localizedUrl : localizedUrl;
        }

        private static string RemovePathBase(string url, PathString pathBase)
        {
            return new PathString(url).StartsWithSegments(pathBase, out var path) ? path.Value : url;
        }
    }
}

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        Task<ISettings> LoadSettingAsync(Type type, int storeId = 0);

        Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings;

        Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId) where T : ISettings;

        Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId) where T : ISettings;
    }

    /// <summary>
    /// Stores each value as text under "{settings class}.{property}" for one store; a store without
    /// a value of its own reads the one of store 0. A list of strings is stored joined by commas.
    /// </summary>
    public class SettingService : ISettingService
    {
        private readonly IRepository<Setting> _settingRepository;

        public SettingService(IRepository<Setting> settingRepository)
        {
            _settingRepository = settingRepository;
        }

        public Task<ISettings> LoadSettingAsync(Type type, int storeId = 0)
        {
            var settings = (ISettings)Activator.CreateInstance(type);
            foreach (var property in type.GetProperties())
            {
                var setting = GetSetting(type, property, storeId) ?? GetSetting(type, property, 0);
                if (setting != null)
                {
                    property.SetValue(settings, property.PropertyType == typeof(List<string>)
                        ? setting.Value.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList()
                        : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(setting.Value));
                }
            }

            return Task.FromResult(settings);
        }

        public async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings
        {
            foreach (var property in typeof(T).GetProperties())
            {
                await SetSettingAsync(typeof(T), property, property.GetValue(settings), storeId);
            }
        }

        /// <summary>
        /// Stores the value for the store when it overrides the shared one or is the shared one
        /// (store 0); otherwise removes the store's own value, so that the shared one applies.
        /// </summary>
        public async Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId) where T : ISettings
        {
            var property = GetProperty(keySelector);
            if (overrideForStore || storeId == 0)
            {
                await SetSettingAsync(typeof(T), property, property.GetValue(settings), storeId);
            }
            else if (GetSetting(typeof(T), property, storeId) is Setting setting)
            {
                await _settingRepository.DeleteAsync(setting);
            }
        }

        public Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId) where T : ISettings
        {
            return Task.FromResult(GetSetting(typeof(T), GetProperty(keySelector), storeId) != null);
        }

        private static PropertyInfo GetProperty<T, TPropType>(Expression<Func<T, TPropType>> keySelector)
        {
            return (PropertyInfo)((MemberExpression)keySelector.Body).Member;
        }

        private Setting GetSetting(Type type, PropertyInfo property, int storeId)
        {
            return _settingRepository.Table.FirstOrDefault(s => s.StoreId == storeId
                && s.Name.Equals($"{type.Name}.{property.Name}", StringComparison.OrdinalIgnoreCase));
        }

        private async Task SetSettingAsync(Type type, PropertyInfo property, object value, int storeId)
        {
            var text = value is List<string> list
                ? string.Join(",", list)
                : TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value);
            var setting = GetSetting(type, property, storeId);
            if (setting == null)
            {
                await _settingRepository.InsertAsync(new Setting { Name = $"{type.Name}.{property.Name}", Value = text, StoreId = storeId });
            }
            else
            {
                setting.Value = text;
                await _settingRepository.UpdateAsync(setting);
            }
        }
    }
}

namespace Nop.Services.Events
{
    public interface IConsumer<T>
    {
        Task HandleEventAsync(T eventMessage);
    }

    public interface IEventPublisher
    {
        Task PublishAsync<TEvent>(TEvent @event);
    }

    /// <summary>
    /// Hands each event to every consumer of its type that the start registered.
    /// </summary>
    public class EventPublisher : IEventPublisher
    {
        private readonly IServiceProvider _serviceProvider;

        public EventPublisher(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public async Task PublishAsync<TEvent>(TEvent @event)
        {
            foreach (var consumer in _serviceProvider.GetServices<IConsumer<TEvent>>())
            {
                await consumer.HandleEventAsync(@event);
            }
        }
    }
}

namespace Nop.Services.Seo
{
    public interface IUrlRecordService
    {
        Task<string> GetSeNameAsync(Category category);

        Task<string> GetSeNameAsync(Manufacturer manufacturer);
    }

    /// <summary>
    /// An SEO name is made from the entity's name: lower case, each run of characters other than
    /// letters and digits one hyphen.
    /// </summary>
    public class UrlRecordService : IUrlRecordService
    {
        public Task<string> GetSeNameAsync(Category category)
        {
            return GetSeNameAsync(category.Name);
        }

        public Task<string> GetSeNameAsync(Manufacturer manufacturer)
        {
            return GetSeNameAsync(manufacturer.Name);
        }

        private static Task<string> GetSeNameAsync(string name)
        {
            return Task.FromResult(Regex.Replace(name.ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-'));
        }
    }
}

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin
    {
        Type GetWidgetViewComponent(string widgetZone);
    }
}
