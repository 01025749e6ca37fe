/*
 * Keeps the login data of all apps as JSON inside one password-protected zip file (".loginData") in the company's
 * local app data folder, the entry named like the file, the way PrinoTia and DrabeRex keep theirs.
 */
using System;
using System.IO;
using AlbeLix.Helpers;
using CytaLin.Commons.Interfaces;
using CynoRia.Interfaces;
using CynoRia.Model;

namespace CynoRia.Services;

public class LocalLoginEndpoint : ILocalLoginEndpoint
{
    private const string _loginFile = ".loginData";
    private readonly string _password = "ZIP_PASSWORD_PLACEHOLDER";
    private readonly ICytaLin _log;
    private readonly string _sourceFolder;

    public LocalLoginEndpoint(ICytaLin log, string sourceFolder)
    {
        Guard.ThrowIfNullOrWhitespace(sourceFolder, nameof(sourceFolder));
        _log = log;
        _sourceFolder = sourceFolder;
    }

    public LocalLoginData Read()
    {
        string fileName = Path.Combine(_sourceFolder, _loginFile);
        if (!File.Exists(fileName))
            return null;

        try
        {
            return ZippedJsonSerializationHelper.DeserializeFromFileInZip<LocalLoginData>(_loginFile, fileName, _password);
        }
        catch (Exception e)
        {
            _log?.Error("Error reading .loginData", e);
            return null;
        }
    }

    public bool Write(LocalLoginData data)
    {
        Guard.ThrowIfNull(data);

        try
        {
            Directory.CreateDirectory(_sourceFolder);
            ZippedJsonSerializationHelper.SerializeToFileInZip(data, _loginFile, Path.Combine(_sourceFolder, _loginFile), _password);
            return true;
        }
        catch (Exception e)
        {
            _log?.Error("Error writing .loginData", e);
            return false;
        }
    }
}
