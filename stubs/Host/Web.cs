// Stand-in for the shop host's web framework (Nop.Web.Framework) and its async LINQ helper: a plain
// stand-in written from what the plug-in and the start call, not the host rebuilt.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;

namespace Nop.Web.Framework.Models
{
    public record BaseNopModel
    {
    }
}

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>
    /// A display name read from the resource strings each time it is shown.
    /// </summary>
    public class NopResourceDisplayNameAttribute : DisplayNameAttribute
    {
        public NopResourceDisplayNameAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; }

        public override string DisplayName =>
            EngineContext.Current.Resolve<ILocalizationService>().GetResourceAsync(ResourceKey).Result;
    }
}

namespace Nop.Web.Framework.Components
{
    public abstract class NopViewComponent : ViewComponent
    {
    }
}

namespace Nop.Web.Framework.Infrastructure
{
    /// <summary>
    /// The widget zones of the host's public pages that the start renders.
    /// </summary>
    public static class PublicWidgetZones
    {
        public static readonly string[] All = { "home_page_top", "home_page_before_categories", "home_page_bottom" };
    }
}

namespace System.Linq
{
    public static class AsyncEnumerableExtensions
    {
        /// <summary>
        /// Awaits the selector on each item in turn, in order.
        /// </summary>
        public static async IAsyncEnumerable<TResult> SelectAwait<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
        {
            foreach (var item in source)
            {
                yield return await selector(item);
            }
        }
    }
}
