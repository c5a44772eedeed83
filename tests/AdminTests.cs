/*
 * Drives the admin settings page of the started shop: saving the form must redirect back and
 * change the home page's widget, and under a store scope only values whose override box is ticked
 * are kept for that store.
 */
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Enums;
using ObneRia.Nop.Plugins.AjaxFilters.Pro.Domain.Settings;
using Xunit;

namespace ObneRia.Nop.Plugins.AjaxFilters.Pro.Tests
{
    public class AdminTests
    {
        private const string SettingsPath = "/Admin/AjaxFiltersProAdmin/Settings";

        [Fact]
        public async Task SavingTheSettingsFormMovesAndChangesTheWidget()
        {
            using var shop = new Shop();
            var form = await shop.Client.GetStringAsync(SettingsPath);
            Assert.Contains("<label for=\"WidgetZone\">Widget zone</label>", form);
            Assert.Contains("<option selected=\"selected\">home_page_top</option>", form);
            Assert.DoesNotContain("_OverrideForStore", form);

            var response = await shop.PostAsync(SettingsPath, "EnableAjaxFiltersPro=true&WidgetZone=home_page_bottom&UIMode=ManufacturerOnly");

            // The shop's client does not follow redirects, so the Location header of this answer
            // can be checked.
            Assert.Equal(SettingsPath, response.Headers.Location.OriginalString);
            var page = await shop.Client.GetStringAsync("/");
            // With the zone moved to home_page_bottom, the widget's form comes after that zone's
            // marker on the home page.
            Assert.True(page.IndexOf("<form", StringComparison.Ordinal) > page.IndexOf("id=\"home_page_bottom\""));
            Assert.DoesNotContain("name=\"categoryId\"", page);
            Assert.Contains("CPU type", page);
        }

        [Fact]
        public async Task AStoreKeepsOnlyTheValuesWhoseOverrideBoxIsTicked()
        {
            using var shop = new Shop(("StoreScope", "1"));
            // Ticks only UIMode's override box, so store 1 gets its own ManufacturerOnly.
            await shop.PostAsync(SettingsPath, "EnableAjaxFiltersPro=true&WidgetZone=home_page_bottom&UIMode=ManufacturerOnly&UIMode_OverrideForStore=true");

            // Ticks only WidgetZone's box, so store 1's own UIMode is removed and the shared mode
            // applies again, and the unticked false for EnableAjaxFiltersPro is not stored for
            // store 1.
            await shop.PostAsync(SettingsPath, "EnableAjaxFiltersPro=false&WidgetZone=home_page_bottom&WidgetZone_OverrideForStore=true&UIMode=ManufacturerOnly");

            var storeSettings = await shop.LoadSettingsAsync<NopAjaxFiltersProSettings>(1);
            var sharedSettings = await shop.LoadSettingsAsync<NopAjaxFiltersProSettings>(0);
            Assert.Equal(("home_page_bottom", NopAjaxFiltersProUIMode.CategorySubcategoryAndManufacturer, true),
                (storeSettings.WidgetZone, storeSettings.UIMode, storeSettings.EnableAjaxFiltersPro));
            // Saving under store 1 leaves the shared zone at home_page_top.
            Assert.Equal("home_page_top", sharedSettings.WidgetZone);
            Assert.Contains("checked=\"checked\" data-val=\"true\" data-val-required=\"The WidgetZone_OverrideForStore field is required.\"",
                await shop.Client.GetStringAsync(SettingsPath));
        }
    }
}
