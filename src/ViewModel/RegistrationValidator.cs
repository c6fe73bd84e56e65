namespace Cyrenex.Apps.CamlBuilder.ViewModel
{
    using FluentValidation;

    /// <summary>
    /// Registration Validator
    /// </summary>
    /// <seealso cref="FluentValidation.AbstractValidator{Cyrenex.Apps.CamlBuilder.ViewModel.MainViewModel}" />
    internal class RegistrationValidator : AbstractValidator<MainViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationValidator"/> class.
        /// </summary>
        public RegistrationValidator()
        {
            // These rules run only after SaveRegistration sets the view model dirty.
            this.RuleFor(p => p.Name).NotNull().NotEmpty();
            this.RuleFor(p => p.Country).NotNull().NotEmpty();
            // "Invalid Email" applies only to the EmailAddress check. The other checks keep
            // FluentValidation's default messages.
            this.RuleFor(p => p.CompanyEmail).NotNull().NotEmpty().EmailAddress().WithMessage("Invalid Email");
            this.RuleFor(p => p.CompanyName).NotNull().NotEmpty();
            // The pattern accepts digits only, with no spaces, plus sign or dashes. NotEmpty
            // rejects an empty string.
            this.RuleFor(p => p.PhoneNumber).NotNull().NotEmpty().Matches("^[0-9]*$");
        }
    }
}
