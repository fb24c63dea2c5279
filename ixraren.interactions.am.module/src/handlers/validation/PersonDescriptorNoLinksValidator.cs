/*
 * Validates a person descriptor without links: the surname must be non-empty and at most 100
 * characters, and the email's format is checked only when an email is given.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class PersonDescriptorNoLinksValidator : AbstractValidator<PersonDescriptorNoLinks>
{
    public PersonDescriptorNoLinksValidator()
    {
        RuleFor(person => person.Surname)
            .NotEmpty().WithMessage("Surname is required")
            .Length(1, 100).WithMessage("Surname must be between 1 and 100 characters");

        RuleFor(person => person.Email)
            .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
            .WithMessage("Invalid email format")
            .Unless(person => string.IsNullOrEmpty(person.Email));
    }
}
