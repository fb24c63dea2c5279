/*
 * One rule name, in Type.Member form, for biometric fake data.
 */
namespace ixraren.data.am.module.faker;

public static class BiometricFakerRules
{
    public const string ACCESS_LEVELS = "Biometric.AccessLevels";
}
