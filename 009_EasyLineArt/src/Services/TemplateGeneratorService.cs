/*
 * Generates numbered line-art templates as a flat row-major region map, where -1 marks outline, 0
 * background and positive values colorable areas, and renders such maps to WPF bitmaps.
 * GenerateAsync picks a family from the TemplateType, the family picks a style from the seed, and
 * the style fills the map from pixel geometry before ApplyOutlines turns border pixels into -1.
 * ApplyUniqueRegions then gives each 4-connected patch of positive pixels its own id and sets
 * MaxRegionId; BuildTemplateFromImageAsync reaches the same step by thresholding an image's
 * luminance. Colorize reads those ids back against a caller-supplied color table. Every generator
 * builds its own Random from the seed, so a seed reproduces its map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using CytaLin.Commons.Interfaces;
using EasyLineArt.Interfaces;
using EasyLineArt.Model.Enums;
using EasyLineArt.Model.ImageProcessing;

namespace EasyLineArt.Services
{
    /// <summary>
    /// Has no state besides the logger: every generator is static and works only on arrays it
    /// creates or is handed, so calls running on several Task.Run threads share nothing.
    /// </summary>
    public sealed class TemplateGeneratorService : ITemplateGeneratorService
    {
        /// <summary>
        /// May be null; every use goes through ?. so a missing logger only silences the error
        /// messages.
        /// </summary>
        private readonly ICytaLin _log;

        public TemplateGeneratorService( ICytaLin log )
        {
            _log = log;
        }

        /// <summary>
        /// Runs the whole build on the thread pool. size is both width and height of the square
        /// map, so the default gives 600×600 = 360,000 pixels.
        /// </summary>
        public System.Threading.Tasks.Task<GeneratedTemplate> GenerateAsync( TemplateType type, int seed, int size = 600 )
        {
            return System.Threading.Tasks.Task.Run( () =>
            {
                GeneratedTemplate result;
                // Any TemplateType value other than GeometricPattern and Mosaic falls to the
                // mandala family.
                switch (type)
                {
                    case TemplateType.GeometricPattern:
                        result = GenerateGeometricPattern( seed, size );
                        break;
                    case TemplateType.Mosaic:
                        result = GenerateMosaic( seed, size );
                        break;
                    default:
                        result = GenerateMandala( seed, size );
                        break;
                }

                // Runs after the generator's own ApplyOutlines pass, so only patches already
                // walled off by -1 or 0 become separate regions; this call also sets
                // result.MaxRegionId.
                ApplyUniqueRegions( result );
                return result;
            } );
        }

        public System.Threading.Tasks.Task<GeneratedTemplate> BuildTemplateFromImageAsync( System.Windows.Media.Imaging.BitmapSource image )
        {
            // Failures never reach the caller as exceptions: a null image, or any exception thrown
            // in the body, yields a null template after logging.
            return System.Threading.Tasks.Task.Run( () =>
            {
                try
                {
                    if (image is null)
                    {
                        _log?.Error( "Error processing image: image source is null — upstream processing likely failed." );
                        return null;
                    }

                    // Converting to Bgra32 fixes the byte order to blue, green, red, alpha
                    // whatever the source format, which the indexing below relies on; the stride
                    // width*4 matches that tightly packed layout.
                    var converted = new FormatConvertedBitmap( image, System.Windows.Media.PixelFormats.Bgra32, null, 0 );
                    var width = converted.PixelWidth;
                    var height = converted.PixelHeight;
                    var pixels = new byte[width * height * 4];
                    converted.CopyPixels( pixels, width * 4, 0 );

                    var map = new int[width * height];
                    for (var i = 0; i < width * height; i++)
                    {
                        var blue = pixels[i * 4];
                        var green = pixels[i * 4 + 1];
                        var red = pixels[i * 4 + 2];
                        // Rec. 601 luma weights, so green counts most toward brightness; the alpha
                        // byte is never read, so a transparent pixel is judged by its color bytes
                        // alone.
                        var lum = 0.299 * red + 0.587 * green + 0.114 * blue;
                        // Dark pixels become outline (-1) and light ones become 1, which the later
                        // ApplyUniqueRegions pass turns into numbered areas. For example, pure
                        // red gives 0.299*255 ≈ 76, which is below 128 and so counts as outline.
                        map[i] = lum < 128 ? -1 : 1;
                    }

                    // No ApplyOutlines pass here: the threshold already gives the -1 lines, and
                    // each 4-connected light patch between them becomes one region.
                    var template = new GeneratedTemplate { Width = width, Height = height, RegionMap = map };
                    ApplyUniqueRegions( template );
                    return template;
                }
                catch (System.Exception ex)
                {
                    _log?.Error( "Error processing image: " + ex.Message );
                    return null;
                }
            } );
        }

        /// <summary>
        /// Expects RegionMap to hold Width*Height entries, as built by this class. Outline pixels
        /// are drawn black, background and any id without an entry in regionColors white, and every
        /// pixel is fully opaque.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource Colorize( GeneratedTemplate template, System.Collections.Generic.IDictionary<int, System.Windows.Media.Color> regionColors )
        {
            var pixels = new byte[template.Width * template.Height * 4];
            for (var i = 0; i < template.RegionMap.Length; i++)
            {
                var region = template.RegionMap[i];
                byte r, g, b;
                if (region == -1)
                {
                    b = 0;
                    g = 0;
                    r = 0;
                }
                else if (region == 0 || !regionColors.TryGetValue( region, out var c ))
                {
                    b = 255;
                    g = 255;
                    r = 255;
                }
                else
                {
                    r = c.R;
                    g = c.G;
                    b = c.B;
                }

                // Bytes go in B, G, R, A order to match the Bgra32 format passed to
                // BitmapSource.Create.
                var o = i * 4;
                pixels[o] = b;
                pixels[o + 1] = g;
                pixels[o + 2] = r;
                pixels[o + 3] = 255;
            }

            // 96 DPI on both axes makes one map cell one device-independent unit at default scale.
            var result = System.Windows.Media.Imaging.BitmapSource.Create( template.Width, template.Height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, pixels, template.Width * 4 );
            // Freezing makes the bitmap read-only so WPF lets threads other than the creating one
            // use it.
            result.Freeze();
            return result;
        }

        /// <summary>
        /// Draws one style from the seed; rng.Next(6) returns 0..5, 5 being the flower. The chosen
        /// generator reseeds from the same seed, which means its first random draw repeats the one
        /// used for this choice.
        /// </summary>
        private static GeneratedTemplate GenerateMandala( int seed, int size )
        {
            var rng = new System.Random( seed );
            switch (rng.Next( 6 ))
            {
                case 0:
                    return GenerateLotusMandalaStar( seed, size );
                case 1:
                    return GenerateGeometricMandala( seed, size );
                case 2:
                    return GenerateStarBurstMandala( seed, size );
                case 3:
                    return GeneratePinWheel( seed, size );
                case 4:
                    return GenerateStarBurst( seed, size );
                default:
                    return GenerateFlowerMandala( seed, size );
            }
        }

        // 1. StarBurst — radiating star burst
        private static GeneratedTemplate GenerateStarBurst( int seed, int size )
        {
            var rng = new System.Random( seed );
            var map = new int[size * size];
            FillStarBurst( map, size, rng );
            // Outlines come after the fill so they trace the finished wedge and ring borders;
            // background 0 is left as is.
            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        // 2. PinWheel — spiral pinwheel flower
        private static GeneratedTemplate GeneratePinWheel( int seed, int size )
        {
            var rng = new System.Random( seed );
            var map = new int[size * size];
            // All pinwheel parameters come from this rng, whose first draw repeats the one
            // GenerateMandala used for its style choice.
            FillPinwheel( map, size, rng );
            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        /// <summary>
        /// Splits the disc into 2·blades wedges that twist as they go outward, crossed by rings.
        /// blades is 4 to 8 and rings 3 to 5, since Next's upper bound is exclusive.
        /// </summary>
        private static void FillPinwheel( int[] map, int size, System.Random rng )
        {
            var cx = size / 2;
            var cy = size / 2;
            var blades = rng.Next( 4, 9 );
            var rings = rng.Next( 3, 6 );
            var outer = size * 0.48;

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var dx = x - cx;
                    var dy = y - cy;
                    var r = Math.Sqrt( dx * dx + dy * dy );
                    // Pixels farther than 48% of size from the center are background, e.g. beyond
                    // 288 pixels for size 600.
                    if (r > outer)
                    {
                        map[y * size + x] = 0;
                        continue;
                    }

                    var normalizedR = r / outer;
                    // Adding normalizedR·π turns each wedge by up to half a circle between center
                    // and rim, which gives the spiral; the modulo brings the angle back into [0,
                    // 2π).
                    var angle = (Math.Atan2( dy, dx ) + Math.PI + normalizedR * Math.PI) % (2 * Math.PI);
                    // Maps the angle to 0..2·blades−1; with blades = 4 there are 8 wedges of π/4
                    // each, and angle 1.0 gives (int)(1.0/2π·8) = 1.
                    var blade = (int)(angle / (2 * Math.PI) * blades * 2) % (blades * 2);
                    // Clamps the ring index so a pixel exactly on the rim, where normalizedR is 1,
                    // stays in the last ring.
                    var ring = Math.Min( (int)(normalizedR * rings), rings - 1 );
                    // Adding 1 after the modulo keeps values in 1..6, leaving 0 for background and
                    // -1 for outline; each ring shifts the numbering by 2·blades.
                    map[y * size + x] = ((blade + ring * blades * 2 + 1000) % 6) + 1;
                }
            }
        }

        // 3. StarBurst helper
        private static void FillStarBurst( int[] map, int size, System.Random rng )
        {
            var cx = size / 2;
            var cy = size / 2;
            var maxR = size * 0.48;
            var points = rng.Next( 5, 10 );
            var innerR = maxR * (0.35 + rng.NextDouble() * 0.2);
            var rings = rng.Next( 3, 6 );
            // Angular width of one point's wedge; for 6 points it is π/3.
            var halfPi = 2 * Math.PI / points;

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var dx = x - cx;
                    var dy = y - cy;
                    var r = Math.Sqrt( dx * dx + dy * dy );
                    if (r > maxR)
                    {
                        map[y * size + x] = 0;
                        continue;
                    }

                    var angle = Math.Atan2( dy, dx ) + Math.PI;
                    // The % points folds angle 2π, which Atan2 gives on the row through the center
                    // to its left, back into wedge 0.
                    var pointIdx = (int)(angle / halfPi) % points;
                    // frac is 0 at the middle of a wedge and 0.5 at its edges.
                    var frac = Math.Abs( angle % halfPi / halfPi - 0.5 );
                    var normalizedR = r / maxR;
                    // threshold falls linearly from maxR at a wedge's middle to innerR at its
                    // edges, so pixels within it form a pointed tip; e.g. frac 0.25 puts it
                    // halfway between innerR and maxR.
                    var threshold = innerR + (maxR - innerR) * (1 - frac * 2);
                    var ring = Math.Min( (int)(normalizedR * rings), rings - 1 );
                    var isTip = r <= threshold;
                    // The tip and the gap beside it take neighbouring values, and each ring shifts
                    // the numbering by points·2.
                    map[y * size + x] = ((pointIdx * 2 + (isTip ? 0 : 1) + ring * points * 2 + 1000) % 6) + 1;
                }
            }
        }

        /// <summary>
        /// Builds a petal mandala: a small diamond at the center, then 5 to 8 bands split into 8,
        /// 12 or 16 petals, where odd bands bulge by up to 15% to 30% at each petal's middle.
        /// </summary>
        private static GeneratedTemplate GenerateLotusMandalaStar( int seed, int size )
        {
            var rng = new System.Random( seed );
            var cx = size / 2;
            var cy = size / 2;
            var maxR = size * 0.46;
            var bands = rng.Next( 5, 9 );
            var petalOptions = new[] { 8, 12, 16 };
            var petalCount = petalOptions[rng.Next( petalOptions.Length )];
            var petalRand = 0.15 + rng.NextDouble() * 0.15;
            var map = new int[size * size];
            var step = 2 * Math.PI / petalCount;

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var dx = x - cx;
                    var dy = y - cy;
                    var r = Math.Sqrt( dx * dx + dy * dy );
                    if (r > maxR)
                    {
                        map[y * size + x] = 0;
                        continue;
                    }

                    // A diamond of half-diagonal 4.5% of size, 27 pixels at 600, forms one center
                    // region.
                    if (Math.Abs( dx ) + Math.Abs( dy ) < size * 0.045)
                    {
                        map[y * size + x] = 1;
                        continue;
                    }

                    var angle = Math.Atan2( dy, dx ) + Math.PI;
                    // Clamped because angle reaches exactly 2π on the row left of the center.
                    var petalIdx = Math.Min( (int)(angle / (2 * Math.PI) * petalCount), petalCount - 1 );
                    var petalCenter = petalIdx * step;
                    var withinPetal = angle - petalCenter;
                    var halfStep = step * 0.5;
                    // Folds the position in the petal to 0 at both edges and 1 at the middle; e.g.
                    // withinPetal = 0.75·step gives (0.25·step)/(0.5·step) = 0.5.
                    var normalizedAngle = (withinPetal > halfStep ? step - withinPetal : withinPetal) / halfStep;
                    var petalR = HalfOpen( r / maxR, bands );
                    // Only odd bands get the tilt, up to 1 + petalRand at a petal's middle;
                    // dividing r by it below pushes those band borders outward there.
                    var randomTilt = petalR % 2 == 1 ? 1 + petalRand * Math.Sin( normalizedAngle * Math.PI ) : 1;
                    var rr = HalfOpen( r / randomTilt / maxR, bands );

                    int region;
                    // The two innermost bands are cut into thirds of a wedge shifted by half a
                    // petal; outer bands use thirds of the folded angle, so the slices on both
                    // sides of a petal edge share index 0.
                    if (rr < 2)
                    {
                        var sectorAngle = ((angle + Math.PI / petalCount) % step) / step;
                        region = sectorAngle < 0.33 ? 0 : sectorAngle < 0.67 ? 1 : 2;
                    }
                    else
                    {
                        region = normalizedAngle < 0.33 ? 0 : normalizedAngle < 0.67 ? 1 : 2;
                    }

                    // Three slices per band, so rr·3 + region steps through 0..3·bands−1 before
                    // the modulo maps it into 1..6.
                    map[y * size + x] = ((rr * 3 + region) % 6) + 1;
                }
            }

            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };

            // Clamped bucket index: value 1.0 with steps 6 gives min(6, 5) = 5 rather than one
            // past the last band.
            int HalfOpen(double value, int steps) => Math.Min( (int)(value * steps), steps - 1 );
        }

        // 1. Geometric Mandala — square rings split into sectors, dot center
        private static GeneratedTemplate GenerateGeometricMandala( int seed, int size )
        {
            var rng = new System.Random( seed );
            var cx = size / 2;
            var cy = size / 2;
            var maxR = size * 0.46;
            // bands is 6 to 10 and sectorCount 8 to 31.
            var bands = rng.Next( 6, 11 );
            var sectorCount = rng.Next( 8, 32 );
            var map = new int[size * size];

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var dx = x - cx;
                    var dy = y - cy;
                    var r = Math.Sqrt( dx * dx + dy * dy );
                    if (r > maxR)
                    {
                        map[y * size + x] = 0;
                        continue;
                    }

                    // A disc of radius 3% of size, 18 pixels at 600, is one center region.
                    if (r < size * 0.03)
                    {
                        map[y * size + x] = 1;
                        continue;
                    }

                    // The ring index uses the larger of |dx| and |dy|, so rings are squares; the
                    // circular cut at maxR trims their corners.
                    var ringIdx = Math.Min( (int)(Math.Max( Math.Abs( dx ), Math.Abs( dy ) ) / maxR * bands), bands - 1 );
                    var sectorIdx = Math.Min( (int)((Math.Atan2( dy, dx ) + Math.PI) / (2 * Math.PI) * sectorCount), sectorCount - 1 );
                    // Each ring shifts the numbering by sectorCount; when sectorCount is a
                    // multiple of 6, a sector gets the same value in every ring.
                    map[y * size + x] = ((ringIdx * sectorCount + sectorIdx) % 6) + 1;
                }
            }

            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        // 2. StarBurst Mandala — sunburst pattern
        private static GeneratedTemplate GenerateStarBurstMandala( int seed, int size )
        {
            var rng = new System.Random( seed );
            var cx = size / 2;
            var cy = size / 2;
            var maxR = size * 0.46;
            // points is 5 to 12, rings 4 to 8 and roughness 0.2 to 0.5.
            var points = rng.Next( 5, 13 );
            var rings = rng.Next( 4, 9 );
            var roughness = 0.2 + rng.NextDouble() * 0.3;
            var map = new int[size * size];
            var halfPi = 2 * Math.PI / points;

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var dx = x - cx;
                    var dy = y - cy;
                    var r = Math.Sqrt( dx * dx + dy * dy );
                    if (r > maxR)
                    {
                        map[y * size + x] = 0;
                        continue;
                    }

                    if (r < size * 0.04)
                    {
                        map[y * size + x] = 1;
                        continue;
                    }

                    var angle = Math.Atan2( dy, dx ) + Math.PI;
                    var pointIdx = Math.Min( (int)(angle / halfPi), points - 1 );
                    var withinPoint = (angle - pointIdx * halfPi) / halfPi;
                    // cos is 1 at both wedge edges and −1 at the middle, so pointR runs from 1 +
                    // roughness down to 1 − roughness; dividing r by it bends ring borders outward
                    // at wedge edges and inward at the middle.
                    var pointR = 1 + roughness * Math.Cos( withinPoint * Math.PI * 2 );
                    var ringIdx = Math.Min( (int)(r / pointR / maxR * rings), rings - 1 );
                    // Three angular slices per wedge, split at 0.3 and 0.7.
                    var quarterIdx = withinPoint < 0.3 ? 0 : withinPoint < 0.7 ? 1 : 2;
                    map[y * size + x] = ((ringIdx * 3 + quarterIdx) % 6) + 1;
                }
            }

            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        // 3. Flower Mandala — petal flower
        private static GeneratedTemplate GenerateFlowerMandala( int seed, int size )
        {
            var rng = new System.Random( seed );
            var cx = size / 2;
            var cy = size / 2;
            var maxR = size * 0.46;
            // petals is 4 to 9, rings 5 to 8 and roughness 0.3 to 0.7.
            var petals = rng.Next( 4, 10 );
            var rings = rng.Next( 5, 9 );
            var roughness = 0.3 + rng.NextDouble() * 0.4;
            var map = new int[size * size];
            var halfPi = 2 * Math.PI / petals;

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var dx = x - cx;
                    var dy = y - cy;
                    var r = Math.Sqrt( dx * dx + dy * dy );
                    if (r > maxR)
                    {
                        map[y * size + x] = 0;
                        continue;
                    }

                    if (r < size * 0.05)
                    {
                        map[y * size + x] = 1;
                        continue;
                    }

                    var angle = Math.Atan2( dy, dx ) + Math.PI;
                    var petalIdx = Math.Min( (int)(angle / halfPi), petals - 1 );
                    var petalOffset = (angle - petalIdx * halfPi) / halfPi;
                    // sin peaks at a petal's middle, so ring borders swell there and meet the
                    // plain radius at petal edges; e.g. roughness 0.5 at offset 0.5 gives petalR
                    // 1.5.
                    var petalR = 1 + roughness * Math.Sin( petalOffset * Math.PI );
                    var ringIdx = Math.Min( (int)(r / petalR / maxR * rings), rings - 1 );
                    int quadrant;
                    if (petalOffset < 0.25)
                        quadrant = 0;
                    else if (petalOffset < 0.5)
                        quadrant = 1;
                    else if (petalOffset < 0.75)
                        quadrant = 2;
                    else
                        quadrant = 3;

                    // Each of the four slices advances the value by one, each ring by four, before
                    // the modulo maps it into 1..6.
                    map[y * size + x] = ((ringIdx * 4 + quadrant) % 6) + 1;
                }
            }

            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        private static GeneratedTemplate GenerateGeometricPattern( int seed, int size )
        {
            var rng = new System.Random( seed );
            // Next(9) gives 0..8, one per case; the same rng then continues into the chosen fill,
            // so a fill's parameters follow this draw instead of repeating it.
            var pattern = rng.Next( 9 );
            var map = new int[size * size];

            switch (pattern)
            {
                case 0:
                    FillHexGrid( map, size, rng );
                    break;
                case 1:
                    FillIsoCubes( map, size, rng );
                    break;
                case 2:
                    FillTriangleGrid( map, size, rng );
                    break;
                case 3:
                    FillCircleGrid( map, size, rng );
                    break;
                case 4:
                    FillPolygonTiling( map, size, rng );
                    break;
                case 5:
                    FillDiamondBevel( map, size, rng );
                    break;
                case 6:
                    FillSquareGrid( map, size, rng );
                    break;
                case 7:
                    FillStarPattern( map, size, rng );
                    break;
                default:
                    FillBrickPattern( map, size, rng );
                    break;
            }

            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        // 1. Hexagonal Grid
        private static void FillHexGrid( int[] map, int size, System.Random rng )
        {
            // hexR is size over an even count 10 to 18, e.g. 600/(7·2) ≈ 42.9; columns sit
            // 1.5·hexR apart and rows √3·hexR apart, with odd columns shifted half a row.
            var hexR = (double)size / (rng.Next( 5, 10 ) * 2);
            var hexW = hexR * 1.5;
            var hexH = hexR * Math.Sqrt( 3 );

            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    var bestDist = double.MaxValue;
                    var bestQ = 0;
                    var bestR2 = 0;
                    // Rounding gives a nearby column; checking it and its two neighbours, each
                    // with three rows, finds the nearest hex center among nine candidates.
                    var q = (int)Math.Round( x / hexW );
                    for (var dq = -1; dq <= 1; dq++)
                    {
                        var cq = q + dq;
                        var cx = cq * hexW;
                        // (cq % 2 + 2) % 2 gives 0 or 1 even for negative columns, where C# %
                        // alone returns −1.
                        var oy = (cq % 2 + 2) % 2 == 1 ? hexH * 0.5 : 0;
                        var r = (int)Math.Round( (y - oy) / hexH );
                        for (var dr = -1; dr <= 1; dr++)
                        {
                            var cr = r + dr;
                            var cy = cr * hexH + oy;
                            var d2 = (x - cx) * (x - cx) + (y - cy) * (y - cy);
                            if (d2 < bestDist)
                            {
                                bestDist = d2;
                                bestQ = cq;
                                bestR2 = cr;
                            }
                        }
                    }

                    // Recomputes the winning center, since only its column and row were kept.
                    var yOff = (bestQ % 2 + 2) % 2 == 1 ? hexH * 0.5 : 0;
                    var cx2 = bestQ * hexW;
                    var cy2 = bestR2 * hexH + yOff;
                    var dist = Math.Sqrt( bestDist );
                    var angle = ((Math.Atan2( y - cy2, x - cx2 ) + Math.PI) / (2 * Math.PI) * 6);
                    // Six angular sectors around the center; Min keeps the value 6.0 at exactly 2π
                    // in sector 5.
                    var sector = Math.Min( (int)angle, 5 );
                    // Pixels within half a radius of the center form an inner part apart from the
                    // outer ring.
                    var isEdge = dist < hexR * 0.5 ? 0 : 1;
                    // The +1000 keeps the sum non-negative when the nearest column or row index is
                    // negative near the top or left edge; e.g. bestQ = −1, bestR2 = −1, sector 0,
                    // inner gives 989 % 6 = 5, value 6.
                    map[y * size + x] = ((bestQ * 4 + bestR2 * 7 + sector * 2 + isEdge * 5 + 1000) % 6) + 1;
                }
        }

        // 2. Isometric Cubes
        private static void FillIsoCubes( int[] map, int size, System.Random rng )
        {
            // cubeSize is size over 3 to 6.
            var cubeSize = (double)size / rng.Next( 3, 7 );
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    // u and v are skewed coordinates; their integer parts name a lattice cell, and
                    // (fu − fv) mod 3 picks one of three faces, the double modulo keeping it in
                    // 0..2 when fu < fv.
                    var u = (2.0 * x + y) / cubeSize;
                    var v = 2.0 * y / cubeSize;
                    var fu = (int)Math.Floor( u );
                    var fv = (int)Math.Floor( v );
                    var face = ((fu - fv) % 3 + 3) % 3;
                    // Groups 3×3 lattice cells into one block, offset by 5 per block along u and 7
                    // along v.
                    var patternIdx = (int)(Math.Floor( u / 3 ) * 5 + Math.Floor( v / 3 ) * 7);
                    map[y * size + x] = ((patternIdx * 3 + face + 3000) % 6) + 1;
                }
        }

        // 3. Triangle Grid
        private static void FillTriangleGrid( int[] map, int size, System.Random rng )
        {
            // tri is the side length, size over 6 to 12, and h the row height √3/2·tri.
            var tri = (double)size / rng.Next( 6, 13 );
            var h = tri * Math.Sqrt( 3 ) * 0.5;
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    var rr = (int)(y / h);
                    var ry = y / h - rr;
                    // Odd rows shift by half a side, so triangles of neighbouring rows interleave.
                    var offsetX = (rr & 1) * tri * 0.5;
                    var cr = (int)((x + offsetX) / tri);
                    var dx = (x + offsetX) / tri - cr;
                    // The diagonal dx + ry = 1 splits each cell into two triangles.
                    bool upTri = dx + ry < 1.0;
                    // Centroids in cell-local units: (1/3, 1/3) for the half with dx + ry < 1 and
                    // (2/3, 2/3) for the other.
                    double cx = upTri ? 1.0 / 3 : 2.0 / 3;
                    double cy = upTri ? 1.0 / 3 : 2.0 / 3;
                    var ex = dx - cx;
                    var ey = ry - cy;
                    // A squared distance below 0.06, a radius of about 0.245 cell units, marks a
                    // small inner patch.
                    var inner = ex * ex + ey * ey < 0.06 ? 0 : 1;
                    map[y * size + x] = ((cr * 2 + rr * 3 + (upTri ? 0 : 1) + inner * 2 + 1000) % 6) + 1;
                }
        }

        // 4. Circular Grid
        private static void FillCircleGrid( int[] map, int size, System.Random rng )
        {
            // cs is an integer pitch, size over 5 to 9, so integer division below gives the cell;
            // when size is not a multiple of cs the last column and row are partial, e.g. 600/7 =
            // 85 leaves 5 pixels in cell 7.
            var cs = size / rng.Next( 5, 10 );
            // Circles span 88% of the cell width, leaving a margin around each.
            var cr = cs * 0.44;
            var rings = rng.Next( 2, 4 );
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    var gx = x / cs;
                    var gy = y / cs;
                    var cx = gx * cs + cs * 0.5;
                    var cy = gy * cs + cs * 0.5;
                    var d = Math.Sqrt( (x - cx) * (x - cx) + (y - cy) * (y - cy) );
                    // Quadrant 0..3 of the circle; Min keeps angle 2π in quadrant 3.
                    var angle = Math.Min( (int)((Math.Atan2( y - cy, x - cx ) + Math.PI) / (2 * Math.PI) * 4), 3 );
                    // Outside the circle a pixel takes the cell's background value from gx + gy,
                    // so cells side by side in a row or column differ by one.
                    if (d > cr) { map[y * size + x] = ((gx + gy + 1) % 6) + 1; continue; }
                    // rings gives 2 or 3 concentric bands inside each circle.
                    var ring = Math.Min( (int)(d / cr * rings), rings - 1 );
                    map[y * size + x] = ((gx * 2 + gy * 3 + ring * 2 + angle + 1000) % 6) + 1;
                }
        }

        // 5. Polygon Tiling
        private static void FillPolygonTiling( int[] map, int size, System.Random rng )
        {
            // sides is 5 to 8 and cell size over 5 to 8; r is the polygon's circumradius and fr
            // its apothem r·cos(π/sides), the distance from center to each edge's midpoint.
            var sides = rng.Next( 5, 9 );
            var cell = size / rng.Next( 5, 9 );
            var r = cell * 0.48;
            var stepAngle = 2 * Math.PI / sides;
            // Places a vertex at angle phase: half a step for even sides, −π/2 for odd ones, which
            // points up since y grows downward.
            var phase = sides % 2 == 0 ? stepAngle * 0.5 : -Math.PI * 0.5;
            var fr = r * Math.Cos( Math.PI / sides );
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    var ix = x / cell;
                    var iy = y / cell;
                    var cx = ix * cell + cell * 0.5;
                    var cy = iy * cell + cell * 0.5;
                    var dx = x - cx;
                    var dy = y - cy;
                    var dist = Math.Sqrt( dx * dx + dy * dy );
                    var angle = Math.Atan2( dy, dx );
                    // relAngle is the angle inside the current edge's wedge, in [0, stepAngle);
                    // the added stepAngle and second modulo handle negative angles.
                    var relAngle = ((angle - phase) % stepAngle + stepAngle) % stepAngle;
                    // Projects the pixel on the normal of that wedge's edge, which lies at the
                    // wedge's middle; past the apothem the pixel is outside the polygon, e.g. a
                    // pixel along the normal at 1.1·fr.
                    var inEdgeBand = dist * Math.Cos( relAngle - stepAngle * 0.5 ) > fr ? 1 : 0;
                    // Pixels outside the polygon take the cell's background value.
                    if (inEdgeBand == 1) { map[y * size + x] = ((ix + iy * 2 + 1000) % 6) + 1; continue; }
                    var edgeIdx = Math.Min( (int)(((angle - phase) + 2 * Math.PI) % (2 * Math.PI) / stepAngle), sides - 1 );
                    // A core within 45% of the apothem forms a second ring of wedges, shifted by
                    // sides.
                    var band = dist < fr * 0.45 ? 0 : 1;
                    map[y * size + x] = ((ix * 2 + iy * 3 + edgeIdx + band * sides + 1000) % 6) + 1;
                }
        }

        // 6. Diamond Bevel
        private static void FillDiamondBevel( int[] map, int size, System.Random rng )
        {
            // cell is size over 6 to 11.
            var cell = size / rng.Next( 6, 12 );
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    // x + y and x − y + size run along the two diagonals, so grid cells in them
                    // are diamonds; + size keeps the second non-negative for / and %.
                    var ix = x + y;
                    var iy = x - y + size;
                    var cx = ix / cell;
                    var cy = iy / cell;
                    var rx = (double)(ix % cell) / cell;
                    var ry = (double)(iy % cell) / cell;
                    int bevel;
                    // The order makes corners win over edges: both local coordinates below 0.18 is
                    // one corner, both above 0.82 the opposite one, then single near-0 and near-1
                    // edges, and the rest is the face.
                    if (rx < 0.18 && ry < 0.18) bevel = 0;
                    else if (rx > 0.82 && ry > 0.82) bevel = 1;
                    else if (rx < 0.18 || ry < 0.18) bevel = 2;
                    else if (rx > 0.82 || ry > 0.82) bevel = 3;
                    else bevel = 4;
                    map[y * size + x] = ((cx * 2 + cy * 3 + bevel + 1000) % 6) + 1;
                }
        }

        // 7. Square Grid
        private static void FillSquareGrid( int[] map, int size, System.Random rng )
        {
            // cell is size over 6 to 11; squares is 1 or 2, so each cell is either whole or split
            // 2×2.
            var cell = size / rng.Next( 6, 12 );
            var squares = rng.Next( 1, 3 );
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    var cx = x / cell;
                    var cy = y / cell;
                    var rx = (double)(x % cell) / cell;
                    var ry = (double)(y % cell) / cell;
                    var ix = Math.Min( (int)(rx * squares), squares - 1 );
                    var iy = Math.Min( (int)(ry * squares), squares - 1 );
                    // Weights 5, 7, 2 and 3 spread the values; every term is non-negative, so the
                    // result lands in 0..5 before the +1.
                    var seed2 = (cx * 5 + cy * 7 + ix * 2 + iy * 3 + 2000) % 6;
                    map[y * size + x] = seed2 + 1;
                }
        }

        // 8. Star Pattern
        private static void FillStarPattern( int[] map, int size, System.Random rng )
        {
            // points is 4 to 8 and cell size over 4 to 7; innerR, 40% of the cell, bounds the
            // star's disc.
            var points = rng.Next( 4, 9 );
            var cell = size / rng.Next( 4, 8 );
            var innerR = cell * 0.4;
            var halfPi = 2 * Math.PI / points;
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    var cx2 = x / cell;
                    var cy2 = y / cell;
                    var cx = cx2 * cell + cell * 0.5;
                    var cy = cy2 * cell + cell * 0.5;
                    var dx = x - cx;
                    var dy = y - cy;
                    var dist = Math.Sqrt( dx * dx + dy * dy );
                    var angle = Math.Atan2( dy, dx );
                    // (angle + π)/halfPi can reach points when angle == π. pointIdx is only used
                    // for the offset within a point's wedge, so an index one past the end causes
                    // no harm there.
                    var pointIdx = (int)((angle + Math.PI) / halfPi);
                    // frac is 0 at the middle of a point's wedge and 0.5 at its edges, so the
                    // star's radius runs from innerR at a tip down to innerR/2 between two tips.
                    var frac = Math.Abs( (angle + Math.PI - pointIdx * halfPi) / halfPi - 0.5 );
                    if (dist < innerR)
                    {
                        // Inside the disc, pixels within innerR·(1 − frac) belong to the star and
                        // the rest of the disc to its surround; e.g. frac 0.25 puts the star
                        // border at 0.75·innerR.
                        var style = dist < innerR * (1 - frac) ? 0 : 1;
                        map[y * size + x] = ((cx2 * 3 + cy2 * 5 + style + 2000) % 6) + 1;
                    }
                    else
                    {
                        // Outside the disc, the cell background takes its value from the cell
                        // coordinates.
                        map[y * size + x] = ((cx2 + cy2) % 6) + 1;
                    }
                }
        }

        // 9. Brick Pattern
        private static void FillBrickPattern( int[] map, int size, System.Random rng )
        {
            // brickH, size over 8 to 13, serves as the brick length along x, while brickW, half of
            // it, is the row height along y; for size 600 and count 10, bricks are 60 long and 30
            // tall.
            var brickH = size / rng.Next( 8, 14 );
            var brickW = brickH / 2;
            var gap = brickH * 0.08;
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    var row = y / brickW;
                    // Odd rows shift by half a brick.
                    var rowOff = row % 2 == 1 ? brickH / 2 : 0;
                    // rx is measured from the column grid shifted by the row offset, as col is, so
                    // the gap lines of odd rows sit half a brick over. Adding brickH keeps the
                    // value non-negative at the left edge.
                    var rx = (double)((x + brickH - rowOff) % brickH) / brickH;
                    var ry = (double)(y % brickW) / brickW;
                    var col = (x - rowOff) / brickH;
                    // gapX is the gap as a share of brick length, 0.08; rows are half as tall, so
                    // the row test uses twice that share for the same pixel width, 4.8 pixels each
                    // way at brickH 60.
                    var gapX = gap / brickH;
                    var onH = rx < gapX || rx > 1.0 - gapX;
                    var onW = ry < gapX * 2 || ry > 1.0 - gapX * 2;
                    // Gaps become outline pixels (-1) rather than a colorable region.
                    if (onH || onW) { map[y * size + x] = -1; continue; }
                    // ApplyOutlines runs after this fill and also marks brick pixels beside a gap,
                    // since -1 differs from their value.
                    var seed2 = (col * 7 + row * 11 + 2000) % 6;
                    map[y * size + x] = seed2 + 1;
                }
        }

        private static GeneratedTemplate GenerateMosaic( int seed, int size )
        {
            var rng = new System.Random( seed );
            // Next(4) picks one of four styles, each of which reseeds from seed.
            var style = rng.Next( 4 );

            switch (style)
            {
                case 0:
                    return GenerateVoronoiMosaic( seed, size );
                case 1:
                    return GenerateCrackedMosaic( seed, size );
                case 2:
                    return GenerateTiledMosaic( seed, size );
                default:
                    return GenerateRadialMosaic( seed, size );
            }
        }

        private static GeneratedTemplate GenerateVoronoiMosaic( int seed, int size )
        {
            var rng = new System.Random( seed );
            // cellSize, 5 to 9, sets the site count at six times that, 30 to 54 points; each point
            // gets its own id i + 1, so values here go above 6.
            var cellSize = rng.Next( 5, 10 );
            var pointCount = cellSize * 6;

            var pointX = new int[pointCount];
            var pointY = new int[pointCount];
            var pointRegion = new int[pointCount];

            for (var i = 0; i < pointCount; i++)
            {
                pointX[i] = rng.Next( size );
                pointY[i] = rng.Next( size );
                pointRegion[i] = i + 1;
            }

            var map = new int[size * size];

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var closestRegion = 1;
                    var minDist = long.MaxValue;

                    for (var i = 0; i < pointCount; i++)
                    {
                        // Squared distances in long stay exact even where 2·size² exceeds int
                        // range; with strict < the lowest-index point wins ties, including points
                        // drawn at the same spot.
                        long dx = x - pointX[i];
                        long dy = y - pointY[i];
                        var dist = dx * dx + dy * dy;
                        if (dist < minDist)
                        {
                            minDist = dist;
                            closestRegion = pointRegion[i];
                        }
                    }

                    map[y * size + x] = closestRegion;
                }
            }

            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        private static GeneratedTemplate GenerateCrackedMosaic( int seed, int size )
        {
            var rng = new System.Random( seed );
            // fractureDepth, 50 to 99, is both the block size of a jittered grid and the range of
            // the jitter.
            var fractureDepth = rng.Next( 50, 100 );
            var map = new int[size * size];
            // The result is dropped, but the draw advances rng, so removing it changes every
            // centroid for a given seed.
            rng.Next( 3, 6 );

            var centroids = new List<(int cx, int cy)>();

            for (var i = 0; i < size; i += fractureDepth)
            {
                for (var j = 0; j < size; j += fractureDepth)
                {
                    // One centroid per block at a random offset inside it; in the last blocks it
                    // can land past size, where it still acts as a nearest-point site.
                    var cx = j + rng.Next( fractureDepth );
                    var cy = i + rng.Next( fractureDepth );
                    centroids.Add( (cx, cy) );
                }
            }

            var centroidArr = centroids.ToArray();

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var minDist = double.MaxValue;
                    var closestIdx = 0;

                    for (var i = 0; i < centroidArr.Length; i++)
                    {
                        var dx = x - centroidArr[i].cx;
                        var dy = y - centroidArr[i].cy;
                        var dist = dx * dx + dy * dy;
                        if (dist < minDist)
                        {
                            minDist = dist;
                            closestIdx = i;
                        }
                    }

                    // Indices fold into 1..6, so centroids whose indices differ by a multiple of 6
                    // share a value, and where two such cells touch no outline separates them.
                    map[y * size + x] = (closestIdx % 6) + 1;
                }
            }

            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        private static GeneratedTemplate GenerateTiledMosaic( int seed, int size )
        {
            var rng = new System.Random( seed );
            // tileSize is size over 5 to 9; integer division can leave a partial last row and
            // column of tiles.
            var tileSize = size / rng.Next( 5, 10 );
            var map = new int[size * size];
            // Drawn once, so every tile is subdivided alike.
            var steps = rng.Next( 2, 4 );

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var tileX = x / tileSize;
                    var tileY = y / tileSize;

                    var localX = (double)(x % tileSize) / tileSize;
                    var localY = (double)(y % tileSize) / tileSize;

                    // Clamps the sub-cell index into 0..steps−1.
                    var vx = Math.Min( (int)(localX * steps), steps - 1 );
                    var vy = Math.Min( (int)(localY * steps), steps - 1 );

                    // Weights 11, 13, 5 and 7 mix tile and sub-cell position before the modulo
                    // maps the sum into 1..6.
                    var region = ((tileY * 11 + tileX * 13 + vx * 5 + vy * 7 + 3000) % 6) + 1;
                    map[y * size + x] = region;
                }
            }

            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        private static GeneratedTemplate GenerateRadialMosaic( int seed, int size )
        {
            var rng = new System.Random( seed );
            var cx = size / 2;
            var cy = size / 2;
            var maxRadius = size * 0.46;
            // rings is 4 to 7, sectors 8 to 15 and pointsPerCell 2 or 3.
            var rings = rng.Next( 4, 8 );
            var sectors = rng.Next( 8, 16 );
            var pointsPerCell = rng.Next( 2, 4 );
            var map = new int[size * size];

            // Each polar cell, keyed by its ring and sector, gets random points inside its angle
            // and radius range, so sites spread over the whole disc.
            var cells = new Dictionary<string, List<(int x, int y)>>();
            for (var ring = 0; ring < rings; ring++)
            {
                for (var sector = 0; sector < sectors; sector++)
                {
                    var key = $"{ring}_{sector}";
                    cells[key] = new List<(int x, int y)>();
                    var angleStart = 2 * Math.PI * sector / sectors;
                    var angleEnd = 2 * Math.PI * (sector + 1) / sectors;
                    var radiusStart = maxRadius * ring / rings;
                    var radiusEnd = maxRadius * (ring + 1) / rings;
                    for (var p = 0; p < pointsPerCell; p++)
                    {
                        var angle = angleStart + (angleEnd - angleStart) * rng.NextDouble();
                        var radius = radiusStart + (radiusEnd - radiusStart) * rng.NextDouble();
                        var px = (int)(cx + radius * Math.Cos( angle ));
                        var py = (int)(cy + radius * Math.Sin( angle ));
                        px = Math.Max( 0, Math.Min( px, size - 1 ) );
                        py = Math.Max( 0, Math.Min( py, size - 1 ) );
                        cells[key].Add( (px, py) );
                    }
                }
            }

            var regionCounter = 1;
            // Keyed by position, so two points landing on the same pixel collapse into one site
            // holding the later value; regionCounter still advances for both.
            var allPoints = new Dictionary<(int x, int y), int>();
            foreach (var cell in cells.Values)
            {
                foreach (var pt in cell)
                {
                    // Starting the counter at 1 makes the first site's value (1 % 6) + 1 = 2.
                    allPoints[pt] = (regionCounter++ % 6) + 1;
                }
            }

            var pointArray = allPoints.Keys.ToArray();

            // Every pixel takes the value of its nearest site, ties going to the earlier site in
            // pointArray; nothing cuts at maxRadius, so sites also cover the corners.
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var minDist = double.MaxValue;
                    var region = 1;
                    foreach (var pt in pointArray)
                    {
                        var dx = x - pt.x;
                        var dy = y - pt.y;
                        var dist = dx * dx + dy * dy;
                        if (dist < minDist)
                        {
                            minDist = dist;
                            region = allPoints[(pt.x, pt.y)];
                        }
                    }

                    map[y * size + x] = region;
                }
            }

            ApplyOutlines( map, size, size );
            return new GeneratedTemplate { Width = size, Height = size, RegionMap = map };
        }

        /// <summary>
        /// Marks every pixel whose 4-neighbours differ from it, and only then writes -1. Writing in
        /// place would feed fresh -1 values into later comparisons and thicken the lines.
        /// Background pixels (0) are skipped, so only the foreground side of a border is outlined.
        /// Edge pixels compare only with the neighbours that exist.
        /// </summary>
        private static void ApplyOutlines( int[] regionMap, int width, int height )
        {
            var drawOutline = new bool[regionMap.Length];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var idx = y * width + x;
                    var region = regionMap[idx];
                    if (region == 0) continue;

                    // Example: a region-3 pixel with a region-5 neighbour to its right is marked,
                    // and so is that neighbour, giving a two-pixel line; a pixel beside background
                    // 0 is marked but the 0 pixel is not.
                    if ((x > 0 && regionMap[idx - 1] != region) ||
                        (x < width - 1 && regionMap[idx + 1] != region) ||
                        (y > 0 && regionMap[idx - width] != region) ||
                        (y < height - 1 && regionMap[idx + width] != region))
                    {
                        drawOutline[idx] = true;
                    }
                }
            }

            for (var i = 0; i < regionMap.Length; i++)
            {
                if (drawOutline[i]) regionMap[i] = -1;
            }
        }

        /// <summary>
        /// Flood-fills each 4-connected patch of positive pixels with a new id, numbered in
        /// row-major order of each patch's first pixel, leaving -1 and 0 pixels as they are. After
        /// ApplyOutlines no two touching positive pixels differ, so each patch holds one original
        /// value; a map with no positive pixel gets MaxRegionId 0.
        /// </summary>
        private static void ApplyUniqueRegions( GeneratedTemplate template )
        {
            var map = template.RegionMap;
            var width = template.Width;
            var height = template.Height;
            var nextUniqueId = 1;
            var visited = new bool[map.Length];
            var queue = new Queue<int>();

            for (var i = 0; i < map.Length; i++)
            {
                // Skips outline, background and pixels already taken by an earlier fill.
                if (map[i] <= 0 || visited[i])
                    continue;

                var uniqueId = nextUniqueId++;
                queue.Enqueue( i );
                // Marking on enqueue rather than dequeue keeps a pixel from being queued twice.
                visited[i] = true;

                while (queue.Count > 0)
                {
                    var idx = queue.Dequeue();
                    // Overwrites the original value in place; relabelled pixels stay positive but
                    // are already visited, so no later fill picks them up.
                    map[idx] = uniqueId;

                    // Column and row let the neighbour checks stop at the image edges instead of
                    // wrapping from one row's end to the next row.
                    var hx = idx % width;
                    var hy = idx / width;

                    if (hx > 0) TryEnqueueUnique( map, visited, queue, idx - 1 );
                    if (hx < width - 1) TryEnqueueUnique( map, visited, queue, idx + 1 );
                    if (hy > 0) TryEnqueueUnique( map, visited, queue, idx - width );
                    if (hy < height - 1) TryEnqueueUnique( map, visited, queue, idx + width );
                }
            }

            // nextUniqueId is one past the last id given, so this is the region count and ids run
            // 1..MaxRegionId.
            template.MaxRegionId = nextUniqueId - 1;
        }

        /// <summary>
        /// Queues a neighbour only if it is positive and not yet visited; values are not compared,
        /// so the fill spreads through any positive pixel.
        /// </summary>
        private static void TryEnqueueUnique( int[] map, bool[] visited, Queue<int> queue, int idx )
        {
            if (map[idx] > 0 && !visited[idx])
            {
                visited[idx] = true;
                queue.Enqueue( idx );
            }
        }

    }
}
