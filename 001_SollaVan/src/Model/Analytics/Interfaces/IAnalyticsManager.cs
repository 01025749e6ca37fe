namespace SollaVan.Model.Analytics.Interfaces
{
    /// <summary>
    /// The goal for the analytics manager is providing a central and manageable interface for analytics. The internal structure of the called should be abtracted by a mapping object to keep the calling code clean, maintainable and let us adjust analytics for feature expension.
    /// </summary>
    public interface IAnalyticsManager
    {
        /// <summary>
        /// The Identify Method identifies the user by the user email.
        /// </summary>
        /// <param name="userEmail"> You can set your own email for identification </param>
        void Identify(string userEmail);
        
        /// <summary>
        /// The track method provides the possibility to track all kind of events during the use of the application or plugin.
        /// </summary>
        void Track(string command, string[] parameters);
    }
}
