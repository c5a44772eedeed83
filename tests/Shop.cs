using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Nop.Core.Configuration;
using Nop.Core.Domain.Configuration;
using Nop.Data;
using Nop.Services.Configuration;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Models;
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
            Client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        }

        public HttpClient Client { get; }

        public T GetService<T>()
        {
            return (T)Services.GetService(typeof(T));
        }

        public async Task<T> LoadSettingsAsync<T>(int storeId = 1) where T : ISettings
        {
            return (T)await GetService<ISettingService>().LoadSettingAsync(typeof(T), storeId);
        }

        /// <summary>
        /// Changes a setting of the catalog, stored for all stores.
        /// </summary>
        public async Task SetAsync(string name, string value)
        {
            var repository = GetService<IRepository<Setting>>();
            var setting = repository.Table.Single(s => s.Name == name && s.StoreId == 0);
            setting.Value = value;
            await repository.UpdateAsync(setting);
        }

        public Task<HttpResponseMessage> PostAsync(string path, string form)
        {
            return Client.PostAsync(path, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded"));
        }

        /// <summary>
        /// The rows a search action returns, each its name with its count when that is above 0.
        /// </summary>
        public async Task<string> GetRowsAsync(string action, string form)
        {
            var response = await PostAsync($"/AjaxFiltersProSearch/{action}", form);
            var rows = JsonSerializer.Deserialize<List<BaseNopAjaxFiltersProModel>>(await response.Content.ReadAsStringAsync(), JsonSerializerOptions.Web);

            return string.Join(", ", rows.Select(row => row.TotalCount > 0 ? $"{row.Name} ({row.TotalCount})" : row.Name));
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
