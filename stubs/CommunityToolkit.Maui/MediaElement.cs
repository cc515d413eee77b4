// Stand-in for CommunityToolkit.Maui's MediaElement (not served): holds the media source and the
// playback settings; nothing is played (no platform player here).
namespace CommunityToolkit.Maui.Views;

public partial class MediaElement : View
{
    /// <summary>
    /// Source is a plain string here, while the toolkit's Source takes a MediaSource, which a
    /// string converts to.
    /// </summary>
    public static readonly BindableProperty SourceProperty = BindableProperty.Create(
        nameof(Source), typeof(string), typeof(MediaElement));

    public static readonly BindableProperty ShouldAutoPlayProperty = BindableProperty.Create(
        nameof(ShouldAutoPlay), typeof(bool), typeof(MediaElement), false);

    public static readonly BindableProperty ShouldLoopPlaybackProperty = BindableProperty.Create(
        nameof(ShouldLoopPlayback), typeof(bool), typeof(MediaElement), false);

    public static readonly BindableProperty ShouldShowPlaybackControlsProperty = BindableProperty.Create(
        nameof(ShouldShowPlaybackControls), typeof(bool), typeof(MediaElement), true);

    public string? Source
    {
        get => (string?)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public bool ShouldAutoPlay
    {
        get => (bool)GetValue(ShouldAutoPlayProperty);
        set => SetValue(ShouldAutoPlayProperty, value);
    }

    public bool ShouldLoopPlayback
    {
        get => (bool)GetValue(ShouldLoopPlaybackProperty);
        set => SetValue(ShouldLoopPlaybackProperty, value);
    }

    public bool ShouldShowPlaybackControls
    {
        get => (bool)GetValue(ShouldShowPlaybackControlsProperty);
        set => SetValue(ShouldShowPlaybackControlsProperty, value);
    }
}
