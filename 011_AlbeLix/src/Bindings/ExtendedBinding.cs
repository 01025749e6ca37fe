/*
 * Ties two bound values together so that a change on either side is copied to the other. Both
 * properties bind two-way and push to their source on every change by default, and
 * OnPropertyChanged copies Source into Target and Target into Source.
 */
using System.Windows;
using System.Windows.Data;

namespace AlbeLix.Bindings
{
    public sealed class ExtendedBinding : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(object), typeof(ExtendedBinding),
                new FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(object), typeof(ExtendedBinding),
                new FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public object Target
        {
            get => GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property.Name == SourceProperty.Name)
            {
                // The inequality compares references; after the copy both sides hold the same
                // object, so the change raised for the other property finds them equal and the
                // echo stops there.
                if (Source != Target) Target = Source;
            }
            else if (e.Property.Name == TargetProperty.Name)
            {
                if (Source != Target) Source = Target;
            }
        }
    }
}
