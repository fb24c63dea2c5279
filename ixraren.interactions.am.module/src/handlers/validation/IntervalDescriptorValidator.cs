/*
 * Validates a named time interval: start and end times are required, the end may not come before
 * the start within one day, and the daily mask must stay within 0-127.
 */
using Ixraren.Am;
using FluentValidation;
using Google.Type;

namespace ixraren.interactions.am.module.handlers.validation;

public class IntervalDescriptorValidator : AbstractValidator<IntervalDescriptor>
{
    public IntervalDescriptorValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Interval name is required")
            .Length(1, 100).WithMessage("Interval name must be 1-100 characters");

        RuleFor(x => x.StartedAt)
            .NotNull().WithMessage("Start time is required");

        RuleFor(x => x.EndedAt)
            .NotNull().WithMessage("End time is required")
            .Must((interval, end) => end == null || interval.StartedAt == null ||
                                     IsEndAfterOrEqualStart(interval.StartedAt, end))
            .WithMessage("End time must be after or equal to start time");

        RuleFor(x => x.DailyMask)
            .GreaterThanOrEqualTo(0).WithMessage("Daily mask must be non-negative")
            .LessThanOrEqualTo(127).WithMessage("Daily mask cannot exceed 127 (7 days)");
    }

    private static bool IsEndAfterOrEqualStart(TimeOfDay start, TimeOfDay end)
    {
        // Nanoseconds are dropped, so 10:00:00.5 and 10:00:00 compare as equal.
        var startTime = new TimeSpan(start.Hours, start.Minutes, start.Seconds);
        var endTime = new TimeSpan(end.Hours, end.Minutes, end.Seconds);
        return endTime >= startTime;
    }
}
