/*
 * Tests AbLanguage's Language, meaning the shipped language files, lookups by key and by module,
 * switching and culture fallback, and TordeLio's dialog builders. RecordingDialogService sits
 * where a UI would: it receives the texts and arguments the base service passes on after its
 * checks, stores them, and answers true for alerts and the deny value for confirmations. The tests
 * then read the stored texts and the argument types to see which captions were filled in and
 * whether suppressible argument classes were chosen. The fields _dontShowAgain and _reference are
 * the settings the builders bind to through lambdas; xunit makes a new class instance per test, so
 * both start fresh each time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using AbLanguage;
using AbLanguage.Model;

using CytaLin.Commons.Interfaces;

using TordeLio.Abstractions.Extensions;
using TordeLio.Abstractions.Interfaces;
using TordeLio.Abstractions.Model;
using TordeLio.Abstractions.Model.Enums;
using TordeLio.Abstractions.Services;

using Xunit;

namespace Tests
{
    public class LanguageAndDialogTests
    {
        /// <summary>
        /// Records what the builder hands to the dialog service and answers with a fixed value.
        /// </summary>
        private sealed class RecordingDialogService : BaseDialogService, IDialogBuilderDependencyProvider
        {
            /// <summary>
            /// The factory built from the given Language resolves resource keys and default
            /// captions, so the language passed in decides the texts the tests compare.
            /// </summary>
            public RecordingDialogService(Language language) => TextFactory = new DialogTextsFactory(language);

            /// <summary>
            /// No log is provided.
            /// </summary>
            public ICytaLin Log => null;
            public DialogTextsFactory TextFactory { get; }
            public DialogTexts Texts { get; private set; }
            public DialogArgs Args { get; private set; }

            protected override Task<bool?> InternalShowAlertAsync(DialogTexts texts, DialogArgs args)
            {
                Texts = texts;
                Args = args;
                return Task.FromResult<bool?>(true);
            }

            /// <summary>
            /// Confirmations answer with the deny value, so a test can see which value the builder
            /// set up as the refusal.
            /// </summary>
            protected override Task<T?> InternalShowConfirmationAsync<T>(DialogTexts texts, ConfirmationDialogArgs<T> confirmationArgs)
            {
                Texts = texts;
                Args = confirmationArgs;
                return Task.FromResult<T?>(confirmationArgs.DenyValue);
            }
        }

        private bool _dontShowAgain;
        /// <summary>
        /// Starts at 7; one test writes 3 into it through the setting accessor.
        /// </summary>
        private int _reference = 7;

        [Fact]
        public void Language_LoadsShippedFiles_TranslatesKnownModuleAndMissingKeys()
        {
            var language = new Language("en-US", null);

            // The shipped files give exactly de-DE and en-US, in that order; a key looked up under
            // the wrong module, an unknown key and a null key all give an empty string.
            Assert.Equal(new[] { "de-DE", "en-US" }, language.Languages.Select(l => l.LanguageName).ToArray());
            Assert.Equal("en-US", language.SelectedLanguage.LanguageName);
            Assert.Equal("Yes", language.GetTranslation("AbGui.Yes"));
            Assert.Equal("Don't show this again", language.GetTranslation("TordeLio", "TordeLio.DontShowAgain.Caption"));
            Assert.Equal(string.Empty, language.GetTranslation("AbGui", "TordeLio.DontShowAgain.Caption"));
            Assert.Equal(string.Empty, language.GetTranslation("No.Such.Key"));
            Assert.Equal(string.Empty, language.GetTranslation(null));
            Assert.False(language.IsGermanSelected);
        }

        [Fact]
        public void Language_SetLanguage_SwitchesTextsAndRaisesLanguageChanged()
        {
            var language = new Language("en-US", null);
            LanguageMeta changedTo = null;
            language.LanguageChanged += meta => changedTo = meta;

            var german = language.Languages.Single(l => l.LanguageName == "de-DE");
            // Switching must raise LanguageChanged with the very meta object passed in and change
            // the texts returned afterwards.
            language.SetLanguage(german);

            Assert.Same(german, changedTo);
            Assert.True(language.IsGermanSelected);
            Assert.Equal("Ja", language.GetTranslation("AbGui.Yes"));
        }

        [Fact]
        public void Language_UnknownNameAndForeignSystemCulture_FallsBackToEnglish()
        {
            // The UI culture is thread state, so it is saved and restored in finally; an unknown
            // name under French falls back to en-US, and a null name under Austrian German leads
            // to de-DE.
            var previous = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fr-FR");
            try
            {
                Assert.Equal("en-US", new Language("xx-Unknown", null).SelectedLanguage.LanguageName);
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("de-AT");
                Assert.Equal("de-DE", new Language(null, null).SelectedLanguage.LanguageName);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }

        [Fact]
        public async Task Alert_FromResources_ResolvesTextsAndDefaultCaptions()
        {
            var service = new RecordingDialogService(new Language("de-DE", null));

            // FromResources takes the message key then the title key; with the German language the
            // OK and Cancel captions get their defaults, and without a don't-show-again option the
            // plain alert args are used.
            var result = await service.BuildAlert(DialogType.Warning)
                .FromResources("TordeLio.DontShowAgain.ToolTip", "TordeLio.DontShowAgain.Caption")
                .ShowAsync();

            Assert.True(result);
            Assert.Equal("Dieser Dialog wird nicht mehr angezeigt. Ihre Antwort wird gespeichert.", service.Texts.Message);
            Assert.Equal("Nicht mehr anzeigen", service.Texts.Title);
            Assert.Equal("OK", service.Texts.OkCaption);
            Assert.Equal("Abbrechen", service.Texts.CancelCaption);
            Assert.Equal(DialogType.Warning, service.Args.Type);
            Assert.IsNotType<SuppressibleAlertDialogArgs>(service.Args);
        }

        [Fact]
        public async Task Confirmation_WithReferenceSetting_PassesSettingAndValues()
        {
            var service = new RecordingDialogService(new Language("en-US", null));

            // Bound to _reference with confirm value 1 and deny value 2; the recorder answers the
            // deny value, so the result is 2, the setting accessor writes through to the field and
            // no don't-show-again accessor is made.
            var result = await service.BuildConfirmation<int>()
                .WithTexts("Keep it?")
                .WithReferenceSetting(() => _reference, 1, 2)
                .ShowAsync();

            Assert.Equal(2, result);
            var args = Assert.IsType<SuppressibleConfirmationDialogArgs<int>>(service.Args);
            Assert.Equal(1, args.ConfirmValue);
            Assert.Equal(2, args.DenyValue);
            Assert.Null(args.DontShowAgainAccessor);
            args.SettingAccessor.Set(3);
            Assert.Equal(3, _reference);
            Assert.Equal("Yes", service.Texts.YesCaption);
        }

        [Fact]
        public async Task DontShowAgain_AlertAndConfirmation_GetSuppressibleArgsBoundToTheSetting()
        {
            var service = new RecordingDialogService(new Language("en-US", null));

            // The alert's accessor writes true into _dontShowAgain, and the caption falls back to
            // the language's default text.
            await service.BuildAlert().WithTexts("Note").WithDontShowAgainOption(() => _dontShowAgain).ShowAsync();
            var alertArgs = Assert.IsType<SuppressibleAlertDialogArgs>(service.Args);
            Assert.Equal("Don't show this again", service.Texts.DontShowAgainCaption);
            alertArgs.DontShowAgainAccessor.Set(true);
            Assert.True(_dontShowAgain);

            // Without a reference setting the builder keeps the answer itself, starting with the confirm value.
            await service.BuildConfirmation().WithTexts("Sure?").WithDontShowAgainOption(() => _dontShowAgain, "Never again").ShowAsync();
            // Both accessors read true: the kept answer starts at the confirm value true, and
            // _dontShowAgain was set true by the alert above.
            var confirmationArgs = Assert.IsType<SuppressibleConfirmationDialogArgs<bool>>(service.Args);
            Assert.True(confirmationArgs.SettingAccessor.Get());
            Assert.True(confirmationArgs.DontShowAgainAccessor.Get());
            Assert.Equal("Never again", service.Texts.DontShowAgainCaption);
        }

        [Fact]
        public async Task BaseDialogService_RejectsEmptyMessageAndEqualConfirmAndDenyValues()
        {
            var service = new RecordingDialogService(new Language("en-US", null));

            // An empty message is rejected with ValidationException, as are equal confirm and deny
            // values such as 4 and 4; Args staying null shows the checks run before anything
            // reaches the recorder.
            await Assert.ThrowsAsync<ValidationException>(() => service.BuildAlert().WithTexts(string.Empty).ShowAsync());
            // A base key without translations leaves the message empty as well.
            await Assert.ThrowsAsync<ValidationException>(() => service.BuildAlert().FromBaseResource("Missing.Dialog").ShowAsync());
            await Assert.ThrowsAsync<ValidationException>(() =>
                service.ShowConfirmationAsync(new DialogTexts("Sure?"), new ConfirmationDialogArgs<int>(DialogCancelOptions.None, 4, 4)));
            Assert.Null(service.Args);
        }

        [Fact]
        public async Task DontShowAgain_ToolTipWithoutCaption_IsKept()
        {
            var service = new RecordingDialogService(new Language("en-US", null));

            // A tool tip given without a caption becomes the explanation, and the caption falls
            // back to the default text.
            await service.BuildAlert().WithTexts("Note").WithDontShowAgainOption(() => _dontShowAgain, toolTip: "Only a tip").ShowAsync();
            Assert.Equal("Only a tip", service.Texts.DontShowAgainExplanation);
            Assert.Equal("Don't show this again", service.Texts.DontShowAgainCaption);
        }

        [Fact]
        public async Task DontShowAgainUnlessAnswer_TheNamedAnswerClearsTheFlag_OthersKeepIt()
        {
            var service = new RecordingDialogService(new Language("en-US", null));

            // The recording service answers with the deny value, false.
            _dontShowAgain = true;
            // The answer is false each time: with true as the clearing answer the flag stays set,
            // and with false as the clearing answer the matching answer clears it.
            await service.BuildConfirmation().WithTexts("Sure?").WithDontShowAgainUnlessAnswerOption(() => _dontShowAgain, true, "Never again").ShowAsync();
            Assert.True(_dontShowAgain);
            await service.BuildConfirmation().WithTexts("Sure?").WithDontShowAgainUnlessAnswerOption(() => _dontShowAgain, false, "Never again").ShowAsync();
            Assert.False(_dontShowAgain);
        }
    }
}
