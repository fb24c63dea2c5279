/*
 * Validates a photo descriptor by only requiring a non-null name, so an empty name still passes.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class PhotoDescriptorValidator : AbstractValidator<PhotoDescriptor>
{
    public PhotoDescriptorValidator()
    {
        RuleFor(x => x.Name)
            .NotNull().WithMessage("Photo name cannot be null");
    }
}
