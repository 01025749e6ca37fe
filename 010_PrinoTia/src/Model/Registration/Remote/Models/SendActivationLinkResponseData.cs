/*
 * Data part of a 201 activation reply, echoing the e-mail and language.
 */
namespace PrinoTia.Model.Registration.Remote.Models
{
    public class SendActivationLinkResponseData
    {
        public string UserEmail { get; set; }

        public string Language { get; set; }
    }
}
