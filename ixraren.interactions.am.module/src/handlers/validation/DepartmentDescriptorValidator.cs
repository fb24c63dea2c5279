/*
 * Validates a full department descriptor: the name must be non-empty and at most 200 characters,
 * and the person, access level and extended parameter collections are checked item by item.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class DepartmentDescriptorValidator : AbstractValidator<DepartmentDescriptor>
{
    public DepartmentDescriptorValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Department name is required")
            .Length(1, 200).WithMessage("Department name must be 1-200 characters");
        
        // Each element goes through its nested validator, and its failures are reported under the
        // collection property with the element's index.
        RuleForEach(x => x.People).SetValidator(new PersonDescriptorValidator());
        RuleForEach(x => x.AccessLevels).SetValidator(new AccessLevelDescriptorValidator());
        RuleForEach(x => x.ExtendedParams).SetValidator(new PropertyValueDescriptorValidator());
    }
}
