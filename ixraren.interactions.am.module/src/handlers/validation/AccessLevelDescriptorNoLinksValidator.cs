/*
 * Checks only the access level's name, which must be non-empty and at most 100 characters;
 * NotEmpty also rejects null, so the Length rule's lower bound adds nothing.
 */
using ixraren.interactions.am.module.models;
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class AccessLevelDescriptorNoLinksValidator : AbstractValidator<AccessLevelDescriptorNoLinks>
{
    public AccessLevelDescriptorNoLinksValidator()
    {
        // Name: Required, 1-100 chars
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Access level name is required")
            .Length(1, 100).WithMessage("Access level name must be 1-100 characters");
    }
    
}
