using System;
using AlbeLix.Helpers;
using TordeLio.Abstractions.Extensions;
using TordeLio.Abstractions.Model;
using TordeLio.Abstractions.Model.Enums;

namespace TordeLio.Abstractions.Services;

/// <summary>
/// Provides extension methods for the DialogBuilder to support different stages in the builder pattern.
/// </summary>
public static class DialogBuilderStageExtensions
{
    #region Source Stages

    /// <summary>
    /// Sets the texts object and chains the builder one stage further.
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="texts">The texts to set for the builder.</param>
    /// <returns>The next builder stage.</returns>
    public static TNextStage WithTexts<TNextStage, TSetting>(
        this IDialogBuilderTextSourceStage<TNextStage, TSetting> stage,
        DialogTexts texts
    )
        where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
        where TSetting : struct
    {
        ((DialogBuilder<TSetting>) stage).Texts = texts;
        ((DialogBuilder<TSetting>) stage).LogText = $"[{texts.Title}] {texts.Message}";
        // The cast relies on the builder object implementing every stage interface, so the same
        // instance is handed on as the next stage.
        return (TNextStage) stage;
    }

    /// <summary>
    /// Creates the texts object from the given values and chains the builder one stage further.
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="message">The message text to display in the dialog.</param>
    /// <param name="title">The title of the dialog window (optional).</param>
    /// <param name="acceptCaption">The caption for the accept button in an alert.</param>
    /// <param name="denyCaption">The caption for the deny button in a confirmation.</param>
    /// <param name="cancelCaption">The caption for the cancel button in a confirmation.</param>
    /// <returns>The next builder stage.</returns>
    public static TNextStage WithTexts<TNextStage, TSetting>(
        this IDialogBuilderTextSourceStage<TNextStage, TSetting> stage,
        string message,
        string? title = null,
        string? acceptCaption = null,
        string? denyCaption = null,
        string? cancelCaption = null
    )
        where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
        where TSetting : struct
    {
        // The stage is assumed to be a DialogBuilder; any other implementation of the stage
        // interface makes this cast throw InvalidCastException.
        var builder = (DialogBuilder<TSetting>) stage;
        // The accept caption fills both the alert Ok and the confirmation Yes slot. The deny and
        // cancel captions stand in for each other, so passing only denyCaption "No" also labels
        // the cancel button "No". Captions still null fall back to the factory's translated
        // defaults.
        return stage.WithTexts(builder.TextFactory.Create(
            message, 
            title, 
            acceptCaption,
            acceptCaption,
            denyCaption ?? cancelCaption,
            cancelCaption ?? denyCaption
        ));
    }

    /// <summary>
    /// Creates the texts object from a base resource key and chains the builder one stage further.
    /// This automatically creates resource keys for different UI elements by appending standard suffixes to the base key.
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage</param>
    /// <param name="baseResKey">The base resource key which will be extended with different suffixes.</param>
    /// <param name="acceptCaptionResKey">The resource key for the accept button text, defaults (using <paramref name="baseResKey"/>=MyKey) to "MyKeyOk".</param>
    /// <param name="denyCaptionResKey">The resource key for the deny button text.</param>
    /// <param name="cancelCaptionResKey">The resource key for the cancel button text.</param>
    /// <param name="args">An optional set of parameters for native .NET string formatting. Note that args are passed to all text elements. So make sure length and order is uniformly applicable for all texts.</param>
    /// <returns>The next builder stage.</returns>
    public static TNextStage FromBaseResource<TNextStage, TSetting>(
        this IDialogBuilderTextSourceStage<TNextStage, TSetting> stage,
        string baseResKey,
        string? acceptCaptionResKey = null,
        string? denyCaptionResKey = null,
        string? cancelCaptionResKey = null,  
        params object?[]? args        
    )
        where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
        where TSetting : struct
    {
        // The builder is cast once here but cast again for LogText below; both refer to the same
        // object.
        var builder = (DialogBuilder<TSetting>) stage;
        // The accept key is passed for both the Ok and Yes keys, and deny and cancel keys
        // substitute for each other when one is missing. Null keys still get suffix-based defaults
        // from the factory, so with baseResKey "MyKey" and no deny key the No text comes from
        // "MyKey" plus the configured No suffix.
        builder.Texts = builder.TextFactory.CreateFromBaseResource(
            baseResKey,
            acceptCaptionResKey,
            acceptCaptionResKey,
            denyCaptionResKey ?? cancelCaptionResKey,
            cancelCaptionResKey ?? denyCaptionResKey,
            null,
            null,
            args
        );
        ((DialogBuilder<TSetting>) stage).LogText = $"[{{{baseResKey}}}]";
        // LogText keeps the resource key in braces rather than the resolved text, so "MyKey" logs
        // as "[{MyKey}]"; the triple braces in the interpolated string produce one literal brace
        // on each side.
        return (TNextStage) stage;
    }

    /// <summary>
    /// Creates the texts object from the given values and chains the builder one stage further.
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="messageResKey">The resource key for the messages text displayed in the dialog.</param>
    /// <param name="titleResKey">The resource key for the dialog title (optional).</param>
    /// <param name="acceptCaptionResKey">The resource key for the accept button text in an alert.</param>
    /// <param name="denyCaptionResKey">The resource key for the deny button text in a confirmation.</param>
    /// <param name="cancelCaptionResKey">The resource key for the cancel button text in a confirmation.</param>
    /// <param name="args">An optional set of parameters for native .NET string formatting. Note that args are passed to all text elements. So make sure length and order is uniformly applicable for all texts.</param>
    /// <returns>The next builder stage.</returns>
    public static TNextStage FromResources<TNextStage, TSetting>(
        this IDialogBuilderTextSourceStage<TNextStage, TSetting> stage,
        string messageResKey,
        string? titleResKey = null,
        string? acceptCaptionResKey = null,
        string? denyCaptionResKey = null,
        string? cancelCaptionResKey = null,
        params object?[]? args
    ) where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
      where TSetting : struct
    {
        // Unlike FromBaseResource, keys that are null are not derived from a base key; they
        // resolve to null and the factory's built-in default captions are used instead.
        var builder = (DialogBuilder<TSetting>) stage;
        // The same args array is formatted into every text, so a placeholder like {1} in any one
        // text requires at least two args for all of them.
        builder.Texts = builder.TextFactory.CreateFromResources(
            messageResKey,
            titleResKey,
            acceptCaptionResKey,
            acceptCaptionResKey,
            denyCaptionResKey ?? cancelCaptionResKey,
            cancelCaptionResKey ?? denyCaptionResKey,
            null,
            null,
            args
        );
        ((DialogBuilder<TSetting>) stage).LogText = $"[{{{titleResKey}}}] {{{messageResKey}}}";
        // When titleResKey is null the logged title reads "[{}]", because interpolating null
        // yields an empty string.
        return (TNextStage) stage;
    }

    #endregion

    #region Option Stages

    /// <summary>
    /// Sets a custom values icon for the dialog and chains the builder one stage further.
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="iconResKey">The resource key for the dialogs icon.</param>
    public static TNextStage WithCustomIconTemplate<TNextStage, TSetting>(
        this IDialogBuilderOptionStage<TNextStage, TSetting> stage, 
        string iconResKey
    )
        where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
        where TSetting : struct
    {
        ((DialogBuilder<TSetting>) stage).IconResKey = iconResKey;
        // The icon key is stored without validation; an empty or unknown key reaches the display
        // layer unchanged.
        return (TNextStage) stage;
    }

    /// <summary>
    /// Sets the cancel options of the confirmation dialog and chains the builder one stage further.
    /// Different options can be combined (bitwise) because options may display different buttons to the user.
    /// Default: close button only.
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="cancelOptions">The cancel options..</param>    
    public static TNextStage WithCancelOptions<TNextStage, TSetting>(
        this IDialogBuilderOptionStage<TNextStage, TSetting> stage,
        DialogCancelOptions cancelOptions
    )
        where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
        where TSetting : struct
    {
        ((DialogBuilder<TSetting>) stage).CancelOptions = cancelOptions;
        // Flags replace any earlier value instead of being OR-ed in, so calling this twice keeps
        // only the last options.
        return (TNextStage) stage;
    }

    /// <summary>
    /// Sets the custom "don't show this dialog again" accessor (allows to set it hidden inside your data object).
    /// If no caption and/or explanation are given as parameters the existing one are used.
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="dontShowAgainAccessor">The don't show this dialog again custom accessor.</param>
    /// <param name="caption">The don't show this dialog again caption.</param>
    /// <param name="toolTip">The don't show this dialog again super tool tip.</param>
    /// <returns>The next builder stage.</returns>
    public static TNextStage WithDontShowAgainOption<TNextStage, TSetting>(
        this IDialogBuilderOptionStage<TNextStage, TSetting> stage,
        Accessor<bool> dontShowAgainAccessor,
        string? caption = null,
        string? toolTip = null
    ) where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
      where TSetting : struct
    {
        // Only the accessor is checked; captions may be null and then leave the current texts
        // untouched.
        Guard.ThrowIfNull(dontShowAgainAccessor);
        var builder = (DialogBuilder<TSetting>) stage;
        builder.DontShowAgainAccessor = dontShowAgainAccessor;
        // A caption or a tool tip given alone replaces only its own text. The null-forgiving Texts
        // access requires a texts stage to have run first, which the staged interfaces enforce.
        if (caption != null || toolTip != null)
            builder.Texts = builder.TextFactory.Clone(builder.Texts!, newDontShowAgainCaption: caption, newDontShowAgainExplanation: toolTip);
        return (TNextStage) stage;
    }
    
    /// <summary>
    /// Sets the custom "don't show this dialog again" accessor (allows to set it hidden inside your data object).
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="dontShowAgainAccessor">The don't show this dialog again custom accessor.</param>
    /// <param name="captionResKey">The don't show this dialog again caption resource key.</param>
    /// <param name="toolTipResKey">The don't show this dialog again super tool tip resource key.</param>
    /// <param name="args">An optional set of parameters for native .NET string formatting.</param>
    /// <returns>The next builder stage.</returns>
    public static TNextStage WithDontShowAgainOptionFromResources<TNextStage, TSetting>(
        this IDialogBuilderOptionStage<TNextStage, TSetting> stage, 
        Accessor<bool> dontShowAgainAccessor,
        string? captionResKey = null, 
        string? toolTipResKey = null,
        params object?[]? args
    )
        where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
        where TSetting : struct
    {
        // Both keys missing is rejected because the delegated call would then change nothing but
        // the accessor.
        if (string.IsNullOrEmpty(captionResKey) && string.IsNullOrEmpty(toolTipResKey))
            throw new ArgumentNullException(nameof(captionResKey), "At least one of captionResKey or toolTipResKey must be provided.");
        
        var builder = (DialogBuilder<TSetting>) stage;
        // A key that resolves to an empty translation yields null, which leaves the existing
        // text in place.
        return stage.WithDontShowAgainOption(
            dontShowAgainAccessor,
            builder.TextFactory.GetFormattedTextFromResource(captionResKey, args),
            builder.TextFactory.GetFormattedTextFromResource(toolTipResKey, args)
        );
    }

    /// <summary>
    /// Sets the custom "don't show this dialog again" accessor (allows to set it hidden inside your data object) to be cleared when
    /// the answer is the given value, so dialog will show up anew, in such a case.
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="dontShowAgainAccessor">The don't show this dialog again custom accessor.</param>
    /// <param name="answerToResetOn">The answer with that ~DontShowAgainAccessor is set to false, so the dialog appears again (other answers keep it).</param>
    /// <param name="caption">The don't show this dialog again caption.</param>
    /// <param name="toolTip">The don't show this dialog again super tool tip.</param>
    /// <returns>The next builder stage.</returns>
    public static TNextStage WithDontShowAgainUnlessAnswerOption<TNextStage, TSetting>(
        this IDialogBuilderOptionStage<TNextStage, TSetting> stage,
        Accessor<bool> dontShowAgainAccessor,
        TSetting answerToResetOn,
        string? caption = null,
        string? toolTip = null
    ) where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
        where TSetting : struct
    {
        ((DialogBuilder<TSetting>) stage).ResetDsaOnAnswerValue = answerToResetOn;
        // The reset value is stored before the accessor checks run, so it stays set on the builder
        // even if the delegated call throws for a null accessor.
        return stage.WithDontShowAgainOption(dontShowAgainAccessor, caption, toolTip);
    }

    /// <summary>
    /// Sets the custom "don't show this dialog again" accessor (allows to set it hidden inside your data object) to be cleared when
    /// the answer is the given value, so dialog will show up anew, in such a case.
    /// </summary>
    /// <typeparam name="TNextStage">The next builder stage type.</typeparam>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="dontShowAgainAccessor">The don't show this dialog again custom accessor.</param>
    /// <param name="answerToResetOn">The answer with that ~DontShowAgainAccessor is set to false, so the dialog appears again (other answers keep it).</param>
    /// <param name="captionResKey">The don't show this dialog again caption resource key.</param>
    /// <param name="toolTipResKey">The don't show this dialog again super tool tip resource key.</param>
    /// <param name="args">An optional set of parameters for native .NET string formatting.</param>
    /// <returns>The next builder stage.</returns>
    public static TNextStage WithDontShowAgainUnlessAnswerOptionFromResources<TNextStage, TSetting>(
        this IDialogBuilderOptionStage<TNextStage, TSetting> stage,
        Accessor<bool> dontShowAgainAccessor,
        TSetting answerToResetOn,
        string? captionResKey = null,
        string? toolTipResKey = null,
        params object?[]? args
    ) where TNextStage : IDialogBuilderOptionStage<TNextStage, TSetting>
        where TSetting : struct
    {
        // Same precondition as the non-resetting variant: at least one key must be non-empty.
        if (string.IsNullOrEmpty(captionResKey) && string.IsNullOrEmpty(toolTipResKey))
            throw new ArgumentNullException(nameof(captionResKey), "At least one of captionResKey or toolTipResKey must be provided.");
        
        var builder = (DialogBuilder<TSetting>) stage;
        // Resolution and the caption/tool tip rules are the same as in
        // WithDontShowAgainOptionFromResources.
        return stage.WithDontShowAgainUnlessAnswerOption(
            dontShowAgainAccessor,
            answerToResetOn,
            builder.TextFactory.GetFormattedTextFromResource(captionResKey, args),
            builder.TextFactory.GetFormattedTextFromResource(toolTipResKey, args)
        );
    }

    /// <summary>
    /// Sets the settingAccessor and optionally the custom confirm/deny values for setting based dialogs and chains the builder one stage further.
    /// If values are omitted (e.g. passing null), the builder's default generic values are kept.
    /// </summary>
    /// <typeparam name="TSetting">The type of the return setting of this dialog.</typeparam>
    /// <param name="stage">The current builder stage.</param>
    /// <param name="settingAccessor">The accessor to this settings bool value (in 'HighestImportanceSetting', 'SourceSetting',...').</param>
    /// <param name="confirmValue">The confirm value (in affirmation dialogs e.g. 'HighestImportanceSetting').</param>
    /// <param name="denyValue">The setting's deny value.</param>
    /// <returns>The next builder stage.</returns>
    public static IConfirmationDialogBuilderOptionStage<TSetting> WithReferenceSetting<TSetting>(
        this IConfirmationDialogBuilderOptionStage<TSetting> stage,
        Accessor<TSetting> settingAccessor,
        TSetting? confirmValue = null,
        TSetting? denyValue = null
    ) where TSetting : struct
    {
        // The accessor is validated first so a null accessor fails before any builder values are
        // changed.
        Guard.ThrowIfNull(settingAccessor);
        var builder = (DialogBuilder<TSetting>) stage;
        
        // A null argument keeps the builder's current value, which may come from an earlier call
        // or the builder defaults.
        builder.ConfirmValue = confirmValue ?? builder.ConfirmValue;
        builder.DenyValue = denyValue ?? builder.DenyValue;
        
        // The values are compared after defaults are merged, so passing only a confirm value equal
        // to the existing deny value is also rejected.
        if (System.Collections.Generic.EqualityComparer<TSetting>.Default.Equals(builder.ConfirmValue,
                builder.DenyValue))
        {
            // On this exception ConfirmValue and DenyValue have already been overwritten while
            // SettingAccessor is left unchanged.
            throw new ArgumentException($"Confirm and deny values must be different to use {nameof(WithReferenceSetting)}(). (currently both: {builder.ConfirmValue})", nameof(confirmValue));
        }
        
        // The setting accessor is assigned only after the values are confirmed to differ, so a
        // confirm and a deny answer always map to distinct setting values.
        builder.SettingAccessor = settingAccessor;
        // The same stage is returned, so further options can follow on the confirmation builder.
        return stage;
    }
    #endregion
}
