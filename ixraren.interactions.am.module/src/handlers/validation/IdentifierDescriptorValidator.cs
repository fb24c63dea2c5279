/*
 * Validates a full identifier descriptor with the same name and code rules as the variant without
 * links. It then checks each extended parameter with a property validator and each direct or
 * inherited access level with the access level validator.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class IdentifierDescriptorValidator : IdentifierCommonValidator<IdentifierDescriptor>
{
    public IdentifierDescriptorValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Identifier name is required")
            .Length(1, 100).WithMessage("Identifier name must be between 1 and 100 characters");

        RuleFor(x => x.Identifier)
            .NotNull().WithMessage("Identifier is required");

        When(x => x.Identifier != null, () =>
        {
            // The hex pattern runs on the untrimmed code, so a code with surrounding spaces fails
            // here even though BeValidByType trims before measuring.
            RuleFor(x => x.Identifier.Code)
                .NotEmpty().WithMessage("Card code is required")
                .Matches(@"^[0-9A-Fa-f]+$")
                .WithMessage("Card code must contain only hex characters");

            RuleFor(x => x.Identifier)
                .Must(BeValidByType)
                .WithMessage(x => GetErrorMessage(x.Identifier));
        });

        RuleForEach(x => x.ExtendedParams)
            .SetValidator(new PropertyDescriptorValidator());

        RuleForEach(x => x.AccessLevels)
            .SetValidator(new AccessLevelDescriptorValidator());

        RuleForEach(x => x.InheritedAccessLevels)
            .SetValidator(new AccessLevelDescriptorValidator());
    }
}
