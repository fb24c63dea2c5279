/*
 * Three rule names for timezone fake data, in Timezone.Member form.
 */
namespace ixraren.data.am.module.faker;

public static class TimezoneFakerRules
{
    public const string ACCESS_POINTS = "Timezone.AccessPoints";
    public const string WEEKLY_SCHEDULE = "Timezone.WeeklySchedule";
    /// <summary>
    /// The value reads ShiftSchedule, not ShiftworkIntervals.
    /// </summary>
    public const string SHIFTWORK_INTERVALS = "Timezone.ShiftSchedule";
}
