namespace Syvilin.Bat.Drop.Models.Enums;

/// <summary>
/// How often a Bat2 scale sends its statistics by GSM. The periodic choices come first and end at
/// OnceAWeek (GsmViewModel compares with &lt;= OnceAWeek); the others send weekly for a number of
/// days, then daily.
/// </summary>
public enum SendingFrequency
{
    EveryDay,
    EverySecondDay,
    EveryThirdDay,
    OnceAWeek,
    OnceAWeekFor14DaysThenEveryDay,
    OnceAWeekFor21DaysThenEveryDay,
    OnceAWeekFor42DaysThenEveryDay
}
