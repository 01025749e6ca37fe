/*
 * Keeps local telemetry state in the file handled by ILocalTelemetryEndpoint: collected data
 * points, user id, retry-after time, next upload time and flow id. Every call takes _dataLock and
 * reads the file afresh, creating a container if none can be read. Changes write the whole
 * container back at once, so the file stays the source of truth and _localTelemetryContainer only
 * holds the latest copy. The three Blocked checks compare this stored state with the current local
 * time or a threshold, so callers can decide whether to upload.
 */
using System;
using AlbeLix.Helpers;
using CytaLin.Commons.Interfaces;
using DrabeRex.Model.Helpers;
using DrabeRex.Model.Telemetry.Local.Interfaces;
using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;

namespace DrabeRex.Model.Telemetry.Local;

public sealed class LocalTelemetryService : ILocalTelemetryService
{
    #region Private members

    private readonly ILocalTelemetryEndpoint _localTelemetryEndpoint;
    private readonly ICytaLin _logger;
    private LocalTelemetryContainer _localTelemetryContainer;
    /// <summary>
    /// The lock only serialises threads using this instance; it does not coordinate other instances
    /// or processes sharing the same file.
    /// </summary>
    private readonly object _dataLock = new object();

    #endregion

    #region Public methods

    public LocalTelemetryService(ILocalTelemetryEndpoint localTelemetryEndpoint, ICytaLin logger)
    {
        _localTelemetryEndpoint = localTelemetryEndpoint;
        _logger = logger;
    }

    public void AddTelemetryData(TelemetryDataPointBase telemetryDataPointBase)
    {
        Guard.ThrowIfNull(telemetryDataPointBase);
        lock (_dataLock)
        {
            // Rereading inside the lock before each change keeps edits made to the file through
            // another path, instead of overwriting them with a stale copy.
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            _localTelemetryContainer.AddTelemetryDataPoint(telemetryDataPointBase);
            _localTelemetryEndpoint.Write(_localTelemetryContainer);
        }
    }

    public LocalTelemetryContainer GetTelemetryContainer()
    {
        lock (_dataLock)
        {
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            return _localTelemetryContainer;
        }
    }

    public void ClearTelemetryContainerData()
    {
        lock (_dataLock)
        {
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            _localTelemetryContainer.RemoveAllData();
            _localTelemetryEndpoint.Write(_localTelemetryContainer);
        }
    }

    public void ResetTelemetryContainer()
    {
        lock (_dataLock)
        {
            // Clearing the field and deleting the file first makes the next step build a new
            // container with a fresh random value, which is then written.
            _localTelemetryContainer = null;
            _localTelemetryEndpoint.Delete();
            CreateTelemetryContainerIfNecessary();
            _localTelemetryEndpoint.Write(_localTelemetryContainer);
        }
    }

    public string GetUuid()
    {
        lock (_dataLock)
        {
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            return _localTelemetryContainer.Uuid;
        }
    }

    public void SetUuid(string uuid)
    {
        // Validated before taking the lock, so an invalid uuid throws without touching the file.
        uuid.ThrowIfNoUuid();
        lock (_dataLock)
        {
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            _localTelemetryContainer.Uuid = uuid;
            _localTelemetryEndpoint.Write(_localTelemetryContainer);
        }
    }

    public bool TelemetryCallBlockedByRetryAfterHeader()
    {
        var retryAfterDateTime = GetRetryAfterDateTime();
        // Blocked only while the stored retry time lies in the future, and never when no time is
        // stored. E.g. with 12:05 stored, a call at 12:00 is blocked and one at 12:05 is free.
        var retryAfter = retryAfterDateTime.HasValue && DateTime.Compare(DateTime.Now, retryAfterDateTime.Value) < 0;
        return retryAfter;
    }

    public bool TelemetryCallBlockedByNextUploadDateTime()
    {
        // Blocked while the current local time is earlier than the stored next upload time.
        var retryAfter = DateTime.Compare(DateTime.Now, GetNextLocalUploadDateTime()) < 0;
        return retryAfter;
    }

    public bool TelemetryCallBlockedByFlowId(int threshold)
    {
        var flowId = GetFlowId();
        // Strictly greater: a flow id of 50 with threshold 30 blocks, while 30 with threshold 30
        // does not.
        var retryAfter = flowId > threshold;
        return retryAfter;
    }

    private int GetFlowId()
    {
        lock (_dataLock)
        {
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            return _localTelemetryContainer.FlowId;
        }
    }

    private DateTime? GetRetryAfterDateTime()
    {
        lock (_dataLock)
        {
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            return _localTelemetryContainer.RetryAfterDateTime;
        }
    }

    public void SetRetryAfterDateTime(DateTime dateTime)
    {
        lock (_dataLock)
        {
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            _localTelemetryContainer.SetRetryAfter(dateTime);
            _localTelemetryEndpoint.Write(_localTelemetryContainer);
        }
    }

    private DateTime GetNextLocalUploadDateTime()
    {
        lock (_dataLock)
        {
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            return _localTelemetryContainer.NextLocalUploadDateTime;
        }
    }

    public void SetNextLocalUploadDateTime(DateTime dateTime)
    {
        lock (_dataLock)
        {
            _localTelemetryContainer = _localTelemetryEndpoint.Read();
            CreateTelemetryContainerIfNecessary();
            _localTelemetryContainer.SetNextLocalUploadDateTime(dateTime);
            _localTelemetryEndpoint.Write(_localTelemetryContainer);
        }
    }

    #endregion

    #region Helpers

    private void CreateTelemetryContainerIfNecessary()
    {
        if (_localTelemetryContainer == null)
        {
            // Reads once more before creating, so a readable existing file is never replaced by a
            // new container.
            if (_localTelemetryEndpoint != null)
            {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                if (_localTelemetryContainer == null)
                {
                    // Random.Next(1, 100) excludes the upper bound, so the new container gets a
                    // value from 1 to 99. It is written at once so later reads return the same
                    // value.
                    _localTelemetryContainer = new LocalTelemetryContainer(new Random().Next(1, 100));
                    _localTelemetryEndpoint.Write(_localTelemetryContainer);
                }
            }
            else
            {
                // Without an endpoint the container lives only in memory.
                _localTelemetryContainer = new LocalTelemetryContainer(new Random().Next(1, 100));
            }
        }
    }

    #endregion
}
