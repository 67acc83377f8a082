/*
 * An MVVM Light view-model base that checks the data-annotation attributes of the derived object
 * and stores the failures by property name in ValidationErrors, alongside a free-form
 * ErrorMessage. IsValid rebuilds the errors from scratch on each call, and ResetValidation empties
 * them and also clears ErrorMessage.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using GalaSoft.MvvmLight;

namespace Velneria.Lib.XF
{
    public abstract class ValidationViewModelBase : ViewModelBase
    {
        private string _errorMessage;

        public ValidationViewModelBase() => ValidationErrors = new ValidationErrors();

        public ValidationErrors ValidationErrors { get; set; }
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                // This is raised on every set, even when the value is unchanged.
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public void ResetValidation()
        {
            ValidationErrors.Clear();
            RaisePropertyChanged(nameof(ValidationErrors));
            ErrorMessage = null;
        }

        public bool IsValid()
        {
            ValidationErrors.Clear();

            var validationResults = new List<ValidationResult>();
            // Passing true checks every validation attribute, not just Required.
            var isValid = Validator.TryValidateObject(this, new ValidationContext(this), validationResults, true);

            if (!isValid)
            {
                foreach (var validationResult in validationResults)
                {
                    foreach (var memberName in validationResult.MemberNames)
                    {
                        // If two results name the same member, the later message replaces the
                        // earlier one. A result with no member names adds nothing.
                        ValidationErrors[memberName] = validationResult.ErrorMessage;
                    }
                }
            }

            // The dictionary raises no change events itself, so bindings refresh only here and in
            // ResetValidation.
            RaisePropertyChanged(nameof(ValidationErrors));

            return isValid;
        }
    }
}
