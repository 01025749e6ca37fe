/*
 * Static entry point that holds one set of app, user, language and logger values for the process
 * and passes them to the analytics and promo-tag code. Compose must run first: it stores the
 * values and builds an AnalyticsManager over a RemoteAnalyticsService, which Identify and
 * TrackPromoTag then use.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using SollaVan.Model.Analytics;
using SollaVan.Model.Analytics.Interfaces;
using SollaVan.Model.Analytics.Remote;
using AlbeLix.Models;
using AbLanguage;
using CytaLin.Commons.Interfaces;

namespace SollaVan
{
    public static class SollaVanFacade
    {
        private static readonly object LockObject = new object();
        public static bool IsComposed { get; private set; } = false;
        
        /// <summary>
        /// Every Compose call locks on the single LockObject returned here.
        /// </summary>
        private static object Obj
        {
            get
            {
                StackFrame stackFrame = new StackFrame(1);
                return LockObject;
            }
        }

        private static string _userId;
        private static ICytaLin _logger;
        private static string _userEmail;
        private static Language _language;
        private static AppInformation _appInformation;
        private static IAnalyticsManager _analyticsManager;

        
        public static void Compose(AppInformation appInformation, string userEmail, string userId, Language language, ICytaLin logger)
        {
            lock (Obj)
            {
                // Only the first successful Compose takes effect; later calls return without
                // changing any stored value.
                if (IsComposed)
                    return;
                // Values assigned before a later argument check throws stay set, but IsComposed
                // stays false, so the next Compose overwrites them.
                _logger = logger ?? throw new ArgumentNullException(nameof(logger));
                _language = language ?? throw new ArgumentNullException(nameof(language));
                _appInformation = appInformation ?? throw new ArgumentNullException(nameof(appInformation));
                if (string.IsNullOrEmpty(userEmail))
                    throw new ArgumentNullException(nameof(userEmail));
                _userEmail = userEmail;
                // userId is stored even when it is null or empty.
                _userId = userId;
                _analyticsManager = new AnalyticsManager(new RemoteAnalyticsService());
                IsComposed = true;
            }
        }

        public static void Identify(string userEmail)
        {
            // There is no IsComposed check here, so this depends on Compose having set the logger
            // and the manager.
            _logger.Info(AnalyticsFormatter(userEmail));
            _analyticsManager.Identify(userEmail);
        }

        /// <summary>
        /// For example, the message "login" gives "Analytics: login".
        /// </summary>
        public static string AnalyticsFormatter(string message)
        {
            // The message is passed as an argument, so braces in it are kept as they are.
            return string.Format("Analytics: {0}", message);
        }

        /// <summary>
        /// Track a PromoTag my call the track API
        /// </summary>
        public static async Task TrackPromoTag()
        {
            if (!IsComposed)
                throw new ApplicationException("You have to call Compose before you use TrackPromoTag");
            // A null language or a null selected language passes a null culture, so the request is
            // sent without a language code.
            await ImprovisatedPromoTagTracker.TrackPromoTag(_userEmail, _appInformation, _language?.SelectedLanguage?.CultureInfo);
        }
    }
}
