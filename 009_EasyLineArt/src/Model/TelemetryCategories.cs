/*
 * String category constants for telemetry events, one for each area of the app or user action.
 */
namespace EasyLineArt.Model;

public static class TelemetryCategories
{
    public const string ImageGeneration = "imageGeneration";
    public const string Pattern = "pattern";
    public const string LiveMirror = "liveMirror";
    public const string Settings = "settings";
    public const string Start = "start";
    public const string SaveImage = "saveImage";
    public const string PrintImage = "printImage";
    public const string BuyScreen = "buyScreen";
}
