/*
 * Persists the LocalTelemetryContainer as JSON inside a password-protected zip file in the source
 * folder, using the file name also as the entry name inside the zip. Read returns null when the
 * file is missing or cannot be opened or deserialized, so the caller creates a fresh container.
 * Write and Delete replace or remove that one file.
 */
using System;
using System.IO;
using AlbeLix.Helpers;
using DrabeRex.Model.Telemetry.Local.Interfaces;
using DrabeRex.Model.Telemetry.Local.Models;

namespace DrabeRex.Model.Telemetry.Local;

public sealed class LocalTelemetryEndpoint : ILocalTelemetryEndpoint
{
    private readonly string _password = "ZIP_PASSWORD_PLACEHOLDER";
    private readonly string _sourceFolder;
    private readonly string _telemetryFile = ".teleData2";

    public LocalTelemetryEndpoint(string sourceFolder, string fileName = null)
    {
        Guard.ThrowIfNullOrWhitespace(sourceFolder);
        // A blank file name keeps the default.
        if (!string.IsNullOrWhiteSpace(fileName)) _telemetryFile = fileName;
        _sourceFolder = sourceFolder;
    }

    public LocalTelemetryContainer Read()
    {
        var fileName = Path.Combine(_sourceFolder, _telemetryFile);
        if (!File.Exists(fileName))
        {
            return null;
        }
        Directory.CreateDirectory(_sourceFolder);
        try
        {
            var content = ZippedJsonSerializationHelper.DeserializeFromFileInZip<LocalTelemetryContainer>(_telemetryFile, fileName, _password);
            return content;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public void Write(LocalTelemetryContainer data)
    {
        Guard.ThrowIfNull(data);
        Directory.CreateDirectory(_sourceFolder);
        var fileName = Path.Combine(_sourceFolder, _telemetryFile);
        try
        {
            var fi = new FileInfo(fileName);
            // The limit is 5 * 1024 * 1024 = 5242880 bytes; a file at or above it is deleted
            // before the new write.
            if (fi.Exists && fi.Length >= 5 * 1024 * 1024)
            {
                fi.Delete();
            }
        }
        catch (Exception)
        {
        }
        // Serialization errors are swallowed, so the caller never learns of a failed write, and
        // the next Read sees the old file or none.
        try
        {
            ZippedJsonSerializationHelper.SerializeToFileInZip(data, _telemetryFile, fileName, _password);
        }
        catch (Exception)
        {
        }
    }

    public void Delete()
    {
        if (!File.Exists(Path.Combine(_sourceFolder, _telemetryFile)))
            return;
        // Unlike Read and Write, errors from deleting the file are not caught and reach the
        // caller.
        File.Delete(Path.Combine(_sourceFolder, _telemetryFile));
    }
}
