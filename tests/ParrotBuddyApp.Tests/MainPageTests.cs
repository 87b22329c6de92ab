/*
 * Tests the whole page through a new Host for each test. Each test taps or clicks controls, feeds
 * the microphone a tone followed by silence, and steps the host. Each step moves the microphone,
 * the speaker and the dispatcher timer on by one 20 ms chunk. Results are read from the status
 * label, the speaker's reply lists and a pixel captured during PaintSurface.
 */
using ParrotBuddyApp.Pages;
using ParrotHost;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;
using static ParrotBuddyApp.Tests.VoiceEngineTests;

namespace ParrotBuddyApp.Tests;

// The app as the host starts it: the window from App, MainPage at its root, the stand-in devices.
public class MainPageTests
{
    readonly Host _host = new();

    /// <summary>
    /// Returns each distinct status text in order. For 1 s, (1 + 0.8) * 50 + 75 = 165 steps: 90
    /// cover the input and 75 cover a reply of up to 1.43 s (FunnyMonster).
    /// </summary>
    List<string> Speak(double seconds = 1)
    {
        var status = _host.Find<Label>("StatusLabel");
        var seen = new List<string> { status.Text };
        // 0.8 s of silence is 40 chunks, more than the 35 chunks (15,435 samples) of PauseSamples
        // that end the take.
        _host.Microphone.Say([.. Tone(seconds), .. Silence(0.8)]);
        for (int i = 0; i < (seconds + 0.8) * 50 + seconds * 75; i++)
        {
            _host.Step();
            if (seen[^1] != status.Text) seen.Add(status.Text);
        }
        return seen;
    }

    [Fact]
    public void Tapping_the_parrot_then_talking_gets_a_reply()
    {
        Assert.Equal("Parrot Buddy", _host.Window.Title);
        Assert.IsType<MainPage>(((NavigationPage)_host.Window.Page).RootPage);
        _host.Step();
        Assert.Equal("Tap the parrot to start.", _host.Find<Label>("StatusLabel").Text);

        _host.TapParrot();
        // The step lets the timer change the label to "Listening..." before Speak records its
        // first entry.
        _host.Step();
        var seen = Speak();

        Assert.Equal(["Listening...", "Recording...", "Talking back!", "Listening..."], seen);
        // The 1 s tone is exactly 50 chunks, and Render drops the 15,435 trailing silent samples,
        // leaving 22,050. At Parrot's rate that is (int)(22050 / 1.5) = 14,700 = Rate * 2 / 3.
        Assert.Equal(Rate * 2 / 3, Assert.Single(_host.Speaker.Replies).Count);
    }

    [Fact]
    public void The_effect_button_moves_to_the_funny_monster_with_a_longer_reply()
    {
        var button = _host.Find<Button>("EffectButton");
        _host.TapParrot();
        Speak();
        // The click falls between the two takes, so the second one renders at 0.7: 31,500 samples
        // against 2 * 14,700 = 29,400.
        button.SendClicked();
        Speak();

        Assert.Equal("Effect: FunnyMonster", button.Text);
        Assert.True(_host.Speaker.Replies[1].Count > 2 * _host.Speaker.Replies[0].Count);
        button.SendClicked();
        Assert.Equal("Effect: Parrot", button.Text);
    }

    [Fact]
    public void The_volume_slider_scales_the_reply()
    {
        _host.TapParrot();
        Speak();
        _host.Find<Slider>("VolumeSlider").Value = 0.25;
        Speak();

        // A tolerance of 1 allows for the cast to short, which truncates each scaled sample.
        Assert.Equal(_host.Speaker.Replies[0].Max() / 4, _host.Speaker.Replies[1].Max(), tolerance: 1);
    }

    [Fact]
    public void How_to_play_opens_its_page()
    {
        _host.Find<Button>("HowToPlayButton").SendClicked();
        _host.Step();

        Assert.IsType<HowToPlayPage>(_host.Page.Navigation.NavigationStack[^1]);
    }

    [Fact]
    public void Talking_back_washes_the_screen_where_a_quiet_idle_frame_does_not()
    {
        var background = SKColor.Parse("#2A1840");
        SKColor corner = default;
        // Keeps the pixel at (40, 40) from each repaint, so the last paint of a step wins.
        _host.Find<SKCanvasView>("ParrotCanvas").PaintSurface += (_, e) =>
        {
            using var image = e.Surface.Snapshot();
            using var bitmap = SKBitmap.FromImage(image);
            corner = bitmap.GetPixel(40, 40);
        };
        _host.TapParrot();
        // The step fires OnFrame, whose repaint captures an idle corner before any voice arrives.
        _host.Step();
        Assert.Equal(background, corner);

        _host.Microphone.Say([.. Tone(1), .. Silence(0.8)]);
        while (_host.Speaker.Replies.Count == 0) _host.Step();
        Assert.NotEqual(background, corner);
    }
}
