/*
 * Checks an e-mail address in two stages: syntax through MailAddress, then an MX query for its
 * host, made only when checkMailDomain is set and through a client from the injected factory.
 * Null, blank or unparseable input gives false before any lookup.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using CytaLin.Commons.Interfaces;
using DnsClient;
using PrinoTia.Model.Providers.Interfaces;

namespace PrinoTia.Model.Providers
{
    /// <summary>
    /// Checks the address syntax, then looks up the domain's MX records. When no DNS answer can be
    /// had (offline), the address counts as valid; the registration server checks it again.
    /// </summary>
    public class EmailValidationProvider : IEmailValidationProvider
    {
        private readonly ICytaLin _log;
        private readonly Func<LookupClientOptions, LookupClient> _lookupClientFactory;

        public EmailValidationProvider(ICytaLin log, Func<LookupClientOptions, LookupClient> lookupClientFactory)
        {
            _log = log;
            _lookupClientFactory = lookupClientFactory;
        }

        public async Task<bool> IsEmailValid(string email, bool checkMailDomain)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            string domain;
            try
            {
                var address = new MailAddress(email);
                // Rejects input that parses to a different address, such as one with a display
                // name or surrounding text, and hosts without a dot, such as "user@localhost".
                if (address.Address != email || !address.Host.Contains("."))
                    return false;
                domain = address.Host;
            }
            catch (FormatException)
            {
                return false;
            }

            if (!checkMailDomain)
                return true;

            try
            {
                // Each attempt gives up after three seconds and is retried once, which bounds how
                // long the caller waits on DNS.
                var client = _lookupClientFactory(new LookupClientOptions { Timeout = TimeSpan.FromSeconds(3), Retries = 1 });
                var response = await client.QueryAsync(domain, QueryType.MX).ConfigureAwait(false);
                // A domain that doesn't exist is not treated as an outage: it falls through and,
                // with no MX answers, yields false.
                if (response.HasError && response.Header.ResponseCode != DnsHeaderResponseCode.NotExistentDomain)
                {
                    _log?.Warn($"MX lookup for {domain} failed: {response.ErrorMessage}");
                    return true;
                }

                // A domain that exists but answers with no MX record also counts as invalid.
                return response.Answers.MxRecords().Any();
            }
            catch (Exception e)
            {
                _log?.Warn($"MX lookup for {domain} not possible", e);
                return true;
            }
        }
    }
}
