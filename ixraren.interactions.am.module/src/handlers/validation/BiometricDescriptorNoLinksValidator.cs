/*
 * Validates a biometric record that has no access level links: the type must be non-empty and up
 * to 50 characters, the index must be zero or greater, and the template bytes must be present.
 */
using ixraren.interactions.am.module.models;
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class BiometricDescriptorNoLinksValidator : AbstractValidator<BiometricDescriptorNoLinks>
{
    public BiometricDescriptorNoLinksValidator()
    {
        RuleFor(x => x.Type)
            .NotEmpty().WithMessage("Biometric type is required")
            .Length(1, 50).WithMessage("Biometric type must be 1-50 characters");
        // Index 0 passes, while -1 fails with the non-negative message.
        RuleFor(x => x.Index)
            .GreaterThanOrEqualTo(0).WithMessage("Biometric index must be non-negative");

        // A null blob fails NotNull, and a zero-length array fails the Must rule.
        RuleFor(x => x.Blob)
            .NotNull().WithMessage("Biometric template (blob) is required")
            .Must(blob => blob.Length > 0)
            .WithMessage("Biometric template cannot be empty");
    }
}
