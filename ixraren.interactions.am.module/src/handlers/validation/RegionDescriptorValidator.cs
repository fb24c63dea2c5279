/*
 * Two validators apply the same name rule to the region descriptor and its no-links variant; a
 * name of 1 to 200 characters passes.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class RegionDescriptorValidator : AbstractValidator<RegionDescriptor>
{
    public RegionDescriptorValidator()
    {
        // An empty name fails both checks at once, since by default the chain runs every rule even
        // after one fails.
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Region name is required")
            .Length(1, 200).WithMessage("Region name must be between 1 and 200 characters");
    }
}

public class RegionDescriptorNoLinksValidator : AbstractValidator<RegionDescriptorNoLinks>
{
    public RegionDescriptorNoLinksValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Region name is required")
            .Length(1, 200).WithMessage("Region name must be between 1 and 200 characters");
    }
}
