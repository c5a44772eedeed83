/*
 * Checks the plug-in's install step: run again on a shop where it is already active, its system
 * name stays once, after the other widget's, and on a PostgreSQL data provider it throws before
 * adding anything to the active widgets.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Domain.Cms;
using Nop.Services.Configuration;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Infrastructure.Constants;
using Xunit;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Tests
{
    public class InstallTests
    {
        [Fact]
        public async Task InstallingAgainKeepsTheSystemNameOnceAmongTheActiveWidgets()
        {
            using var shop = new Shop();
            using var scope = shop.Services.CreateScope();

            await scope.ServiceProvider.GetRequiredService<AjaxFiltersProPlugin>().InstallAsync();

            var widgetSettings = await shop.LoadSettingsAsync<WidgetSettings>();
            Assert.Equal(new[] { "ObneRia.Nop.Plugins.AjaxFilters", Plugin.SystemName }, widgetSettings.ActiveWidgetSystemNames);
        }

        [Fact]
        public async Task InstallingOnPostgreSqlThrowsAndWritesNothing()
        {
            using var shop = new Shop();
            await shop.GetService<ISettingService>().SaveSettingAsync(new WidgetSettings());
            // The data provider is read from configuration on each load of the data settings, so
            // changing it here takes effect without restarting the shop.
            shop.GetService<IConfiguration>()["DataProvider"] = "PostgreSQL";
            using var scope = shop.Services.CreateScope();

            await Assert.ThrowsAsync<NopException>(() => scope.ServiceProvider.GetRequiredService<AjaxFiltersProPlugin>().InstallAsync());

            // The list saved above must still be empty after the failed install.
            Assert.Empty((await shop.LoadSettingsAsync<WidgetSettings>()).ActiveWidgetSystemNames);
        }
    }
}
