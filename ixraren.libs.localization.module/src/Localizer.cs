/*
 * Looks up localized strings for one assembly and culture, keeping each one in a shared cache
 * under a path-like key made of the assembly name, the word resource, the culture name and the
 * entry name. The generic wrapper takes the assembly from its type argument and the culture from
 * configuration. The non-generic class fills the cache on a first miss and logs every request at
 * trace level.
 */
using System.Globalization;
using ixraren.boilerplate.common.module;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ixraren.libs.localization.module.impl;


/// <summary>
/// The assembly name comes from the assembly that defines T, or an empty string when it has none; a
/// null configured culture stops construction with an exception.
/// </summary>
internal class Localizer<T> : Localizer, IStringLocalizer<T> {
    public Localizer(
        IIxrarenConfiguration context,
        IOptions<IxrarenLocalizationOptions> options, 
        ICache cache,
        ILogger<StringLocalizerFactory> _logger) :
        base(
            typeof(T).Assembly.GetName().Name ?? "",
            context.Culture ?? throw new Exception("Culture is empty"),
            CultureInfo.GetCultureInfo(options.Value.DefaultCulture),
            cache, 
            _logger
        ) {
    }
}



internal class Localizer : ResourceStringLocalizer, IStringLocalizer {
        private readonly ICache           _cache;
        private readonly ILogger<StringLocalizerFactory> _logger;

        public Localizer(
            string asmName, 
            CultureInfo culture, 
            CultureInfo defaultCulture, 
            ICache cache,
            ILogger<StringLocalizerFactory> logger) : base(asmName, culture, defaultCulture) {
            _cache  = cache;
            _logger = logger;
        }

        protected override LocalizedString Get(string name) {
            var key = Path.Combine(Asm, "resource", Culture.Name, name);
            // On a miss, every entry in the culture's resource set is cached under its own key, so
            // later lookups of other names for the same assembly and culture find their entries
            // directly.
            if (_cache.Get<LocalizedString>(key) == null) {
                foreach (var i in GetAllStrings(false)) {
                    _cache.Set(Path.Combine(Asm, "resource", Culture.Name, i.Name), i);
                }
            }

            _logger.LogTrace("Assembly {Asm} ask resource: {name}", Asm, name);

            // The key is built with Path.Combine, so its separator follows the platform, e.g.
            // "App/resource/en-US/Title" on Linux.
            return _cache.Get(key, () => LoadString(name));
        }

        protected override LocalizedString Get(string name, params object[] arguments) {
            // The argument count is computed and logged only when trace output is enabled.
            if (_logger.IsEnabled(LogLevel.Trace)) {
                var count = arguments.Length;
                _logger.LogTrace("Assembly {Asm} ask resource: {name}, count args {countArgs}",Asm, name, count);
            }

            return base.Get(name, arguments);
        }
    }
