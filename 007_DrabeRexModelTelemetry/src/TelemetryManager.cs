/*
 * Decides, for each data point or stored batch, whether it may be sent now, and records the
 * server's throttling answer for later calls. Single points pass validation and the flow-id and
 * retry-after checks, get user and session ids filled in, then go to the remote service. Batch
 * uploads check emptiness, flow id and next upload time; afterwards the container is cleared on Ok
 * or InternalServerError and the next upload time is always set. The constructor and
 * ResetLocalTelemetry make sure an anonymous id exists, taking it from registration data or
 * storing a new one there.
 */
using AlbeLix.Helpers;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Registration.Local.Interfaces;
using DrabeRex.Model.Helpers;
using DrabeRex.Model.Telemetry.Interfaces;
using DrabeRex.Model.Telemetry.Local.Interfaces;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote.Enums;
using DrabeRex.Model.Telemetry.Remote.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using User = PrinoTia.Model.Models.User;

namespace DrabeRex.Model.Telemetry
{
    public sealed class TelemetryManager : ITelemetryManager
    {
        private readonly bool _isDebug;
        private readonly ICytaLin _logger;
        /// <summary>
        /// New GUID per manager instance; it is stamped on every point that has no session id,
        /// grouping the events of one run.
        /// </summary>
        private readonly string _sessionId;

        private readonly ILocalTelemetryService _localTelemetryService;
        private readonly IRemoteTelemetryService _remoteTelemetryService;
        private readonly ILocalRegistrationService _localRegistrationService;

        /// <summary>
        /// Static, so every instance shares one threshold and the latest constructor or
        /// SetFlowIdThreshold call wins.
        /// </summary>
        private static int _flowIdThreshold;

        public TelemetryManager(IRemoteTelemetryService remoteTelemetryService,
            ILocalTelemetryService localTelemetryService, ILocalRegistrationService localRegistrationService,
            int flowIdThreshold,
            ICytaLin logger, bool isDebug = false)
        {
            Guard.ThrowIfNull(localTelemetryService, nameof(localTelemetryService));
            Guard.ThrowIfNull(remoteTelemetryService, nameof(remoteTelemetryService));
            Guard.ThrowIfNull(localRegistrationService, nameof(localRegistrationService));
            // The constructor only rejects negative thresholds, while SetFlowIdThreshold also caps
            // the value at 100.
            Guard.ThrowIfLessThanZero(flowIdThreshold, nameof(flowIdThreshold));

            _localTelemetryService = localTelemetryService;
            _remoteTelemetryService = remoteTelemetryService;
            _localRegistrationService = localRegistrationService;
            _flowIdThreshold = flowIdThreshold;
            _logger = logger;
            _isDebug = isDebug;

            _sessionId = Guid.NewGuid().ToString();

            // An id already held by the telemetry store is kept. Otherwise the registered user's
            // IxnoTec is reused when it is a valid UUID, and when it is not, a new GUID is
            // created and written back to registration.
            if (string.IsNullOrWhiteSpace(this._localTelemetryService.GetUuid()))
            {
                User localUser = _localRegistrationService.GetLocalUser();
                // With no registered user, the new GUID is kept only in the telemetry store,
                // because SaveToRegistry writes nothing for a null user.
                this._localTelemetryService.SetUuid(TelemetryHelper.IsUuid(localUser?.IxnoTec)
                    ? localUser?.IxnoTec
                    : SaveToRegistry(localUser, Guid.NewGuid()).ToString());
            }
        }

        public async Task<TelemetrySendStatus> SendTelemetryDataPointAsync(TelemetryDataPointBase pointBase,
            CancellationToken cancellationToken)
        {
            Guard.ThrowIfNull(pointBase, nameof(pointBase));

            ValidateTelemetryDataPoint(pointBase, "Could not send data point. Wrong base class.");

            // The flow-id block is checked before the retry-after block, so a point blocked by
            // both reports BlockedByFlowId; neither path contacts the server or stores the point.
            if (_localTelemetryService.TelemetryCallBlockedByFlowId(_flowIdThreshold))
                return TelemetrySendStatus.BlockedByFlowId;

            if (_localTelemetryService.TelemetryCallBlockedByRetryAfterHeader())
            {
                return TelemetrySendStatus.TooManyRequests;
            }

            // Fills UserId and SessionId on the caller's own object, and only after validation and
            // the block checks have passed.
            CheckPointBaseAttributes(pointBase);

            var response = await _remoteTelemetryService.SendSingleTelemetryAsync(pointBase, cancellationToken);

            // Set retry time
            if (response.RetryAfterDateTime != null)
                this._localTelemetryService.SetRetryAfterDateTime(response.RetryAfterDateTime.Value);

            return response.TelemetrySendStatus;
        }


        /// <summary>
        /// Same steps as SendTelemetryDataPointAsync, with a blocking remote call.
        /// </summary>
        public TelemetrySendStatus SendTelemetryDataPoint(TelemetryDataPointBase pointBase)
        {
            Guard.ThrowIfNull(pointBase, nameof(pointBase));

            ValidateTelemetryDataPoint(pointBase, "Could not send data point. Wrong base class.");

            if (_localTelemetryService.TelemetryCallBlockedByFlowId(_flowIdThreshold))
                return TelemetrySendStatus.BlockedByFlowId;

            if (_localTelemetryService.TelemetryCallBlockedByRetryAfterHeader())
            {
                return TelemetrySendStatus.TooManyRequests;
            }

            CheckPointBaseAttributes(pointBase);

            var response = _remoteTelemetryService.SendSingleTelemetry(pointBase);

            // Set retry time
            if (response.RetryAfterDateTime != null)
                this._localTelemetryService.SetRetryAfterDateTime(response.RetryAfterDateTime.Value);

            return response.TelemetrySendStatus;
        }

        public void AddLocalTelemetryDataPoint(TelemetryDataPointBase pointBase)
        {
            Guard.ThrowIfNull(pointBase, nameof(pointBase));

            ValidateTelemetryDataPoint(pointBase, "Could not add data point to local container. Wrong base class.");

            // Ids are filled in when the point is stored, so a batched event keeps the session id
            // of the run that created it, not of the run that uploads it.
            CheckPointBaseAttributes(pointBase);

            _localTelemetryService.AddTelemetryData(pointBase);
        }

        /// <summary>
        /// Any check result other than Ok is returned unchanged; this path has no force option.
        /// </summary>
        public async Task<TelemetrySendStatus> SendLocalTelemetryAsync(CancellationToken cancellationToken)
        {
            var telemetryContainer = _localTelemetryService.GetTelemetryContainer();

            TelemetrySendStatus checkResult = CheckLocalTelemetryRequest(telemetryContainer);

            if (checkResult != TelemetrySendStatus.Ok)
                return checkResult;

            var response = await _remoteTelemetryService
                .SendLocalTelemetryDataAsync(telemetryContainer.LocalTelemetryEventData, cancellationToken);

            return PostProcessingResponse(response);
        }

        public TelemetrySendStatus SendLocalTelemetry(bool force = false)
        {
            var telemetryContainer = _localTelemetryService.GetTelemetryContainer();

            TelemetrySendStatus checkResult = CheckLocalTelemetryRequest(telemetryContainer);

            // Example: checkResult is BlockedByNextUploadDateTime and force is true, so the inner
            // test is false and the upload proceeds; any other non-Ok result returns here even
            // when forced.
            if (checkResult != TelemetrySendStatus.Ok && (!force ||
                                                          checkResult != TelemetrySendStatus.BlockedByNextUploadDateTime))
                return checkResult;

            var response = _remoteTelemetryService
                .SendLocalTelemetryData(telemetryContainer.LocalTelemetryEventData);

            return PostProcessingResponse(response);
        }

        private TelemetrySendStatus CheckLocalTelemetryRequest(Local.Models.LocalTelemetryContainer
            telemetryContainer)
        {
            if ((telemetryContainer.LocalTelemetryEventData?.Count ?? 0) == 0)
                return TelemetrySendStatus.NoData;

            // This order decides the reported reason: an empty store reports NoData even when
            // uploads are also blocked.
            if (this._localTelemetryService.TelemetryCallBlockedByFlowId(_flowIdThreshold))
                return TelemetrySendStatus.BlockedByFlowId;

            if (_localTelemetryService.TelemetryCallBlockedByNextUploadDateTime())
                return TelemetrySendStatus.BlockedByNextUploadDateTime;

            return TelemetrySendStatus.Ok;
        }

        private TelemetrySendStatus PostProcessingResponse(Remote.Models.TelemetrySendResponse response)
        {
            // InternalServerError clears the batch just like Ok, so those events are dropped
            // rather than retried; any other failure keeps them for the next attempt.
            if (response.TelemetrySendStatus == TelemetrySendStatus.InternalServerError ||
                response.TelemetrySendStatus == TelemetrySendStatus.Ok)
            {
                this._localTelemetryService.ClearTelemetryContainerData();
            }

            // Always pushes the next upload time, success or not: the server's retry time if one
            // was given, otherwise now plus 2 days (30 seconds in debug). For example, a batch
            // sent at 10:00 on day 1 without a retry time is next due at 10:00 on day 3.
            this._localTelemetryService.SetNextLocalUploadDateTime(response.RetryAfterDateTime ??
                                                                   (_isDebug
                                                                       ? DateTime.Now.AddSeconds(30)
                                                                       : DateTime.Now.AddDays(2)));

            return response.TelemetrySendStatus;
        }

        public void ResetLocalTelemetry()
        {
            this._localTelemetryService.ResetTelemetryContainer();

            if (string.IsNullOrWhiteSpace(this._localTelemetryService.GetUuid()))
            {
                User localUser = this._localRegistrationService.GetLocalUser();
                this._localTelemetryService.SetUuid(TelemetryHelper.IsUuid(localUser?.IxnoTec)
                    ? localUser?.IxnoTec
                    : SaveToRegistry(localUser, Guid.NewGuid()).ToString());
            }
        }

        /// <summary>
        /// Writes the id into the user's IxnoTec and persists the user; the guid is returned
        /// either way, so the caller can still store it in telemetry.
        /// </summary>
        private Guid SaveToRegistry(User user, Guid guid)
        {
            if (user != null)
            {
                user.IxnoTec = guid.ToString();
                this._localRegistrationService?.SetLocalUser(user);
            }

            return guid;
        }

        /// <summary>
        /// A missing event list counts as zero entries.
        /// </summary>
        public int GetTelemetryEntryCount()
        {
            var link = this._localTelemetryService.GetTelemetryContainer();
            return link.LocalTelemetryEventData == null ? 0 : link.LocalTelemetryEventData.Count;
        }

        public void SetFlowIdThreshold(int threshold)
        {
            // Accepts 0 to 100; the new value applies to every instance because the field is
            // static.
            Guard.ThrowIfOutOfBounds(threshold, 0, 100, nameof(threshold));

            _flowIdThreshold = threshold;
        }

        /// <summary>
        /// Only TelemetryEventDataPoint is checked field by field: category and action must be
        /// non-blank and AppId must be above zero. Other subtypes get an error log entry.
        /// </summary>
        private void ValidateTelemetryDataPoint(TelemetryDataPointBase pointBase,
            string errorMessage = "Could not send data point. Wrong base class.")
        {
            switch (pointBase)
            {
                case TelemetryEventDataPoint pointBaseType:
                    {
                        Guard.ThrowIfNullOrWhitespace(pointBaseType.EventCategory, nameof(pointBaseType.EventCategory));
                        Guard.ThrowIfNullOrWhitespace(pointBaseType.EventAction, nameof(pointBaseType.EventAction));
                        Guard.ThrowIfZeroOrLess(pointBaseType.AppId, nameof(pointBaseType.AppId));
                        break;
                    }
                default:
                    {
                        _logger?.Error(errorMessage);
                        Guard.ThrowIfNull(pointBase, nameof(pointBase));
                        break;
                    }
            }
        }

        /// <summary>
        /// Caller-supplied ids win; only blank values are replaced, with the stored anonymous id
        /// and this instance's session id.
        /// </summary>
        private void CheckPointBaseAttributes(TelemetryDataPointBase pointBase)
        {
            if (string.IsNullOrWhiteSpace(pointBase.UserId))
            {
                pointBase.UserId = _localTelemetryService.GetUuid();
            }

            if (string.IsNullOrWhiteSpace(pointBase.SessionId))
            {
                pointBase.SessionId = this._sessionId;
            }
        }
    }
}
