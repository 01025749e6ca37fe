/*
 * Fills an AppInformation, either a new one or the one passed in, from the default values of a
 * settings collection. Each setting goes to a public property of the same name after type
 * conversion. The two build settings go to BuildNumber and BuildId, and all others are stored as
 * invariant strings in AdditionalParameters. At design time nothing is read and the object is
 * returned as it was.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using AlbeLix.Helpers;
using AlbeLix.Models;

namespace AlbeLix.Factories
{
    public static class AppInformationFactory
    {
        public static AppInformation Create(SettingsPropertyCollection baseValues, AppInformation appInformation = null)
        {
            var result = appInformation ?? new AppInformation();

            if (!DebugHelper.IsDesignTime())
            {
                foreach (SettingsProperty settingProperty in baseValues)
                {
                    var type = result.GetType();
                    // A matching property takes precedence over the build-setting names checked
                    // below.
                    if (type.GetProperty(settingProperty.Name) != null)
                    {
                        var property = type.GetProperty(settingProperty.Name);
                        try
                        {

                            // Invariant culture keeps stored numbers independent of the user's
                            // locale, so "1.5" stays 1.5.
                            var value = Convert.ChangeType(settingProperty.DefaultValue, property.PropertyType, CultureInfo.InvariantCulture);
                            property.SetValue(result, value, null);
                        }
                        catch (Exception ex)
                        {
                            var msg = string.Format("The value {0} in setting {1} of type {2} could not be cast to type {3} in AppInformation class.", settingProperty.DefaultValue, settingProperty.Name, settingProperty.PropertyType, property.PropertyType);
                            // Any failure here, including a read-only property rejecting SetValue,
                            // surfaces as an InvalidCastException that names the setting and both
                            // types.
                            throw new InvalidCastException(msg, ex);
                        }
                    }
                    else if (settingProperty.Name.Equals("JenkinsBuildNumber"))
                    {
                        result.BuildNumber = settingProperty.DefaultValue as string;
                    }
                    else if (settingProperty.Name.Equals("JenkinsBuildID"))
                    {
                        result.BuildId = settingProperty.DefaultValue as string;
                    }
                    else
                    {
                        result.AdditionalParameters[settingProperty.Name] = Convert.ToString(settingProperty.DefaultValue, CultureInfo.InvariantCulture);
                    }
                }
            }

            return result;
        }
    }
}
