namespace ParrotBuddyApp.Audio;

/// <summary>
/// Idle is the parrot listening for a voice; Record keeps the take; Play talks it back.
/// </summary>
public enum VoiceState { Idle, Record, Play }
