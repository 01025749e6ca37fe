using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace EasyLineArt.View.Controls
{
    /// <summary>
    /// Displays outlined text that can be themed using font properties and brushes.
    /// </summary>
    public class OutlinedTextBlock : FrameworkElement
    {
        /// <summary>
        /// The DependencyProperty as the backing store for Text.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
                DependencyProperty.Register("Text", typeof(string), typeof(OutlinedTextBlock),
                    new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The DependencyProperty as the backing store for Fill.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
                DependencyProperty.Register("Fill", typeof(Brush), typeof(OutlinedTextBlock),
                    new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The DependencyProperty as the backing store for Stroke.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
                DependencyProperty.Register("Stroke", typeof(Brush), typeof(OutlinedTextBlock),
                    new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The DependencyProperty as the backing store for StrokeThickness.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
                DependencyProperty.Register("StrokeThickness", typeof(double), typeof(OutlinedTextBlock),
                    new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// The DependencyProperty as the backing store for FontFamily.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty =
                TextElement.FontFamilyProperty.AddOwner(typeof(OutlinedTextBlock),
                    new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The DependencyProperty as the backing store for FontStyle.
        /// </summary>
        public static readonly DependencyProperty FontStyleProperty =
                TextElement.FontStyleProperty.AddOwner(typeof(OutlinedTextBlock),
                    new FrameworkPropertyMetadata(SystemFonts.MessageFontStyle, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The DependencyProperty as the backing store for FontWeight.
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty =
                TextElement.FontWeightProperty.AddOwner(typeof(OutlinedTextBlock),
                    new FrameworkPropertyMetadata(SystemFonts.MessageFontWeight, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The DependencyProperty as the backing store for FontSize.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
                TextElement.FontSizeProperty.AddOwner(typeof(OutlinedTextBlock),
                    new FrameworkPropertyMetadata(SystemFonts.MessageFontSize, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            // The cast assumes the property holds a string; with the empty-string default, unset
            // text is never null unless it is explicitly set to null.
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill brush.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)this.GetValue(FillProperty); }
            set { this.SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke brush.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)this.GetValue(StrokeProperty); }
            set { this.SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the stroke.
        /// </summary>
        public double StrokeThickness
        {
            // Values come from the dependency property, so styles, bindings and inheritance can
            // all set the stroke width.
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        public FontFamily FontFamily
        {
            get { return (FontFamily)this.GetValue(FontFamilyProperty); }
            set { this.SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        public FontStyle FontStyle
        {
            get { return (FontStyle)this.GetValue(FontStyleProperty); }
            set { this.SetValue(FontStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font weight.
        /// </summary>
        public FontWeight FontWeight
        {
            get { return (FontWeight)this.GetValue(FontWeightProperty); }
            set { this.SetValue(FontWeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        public double FontSize
        {
            get { return (double)this.GetValue(FontSizeProperty); }
            set { this.SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Draws the text outline and then the text fill on top of it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The base call goes first so anything it draws sits beneath the outline and fill
            // drawn below.
            base.OnRender(drawingContext);

            // Can't do anything without a string
            if (string.IsNullOrEmpty(this.Text))
            {
                // Null or empty text skips building geometry, so nothing is drawn and no
                // FormattedText is created.
                return;
            }

            // Create the typeface from the text properties
            var typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, FontStretches.Normal);

            // Create the formatted text based on the properties set
            var formattedText = new FormattedText(
                this.Text,
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                typeface,
                this.FontSize,
                Brushes.Black,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);

            // Build the geometry object that represents the text.
            var textGeometry = formattedText.BuildGeometry(new Point(0, 0));

            // Draw the outline based on the properties that are set.
            drawingContext.DrawGeometry(null, new Pen(this.Stroke, this.StrokeThickness), textGeometry);

            // Draw the text on top of the outline.
            drawingContext.DrawGeometry(this.Fill, null, textGeometry);
        }
    }
}
