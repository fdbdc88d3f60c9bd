namespace MiniGames
{
    /// <summary>
    /// A mini-game timer that the level result panel reads: the medal kept and the time played.
    /// </summary>
    public interface IMiniGameTimer
    {
        int Medal { get; }
        float FullTime { get; }
    }
}
