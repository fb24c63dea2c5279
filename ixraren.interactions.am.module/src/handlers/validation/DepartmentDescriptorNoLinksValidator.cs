/*
 * Validates a department descriptor without links by checking only its name, which must be
 * non-empty and at most 100 characters.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class DepartmentDescriptorNoLinksValidator : AbstractValidator<DepartmentDescriptorNoLinks>
{
    public DepartmentDescriptorNoLinksValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Department name is required")
            .Length(1, 100).WithMessage("Department name must be 1-100 characters");
    }
}
