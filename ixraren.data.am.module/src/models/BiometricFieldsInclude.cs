/*
 * Holds flags that select which related biometric data to include. All five flags are false by
 * default. The constructor sets every flag to one value, so new BiometricFieldsInclude(true) asks
 * for everything.
 */
namespace ixraren.data.am.module.models;

public record struct BiometricFieldsInclude
{
    #region Properties

    public bool IncludeAccessLevels { readonly get; set; }
    public bool IncludeAccessPoints { readonly get; set; }
    public bool IncludeTimezones { readonly get; set; }
    public bool IncludeTimezoneIntervals { readonly get; set; }
    public bool IncludeExtendedParams { readonly get; set; }

    #endregion

    #region Public and internal methods

    public BiometricFieldsInclude(bool includeEverything)
    {
        IncludeAccessLevels = includeEverything;
        IncludeAccessPoints = includeEverything;
        IncludeTimezones = includeEverything;
        IncludeTimezoneIntervals = includeEverything;
        IncludeExtendedParams = includeEverything;
    }

    #endregion
}
