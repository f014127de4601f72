/// <summary>
/// How EntityManager brings pooled figures onto the screen.
/// </summary>
public enum SpawningStrategies
{
    EveryFewSeconds,
    SpawnEveryFrame,
    SpawnOnClick
}
