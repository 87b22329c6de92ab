/*
 * Tests VoiceEngine alone on the host's microphone and speaker, without the page. Run steps the
 * microphone and then the speaker 50 times per simulated second. Tone makes a 300 Hz sine, and
 * CrossingsPerSecond measures pitch, so the tests can check both the reply's length and its shift.
 */
using ParrotBuddyApp.Audio;
using ParrotHost;

namespace ParrotBuddyApp.Tests;

public class VoiceEngineTests
{
    public const int Rate = 22050;

    /// <summary>
    /// At the default amplitude of 6000 the RMS is about 4,243, well above the 1,000 voice
    /// threshold.
    /// </summary>
    public static short[] Tone(double seconds, double amplitude = 6000) =>
        Enumerable.Range(0, (int)(seconds * Rate)).Select(i => (short)(amplitude * Math.Sin(2 * Math.PI * 300 * i / Rate))).ToArray();

    public static short[] Silence(double seconds) => new short[(int)(seconds * Rate)];

    /// <summary>
    /// A sine crosses zero twice per cycle, so 300 Hz gives about 600. Resampling at a given rate
    /// multiplies this by the rate.
    /// </summary>
    static double CrossingsPerSecond(List<short> s) =>
        Enumerable.Range(1, s.Count - 1).Count(i => s[i - 1] < 0 != s[i] < 0) * (double)Rate / s.Count;

    // The engine on the host's microphone and speaker, one 20 ms chunk each a step.
    static (VoiceEngine, Speaker) Run(IEnumerable<short> input, double seconds, Action<VoiceEngine> setUp = null)
    {
        var microphone = new Microphone();
        var speaker = new Speaker();
        var engine = new VoiceEngine(microphone, speaker);
        setUp?.Invoke(engine);
        engine.Start();
        microphone.Say(input);
        // The speaker steps after the microphone, so a take rendered in a step starts playing in
        // the same step.
        for (int i = 0; i < seconds * 50; i++)
        {
            microphone.Step();
            speaker.Step();
        }
        return (engine, speaker);
    }

    [Theory]
    [InlineData(Effects.Parrot, 1.5)]
    [InlineData(Effects.FunnyMonster, 0.7)]
    public void A_phrase_then_a_pause_is_played_back_once_at_the_effects_rate(Effects effect, double rate)
    {
        var (engine, speaker) = Run([.. Tone(1), .. Silence(3)], 4, e => e.CurrentEffect = effect);

        var reply = Assert.Single(speaker.Replies);
        // (int)(22050 / 1.5) = 14,700 samples for Parrot, and (int)(22050 / 0.7) = 31,500 for
        // FunnyMonster.
        Assert.Equal((int)(Rate / rate), reply.Count);
        Assert.InRange(CrossingsPerSecond(reply), 600 * rate * 0.97, 600 * rate * 1.03);
        // The extra pull that finds the reply used up sets the state back to Idle.
        Assert.Equal(VoiceState.Idle, engine.State);
    }

    [Fact]
    public void A_quiet_room_never_starts_a_take()
    {
        // An amplitude of 1000 gives an RMS of about 707, below VoiceThreshold, so Idle never
        // starts a take.
        var (engine, speaker) = Run(Tone(3, amplitude: 1000), 4);

        Assert.Empty(speaker.Replies);
        Assert.Equal(VoiceState.Idle, engine.State);
    }

    [Fact]
    public void A_voice_that_never_pauses_is_cut_at_20_seconds()
    {
        // The tone never goes quiet, so the take stops at MaxTakeSamples, 441,000 samples (exactly
        // 1,000 chunks), with no silence to drop: 441,000 / 1.5 = 294,000 = 20 * Rate * 2 / 3.
        var (_, speaker) = Run(Tone(25), 35);

        Assert.Equal(20 * Rate * 2 / 3, speaker.Replies[0].Count);
    }

    [Fact]
    public void The_parrot_does_not_record_itself_talking_back()
    {
        // Play starts at 3.7 s and lasts 2 s; the second burst and the pause after it fall inside it.
        var (_, speaker) = Run([.. Tone(3), .. Silence(0.8), .. Tone(0.3), .. Silence(4)], 8);

        // The 3 s take gives (int)(66150 / 1.5) = 44,100 = Rate * 2. The burst reaches the engine
        // during Play, which ignores input, so no second take starts.
        Assert.Equal(Rate * 2, Assert.Single(speaker.Replies).Count);
    }
}
