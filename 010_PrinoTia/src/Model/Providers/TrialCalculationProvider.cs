using System;

namespace PrinoTia.Model.Providers
{
    /// <summary>
    /// Counts the trial days left from the program's first start, and the days until a date.
    /// </summary>
    public class TrialCalculationProvider
    {
        private readonly RegistrationTimeProvider _timeProvider;

        public TrialCalculationProvider(RegistrationTimeProvider timeProvider)
        {
            _timeProvider = timeProvider;
        }

        public int GetDaysLeft(DateTime firstStart, int trialDays)
        {
            var daysUsed = (int)(_timeProvider.UtcNow - firstStart).TotalDays;
            return Math.Max(0, trialDays - Math.Max(0, daysUsed));
        }

        /// <summary>
        /// Whole days, rounded up, until the given time; 0 once it has passed.
        /// </summary>
        public int GetDaysUntil(DateTime date)
            => (int)Math.Max(0, Math.Ceiling((date - _timeProvider.UtcNow).TotalDays));
    }
}
