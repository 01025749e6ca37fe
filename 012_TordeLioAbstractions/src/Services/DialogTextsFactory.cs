using System;
using AlbeLix.Helpers;
using TordeLio.Abstractions.Model;
using AbLanguage.Interface;

namespace TordeLio.Abstractions.Services;

/// <summary>
/// Helper class to ease initializing dialog texts objects and provides fallback defaults with translations.
/// </summary>
/// <param name="language">The language provider that gets used to provide fallback texts.</param>
/// <param name="config">The context for the dialog, providing fallback values and basic ui generation settings</param>
public sealed class DialogTextsFactory(ILanguage language, TordeLioConfiguration? config = null)
{
    /// <summary>
    /// The language provider is required because every default caption is translated through it.
    /// </summary>
    private readonly ILanguage _language = Guard.ThrowIfNull(language);
    /// <summary>
    /// Without a configuration, a fresh default configuration supplies the fallback keys, suffixes
    /// and prefix.
    /// </summary>
    private readonly TordeLioConfiguration _config = config ?? new TordeLioConfiguration();

    /// <summary>
    /// Creates the texts object from the given values.
    /// </summary>
    /// <param name="message">The message text to display in the dialog.</param>
    /// <param name="title">The title of the dialog window (optional).</param>
    /// <param name="okCaption">The caption for the accept button (in alerts defaults to de- built in 'Ok' translation).</param>
    /// <param name="yesCaption">The caption for the accept button (in confirmations defaults to the built in 'Yes' translation).</param>
    /// <param name="noCaption">The caption for the deny button (in confirmations defaults to the built in 'No' translation).</param>
    /// <param name="cancelCaption">The caption for the cancel button (defaults to the built in 'Cancel' translation).</param>
    /// <param name="dontShowAgainCaption">The caption for the "don't show again"-option (defaults to the built in 'Do not disturb!' translation).</param>
    /// <param name="dontShowAgainExplanation">The tool tip caption for the "don't show again"-option icon (supertool in WPF, defaults to the built in 'Don't show this dialog again' translation).</param>
    /// <returns>The created texts object.</returns>
    public DialogTexts Create(
        string message,
        string? title = null,
        string? okCaption = null,
        string? yesCaption = null,
        string? noCaption = null,
        string? cancelCaption = null,
        string? dontShowAgainCaption = null,
        string? dontShowAgainExplanation = null
    )
        => new DialogTexts(
            message,
            title,
            okCaption            ?? _language.GetTranslation(_config.DefaultOkCaptionResKey),
            yesCaption           ?? _language.GetTranslation(_config.DefaultYesCaptionResKey),
            noCaption            ?? _language.GetTranslation(_config.DefaultNoCaptionResKey),
            cancelCaption        ?? _language.GetTranslation(_config.DefaultCancelCaptionResKey),            
            dontShowAgainCaption ?? _language.GetTranslation(_config.DefaultDSACaptionResKey),
            dontShowAgainExplanation ?? _language.GetTranslation(_config.DefaultDSAToolTipResKey)
        );

    /// <summary>
    /// Creates the texts object from the given resource keys.
    /// </summary>
    /// <param name="messageResKey">The resource key for the messages text displayed in the dialog.</param>
    /// <param name="titleResKey">The resource key for the dialog title (optional).</param>
    /// <param name="okCaptionResKey">The resource key for the accept button text (in alerts defaults to de- built in 'Ok' translation).</param>
    /// <param name="yesCaptionResKey">The resource key for the accept button text (in confirmations defaults to the built in 'Yes' translation).</param>
    /// <param name="noCaptionResKey">The resource key for the deny button text (in confirmations defaults to the built in 'No' translation).</param>
    /// <param name="cancelCaptionResKey">The resource key for the cancel button text (defaults to the built in 'Cancel' translation).</param>
    /// <param name="dontShowAgainCaptionResKey">The resource key for the "don't show again"-option's caption (defaults to the built in 'Do not disturb!' translation).</param>
    /// <param name="dontShowAgainExplanationResKey">The resource key for the "don't show again"-option icon's tool tip caption (supertool in WPF, defaults to the built in 'Don't show this dialog again' translation).</param>
    /// <param name="args">An optional set of parameters for native .NET string formatting (will be applied to message, title and all options, make sure length and order uniformly fits for all of them).</param>
    /// <returns>The created texts object.</returns>
    public DialogTexts CreateFromResources(
        string messageResKey,
        string? titleResKey = null,
        string? okCaptionResKey = null,
        string? yesCaptionResKey = null,
        string? noCaptionResKey = null,
        string? cancelCaptionResKey = null,
        string? dontShowAgainCaptionResKey = null,
        string? dontShowAgainExplanationResKey = null,
        params object?[]? args
    )
        => Create(
            GetFormattedTextFromResource(messageResKey, args),
            GetFormattedTextFromResource(titleResKey, args),
            GetFormattedTextFromResource(okCaptionResKey, args),
            GetFormattedTextFromResource(yesCaptionResKey, args),
            GetFormattedTextFromResource(noCaptionResKey, args),
            GetFormattedTextFromResource(cancelCaptionResKey, args),
            GetFormattedTextFromResource(dontShowAgainCaptionResKey, args),
            GetFormattedTextFromResource(dontShowAgainExplanationResKey, args)
        );
 
    /// <summary>
    /// Creates the texts object from a base resource key.
    /// This automatically creates resource keys for different ui elements by appending standard suffixes to the base key.
    /// </summary>
    /// <param name="baseResKey">The base resource key which will be extended with different suffixes.</param>
    /// <param name="okCaptionResKey">The resource key for the accept button text, defaults (using <paramref name="baseResKey"/>=MyKey) to "MyKeyOk".</param>
    /// <param name="yesCaptionResKey">The resource key for the yes text, defaults (using <paramref name="baseResKey"/>=MyKey) to "MyKeyYes".</param>
    /// <param name="noCaptionResKey">The resource key for the no text, defaults (using <paramref name="baseResKey"/>=MyKey) to "MyKeyNo".</param>
    /// <param name="cancelCaptionResKey">The resource key for the cancel button text, defaults (using <paramref name="baseResKey"/>=MyKey) to "MyKeyCancel".</param>
    /// <param name="dontShowAgainCaptionResKey">The resource key for the don't show this dialog again option's caption, defaults (using <paramref name="baseResKey"/>=MyKey) to "MyKeyDsa".</param>
    /// <param name="dontShowAgainExplanationResKey">A resource key for the don't show again tool tip hint, defaults (using <paramref name="baseResKey"/>=MyKey) to "MyKeyDsaSuperTool".</param>
    /// <param name="args">An optional set of parameters for native .NET string formatting(will be applied to message, title and all options, make sure length and order uniformly fits for all of them).</param>
    public DialogTexts CreateFromBaseResource(
        string baseResKey,
        string? okCaptionResKey = null,
        string? yesCaptionResKey = null,
        string? noCaptionResKey = null,
        string? cancelCaptionResKey = null,
        string? dontShowAgainCaptionResKey = null,
        string? dontShowAgainExplanationResKey = null,
        params object?[]? args
    )
        => CreateFromResources(
            baseResKey + _config.DefaultMessageResourceSuffix,
            baseResKey + _config.DefaultTitleResourceSuffix,
            okCaptionResKey            ?? baseResKey + _config.DefaultOkCaptionResourceSuffix,
            yesCaptionResKey           ?? baseResKey + _config.DefaultYesCaptionResourceSuffix,
            noCaptionResKey            ?? baseResKey + _config.DefaultNoCaptionResourceSuffix,
            cancelCaptionResKey        ?? baseResKey + _config.DefaultCancelCaptionResourceSuffix,            
            dontShowAgainCaptionResKey ?? baseResKey + _config.DefaultDSACaptionResourceSuffix,
            dontShowAgainExplanationResKey ?? baseResKey + _config.DefaultDSAToolTipResourceSuffix,
            args
        );

    /// <summary>
    /// Creates a modified copy of a Texts-object; note: caution, would replace the builders Texts objects, if called within a builder stage.
    /// </summary>
    /// <param name="texts">The original text resource to clone & modify.</param>
    /// <param name="newMessage">The new message text to replace.</param>
    /// <param name="newTitle">The new title text to replace.</param>
    /// <param name="newOkCaption">The new accept-button caption to replace (in alerts).</param>
    /// <param name="newYesCaption">The new accept-button caption to replace (on confirmations).</param>
    /// <param name="newNoCaption">The new deny-buttons caption to replace (on confirmations).</param>
    /// <param name="newCancelCaption">The new cancel-buttons caption to replace.</param>
    /// <param name="newDontShowAgainCaption">The new don't show again option's caption to replace.</param>
    /// <param name="newDontShowAgainExplanation">The new don't show again tool tip hint to replace.</param>
    /// <returns>The newly created instance.</returns>
    public DialogTexts Clone(
        DialogTexts texts,
        string? newMessage = null,
        string? newTitle = null,
        string? newOkCaption = null,
        string? newYesCaption = null,
        string? newNoCaption = null,
        string? newCancelCaption = null,
        string? newDontShowAgainCaption = null,
        string? newDontShowAgainExplanation = null
    )
        => new DialogTexts(
            newMessage                       ?? texts.Message,
            newTitle                         ?? texts.Title,
            newOkCaption                     ?? texts.OkCaption,       
            newYesCaption                    ?? texts.YesCaption,
            newNoCaption                     ?? texts.NoCaption,
            newCancelCaption                 ?? texts.CancelCaption,
            newDontShowAgainCaption          ?? texts.DontShowAgainCaption,
            newDontShowAgainExplanation      ?? texts.DontShowAgainExplanation
        );
    
    /// <summary>
    /// resolves a resource key to a text; optionally in a formatting with arguments; returns null if resource key is null.
    /// </summary>
    /// <param name="resKey">The resource key to resolve (or null)</param>
    /// <param name="args">Optional set of arguments to apply .NET string formatting (or null).</param>
    /// <returns>The resolved resource text (or null)</returns>
    public string? GetFormattedTextFromResource(string? resKey, object?[]? args)
    {
        // A null key means "not supplied" and lets Create fall back to its translated default.
        if (resKey == null)
            return null;
        // A key starting with a dot is treated as relative; with DefaultResourcePrefix "App" the
        // key ".Save" becomes "App.Save".
        if (resKey.StartsWith("."))
            resKey = _config.DefaultResourcePrefix + resKey;
        // The prefixed key is passed to the language provider as is; no further key normalisation
        // happens here.
        var text = _language.GetTranslation(resKey);
        // A missing or empty translation returns null rather than an empty string, so callers use
        // their default text instead of showing a blank.
        if (string.IsNullOrEmpty(text))
            return null;
        // string.Format throws FormatException if the text holds a placeholder index beyond args'
        // length, and throws ArgumentNullException when args is null, even for text without
        // placeholders.
        return string.Format(text, args);
    }
}
