/*
 * Attached properties that work out whether a TextBlock's text is cut off and can optionally swap
 * its tooltip to the full text while it is. Enabling IsTrimDetectionEnabled hooks SizeChanged, so
 * each resize reruns DetectTextTrimmed. DetectTextTrimmed measures the text through NeedsTrim and
 * writes the read-only IsTrimmed. Setting AutoToolTipWhenTrimmed to true first stores the current
 * ToolTip in the private OriginalToolTip, turns detection on, and runs a first check now or after
 * the next layout pass. Every later check puts either the full text or the stored tooltip into
 * ToolTip.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace AlbeLix.Helpers
{
    public static class TextBlockHelper
    {
        /// <summary>
        /// Gets plain text from the TextBlock.
        /// </summary>
        /// <param name="textBlock">target TextBlock</param>
        /// <returns>plain text</returns>
        public static string GetPlainText(this TextBlock textBlock)
        {
            // Content built from inlines is read through a TextRange spanning the whole content;
            // otherwise the Text property is used.
            if (textBlock.Inlines.Count > 0)
            {
                var tr = new TextRange(textBlock.ContentStart, textBlock.ContentEnd);
                return tr.Text;
            }
            else
            {
                return textBlock.Text;
            }
        }

        #region IsTrimmed

        /// <summary>
        /// Identifies the IsTrimDetectionEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTrimDetectionEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsTrimDetectionEnabled",
                typeof(bool),
                typeof(TextBlockHelper),
                new PropertyMetadata(
                    false,
                    OnIsTrimDetectionEnabledChanged));

        [AttachedPropertyBrowsableForType(typeof(TextBlock))]
        public static bool GetIsTrimDetectionEnabled(DependencyObject obj) => (bool)obj.GetValue(IsTrimDetectionEnabledProperty);

        public static void SetIsTrimDetectionEnabled(DependencyObject obj, bool value) => obj.SetValue(IsTrimDetectionEnabledProperty, value);

        /// <summary>
        /// Change callbacks run only when the value actually changes, so the SizeChanged handler is
        /// never added twice to one TextBlock. Targets that are not TextBlocks are ignored.
        /// </summary>
        private static void OnIsTrimDetectionEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBlock textBlock)
                return;

            if (e.NewValue.Equals(true))
            {
                textBlock.SizeChanged += TextBlock_SizeChanged;
            }
            else
            {
                textBlock.SizeChanged -= TextBlock_SizeChanged;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether to set the original tool tip
        /// back to the ToolTip property when it was not trimmed.
        /// </summary>
        public static readonly DependencyProperty AutoToolTipWhenTrimmedProperty =
            DependencyProperty.RegisterAttached(
                "AutoToolTipWhenTrimmed",
                typeof(bool),
                typeof(TextBlockHelper),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.Inherits,
                    new PropertyChangedCallback(OnAutoToolTipWhenTrimmedChanged)));

        [AttachedPropertyBrowsableForType(typeof(TextBlock))]
        public static bool GetAutoToolTipWhenTrimmed(DependencyObject obj) => (bool)obj.GetValue(AutoToolTipWhenTrimmedProperty);

        public static void SetAutoToolTipWhenTrimmed(DependencyObject obj, bool value) => obj.SetValue(AutoToolTipWhenTrimmedProperty, value);

        /// <summary>
        /// The property inherits, so setting it on a container reaches every TextBlock below it,
        /// and each of those runs this callback.
        /// </summary>
        private static void OnAutoToolTipWhenTrimmedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBlock textBlock)
                return;

            // Turning it off leaves detection enabled; the next check then puts the stored
            // original tooltip back.
            if (e.NewValue.Equals(true))
            {
                // Save original ToolTip.
                textBlock.SetValue(_originalToolTipPropertyKey, textBlock.ToolTip);

                // Set IsTrimDetectionEnabled to true if it is false.
                textBlock.SetValue(IsTrimDetectionEnabledProperty, true);
            }

            // NeedsTrim answers false before arrange is valid, so the first check waits for the
            // next LayoutUpdated. The handler removes itself, so it runs only once.
            if (textBlock.IsArrangeValid)
                DetectTextTrimmed(textBlock);
            else
            {
                // Declared before it is assigned so that the lambda can unsubscribe itself.
                EventHandler handler = null;
                handler = (sender, ea) =>
                {
                    textBlock.LayoutUpdated -= handler;
                    DetectTextTrimmed(textBlock);
                };
                textBlock.LayoutUpdated += handler; // Detection is done when the layout was updated.
            }
        }

        /// <summary>
        /// Read-only keys mean only this class can write OriginalToolTip and IsTrimmed; other code
        /// reads IsTrimmed through IsTrimmedProperty.
        /// </summary>
        private static readonly DependencyPropertyKey _originalToolTipPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "OriginalToolTip",
                typeof(object),
                typeof(TextBlockHelper),
                new FrameworkPropertyMetadata(
                    null));

        private static object GetOriginalToolTip(DependencyObject obj) => obj.GetValue(_originalToolTipPropertyKey.DependencyProperty);

        private static readonly DependencyPropertyKey _isTrimmedPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "IsTrimmed",
                typeof(bool),
                typeof(TextBlockHelper),
                new PropertyMetadata(
                    false));

        public static readonly DependencyProperty IsTrimmedProperty = _isTrimmedPropertyKey.DependencyProperty;

        [AttachedPropertyBrowsableForType(typeof(TextBlock))]
        public static bool GetIsTrimmed(DependencyObject obj) => (bool)obj.GetValue(IsTrimmedProperty);

        /// <summary>
        /// Determines whether the TextBlock's text needs trim.
        /// </summary>
        /// <param name="textBlock">target TextBlock</param>
        /// <param name="text">target text (If it is null, it is obtained from the TextBlock.)</param>
        /// <param name="maxWidth">maximum width (If it is null, it is obtained from the TextBlock.)</param>
        /// <param name="maxHeight">maximum height (If it is null, it is obtained from the TextBlock.)</param>
        /// <returns>true if the text needs trim</returns>
        public static bool NeedsTrim(TextBlock textBlock, string? text = null, double? maxWidth = null, double? maxHeight = null)
        {
            if (!textBlock.IsArrangeValid)
                return false;

            // Null arguments fall back to the TextBlock's own text and actual size. Empty text is
            // never treated as trimmed.
            text ??= textBlock.GetPlainText();
            if (text == string.Empty)
                return false;

            maxWidth ??= textBlock.ActualWidth;
            maxHeight ??= textBlock.ActualHeight;

            var typeface = new Typeface(
                textBlock.FontFamily,
                textBlock.FontStyle,
                textBlock.FontWeight,
                textBlock.FontStretch);

            var dpi = VisualTreeHelper.GetDpi(textBlock).PixelsPerDip;

            // Measures the text with the element's font, culture, flow direction and DPI. Width
            // example: ActualWidth 100 with padding 4 on each side gives MaxTextWidth 92.5, so a
            // longest unbreakable word 95 wide counts as trimmed. Height example: ActualHeight 40
            // with padding 2 top and bottom leaves 36, so wrapped text 36.4 high fits while 36.5
            // counts as trimmed.
            var formattedText = new FormattedText(
                text,
                System.Threading.Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground,
                dpi);

            // Workaround: The width is sometimes calculated inaccurately here.
            formattedText.MaxTextWidth = maxWidth.Value - textBlock.Padding.Left - textBlock.Padding.Right + 0.5;

            // Treats the text as trimmed if its one line of glyph characters does not fit.
            if (formattedText.MinWidth > formattedText.MaxTextWidth)
                return true;

            // Treats the text as trimmed if its height exceeds the height of the specified box.
            if ((formattedText.Height - (maxHeight.Value - textBlock.Padding.Top - textBlock.Padding.Bottom) >= 0.5))
                return true;

            return false;
        }

        /// <summary>
        /// Writes IsTrimmed and, for TextBlocks that use trimming, the ToolTip. It runs on each
        /// resize and on the first valid layout after AutoToolTipWhenTrimmed changes.
        /// </summary>
        private static void DetectTextTrimmed(TextBlock textBlock)
        {
            // Without TextTrimming no text is cut, so IsTrimmed is false and ToolTip is left as it
            // is.
            if (textBlock.TextTrimming == TextTrimming.None)
            {
                textBlock.SetValue(_isTrimmedPropertyKey, false);
            }
            else
            {
                // Runs the measurement through the element's dispatcher at DataBind priority and
                // waits for its result.
                var isTrimmed = textBlock.Dispatcher.Invoke(() => NeedsTrim(textBlock), DispatcherPriority.DataBind);
                textBlock.SetValue(_isTrimmedPropertyKey, isTrimmed);

                if (isTrimmed && GetAutoToolTipWhenTrimmed(textBlock).Equals(true))
                {
                    textBlock.ToolTip = textBlock.GetPlainText();
                }
                else if (textBlock.ReadLocalValue(_originalToolTipPropertyKey.DependencyProperty) != DependencyProperty.UnsetValue)
                {
                    // Restores the OriginalToolTip stored when AutoToolTipWhenTrimmed was set to
                    // true; with detection alone the TextBlock's own ToolTip is left as it is.
                    textBlock.ToolTip = GetOriginalToolTip(textBlock);
                }
            }
        }

        /// <summary>
        /// Only TextBlocks are ever subscribed, so this cast holds.
        /// </summary>
        private static void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DetectTextTrimmed((TextBlock)sender);
        }

        #endregion
    }
}
