using Microsoft.AspNetCore.Mvc.Testing;
using Nop.Core.Configuration;
using Nop.Services.Configuration;
using Xunit;

// The stand-in host hands its services to the plug-in through one static EngineContext, so the
// programs the tests start run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Tests
{
    /// <summary>
    /// Starts example's program, with the default catalog and the given configuration values.
    /// </summary>
    public class Shop : WebApplicationFactory<Program>
    {
        private readonly (string Key, string Value)[] _configuration;

        public Shop(params (string Key, string Value)[] configuration)
        {
            _configuration = configuration;
            CreateClient();
        }

        public T GetService<T>()
        {
            return (T)Services.GetService(typeof(T));
        }

        public async Task<T> LoadSettingsAsync<T>(int storeId = 1) where T : ISettings
        {
            return (T)await GetService<ISettingService>().LoadSettingAsync(typeof(T), storeId);
        }

        protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
        {
            foreach (var (key, value) in _configuration)
            {
                builder.UseSetting(key, value);
            }
        }
    }
}
