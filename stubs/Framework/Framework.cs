// Replacement for the shared framework the plug-in is written on (ObneRia.Nop.Core,
// ObneRia.Nop.Framework, ObneRia.Nop.Services): small and working, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Cms;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Seo;
using Nop.Web.Framework.Components;
using ObneRia.Nop.Framework.AutoMapper;

namespace ObneRia.Nop.Core
{
    public static class EntityExtensions
    {
        /// <summary>
        /// Orders the entities as their ids stand in ids.
        /// </summary>
        public static IList<T> SortAs<T>(this IList<T> entities, int[] ids) where T : BaseEntity
        {
            return entities.OrderBy(e => Array.IndexOf(ids, e.Id)).ToList();
        }
    }
}

namespace ObneRia.Nop.Core.Helpers
{
    public interface IConvertToDictionaryHelper
    {
        Dictionary<TKey, TValue> CreateDictionaryFromSemicolonSeparatedPairsSortedByValue<TKey, TValue>(List<string> pairs);
    }

    /// <summary>
    /// Each entry is one "key;value" pair; the dictionary lists the pairs by value, lowest first.
    /// </summary>
    public class ConvertToDictionaryHelper : IConvertToDictionaryHelper
    {
        public Dictionary<TKey, TValue> CreateDictionaryFromSemicolonSeparatedPairsSortedByValue<TKey, TValue>(List<string> pairs)
        {
            return pairs.Select(pair => pair.Split(';'))
                .Select(pair => new KeyValuePair<TKey, TValue>(
                    (TKey)Convert.ChangeType(pair[0].Trim(), typeof(TKey), CultureInfo.InvariantCulture),
                    (TValue)Convert.ChangeType(pair[1].Trim(), typeof(TValue), CultureInfo.InvariantCulture)))
                .OrderBy(pair => pair.Value)
                .ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }
}

namespace ObneRia.Nop.Framework.Components
{
    public abstract class BasenorveRiaComponent : NopViewComponent
    {
        protected ILocalizationService LocalizationService => HttpContext.RequestServices.GetRequiredService<ILocalizationService>();
    }
}

namespace ObneRia.Nop.Framework.Controllers
{
    public abstract class Base7SpikesPublicController : Controller
    {
        protected ICustomerService CustomerService => HttpContext.RequestServices.GetRequiredService<ICustomerService>();

        protected IStaticCacheManager StaticCacheManager => HttpContext.RequestServices.GetRequiredService<IStaticCacheManager>();

        protected IUrlRecordService UrlRecordService => HttpContext.RequestServices.GetRequiredService<IUrlRecordService>();
    }
}

namespace ObneRia.Nop.Framework.Plugin
{
    public class MenuItemnorveRia
    {
        public string SubMenuName { get; set; }

        public string SubMenuRelativePath { get; set; }
    }

    public abstract class BaseAdminWidgetPluginnorveRia : IWidgetPlugin
    {
        protected BaseAdminWidgetPluginnorveRia(List<MenuItemnorveRia> menuItems, string resourceName, string systemName, bool isTrialVersion, string urlInStore)
        {
            MenuItems = menuItems;
            ResourceName = resourceName;
            SystemName = systemName;
            IsTrialVersion = isTrialVersion;
            UrlInStore = urlInStore;
        }

        public List<MenuItemnorveRia> MenuItems { get; }

        public string ResourceName { get; }

        public string SystemName { get; }

        public bool IsTrialVersion { get; }

        public string UrlInStore { get; }

        /// <summary>
        /// The address of the store that the current request came to, ending in a slash.
        /// </summary>
        protected string StoreLocation
        {
            get
            {
                var request = EngineContext.Current.Resolve<IHttpContextAccessor>().HttpContext.Request;

                return $"{request.Scheme}://{request.Host}{request.PathBase}/";
            }
        }

        public abstract string GetConfigurationPageUrl();

        /// <summary>
        /// Installs the resource strings that the plug-in ships in its assembly as Resources.json,
        /// then its own settings.
        /// </summary>
        public virtual async Task InstallAsync()
        {
            await using var stream = GetType().Assembly.GetManifestResourceStream("Resources.json");
            var resources = await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(stream);
            await EngineContext.Current.Resolve<ILocalizationService>().AddOrUpdateLocaleResourceAsync(resources);

            await InstallAdditionalSettingsAsync();
        }

        protected virtual Task InstallAdditionalSettingsAsync()
        {
            return Task.CompletedTask;
        }

        public abstract Type GetWidgetViewComponent(string widgetZone);
    }
}

namespace ObneRia.Nop.Framework.DependancyRegistrar
{
    public abstract class BaseDependancyRegistrarnorveRia
    {
        /// <summary>
        /// Called by the start: adds the plug-in's model maps and its services.
        /// </summary>
        public void Register(IServiceCollection services)
        {
            CreateModelMappings();
            RegisterPluginServices(services);
        }

        protected virtual void CreateModelMappings()
        {
        }

        protected virtual void RegisterPluginServices(IServiceCollection services)
        {
        }

        /// <summary>
        /// Maps the model to the entity and the entity to the model.
        /// </summary>
        protected void CreateMvcModelMap<TModel, TEntity>()
        {
            AutoMapperConfigurationnorveRia.AddMap(typeof(TModel), typeof(TEntity));
            AutoMapperConfigurationnorveRia.AddMap(typeof(TEntity), typeof(TModel));
        }
    }
}

namespace ObneRia.Nop.Framework.AutoMapper
{
    /// <summary>
    /// Hands the maps the plug-ins add on to AutoMapper; a map added twice counts once.
    /// </summary>
    public static class AutoMapperConfigurationnorveRia
    {
        private static readonly HashSet<(Type Source, Type Destination)> Maps = new();
        private static IMapper _mapper;

        public static void AddMap(Type source, Type destination)
        {
            lock (Maps)
            {
                if (Maps.Add((source, destination)))
                {
                    _mapper = null;
                }
            }
        }

        public static TDestination MapTo<TSource, TDestination>(TSource source)
        {
            IMapper mapper;
            lock (Maps)
            {
                mapper = _mapper ??= new MapperConfiguration(configuration =>
                {
                    foreach (var map in Maps)
                    {
                        configuration.CreateMap(map.Source, map.Destination);
                    }
                }).CreateMapper();
            }

            return mapper.Map<TSource, TDestination>(source);
        }
    }
}

namespace ObneRia.Nop.Framework.Routing
{
    public abstract class BaseRouteProvider
    {
        private readonly bool _hasAdminArea;

        protected BaseRouteProvider(bool hasAdminArea)
        {
            _hasAdminArea = hasAdminArea;
        }

        protected abstract string PluginSystemName { get; }

        /// <summary>
        /// Maps the plug-in's public controllers at {controller}/{action} and, with an admin area,
        /// its admin controllers at Admin/{controller}/{action}.
        /// </summary>
        public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder)
        {
            if (_hasAdminArea)
            {
                endpointRouteBuilder.MapAreaControllerRoute($"{PluginSystemName}.Admin", "Admin", "Admin/{controller}/{action}");
            }

            endpointRouteBuilder.MapControllerRoute(PluginSystemName, "{controller}/{action}");
        }
    }
}

namespace ObneRia.Nop.Services.Catalog
{
    public interface ICategoryService7Spikes
    {
        Task<IList<Category>> GetCategoriesByParentCategoryIdAsync(int parentCategoryId, bool showHidden, bool includeAllLevels);

        Task<IList<int>> GetCategoryIdsByParentCategoryAsync(int parentCategoryId, bool showHidden);
    }

    public interface ISpecificationAttributeService7Spikes
    {
        Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsByIdsAndSpecificationIdAsync(int[] optionIds, int specificationAttributeId);
    }

    /// <summary>
    /// The catalog holds no hidden categories, so showHidden narrows nothing.
    /// </summary>
    public class CatalogService7Spikes : ICategoryService7Spikes, ISpecificationAttributeService7Spikes
    {
        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<SpecificationAttributeOption> _specificationAttributeOptionRepository;

        public CatalogService7Spikes(IRepository<Category> categoryRepository,
            IRepository<SpecificationAttributeOption> specificationAttributeOptionRepository)
        {
            _categoryRepository = categoryRepository;
            _specificationAttributeOptionRepository = specificationAttributeOptionRepository;
        }

        /// <summary>
        /// The children of the category, or with includeAllLevels every category below it.
        /// </summary>
        public async Task<IList<Category>> GetCategoriesByParentCategoryIdAsync(int parentCategoryId, bool showHidden, bool includeAllLevels)
        {
            var categories = _categoryRepository.Table.Where(c => c.ParentCategoryId == parentCategoryId).ToList();
            if (includeAllLevels)
            {
                foreach (var category in categories.ToList())
                {
                    categories.AddRange(await GetCategoriesByParentCategoryIdAsync(category.Id, showHidden, true));
                }
            }

            return categories;
        }

        public async Task<IList<int>> GetCategoryIdsByParentCategoryAsync(int parentCategoryId, bool showHidden)
        {
            return (await GetCategoriesByParentCategoryIdAsync(parentCategoryId, showHidden, true)).Select(c => c.Id).ToList();
        }

        public Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsByIdsAndSpecificationIdAsync(int[] optionIds, int specificationAttributeId)
        {
            return Task.FromResult<IList<SpecificationAttributeOption>>(_specificationAttributeOptionRepository.Table
                .Where(o => optionIds.Contains(o.Id) && o.SpecificationAttributeId == specificationAttributeId).ToList());
        }
    }
}

namespace ObneRia.Nop.Services.Catalog.DTO
{
    public class SpecificationFilterModelDTO
    {
        public List<SpecificationFilterDTO> SpecificationFilterDTOs { get; set; } = new();
    }

    public class SpecificationFilterDTO
    {
        public int Id { get; set; }

        public List<int> SelectedFilterIds { get; set; } = new();
    }

    public class ManufacturerFilterModelDTO
    {
        public List<int> SelectedFilterIds { get; set; } = new();
    }
}
