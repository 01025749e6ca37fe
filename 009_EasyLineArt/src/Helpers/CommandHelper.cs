using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using MinoDor;
using EasyLineArt.ViewModel.Commands;

namespace EasyLineArt.Helpers;

/// <summary>
/// Helper class for setting properties and updating command states
/// </summary>
public static class CommandHelper
{
    /// <summary>
    /// Sets a property value and invokes <see cref="CommandManager.InvalidateRequerySuggested()"/>
    /// when the setter reports a change (returns <c>true</c>).
    /// Use in command predicates whose CanExecute depends on mutable state.
    /// </summary>
    /// <param name="setProperty">Sets the property and returns whether it changed.</param>
    /// <returns>True when the property was changed (setter succeeded)</returns>
    public static bool SetPropertyAndUpdateCommands(Func<bool> setProperty)
    {
        // A null delegate counts as no change and causes no requery.
        var changed = setProperty != null && setProperty();
        if (changed)
        {
            // Makes WPF re-ask every command's CanExecute, since this change may alter which
            // commands are enabled.
            CommandManager.InvalidateRequerySuggested();
        }

        return changed;
    }

    /// <summary>
    /// This is evaluated once when the type initializes; the designer or a missing app information
    /// turns off the app-level commands.
    /// </summary>
    private static readonly bool _isDesignOrTest = AbstractApplication.AppInformation == null || DesignerProperties.GetIsInDesignMode(new DependencyObject());
    /// <summary>
    /// These commands are null in design or test mode, so bindings to them must tolerate null.
    /// </summary>
    public static readonly CloseApplicationCommand CloseApplication = _isDesignOrTest ? null : new CloseApplicationCommand();
    public static readonly MinoDor.ViewModel.Commands.ShowApplicationCommand ShowApplication = _isDesignOrTest ? null : new MinoDor.ViewModel.Commands.ShowApplicationCommand();
    public static readonly MinimizeApplicationCommand MinimizeApplication = _isDesignOrTest ? null : new MinimizeApplicationCommand();
    /// <summary>
    /// Always created, unlike the three commands above.
    /// </summary>
    public static readonly ToggleApplicationSizeCommand ToggleApplication = new ToggleApplicationSizeCommand();
}
