/// <summary>
/// What a skin's unlock condition measures. Each name is also the PlayerPrefs key that holds its
/// progress.
/// </summary>
public enum UnlockConditions
{
    HighScore,
    ReachedLevel,
    TimesPlayed,
    SkinsUnlocked,
    NumberOfKnivesThrown,
    NumberOfTargetsShot,
    NumberOfPerfectShots,
    NumberOfDaysPlayedInARow,
    N_thDayPlayed
}
