/*
 * Persisted settings built on BaseSettings that add an introduction-seen flag, a generation
 * counter and its last reset date. Load hides the base method so it returns this type.
 */
using System;
using AlbeLix.Models;

namespace EasyLineArt.Model;

/// <summary>
/// Class to hold application settings.
/// </summary>
public class AppSettings : BaseSettings
{
    public bool HasSeenIntroduction { get; set; }

    public int CurrentGenerationCount { get; set; }

    public DateTime LastLimitResetDate { get; set; } = DateTime.Today;

    public AppSettings(string path) : base(path)
    {
    }

    public AppSettings()
    {
    }

    public static new AppSettings Load(string filePath)
    {
        return Load<AppSettings>(filePath);
    }
}
