/*
 * Validates a property category descriptor by only requiring a non-null friendly name, so an empty
 * string still passes.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class PropertyCategoryDescriptorValidator : AbstractValidator<PropertyCategoryDescriptor>
{
    public PropertyCategoryDescriptorValidator()
    {
        RuleFor(x => x.FriendlyName)
            .NotNull().WithMessage("Category friendly name is required");
    }
}
