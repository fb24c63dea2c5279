/*
 * Builds a new localizer on each request from the configured current culture, the default culture
 * parsed from options, and the shared cache and logger. Both overloads refuse to build a localizer
 * when the configuration has no culture.
 */
using System.Globalization;
using ixraren.boilerplate.common.module;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ixraren.libs.localization.module.impl;

public class StringLocalizerFactory : IStringLocalizerFactory {
    private readonly IOptions<IxrarenLocalizationOptions> _options;
    private readonly IIxrarenConfiguration                _driverContext;
    private readonly ICache                 _cache;
    private readonly ILogger<StringLocalizerFactory> _logger;
    
    public StringLocalizerFactory(
        IIxrarenConfiguration context, 
        IOptions<IxrarenLocalizationOptions> options, 
        ICache cache,
        ILogger<StringLocalizerFactory> logger
        ) {
        _options       = options;
        _driverContext = context;
        _cache         = cache;
        _logger        = logger;
    }

    public IStringLocalizer Create(Type resourceSource) {
        if (_driverContext.Culture == null) {
            throw new Exception("Culture is empty");
        }
        // CultureInfo.GetCultureInfo throws CultureNotFoundException when the configured default
        // name is not a known culture.
        var defaultCulture = CultureInfo.GetCultureInfo(_options.Value.DefaultCulture);
        
        return new Localizer(
            resourceSource.Assembly.GetName()
                .Name ?? "",
            _driverContext.Culture,
            defaultCulture, 
            _cache,
            _logger
        );
    }

    public IStringLocalizer Create(string baseName, string location) {
        if (_driverContext.Culture == null) {
            throw new Exception("Culture is empty");
        }
        var defaultCulture = CultureInfo.GetCultureInfo(_options.Value.DefaultCulture);
        
        return new Localizer(
            baseName,
            _driverContext.Culture,
            defaultCulture, 
            _cache,
            _logger
            );
    }
}
