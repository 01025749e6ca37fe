/*
 * Runs a three-step introduction overlay. It tracks the current step, the visual state name
 * "StepN", Back button visibility and one indicator flag per step. Next advances until the last
 * step and then finishes. Skip finishes at once. Finishing sets HasSeenIntroduction, saves the
 * settings and publishes ShowIntroductionMessage(false). A ShowIntroductionMessage with ForceShow
 * true sends the overlay back to step 1. The Next button's content is set from outside through
 * SetNextButtonContent and is replaced after a language change.
 */
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using System;
using System.Windows.Input;
using EasyLineArt.Model;
using EasyLineArt.Model.Messages;
using Easy.MessageHub;
using AbLanguage.Interface;

namespace EasyLineArt.ViewModel.ViewModels
{
    public class IntroductionOverlayViewModel : BaseViewModel
    {
        private readonly AppSettings _appSettings;
        private readonly IMessageHub _messageHub;
        private readonly ILanguage _language;

        private string _currentVisualState = "Step1";
        private bool _isBackButtonVisible = false;
        private object _nextButtonContent;
        private int _currentStep = 1;

        /// <summary>
        /// Three steps are also assumed by the three indicator properties and by the literal 3 in
        /// Language_LanguageChanged, so changing this value means changing those as well.
        /// </summary>
        public int TotalSteps { get; } = 3;

        public string CurrentVisualState
        {
            get => _currentVisualState;
            private set => SetProperty(ref _currentVisualState, value);
        }

        public bool IsBackButtonVisible
        {
            get => _isBackButtonVisible;
            private set => SetProperty(ref _isBackButtonVisible, value);
        }

        public object NextButtonContent
        {
            get => _nextButtonContent;
            private set => SetProperty(ref _nextButtonContent, value);
        }

        /// <summary>
        /// Each indicator is true for its own step and every earlier one. At step 2, indicators 1
        /// and 2 are true and indicator 3 is false.
        /// </summary>
        public bool IsIndicator1Active => _currentStep >= 1;
        public bool IsIndicator2Active => _currentStep >= 2;
        public bool IsIndicator3Active => _currentStep >= 3;

        public event EventHandler Completed;
        public event EventHandler Skipped;

        public ICommand NextCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand SkipCommand { get; }

        public IntroductionOverlayViewModel(AppSettings appSettings, IMessageHub messageHub, ILanguage language)
        {
            _appSettings = appSettings;
            _messageHub = messageHub;
            _language = language;

            NextCommand = new RelayCommand(OnNext);
            // Back can execute only from step 2 upward.
            BackCommand = new RelayCommand(OnBack, obj => _currentStep > 1);
            SkipCommand = new RelayCommand(OnSkip);

            _language.LanguageChanged += Language_LanguageChanged;
            // Shown again (from the settings or the dev view), the introduction starts at step 1.
            _messageHub.Subscribe<ShowIntroductionMessage>(msg => { if (msg.ForceShow) { CurrentStep = 1; UpdateStepState(); } });

            UpdateStepState();
        }

        private void Language_LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
        {
            // The last step gets the "get started" key and any other step gets the "next" key.
            // Moving between steps does not change the button content; only this handler and
            // SetNextButtonContent set it.
            string key = _currentStep == 3 ? "EasyLineArt.Introduction.Button.GetStarted" : "EasyLineArt.Introduction.Button.Next";
            SetNextButtonContent(_language.GetTranslation(key));
        }

        public int CurrentStep
        {
            get => _currentStep;
            private set
            {
                // SetProperty returns true only when the value actually changes. The indicators
                // are computed properties, so their notifications have to be raised here by hand.
                if (SetProperty(ref _currentStep, value))
                {
                    InvokePropertyChanged(nameof(IsIndicator1Active));
                    InvokePropertyChanged(nameof(IsIndicator2Active));
                    InvokePropertyChanged(nameof(IsIndicator3Active));
                }
            }
        }

        private void OnNext(object obj)
        {
            // From step 3, Next finishes the introduction instead of moving to step 4.
            if (CurrentStep < TotalSteps)
            {
                CurrentStep++;
                UpdateStepState();
            }
            else
            {
                // Introduction is completed
                _appSettings.HasSeenIntroduction = true;
                _appSettings.Save();
                // The subscriber in this class acts only when ForceShow is true, so this message
                // does not reset the step here.
                _messageHub.Publish(new ShowIntroductionMessage(false));
            }
        }

        private void OnBack(object obj)
        {
            if (CurrentStep > 1)
            {
                CurrentStep--;
                UpdateStepState();
            }
        }

        /// <summary>
        /// Skip leaves the current step unchanged, so an overlay shown again without ForceShow
        /// starts where the user left it.
        /// </summary>
        private void OnSkip(object obj)
        {
            _appSettings.HasSeenIntroduction = true;
            _appSettings.Save();
            _messageHub.Publish(new ShowIntroductionMessage(false));
        }

        private void UpdateStepState()
        {
            // The state name is built from the step number: step 2 gives "Step2".
            CurrentVisualState = $"Step{CurrentStep}";
            IsBackButtonVisible = CurrentStep > 1;
        }

        public void SetNextButtonContent(object content)
        {
            NextButtonContent = content;
        }
    }
}
