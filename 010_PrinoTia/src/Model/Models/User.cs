using System.Text.Json.Serialization;

namespace PrinoTia.Model.Models
{
    /// <summary>
    /// The registering user, kept in the local registration data. IxnoTec is the installation's
    /// id (sent as "guid" with the registration, written by DrabeRex); AbUserId reads it.
    /// </summary>
    public class User
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string IxnoTec { get; set; }

        [JsonIgnore]
        public string AbUserId => IxnoTec;
    }
}
