/*
 * Validates timezone descriptors in two shapes. The full form needs a name of 1 to 100 characters
 * and a set schedule case. It then picks the weekly or the shift schedule validator from that
 * case, so only the populated schedule is checked. The no-links form checks just the name and the
 * extended parameters.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class TimezoneDescriptorValidator : AbstractValidator<TimezoneDescriptor>
{
    public TimezoneDescriptorValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Timezone name is required")
            .Length(1, 100).WithMessage("Timezone name must be 1-100 characters");

        // None means neither schedule is populated. That case triggers neither When block, so this
        // rule alone reports it.
        RuleFor(x => x.ScheduleCase)
            .NotEqual(TimezoneDescriptor.ScheduleOneofCase.None)
            .WithMessage("Timezone must have either weekly or shift schedule");

        When(x => x.ScheduleCase == TimezoneDescriptor.ScheduleOneofCase.WeeklySchedule, () =>
        {
            RuleFor(x => x.WeeklySchedule)
                .SetValidator(new WeeklyScheduleDescriptorValidator());
        });

        When(x => x.ScheduleCase == TimezoneDescriptor.ScheduleOneofCase.ShiftSchedule, () =>
        {
            RuleFor(x => x.ShiftSchedule)
                .SetValidator(new ShiftScheduleDescriptorValidator());
        });

        RuleForEach(x => x.ExtendedParams)
            .SetValidator(new PropertyValueDescriptorValidator());
    }
}

public class TimezoneDescriptorNoLinksValidator : AbstractValidator<TimezoneDescriptorNoLinks>
{
    public TimezoneDescriptorNoLinksValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Timezone name is required")
            .Length(1, 100).WithMessage("Timezone name must be 1-100 characters");

        RuleForEach(x => x.ExtendedParams)
            .SetValidator(new PropertyValueDescriptorValidator());
    }
}
