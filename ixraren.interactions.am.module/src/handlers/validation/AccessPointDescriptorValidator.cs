/*
 * Validates one access point: its name must be non-empty, and its timezone goes through the
 * timezone validator only when one is present, so a missing timezone passes.
 */
using ixraren.interactions.am.module.models;
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class AccessPointDescriptorValidator : AbstractValidator<AccessPointDescriptor>
{
    public AccessPointDescriptorValidator()
    {
        // Name: Required
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Access point name is required");

        // Optional Timezone: Validate if provided
        RuleFor(x => x.Timezone)
            .SetValidator(new TimezoneDescriptorValidator())
            .When(x => x.Timezone != null);
    }
}
