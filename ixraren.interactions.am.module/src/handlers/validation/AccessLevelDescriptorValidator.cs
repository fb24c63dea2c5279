/*
 * Validates a full access level: its name must be non-empty and at most 200 characters, and each
 * nested access point and extended parameter is checked by its own validator.
 */
using ixraren.interactions.am.module.models;
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class AccessLevelDescriptorValidator : AbstractValidator<AccessLevelDescriptor>
{
    public AccessLevelDescriptorValidator()
    {
        // Name: Required, 1-200 chars
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Access level name is required")
            .Length(1, 200).WithMessage("Access level name must be 1-200 characters");

        // AccessPoints: Nested list of AccessPointDescriptor
        RuleForEach(x => x.AccessPoints)
            .SetValidator(new AccessPointDescriptorValidator());
        // Each extended parameter goes through PropertyValueDescriptorValidator; an empty
        // collection produces no failures.
        RuleForEach(x => x.ExtendedParams)
            .SetValidator(new PropertyValueDescriptorValidator());
    }
    
}
