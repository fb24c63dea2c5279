/*
 * Requires a non-null, non-empty interval list and runs the shift interval validator on each
 * entry, so errors from every interval are reported along with the list's.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class ShiftScheduleDescriptorValidator : AbstractValidator<ShiftScheduleDescriptor>
{
    public ShiftScheduleDescriptorValidator()
    {
        RuleFor(x => x.Intervals)
            .NotNull().WithMessage("Intervals list is required")
            .Must(intervals => intervals.Count > 0).WithMessage("Shift schedule must contain at least one interval");

        RuleForEach(x => x.Intervals)
            .SetValidator(new ShiftIntervalDescriptorValidator());
    }
}
