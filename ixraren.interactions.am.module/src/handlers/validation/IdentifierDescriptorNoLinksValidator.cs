/*
 * Validates an identifier descriptor without links: the name must be 1-100 characters, the
 * identifier must be present, and its code must be non-empty hex whose length and size fit its
 * type.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class IdentifierDescriptorNoLinksValidator : IdentifierCommonValidator<IdentifierDescriptorNoLinks>
{
    public IdentifierDescriptorNoLinksValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Identifier name is required")
            .Length(1, 100).WithMessage("Identifier name must be between 1 and 100 characters");

        RuleFor(x => x.Identifier)
            .NotNull().WithMessage("Identifier is required");

        // The guard keeps the code rules from reading a null identifier, which the NotNull rule
        // above has already reported.
        When(x => x.Identifier != null, () =>
        {
            RuleFor(x => x.Identifier.Code)
                .NotEmpty().WithMessage("Card code is required")
                .Matches(@"^[0-9A-Fa-f]+$")
                .WithMessage("Card code must contain only hex characters");

            RuleFor(x => x.Identifier)
                .Must(BeValidByType)
                .WithMessage(x => GetErrorMessage(x.Identifier));
        });
    }
}
