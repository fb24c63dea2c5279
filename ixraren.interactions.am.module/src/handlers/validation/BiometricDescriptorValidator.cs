/*
 * Validates a full biometric record with the same type, index and template rules as the link-free
 * variant. It also checks each extended parameter, each direct access level and each inherited
 * access level through their own validators.
 */
using ixraren.interactions.am.module.models;
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class BiometricDescriptorValidator : AbstractValidator<BiometricDescriptor>
{
    public BiometricDescriptorValidator()
    {
        RuleFor(x => x.Type)
            .NotEmpty().WithMessage("Biometric type is required")
            .Length(1, 50).WithMessage("Biometric type must be 1-50 characters");
        RuleFor(x => x.Index)
            .GreaterThanOrEqualTo(0).WithMessage("Biometric index must be non-negative");

        RuleFor(x => x.Blob)
            .NotNull().WithMessage("Biometric template (blob) is required")
            .Must(blob => blob.Length > 0)
            .WithMessage("Biometric template cannot be empty");

        RuleForEach(x => x.ExtendedParams)
            .SetValidator(new PropertyValueDescriptorValidator());

        // Direct and inherited levels share AccessLevelDescriptorValidator, so both get the
        // 200-character name limit and the nested access point and timezone checks.
        RuleForEach(x => x.AccessLevels)
            .SetValidator(new AccessLevelDescriptorValidator());
        RuleForEach(x => x.InheritedAccessLevels)
            .SetValidator(new AccessLevelDescriptorValidator());
    }
}
