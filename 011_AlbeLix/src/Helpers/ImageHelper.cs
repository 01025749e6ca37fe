using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CytaLin.Commons.Interfaces;
using Microsoft.Win32;

namespace AlbeLix.Helpers;

/// <summary>
/// Provides various static methods to handle images and the conversion of images into Base64, etc. 
/// </summary>
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
public static class ImageHelper
{
    /// <summary>
    /// Loads an image from a URL
    /// </summary>
    /// <param name="url">The URL to load the image from.</param>
    /// <returns>An <see cref="ImageSource"/> with the loaded image; or <c>null</c> in case
    /// <paramref name="url"/> does not point to a valid image URL.</returns>
    public static ImageSource LoadImageFromUrl( string url )
    {
        // Only absolute URIs are accepted; a relative path or malformed string yields null without
        // any load attempt, and the image is never frozen on this path.
        return Uri.TryCreate( url, UriKind.Absolute, out var imageUri )
                   ? LoadImageFromUri( imageUri, false )
                   : null;
    }

    /// <summary>
    /// Loads an image from a loacl file path
    /// </summary>
    /// <param name="path">The local system file path.</param>
    /// <param name="freeze">Whether to freeze the loaded image in memory after loading.</param>
    /// <param name="log">The optional logger.</param>
    /// <returns>An <see cref="ImageSource"/> with the loaded image; or <c>null</c> if the image could not be loaded.</returns>
    public static ImageSource LoadImageFromPath( string path, bool freeze, ICytaLin log = null )
    {
        // A missing or blank path returns null before any Uri is built, so the catch below only
        // sees failures from constructing the Uri or decoding.
        if( string.IsNullOrWhiteSpace( path ) || !File.Exists( path ) )
        {
            return default;
        }

        try
        {
            // new Uri(path) needs an absolute path, so a relative one is resolved against the
            // current directory first, as File.Exists above resolved it.
            return LoadImageFromUri( new Uri( Path.GetFullPath( path ) ), freeze );
        }
        catch( Exception ex )
        {
            log?.Error( $"Error while loading image from '{path}'", ex );
            return default;
        }
    }

    /// <summary>
    /// Supported image file extensions for saving images.
    /// </summary>
    public static readonly string[] SupportedOutputFileExtensions = [
                                                                        ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif",
                                                                        ".tiff"
                                                                    ];

    /// <summary>
    /// Loads an image from an <see cref="Uri"/>.
    /// </summary>
    /// <param name="imageUri">The <see cref="Uri"/> to load the image from.</param>
    /// <param name="freeze">Whether to freeze the loaded image in memory after loading.</param>
    /// <returns>An <see cref="ImageSource"/> with the loaded image; or <c>null</c> if the image could not be loaded.</returns>
    public static ImageSource LoadImageFromUri( Uri imageUri, bool freeze )
    {
        // BeginInit/EndInit must wrap every property set on a BitmapImage; setting CacheOption or
        // a source outside that window throws.
        var image = new BitmapImage();

        try
        {
            if( imageUri.IsFile )
            {
                var filePath = imageUri.LocalPath;

                // The stream is disposed when this block ends, so the image must be decoded fully
                // before that; OnLoad forces the decode inside EndInit.
                using var stream = new FileStream( filePath, FileMode.Open, FileAccess.Read, FileShare.Read );
                image.BeginInit();
                // CacheOption has to be OnLoad before EndInit; with the default, decoding could be
                // deferred until after the stream is closed and fail.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            else
            {
                image.BeginInit();
                // Remote URIs are left to WPF to download; OnLoad caches the bitmap so the image
                // does not keep the source open afterwards.
                image.UriSource = imageUri;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
            }

            // If the caller wants to freeze the image to save resources, do so.
            // This can be useful when loading images that will not be modified further.
            // Freezing may not always be possible if the image is backed by a stream.
            if( freeze && image.CanFreeze )
            {
                image.Freeze();
            }
        }
        catch( Exception )
        {
            // Any failure, including a missing file, an unsupported format or a network error, is
            // reported only as null, with no logging here.
            return default;
        }

        return image;
    }

    /// <summary>
    /// Converts an image file from a file path into a Base64 string representation.
    /// </summary>
    /// <param name="imageFilePath">The file path of the original image file.</param>
    /// <returns>A Base64 representation of the original image; or <c>null</c> if the file path does not exist.</returns>
    public static string ImageFileToBase64( string imageFilePath )
    {
        if( string.IsNullOrWhiteSpace( imageFilePath ) || !File.Exists( imageFilePath ) )
        {
            return default;
        }

        // The whole file is read into memory and encoded as-is, with no decoding, so any file type
        // is accepted and large files cost about 4/3 of their size as text.
        var imageData = File.ReadAllBytes( imageFilePath );
        var imageBase = Convert.ToBase64String( imageData );

        return imageBase;
    }

    /// <summary>
    /// Loads a bitmap image from a file path.
    /// </summary>
    /// <remarks>
    /// The caller is responsible for disposing the returned <see cref="BitmapImage"/>.
    /// </remarks>
    /// <param name="path">The path to the image file to load.</param>
    /// <returns>A <see cref="BitmapImage"/> instance representing the loaded image.</returns>
    public static BitmapImage GetBitmapImage( string path )
    {
        if( string.IsNullOrWhiteSpace( path ) || !File.Exists( path ) )
        {
            return default;
        }

        // Unlike the loaders above, no cache option is set, so decoding and file access follow WPF
        // defaults; a relative path passes File.Exists but the RelativeOrAbsolute Uri may not
        // resolve as a file.
        return new BitmapImage( new Uri( path, UriKind.RelativeOrAbsolute ) );
    }

    /// <summary>
    /// Gets the appropriate bitmap encoder based on the file extension of the specified file path.
    /// </summary>
    /// <remarks>
    /// Supported file extensions include .jpg, .jpeg, .bmp, .gif, .tif, and .tiff. For any other extension, a PNG
    /// encoder is returned by default.
    /// </remarks>
    /// <param name="filePath">The path to the file for which to determine the encoder. The extension is used to select the encoder type.</param>
    /// <returns>A <see cref="BitmapEncoder"/> instance suitable for saving images in the format determined by the file extension.</returns>
    public static BitmapEncoder GetEncoder( string filePath )
    {
        // Path.GetExtension returns an empty string for a name without an extension, which falls
        // through to PNG; a null path returns null and throws on ToLowerInvariant.
        return Path.GetExtension( filePath ).ToLowerInvariant() switch
               {
                   ".jpg" or ".jpeg" => new JpegBitmapEncoder { QualityLevel = 85 }, // 0-100
                   ".bmp" => new BmpBitmapEncoder(),
                   ".gif" => new GifBitmapEncoder(),
                   ".tif" or ".tiff" => new TiffBitmapEncoder(),
                   _ => new PngBitmapEncoder() // Default to PNG for other extensions or compatibility
               };
    }

    /// <summary>
    /// Always writes PNG regardless of the extension of targetFilePath, and FileMode.Create
    /// overwrites an existing file; returns the path unchanged.
    /// </summary>
    public static string SaveBitmapSourceToFile( BitmapSource bitmapSource, string targetFilePath )
    {
        if( bitmapSource == null )
        {
            throw new ArgumentNullException( nameof(bitmapSource) );
        }

        var encoder = new PngBitmapEncoder(); // Change as needed for other formats (e.g., JPEG, BMP)
        encoder.Frames.Add( BitmapFrame.Create( bitmapSource ) );
        using var fileStream = new FileStream( targetFilePath, FileMode.Create );

        encoder.Save( fileStream );
        return targetFilePath;
    }

    /// <summary>
    /// Gets the MIME type for the image file at the specified path.
    /// </summary>
    /// <remarks>
    /// Supported MIME types include standard image formats such as JPEG, PNG, BMP, GIF, WEBP, and TIFF.
    /// If the MIME type cannot be determined from the file extension, the method attempts to retrieve it from the system
    /// registry. If that also fails, a default of "application/octet-stream" is returned for unknown or generic file types.
    /// </remarks>
    /// <param name="inputImagePath">The path to the image file. Can be a relative or absolute file path.</param>
    /// <returns>A string containing the MIME type of the image file, or <see langword="null"/> if the path is null, empty, or
    /// consists only of white-space characters.</returns>
    public static string GetMimeTypeFromFilePath( string inputImagePath )
    {
        if( string.IsNullOrWhiteSpace( inputImagePath ) )
        {
            return null;
        }

        // Lowercasing makes ".JPG" and ".jpg" match the same case below and the same registry key.
        var extension = Path.GetExtension( inputImagePath ).ToLowerInvariant();

        // 1. Manuelle Map für Standard-Bildformate (schnell & zuverlässig)
        switch( extension )
        {
            case ".jpg":
            case ".jpeg":
                return "image/jpeg";
            case ".png":
                return "image/png";
            case ".bmp":
                return "image/bmp";
            case ".gif":
                return "image/gif";
            case ".webp":
                return "image/webp";
            // This is a C# pattern case, so it matches either extension, like the stacked labels
            // above.
            case ".tiff" or ".tif":
                return "image/tiff";
        }

        // 2. Fallback: Windows Registry lesen
        if( !string.IsNullOrEmpty( extension ) )
        {
            // Öffnet HKEY_CLASSES_ROOT\.jpg (ohne Benutzerkontext, daher ClassesRoot)
            using RegistryKey key = Registry.ClassesRoot.OpenSubKey( extension );
            // The registry lookup returns null for unregistered extensions; unlike the switch
            // above, the result may be any content type, not only an image type.
            if( key != null )
            {
                // Versuche "Content Type" zu lesen
                var contentType = key.GetValue( "Content Type" );
                if( contentType != null )
                {
                    return contentType.ToString();
                }
            }
        }

        // 3. Unbekannt
        return "application/octet-stream";
    }

    /// <summary>
    /// Saves the image file at the specified input path to the specified output path, converting it to the format
    /// indicated by the output file extension if necessary.
    /// </summary>
    /// <remarks>
    /// If the input and output file extensions are the same, the file is copied directly without conversion. If the image cannot be
    /// loaded or the output directory does not exist, the method creates it as needed. Exceptions are handled internally and result in
    /// a return value of null.
    /// </remarks>
    /// <param name="inputPath">The path to the source image file to be saved or converted. Must reference an existing file.</param>
    /// <param name="outputPath">The destination path where the image will be saved. The file extension determines the output format.</param>
    /// <param name="overwrite">Indicates whether to overwrite the destination file if it already exists. Set to <see langword="false"/> to prevent overwriting.</param>
    /// <returns>The path of the saved image file if successful; otherwise, null. Returns null if the input path is invalid, the
    /// output path is not specified, the image cannot be loaded, or an error occurs during saving.</returns>
    public static string SaveBitmapTo( string inputPath, string outputPath, bool overwrite = true )
    {
        // Both paths are checked before any directory is created, so invalid input leaves the file
        // system untouched.
        if( string.IsNullOrWhiteSpace( inputPath ) || !File.Exists( inputPath ) )
        {
            return default;
        }

        if( string.IsNullOrWhiteSpace( outputPath ) )
        {
            return default;
        }

        try
        {
            // Comparing lowercased extensions means "a.PNG" to "b.png" takes the byte copy below
            // instead of re-encoding.
            var inputExt = Path.GetExtension( inputPath )?.ToLowerInvariant() ?? string.Empty;
            var outputExt = Path.GetExtension( outputPath )?.ToLowerInvariant() ?? string.Empty;

            var outputDir = Path.GetDirectoryName( outputPath );
            if( !string.IsNullOrWhiteSpace( outputDir ) && !Directory.Exists( outputDir ) )
            {
                // The directory is created before the copy-or-encode branch, so both branches can
                // write to a new folder; it stays behind if a later step fails.
                Directory.CreateDirectory( outputDir );
            }

            // With equal extensions the bytes are copied unchanged; overwrite=false makes
            // File.Copy throw when the target exists, which the catch turns into null.
            if( !string.IsNullOrEmpty( inputExt ) && inputExt == outputExt )
            {
                File.Copy( inputPath, outputPath, overwrite );
                return outputPath;
            }

            // Load
            var imageSource = LoadImageFromPath( inputPath, true );
            // Loading with freeze=true lets the frozen bitmap be passed to the encoder without
            // holding the input file open.
            var bitmap = imageSource as BitmapSource;
            if( bitmap == null )
            {
                // If it is not a BitmapSource, it cannot easily be re-encoded.
                return default;
            }

            // Encode
            var encoder = GetEncoder( outputPath );
            // Only one frame is written, so multi-frame sources such as animated GIFs or
            // multi-page TIFFs lose all but the loaded frame.
            encoder.Frames.Add( BitmapFrame.Create( bitmap ) );

            // Save
            // With overwrite=false, CreateNew throws when the target exists, which the catch turns
            // into null, as with File.Copy above.
            using var stream = new FileStream( outputPath, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write, FileShare.None );
            encoder.Save( stream );

            return outputPath;
        }
        catch( Exception )
        {
            return default;
        }
    }
}
