/*
 * Each instance reads one culture through its base and keeps a second localizer for the default
 * culture. The indexers route through the virtual Get methods, and the formatted Get calls the
 * plain one, so an override of the plain Get also changes formatted results.
 */
using System.Globalization;
using Microsoft.Extensions.Localization;

namespace ixraren.libs.localization.module.impl;

/// <summary>
/// Resx lookup of ResourceStringLocalizer&lt;T&gt; with formatting and a fallback to the default
/// culture's file; derived localizers override Get.
/// </summary>
internal abstract class ResourceStringLocalizer : ResourceStringLocalizer<ResourceStringLocalizer> {
    private readonly ResourceStringLocalizer<ResourceStringLocalizer> _default;

    protected ResourceStringLocalizer(string asmName, CultureInfo culture, CultureInfo defaultCulture) : base(asmName, culture) {
        // The fallback localizer reads the same assembly's resources in defaultCulture.
        _default = new ResourceStringLocalizer<ResourceStringLocalizer>(asmName, defaultCulture);
    }

    /// <summary>
    /// new hides the base indexers, so these apply only when called through this type. Calls
    /// through the base type skip Get.
    /// </summary>
    public new LocalizedString this[string name] => Get(name);

    public new LocalizedString this[string name, params object[] arguments] => Get(name, arguments);

    protected virtual LocalizedString Get(string name) => LoadString(name);

    protected virtual LocalizedString Get(string name, params object[] arguments) {
        var format = Get(name);
        // Arguments are formatted with Culture, and ResourceNotFound comes from the unformatted
        // lookup. For example, the value "{0} items" with argument 3 gives "3 items".
        return new LocalizedString(name, string.Format(Culture, format.Value, arguments), format.ResourceNotFound);
    }

    protected LocalizedString LoadString(string name) {
        string value;
        try {
            // Only an IOException from the current culture's lookup falls back to the default
            // culture. Any other exception propagates.
            value = base[name].Value;
        }
        catch (IOException) {
            value = _default[name].Value;
        }
        // A value of length zero is reported as not found.
        return new LocalizedString(name, value, value.Length == 0);
    }
}
