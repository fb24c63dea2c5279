/*
 * Accepts a thumbnail descriptor only when its thumbnail data is present and its length is above
 * zero.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class ThumbnailDescriptorValidator : AbstractValidator<ThumbnailDescriptor>
{
    public ThumbnailDescriptorValidator()
    {
        RuleFor(x => x.Thumbnail)
            .NotNull().WithMessage("Thumbnail data is required")
            .Must(blob => blob.Length > 0).WithMessage("Thumbnail cannot be empty");
    }
}
