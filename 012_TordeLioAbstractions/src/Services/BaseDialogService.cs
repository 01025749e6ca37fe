/*
 * Base for dialog services that validates texts and arguments with data annotations before calling
 * abstract show methods. The public methods validate and then delegate, so subclasses implement
 * only the internal methods and receive inputs that have passed validation.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using TordeLio.Abstractions.Interfaces;
using TordeLio.Abstractions.Model;

namespace TordeLio.Abstractions.Services
{
	/// <summary>
	/// Most-Base class from which all <see cref="IDialogService">dialog services</see> shall be derived from.
	/// </summary>
	public abstract class BaseDialogService : IDialogService
	{
		#region Methods
        
        public Task<bool?> ShowAlertAsync(DialogTexts texts, DialogArgs args = null)
        {
	        // Passing true checks all property attributes, not only Required ones. A failure
	        // throws ValidationException before any dialog is shown.
	        Validator.ValidateObject(texts, new ValidationContext(texts), true);

			// Alert arguments are optional. Null skips validation and is passed on unchanged.
			if (args != null)
				Validator.ValidateObject(args, new ValidationContext(args), true);

			return InternalShowAlertAsync(texts, args);
        }

        public Task<T?> ShowConfirmationAsync<T>(DialogTexts texts, ConfirmationDialogArgs<T> confirmationArgs) where T : struct
        {
	        Validator.ValidateObject(texts, new ValidationContext(texts), true);
	        // There is no null check here, so null confirmation arguments make the validator throw
	        // ArgumentNullException.
	        Validator.ValidateObject(confirmationArgs, new ValidationContext(confirmationArgs), true);

	        return InternalShowConfirmationAsync<T>(texts, confirmationArgs);
        }

        #endregion

		#region Services

		protected abstract Task<bool?> InternalShowAlertAsync(DialogTexts texts, DialogArgs args);

		#endregion

		#region Support

		protected abstract Task<T?> InternalShowConfirmationAsync<T>(DialogTexts texts, ConfirmationDialogArgs<T> confirmationArgs)
			where T : struct;

		
		#endregion
	}
}
