/*
 * Requires a non-null, non-empty interval list and passes each entry to
 * IntervalDescriptorValidator, mirroring the shift schedule check but for weekly intervals.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class WeeklyScheduleDescriptorValidator : AbstractValidator<WeeklyScheduleDescriptor>
{
    public WeeklyScheduleDescriptorValidator()
    {
        RuleFor(x => x.Intervals)
            .NotNull().WithMessage("Intervals list is required")
            .Must(intervals => intervals.Count > 0).WithMessage("Weekly schedule must contain at least one interval");

        RuleForEach(x => x.Intervals)
            .SetValidator(new IntervalDescriptorValidator());
    }
}
