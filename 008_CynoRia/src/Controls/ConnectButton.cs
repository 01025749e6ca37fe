/*
 * A WPF button that shows a connection state as a coloured glyph, a caption and a named visual
 * state. ConnectionState drives everything: its change callback picks the matching brush and
 * caption from the per-state properties, writes them to the IsConnectedGlyph ellipse and to Text,
 * then moves the template to the visual state named after the enum member. The per-state text,
 * brush and style properties have callbacks that re-run the same update, so edits show at once.
 * OnApplyTemplate captures the template parts and repeats every step, so values set before the
 * template loads still take effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using CynoRia.Enums;

namespace CynoRia.Controls;

/// <summary>
/// Visual state names must match ConnectionState member names exactly, because the state is chosen
/// with ToString() of the enum value.
/// </summary>
[TemplateVisualState(Name = "Connected", GroupName = "ConnectionStates")]
[TemplateVisualState(Name = "Disconnected", GroupName = "ConnectionStates")]
[TemplateVisualState(Name = "NoSubscription", GroupName = "ConnectionStates")]
public sealed class ConnectButton : Button
{
    // Dependency properties
    public static readonly DependencyProperty ConnectionStateProperty = DependencyProperty.Register(
        "ConnectionState", typeof(ConnectionState), typeof(ConnectButton), new PropertyMetadata(ConnectionState.Disconnected, OnStateChanged));

    /// <summary>
    /// All three caption properties share one callback that recomputes Text for the current state,
    /// so changing the caption of an inactive state has no visible effect until the state switches.
    /// </summary>
    public static readonly DependencyProperty ConnectedTextProperty = DependencyProperty.Register(
        "ConnectedText", typeof(string), typeof(ConnectButton), new PropertyMetadata("Connect", OnTextPropertyChanged));

    public static readonly DependencyProperty DisconnectedTextProperty = DependencyProperty.Register(
        "DisconnectedText", typeof(string), typeof(ConnectButton), new PropertyMetadata("Disconnect", OnTextPropertyChanged));

    public static readonly DependencyProperty NoSubscriptionTextProperty = DependencyProperty.Register(
        "NoSubscriptionText", typeof(string), typeof(ConnectButton), new PropertyMetadata("No Subscription", OnTextPropertyChanged));

    /// <summary>
    /// Style pushed onto the contentText part; null by default.
    /// </summary>
    public static readonly DependencyProperty TextBlockStyleProperty = DependencyProperty.Register(
        "TextBlockStyle", typeof(Style), typeof(ConnectButton), new PropertyMetadata(null, OnTextBlockStyleChanged));

    /// <summary>
    /// Output caption for the template; it has no callback and stays empty until OnApplyTemplate or
    /// a state change runs UpdateTextBasedOnState, since the default Disconnected value never
    /// raises OnStateChanged.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        "Text", typeof(string), typeof(ConnectButton), new PropertyMetadata(string.Empty));

    /// <summary>
    /// All three brushes share OnGlyphFillChanged, which repaints the glyph for the current state
    /// only.
    /// </summary>
    public static readonly DependencyProperty ConnectedGlyphFillProperty = DependencyProperty.Register(
        "ConnectedGlyphFill", typeof(Brush), typeof(ConnectButton), new PropertyMetadata(Brushes.Green, OnGlyphFillChanged));

    public static readonly DependencyProperty DisconnectedGlyphFillProperty = DependencyProperty.Register(
        "DisconnectedGlyphFill", typeof(Brush), typeof(ConnectButton), new PropertyMetadata(Brushes.Red, OnGlyphFillChanged));

    public static readonly DependencyProperty NoSubscriptionGlyphFillProperty = DependencyProperty.Register(
        "NoSubscriptionGlyphFill", typeof(Brush), typeof(ConnectButton), new PropertyMetadata(Brushes.Orange, OnGlyphFillChanged));
    
    // Dedicated State group for visual state, allows us to control the connected glyph colour
    const string GroupStates = "ConnectionStates";
    
    // Template parts
    Ellipse? _isConnectedGlyphPart;
    /// <summary>
    /// Both parts stay null until OnApplyTemplate, and remain null if the template lacks a part of
    /// that name or type, so every use is null-guarded.
    /// </summary>
    TextBlock? _contentTextBlock;
    
    static ConnectButton()
    {
        // Points the default style key at this type so the control picks up its own theme style
        // instead of the plain Button style.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ConnectButton),
            new FrameworkPropertyMetadata(typeof(ConnectButton)));
    }

    // Properties accessors
    public ConnectionState ConnectionState
    {
        get => (ConnectionState)GetValue(ConnectionStateProperty);
        set => SetValue(ConnectionStateProperty, value);
    }

    public string ConnectedText
    {
        get => (string)GetValue(ConnectedTextProperty);
        set => SetValue(ConnectedTextProperty, value);
    }
    
    public string DisconnectedText
    {
        get => (string)GetValue(DisconnectedTextProperty);
        set => SetValue(DisconnectedTextProperty, value);
    }
    
    public string NoSubscriptionText
    {
        get => (string)GetValue(NoSubscriptionTextProperty);
        set => SetValue(NoSubscriptionTextProperty, value);
    }
    
    public Style TextBlockStyle
    {
        get => (Style)GetValue(TextBlockStyleProperty);
        set => SetValue(TextBlockStyleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        // Private setter: Text is derived from ConnectionState and the caption properties, not set
        // by callers.
        private set => SetValue(TextProperty, value);
    }
    public Brush ConnectedGlyphFill
    {
        get => (Brush)GetValue(ConnectedGlyphFillProperty);
        set => SetValue(ConnectedGlyphFillProperty, value);
    }

    public Brush DisconnectedGlyphFill
    {
        get => (Brush)GetValue(DisconnectedGlyphFillProperty);
        set => SetValue(DisconnectedGlyphFillProperty, value);
    }

    public Brush NoSubscriptionGlyphFill
    {
        get => (Brush)GetValue(NoSubscriptionGlyphFillProperty);
        set => SetValue(NoSubscriptionGlyphFillProperty, value);
    }

    // Property changed event handlers
    static void OnGlyphFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var connectButton = (ConnectButton)d;
        // Puts the new brush on the glyph and re-applies the current state without transitions.
        connectButton.UpdateGlyphColorBasedOnState();
        VisualStateManager.GoToState(connectButton, connectButton.ConnectionState.ToString(), useTransitions:false);
    }
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Parts must be fetched before the update calls below, which leave the glyph and style
        // untouched while the fields are null.
        _isConnectedGlyphPart = GetTemplateChild("IsConnectedGlyph") as Ellipse;
        _contentTextBlock = GetTemplateChild("contentText") as TextBlock;
        UpdateGlyphColorBasedOnState();
        UpdateTextBasedOnState();

        ApplyTextBlockStyles();

        // No transitions here, so the first display snaps to the current state rather than
        // animating from the template default.
        VisualStateManager.GoToState(this, ConnectionState.ToString(), false);
    }

    static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var connectButton = (ConnectButton)d;
        connectButton.UpdateGlyphColorBasedOnState();
        connectButton.UpdateTextBasedOnState();
        
        // Transitions are on for live changes; the name comes from the new value, e.g.
        // NoSubscription goes to the "NoSubscription" visual state.
        VisualStateManager.GoToState(connectButton, e.NewValue.ToString(), true);
    }
    
    static void OnTextBlockStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs _)
    {
        var connectButton = (ConnectButton)d;
        connectButton.ApplyTextBlockStyles();
    }

    static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs _)
    {
        var connectButton = (ConnectButton)d;
        connectButton.UpdateTextBasedOnState();
    }

    void ApplyTextBlockStyles()
    {
        // Style can change before the template is applied; OnApplyTemplate calls this again once
        // the part exists.
        if (_contentTextBlock is not null)
            _contentTextBlock.Style = TextBlockStyle;
    }

    void UpdateGlyphColorBasedOnState()
    {
        if (_isConnectedGlyphPart is null) return;

        // Set the fill color for the IsConnectedGlyph part based on the ConnectionState
        switch (ConnectionState)
        {
            case ConnectionState.Connected:
                _isConnectedGlyphPart.Fill = ConnectedGlyphFill;
                break;

            case ConnectionState.Disconnected:
                _isConnectedGlyphPart.Fill = DisconnectedGlyphFill;
                break;

            case ConnectionState.NoSubscription:
                _isConnectedGlyphPart.Fill = NoSubscriptionGlyphFill;
                break;
            
            // Offline and Uninitialized leave the previous fill in place.
            default:
                // No action necessary, we don't need a state for offline / waiting / etc
                break;
        }
    }

    void UpdateTextBasedOnState()
    {
        switch (ConnectionState)
        {
            case ConnectionState.Connected:
                Text = ConnectedText;
                break;
            
            case ConnectionState.Disconnected:
                Text = DisconnectedText;
                break;
            
            case ConnectionState.NoSubscription:
                Text = NoSubscriptionText;
                break;
            
            // Text keeps its previous value here too; for example Connected then Offline still
            // shows ConnectedText and the connected brush, while GoToState is asked for "Offline",
            // which the class does not declare as a template state.
            default:
                // No action necessary, we don't need a state for offline / waiting / etc
                break;
        }
    }
}
