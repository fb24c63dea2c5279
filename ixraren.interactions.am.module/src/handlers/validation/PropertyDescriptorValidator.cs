/*
 * Validates a property descriptor only through its category, which goes to the category validator
 * when set; a missing category passes.
 */
using ixraren.boilerplate.common;
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;


public class PropertyDescriptorValidator: AbstractValidator<PropertyDescriptor>
{
    public PropertyDescriptorValidator()
    {
        When(x => x.PropertyCategory != null, () =>
        {
            RuleFor(x => x.PropertyCategory)
                .SetValidator(new PropertyCategoryDescriptorValidator());
        });
    }
}
