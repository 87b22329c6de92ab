/*
 * Builds a VoiceEngine from the capture and playback devices the platform registers. A dispatcher
 * timer running about 60 times a second then does three things each tick: it advances _fx by the
 * stopwatch time since the last tick, rewrites the status label from the engine's listening flag
 * and state, and asks the canvas to repaint. Painting clears the background, shifts the canvas by
 * _fx's shake offset, draws the parrot, and lets _fx draw on top. The slider and the effect button
 * write Volume and CurrentEffect, which the engine reads under its lock.
 */
using System.Diagnostics;
using ParrotBuddyApp.Audio;
using ParrotBuddyApp.Rendering;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace ParrotBuddyApp.Pages;

public partial class MainPage : ContentPage
{
    readonly VoiceEngine _engine;
    readonly VisualFx _fx = new();
    readonly Stopwatch _clock = Stopwatch.StartNew();
    /// <summary>
    /// Starts at 0, so the first frame's delta is the time since the stopwatch started.
    /// </summary>
    double _lastFrame;

    public MainPage()
    {
        InitializeComponent();
        var services = IPlatformApplication.Current.Services;
        _engine = new VoiceEngine(services.GetRequiredService<IPcmCapture>(), services.GetRequiredService<IPcmPlayback>());
        EffectButton.Text = $"Effect: {_engine.CurrentEffect}";
        // One call right away fills the status label before the timer's first tick.
        OnFrame();
        // OnFrame returns true so the timer keeps repeating; returning false would stop it.
        Dispatcher.StartTimer(TimeSpan.FromSeconds(1.0 / 60), OnFrame);
    }

    bool OnFrame()
    {
        double now = _clock.Elapsed.TotalSeconds;
        _fx.Update(_engine, (float)(now - _lastFrame));
        _lastFrame = now;
        // IsListening is checked first because before any tap the state is already Idle, which
        // would otherwise read "Listening...".
        StatusLabel.Text = !_engine.IsListening ? "Tap the parrot to start."
            : _engine.State switch
            {
                VoiceState.Record => "Recording...",
                VoiceState.Play => "Talking back!",
                _ => "Listening...",
            };
        ParrotCanvas.InvalidateSurface();
        return true;
    }

    /// <summary>
    /// Start stops both devices before starting them, so a repeated tap restarts them.
    /// </summary>
    void OnParrotTapped(object sender, TappedEventArgs e) => _engine.Start();

    /// <summary>
    /// Pull multiplies each sample by this value, so 0.25 plays the reply at a quarter of the
    /// amplitude.
    /// </summary>
    void OnVolumeChanged(object sender, ValueChangedEventArgs e) => _engine.Volume = e.NewValue;

    void OnEffectClicked(object sender, EventArgs e)
    {
        var effects = Enum.GetValues<Effects>();
        // Wraps around the enum: from FunnyMonster, (1 + 1) % 2 = 0 gives Parrot. Render reads the
        // effect when a take ends, so the change applies to the next reply.
        _engine.CurrentEffect = effects[((int)_engine.CurrentEffect + 1) % effects.Length];
        EffectButton.Text = $"Effect: {_engine.CurrentEffect}";
    }

    async void OnHowToPlayClicked(object sender, EventArgs e) => await Navigation.PushAsync(new HowToPlayPage());

    void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
    {
        var canvas = e.Surface.Canvas;
        double time = _clock.Elapsed.TotalSeconds;
        canvas.Clear(SKColor.Parse("#2A1840"));
        var shake = _fx.ShakeOffset(_engine, time);
        // The translation is applied after the clear, so it moves the parrot and _fx's drawing but
        // not the background.
        canvas.Translate(shake.X, shake.Y);
        var dest = new SKRect(0, 0, e.Info.Width, e.Info.Height);
        // The radius is 16% of the shorter side, so on a 900x560 canvas r = 89.6.
        DrawParrot(canvas, dest.MidX, dest.MidY, Math.Min(dest.Width, dest.Height) * 0.16f);
        _fx.Draw(canvas, dest, _engine, time);
    }

    /// <summary>
    /// Shapes are drawn in order with one paint whose colour changes between them, so later shapes
    /// cover earlier ones: the eye over the head, the pupil over the eye.
    /// </summary>
    static void DrawParrot(SKCanvas canvas, float cx, float cy, float r)
    {
        using var paint = new SKPaint { IsAntialias = true, Color = SKColor.Parse("#2EC4B6") };
        canvas.DrawOval(cx, cy + r * 0.5f, r * 0.8f, r * 1.1f, paint);
        canvas.DrawCircle(cx, cy - r * 0.8f, r * 0.7f, paint);
        paint.Color = SKColor.Parse("#FF6B6B");
        canvas.DrawOval(cx - r * 0.3f, cy + r * 0.6f, r * 0.4f, r * 0.75f, paint);
        paint.Color = SKColor.Parse("#FFF4D6");
        canvas.DrawCircle(cx + r * 0.2f, cy - r * 0.95f, r * 0.2f, paint);
        paint.Color = SKColor.Parse("#2A1840");
        canvas.DrawCircle(cx + r * 0.25f, cy - r * 0.95f, r * 0.09f, paint);
        paint.Color = SKColor.Parse("#FFD166");
        using var beak = new SKPath();
        beak.MoveTo(cx + r * 0.55f, cy - r * 0.85f);
        beak.LineTo(cx + r * 1.15f, cy - r * 0.6f);
        beak.LineTo(cx + r * 0.5f, cy - r * 0.4f);
        beak.Close();
        canvas.DrawPath(beak, paint);
    }
}
