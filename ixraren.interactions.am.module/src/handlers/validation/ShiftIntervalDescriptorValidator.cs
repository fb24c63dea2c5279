/*
 * Validates a shift interval: required name, start and end times, start day and timezone ID, a
 * period from 1 to 365, and an end time not earlier than the start time. The private helper
 * compares those times within a single day.
 */
using Ixraren.Am;
using FluentValidation;
using Google.Type;
using System;

namespace ixraren.interactions.am.module.handlers.validation;

public class ShiftIntervalDescriptorValidator : AbstractValidator<ShiftIntervalDescriptor>
{
    public ShiftIntervalDescriptorValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Shift interval name is required")
            .Length(1, 100).WithMessage("Shift interval name must be 1-100 characters");

        RuleFor(x => x.StartedAt)
            .NotNull().WithMessage("Start time is required");

        // The lambda returns true when either time is null, so a missing value is reported only by
        // the NotNull messages.
        RuleFor(x => x.EndedAt)
            .NotNull().WithMessage("End time is required")
            .Must((interval, end) => end == null || interval.StartedAt == null || IsEndAfterOrEqualStart(interval.StartedAt, end))
            .WithMessage("End time must be after or equal to start time");

        RuleFor(x => x.StartedDay)
            .NotNull().WithMessage("Start date is required");

        RuleFor(x => x.Period)
            .GreaterThan(0).WithMessage("Period must be positive")
            .LessThanOrEqualTo(365).WithMessage("Period cannot exceed 365 days");

        RuleFor(x => x.TimezoneId)
            .NotEmpty().WithMessage("Timezone ID is required")
            .Length(1, 100);
    }

    /// <summary>
    /// Compares hours, minutes and seconds only. Start 22:00:00 with end 06:00:00 gives false,
    /// while equal times give true.
    /// </summary>
    private static bool IsEndAfterOrEqualStart(TimeOfDay start, TimeOfDay end)
    {
        var startSpan = new TimeSpan(start.Hours, start.Minutes, start.Seconds);
        var endSpan = new TimeSpan(end.Hours, end.Minutes, end.Seconds);
        return endSpan >= startSpan;
    }
}
