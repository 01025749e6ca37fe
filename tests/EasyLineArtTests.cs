/*
 * Checks EasyLineArt's own code: the shipped ONNX models run through ImageConversionHelper's pre
 * and post processing on a drawn picture, the Monday-based week of RestrictedFeatureLimits, the
 * AppSettings round trip, and two view models that talk over a MessageHub. The model test loads
 * one file per LineArtModelStyle value, named after it, from Assets/AIModels beside the test
 * assembly, so a new enum value needs a matching model file. The view model tests create their own
 * hub, so messages reach only the subscribers made in the same test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using AbLanguage;
using Easy.MessageHub;
using EasyLineArt.Helpers;
using EasyLineArt.Model;
using EasyLineArt.Model.Enums;
using EasyLineArt.Model.Messages;
using EasyLineArt.ViewModel.ViewModels;
using Microsoft.ML.OnnxRuntime;
using Xunit;

namespace Tests
{
    public class EasyLineArtTests
    {
        [Fact]
        public void ShippedModels_TurnAPictureIntoDarkLinesOnWhitePaper()
        {
            // A black square on white, at the models' own size (no resampling blur at the frame).
            const int size = 512;
            // White page with a black square over the middle half: it spans 128 to 384 on both
            // axes.
            using var picture = new Bitmap(size, size);
            using (var graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(Color.White);
                graphics.FillRectangle(Brushes.Black, size / 4, size / 4, size / 2, size / 2);
            }

            // xunit shadow-copies the assemblies; Mono looks for the native library beside the copy.
            var shadowFolder = Path.GetDirectoryName(typeof(InferenceSession).Assembly.Location);
            // The filter keeps every library when the assembly's folder differs from the base
            // directory and none when they are the same, so no file is copied onto itself; an
            // existing copy is overwritten.
            foreach (var library in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "libonnxruntime*.so").Where(_ => shadowFolder != AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')))
            {
                File.Copy(library, Path.Combine(shadowFolder, Path.GetFileName(library)), true);
            }

            foreach (LineArtModelStyle style in Enum.GetValues(typeof(LineArtModelStyle)))
            {
                var modelPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "AIModels", $"{style}.onnx");
                using var session = new InferenceSession(modelPath);
                // The third dimension of the first input is taken as the model's input size, to
                // which the preprocessing scales the picture.
                var inputSize = session.InputMetadata.Values.First().Dimensions[2];
                var tensor = ImageConversionHelper.ApplyPreprocessing(picture, inputSize);
                using var results = session.Run(new List<NamedOnnxValue> { NamedOnnxValue.CreateFromTensor(session.InputMetadata.Keys.First(), tensor) });
                // The output is scaled back to 512 by 512 so pixel positions line up with the
                // drawn square.
                using var page = ImageConversionHelper.ApplyPostProcessing(results.First().AsTensor<float>(), size, size);

                // Probes: 64,64 outside the square and 256,256 in its middle must be near white;
                // 128,256 on the left edge and 256,127, one pixel above the top edge at 128, must
                // be dark.
                Assert.True(page.GetPixel(size / 8, size / 8).R > 240, $"{style}: paper outside the square");
                Assert.True(page.GetPixel(size / 2, size / 2).R > 240, $"{style}: paper inside the square");
                Assert.True(page.GetPixel(size / 4, size / 2).R < 60, $"{style}: line on the left edge");
                Assert.True(page.GetPixel(size / 2, size / 4 - 1).R < 60, $"{style}: line on the top edge");
            }
        }

        [Fact]
        public void WeekStart_IsMondayMidnight_AndSundayBelongsToTheWeekBefore()
        {
            // 20 December 2026 is a Sunday and 14 December the Monday before it, so a Sunday
            // afternoon belongs to the week begun six days earlier, a Monday at midnight is its
            // own week start, and the next start is seven days on.
            var sunday = new DateTime(2026, 12, 20, 14, 30, 0);
            var monday = new DateTime(2026, 12, 14, 0, 0, 0);

            Assert.Equal(monday, RestrictedFeatureLimits.GetWeekStart(sunday));
            Assert.Equal(monday, RestrictedFeatureLimits.GetWeekStart(monday));
            Assert.Equal(monday.AddDays(7), RestrictedFeatureLimits.GetNextWeekStart(monday));
        }

        [Fact]
        public void AppSettings_SaveAndLoad_KeepTheIntroductionFlagAndWeeklyCounter()
        {
            using var temp = new TempFolder();
            var path = temp.File("Settings.json");
            // All three fields are saved and loaded back; the reset date has no time part, so
            // equality checks the date alone.
            new AppSettings(path) { HasSeenIntroduction = true, CurrentGenerationCount = 2, LastLimitResetDate = new DateTime(2026, 12, 14) }.Save();

            var loaded = AppSettings.Load(path);

            Assert.True(loaded.HasSeenIntroduction);
            Assert.Equal(2, loaded.CurrentGenerationCount);
            Assert.Equal(new DateTime(2026, 12, 14), loaded.LastLimitResetDate);
        }

        [Fact]
        public void Home_ForwardsADropOnce_AndIgnoresImagesChosenElsewhere()
        {
            var hub = new MessageHub();
            // Home gets a fresh AppSettings, this hub and null as its third dependency.
            var home = new HomeViewModel(new AppSettings(), hub, null);
            var selected = new List<string>();
            var views = new List<MainWindowView>();
            hub.Subscribe<ImageSelectedMessage>(m => selected.Add(m.ImagePath));
            hub.Subscribe<SelectMainWindowView>(m => views.Add(m.View));

            // Of the two dropped files only the image passes, its upper-case extension included;
            // it is published once as ImageSelectedMessage and the view is switched to Image once.
            home.HandleDroppedFiles(new[] { "notes.txt", "photo.PNG" });
            Assert.Equal(new[] { "photo.PNG" }, selected);
            Assert.Equal(MainWindowView.Image, Assert.Single(views));

            // A drop in the Image or Pattern view publishes the message; Home only takes the path.
            hub.Publish(new ImageSelectedMessage("other.jpg"));
            Assert.Equal(new[] { "photo.PNG", "other.jpg" }, selected);
            Assert.Equal("other.jpg", home.DroppedImagePath);
            Assert.Single(views);
        }

        [Fact]
        public void Introduction_ShownAgain_StartsAtTheFirstStep()
        {
            var hub = new MessageHub();
            var introduction = new IntroductionOverlayViewModel(new AppSettings(), hub, new Language("en-US", null));
            // Two Next calls move from step 1 to step 3; the message with true must bring the
            // overlay back to step 1 and its visual state to Step1.
            introduction.NextCommand.Execute(null);
            introduction.NextCommand.Execute(null);
            Assert.Equal(3, introduction.CurrentStep);

            // "Show introduction again" in the settings (or the dev view).
            hub.Publish(new ShowIntroductionMessage(true));

            Assert.Equal(1, introduction.CurrentStep);
            Assert.Equal("Step1", introduction.CurrentVisualState);
        }
    }
}
