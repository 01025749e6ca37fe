using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TordeLio.Abstractions.Interfaces;
using AbGui.Controls.Dialogs.AbMessageBox;

namespace TordeLio.BeldaTor.Services
{
    public sealed class BeldaTorPresenter : IMessageBoxPresenter
    {
        /// <remarks>
        /// The AbMessageBox class is located in another library (AbGui) that incorporates TordeLio.
        /// Because of this, we cannot unit-test the method in the current TordeLio library.
        /// The method would fail with the exception: System.Windows.Application.Current is null!
        /// </remarks>
        [ExcludeFromCodeCoverage]
        public Task<MessageBoxResult> ShowCustomMessageBoxAsync(object customContent)
        {
            // Only a UserControl is accepted; other content throws ArgumentException before
            // anything is shown.
            if (customContent is not UserControl content)
                throw new ArgumentException("Custom content must be a UserControl", nameof(customContent));
            // The supplied control is shown as the whole dialog; the button argument is OK and the
            // other options are left null or fixed.
            var task = AbGui.Controls.Dialogs.AbMessageBox.AbMessageBox.ShowInternalAsync(
                content,
                null, 
                MessageBoxButton.OK,
                null,
                null,
                null,
                null,
                false,
                null,
                true

            );
            return task;
        }

        
    }
}
