namespace ParrotBuddyApp.Audio;

/// <summary>
/// How a take is played back: Parrot higher and faster, FunnyMonster lower and slower.
/// </summary>
public enum Effects { Parrot, FunnyMonster }
