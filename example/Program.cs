// The start: a short stand-in for the shop host. It loads a catalog file into the stand-in
// services, registers the plug-in, installs it and serves a home page that renders its widget.
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Seo;
using ObneRia.Nop.Plugins.AjaxFilters.Domain;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Settings;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Cache;
using ObneRia.Nop.Plugins.AjaxFilters.QueryStringManipulation;
using ObneRia.Nop.Plugins.AjaxFilters.Services;
using ObneRia.Nop.Services.Catalog;

var builder = WebApplication.CreateBuilder(args);
// The catalog file is named by the configuration key Catalog, so it can be given on the command
// line. Without that key, catalog.json beside the program's binaries is read.
var catalogPath = builder.Configuration["Catalog"] ?? Path.Combine(AppContext.BaseDirectory, "catalog.json");
// Web defaults match JSON property names without regard to case, so camel-case keys such as
// specificationAttributeOptions fill these properties. A file holding only null leaves catalog
// null, and the later LoadAsync call then throws.
var catalog = JsonSerializer.Deserialize<Catalog>(File.ReadAllText(catalogPath), new JsonSerializerOptions(JsonSerializerDefaults.Web));

var services = builder.Services;
services.AddControllersWithViews();
services.AddHttpContextAccessor();
// The open generic gives one repository per entity type for the whole program, so the rows loaded
// at start are the ones every request sees.
services.AddSingleton(typeof(IRepository<>), typeof(Repository<>));
services.AddSingleton<IEventPublisher, EventPublisher>();
services.AddSingleton<IStaticCacheManager, StaticCacheManager>();
services.AddSingleton<IStoreContext, StoreContext>();
services.AddSingleton<IWorkContext, WorkContext>();
services.AddSingleton<ICustomerService, CustomerService>();
services.AddSingleton<ILocalizationService, LocalizationService>();
services.AddSingleton<ISettingService, SettingService>();
services.AddSingleton<IUrlRecordService, UrlRecordService>();
services.AddSingleton<CatalogService>();
// Resolving through the CatalogService registration makes all three interfaces share its single
// instance instead of each building its own.
services.AddSingleton<ICategoryService>(provider => provider.GetRequiredService<CatalogService>());
services.AddSingleton<IManufacturerService>(provider => provider.GetRequiredService<CatalogService>());
services.AddSingleton<ISpecificationAttributeService>(provider => provider.GetRequiredService<CatalogService>());
services.AddSingleton<CatalogService7Spikes>();
// The two interfaces of CatalogService7Spikes share one instance in the same way.
services.AddSingleton<ICategoryService7Spikes>(provider => provider.GetRequiredService<CatalogService7Spikes>());
services.AddSingleton<ISpecificationAttributeService7Spikes>(provider => provider.GetRequiredService<CatalogService7Spikes>());
services.AddSingleton<IProductServiceNopAjaxFilters, ProductServiceNopAjaxFilters>();
// Scoped, since a QueryStringBuilder keeps the filter models given to SetDataForQueryString until
// GetQueryString reads them. One per request keeps concurrent requests from mixing them.
services.AddScoped<IQueryStringBuilder, QueryStringBuilder>();

// Each settings class is loaded for the current store once per request.
foreach (var settingsType in new[] { typeof(CatalogSettings), typeof(LocalizationSettings), typeof(WidgetSettings),
    typeof(NopAjaxFiltersSettings), typeof(NopAjaxFiltersProSettings) })
{
    // A service factory has to return synchronously, so it waits on the async calls with Result.
    // Each pass of the foreach captures its own settingsType, so each factory loads its own class.
    services.AddScoped(settingsType, provider => provider.GetRequiredService<ISettingService>().LoadSettingAsync(settingsType,
        provider.GetRequiredService<IStoreContext>().GetCurrentStoreAsync().Result.Id).Result);
}

foreach (var consumerType in typeof(CacheEventConsumer).GetInterfaces())
{
    // Each interface is registered with the implementation type, so the container builds a
    // separate CacheEventConsumer for each interface rather than one shared instance.
    services.AddSingleton(consumerType, typeof(CacheEventConsumer));
}

services.AddScoped<AjaxFiltersProPlugin>();
// This must run before Build, because the service collection is fixed once the provider is built.
// It adds the plug-in's model maps and its services.
new DependencyRegistrar().Register(services);

var app = builder.Build();
// Plug-in code resolves services through EngineContext.Current, for example in InstallAsync. It is
// therefore set before the catalog is loaded and the plug-in installed.
EngineContext.Create(app.Services);
await catalog.LoadAsync(app.Services);

// The plug-in's own exception (no PostgreSQL support) stops the start here.
using (var scope = app.Services.CreateScope())
{
    // The plug-in is registered scoped, so it is resolved in a scope that is disposed once
    // installation ends.
    await scope.ServiceProvider.GetRequiredService<AjaxFiltersProPlugin>().InstallAsync();
}

new RouteProvider().RegisterRoutes(app);
app.MapControllers();
app.Run();

/// <summary>
/// The rows of a catalog file, each list inserted into its repository.
/// </summary>
public class Catalog
{
    /// <summary>
    /// Each list starts empty, so a file that leaves out a list loads no rows of that kind instead
    /// of failing.
    /// </summary>
    public List<Language> Languages { get; set; } = new();

    public List<Customer> Customers { get; set; } = new();

    public List<Category> Categories { get; set; } = new();

    public List<Manufacturer> Manufacturers { get; set; } = new();

    public List<SpecificationAttribute> SpecificationAttributes { get; set; } = new();

    public List<SpecificationAttributeOption> SpecificationAttributeOptions { get; set; } = new();

    public List<Product> Products { get; set; } = new();

    public List<Setting> Settings { get; set; } = new();

    public async Task LoadAsync(IServiceProvider services)
    {
        await LoadAsync(services, Languages);
        await LoadAsync(services, Customers);
        await LoadAsync(services, Categories);
        await LoadAsync(services, Manufacturers);
        await LoadAsync(services, SpecificationAttributes);
        await LoadAsync(services, SpecificationAttributeOptions);
        await LoadAsync(services, Products);
        await LoadAsync(services, Settings);
    }

    private static async Task LoadAsync<TEntity>(IServiceProvider services, List<TEntity> rows) where TEntity : BaseEntity
    {
        var repository = services.GetRequiredService<IRepository<TEntity>>();
        foreach (var row in rows)
        {
            await repository.InsertAsync(row);
        }
    }
}

/// <summary>
/// The host's pages that the plug-in links to: the home page with the widget zones, and a category
/// and a manufacturer page that name what was asked for.
/// </summary>
public class HomeController : Controller
{
    [HttpGet("/", Name = "HomePage")]
    public IActionResult Index()
    {
        return View();
    }

    /// <summary>
    /// The {SeName} segment binds to seName because binding ignores case. For example, GET
    /// /category/laptops returns "Category page: laptops".
    /// </summary>
    [HttpGet("category/{SeName}", Name = "Category")]
    public string Category(string seName)
    {
        return $"Category page: {seName}";
    }

    [HttpGet("manufacturer/{SeName}", Name = "Manufacturer")]
    public string Manufacturer(string seName)
    {
        return $"Manufacturer page: {seName}";
    }
}

public partial class Program
{
}
