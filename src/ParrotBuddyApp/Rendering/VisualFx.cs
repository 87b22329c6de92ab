/*
 * Draws effects around the parrot that follow a VoiceEngine's State, Level and CurrentEffect: a
 * colored wash, expanding rings, sparkle particles and a shake offset. Update must run every frame
 * with the elapsed seconds, because it raises and decays the burst and shake values and moves or
 * removes sparks. Draw renders the wash, then the rings, then the sparks over the given rect. The
 * caller applies the offset that ShakeOffset returns. Spark positions are kept as fractions of the
 * rect, so they scale with the drawing area.
 */
using SkiaSharp;
using ParrotBuddyApp.Audio;

namespace ParrotBuddyApp.Rendering;

/// <summary>
/// Extra whimsical overlays drawn when the parrot speaks or listens:
/// a screen flash on playback start, a soft breathing glow ring, gentle
/// screen shake when the parrot is voicing loudly, and sparkles that
/// follow the voice.
/// </summary>
public sealed class VisualFx
{
    readonly List<Spark> _sparks = new();
    readonly Random _rng = new();
    VoiceState _lastState = VoiceState.Idle;
    float _shake;
    float _burst;

    public void Update(VoiceEngine engine, float dt)
    {
        // The burst fires only on the frame that enters Play, not on every frame while the state
        // stays in Play.
        if (engine.State == VoiceState.Play && _lastState != VoiceState.Play)
        {
            _burst = 1f;
            SpawnBurst();
        }
        _lastState = engine.State;
        // The burst decays at 1.6 per second, so a full burst fades out in 0.625 s.
        _burst = Math.Max(0, _burst - dt * 1.6f);

        // Shake builds only during Play when Level exceeds 4400 (0.55 × 8000). It reaches full in
        // 1/8 s and fades in 1/4 s.
        float level01 = engine.Level / 8000f;
        if (level01 > 0.55f && engine.State == VoiceState.Play)
            _shake = Math.Min(1f, _shake + dt * 8f);
        else
            _shake = Math.Max(0, _shake - dt * 4f);

        // A chance of dt × 18 gives about 18 sparks per second; at 60 fps that is 0.3 per frame.
        if ((engine.State == VoiceState.Record || engine.State == VoiceState.Play) &&
            _rng.NextDouble() < dt * 18)
            SpawnSpark();

        // The loop runs backwards so that RemoveAt skips no element. Spark is a struct, so the
        // changed copy must be written back.
        for (int i = _sparks.Count - 1; i >= 0; i--)
        {
            var s = _sparks[i];
            s.Life -= dt;
            s.X += s.Vx * dt;
            s.Y += s.Vy * dt;
            if (s.Life <= 0) _sparks.RemoveAt(i);
            else _sparks[i] = s;
        }
    }

    public void Draw(SKCanvas canvas, SKRect dest, VoiceEngine engine, double time)
    {
        float cx = dest.MidX, cy = dest.MidY;
        float radius = Math.Min(dest.Width, dest.Height) * 0.42f;
        // For example, a Level of 12000 gives 1.2, and the value is capped at 1.4.
        float level = Math.Clamp(engine.Level / 10000f, 0, 1.4f);

        DrawWash(canvas, dest, engine, time);
        DrawRings(canvas, cx, cy, radius, engine, time, level);
        DrawSparks(canvas, dest);
    }

    public SKPoint ShakeOffset(VoiceEngine engine, double time)
    {
        if (_shake <= 0.01f) return SKPoint.Empty;
        // The amplitude is up to 10 px, or 14 px for effects ordered at or after FunnyMonster.
        // Different sine and cosine rates make the offset wobble on two axes.
        float amp = 10f * _shake * (engine.CurrentEffect >= Effects.FunnyMonster ? 1.4f : 1.0f);
        return new SKPoint(
            amp * MathF.Sin((float)(time * 62)),
            amp * MathF.Cos((float)(time * 71)));
    }

    void DrawWash(SKCanvas canvas, SKRect dest, VoiceEngine engine, double time)
    {
        // The wash also stays on after Play ends, until the burst has decayed.
        if (engine.State != VoiceState.Play && _burst <= 0) return;

        float r, g, b;
        if (engine.CurrentEffect >= Effects.FunnyMonster)
        {
            r = 1f; g = 0.25f; b = 0.85f;
        }
        else
        {
            r = 1f; g = 0.82f; b = 0.2f;
        }

        float pulse = 0.18f + 0.12f * MathF.Sin((float)(time * 6));
        // The pulse runs from 0.06 to 0.30, so alpha ranges from 0.132 to 0.18. It rises to 0.43
        // at the burst peak, below the 0.45 cap.
        float alpha = 0.12f + pulse * 0.2f + _burst * 0.25f;
        alpha = Math.Clamp(alpha, 0, 0.45f);

        using var p = new SKPaint
        {
            Color = new SKColor((byte)(r * 255), (byte)(g * 255), (byte)(b * 255), (byte)(alpha * 255)),
            IsAntialias = true
        };
        canvas.DrawRect(dest, p);
    }

    void DrawRings(SKCanvas canvas, float cx, float cy, float radius,
                   VoiceEngine engine, double time, float level)
    {
        // Rings also appear outside Record and Play while the level is at least 0.08, which is a
        // Level of 800.
        if (engine.State != VoiceState.Record && engine.State != VoiceState.Play && level < 0.08f)
            return;

        int extraRings = engine.CurrentEffect >= Effects.FunnyMonster ? 2 : 0;
        int ringCount = 3 + extraRings;

        using var ring = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Stroke };
        for (int i = 0; i < ringCount; i++)
        {
            // Each ring cycles through a phase from 0 to 1 at its own rate (1.4, 1.75, 2.1 per
            // second and so on), offset so the rings stagger. As the phase advances, the radius
            // grows from 0.72 to 1.27 of the base and alpha fades to 0.
            float phase = (float)((time * (1.4 + i * 0.35) + i * 0.4) % 1.0);
            float rr = radius * (0.72f + phase * 0.55f + level * 0.12f);
            byte alpha = (byte)((1f - phase) * (80 + 90 * Math.Min(level, 1f)));
            // Stroke widths are 6, 5, 4, 3 and 2 px when all five rings are drawn.
            ring.StrokeWidth = 6f - i;
            ring.Color = engine.CurrentEffect >= Effects.FunnyMonster
                ? new SKColor(255, 80, 210, alpha)
                : new SKColor(255, 209, 102, alpha);
            canvas.DrawCircle(cx, cy, rr, ring);
        }
    }

    void DrawSparks(SKCanvas canvas, SKRect dest)
    {
        using var p = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill };
        foreach (var s in _sparks)
        {
            // MaxLife is fixed at 0.95, while Life starts between 0.45 and 0.95, so most sparks
            // start partly transparent; a life of 0.5 starts at alpha 134.
            byte alpha = (byte)(Math.Clamp(s.Life / s.MaxLife, 0, 1) * 255);
            p.Color = new SKColor(s.R, s.G, s.B, alpha);
            canvas.DrawCircle(dest.Left + s.X * dest.Width, dest.Top + s.Y * dest.Height, s.Size, p);
        }
    }

    void SpawnBurst()
    {
        for (int i = 0; i < 28; i++)
            SpawnSparkCore(0.5f, 0.48f, 180);
    }

    void SpawnSpark()
    {
        float x = 0.5f + (float)(_rng.NextDouble() * 0.16 - 0.08);
        SpawnSparkCore(x, 0.42f, 90);
    }

    void SpawnSparkCore(float x, float y, int speed)
    {
        float angle = (float)(_rng.NextDouble() * Math.PI * 2);
        // The speed sets the spread of velocities: 180 gives 0.08 to 0.53 rect-fractions per
        // second, and 90 gives 0.08 to 0.305.
        float s = 0.08f + (float)_rng.NextDouble() * (speed / 400f);
        var colors = new[]
        {
            (255, 107, 107), (255, 209, 102), (0x2E, 0xC4, 0xB6),
            (143, 227, 136), (255, 140, 66)
        };
        var (r, g, b) = colors[_rng.Next(colors.Length)];
        _sparks.Add(new Spark
        {
            X = x, Y = y,
            Vx = MathF.Cos(angle) * s,
            Vy = MathF.Sin(angle) * s - 0.12f,
            Life = 0.45f + (float)_rng.NextDouble() * 0.5f,
            MaxLife = 0.95f,
            Size = 3f + (float)_rng.NextDouble() * 6f,
            R = (byte)r, G = (byte)g, B = (byte)b
        });
    }

    struct Spark
    {
        public float X, Y, Vx, Vy, Life, MaxLife, Size;
        public byte R, G, B;
    }
}
