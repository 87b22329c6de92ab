// Stand-in for the speaker behind WindowsPcmPlayback: while started, it pulls 441 samples (20 ms)
// a step as WindowsPcmPlayback does and keeps only what the engine gave, one list a reply.
using ParrotBuddyApp.Audio;

namespace ParrotHost;

public sealed class Speaker : IPcmPlayback
{
    Func<short[], int> _pull;
    bool _quiet = true;

    public List<List<short>> Replies { get; } = new();
    public bool IsRunning => _pull != null;
    public void Start(Func<short[], int> pull) => _pull = pull;
    public void Stop() => _pull = null;
    public void Dispose() => Stop();

    public void Step()
    {
        if (_pull == null) return;
        for (int needed = Microphone.ChunkSamples; needed > 0;)
        {
            var chunk = new short[needed];
            int got = _pull(chunk);
            if (got <= 0)
            {
                _quiet = true;
                return;
            }
            if (_quiet) Replies.Add(new List<short>());
            _quiet = false;
            Replies[^1].AddRange(chunk.Take(got));
            needed -= got;
        }
    }
}
