namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Constants representing event visibility.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Numbering starts at 1, so the value 0 of an unset field is neither member.
        /// </summary>
        Hidden = 1,
        Revealed = 2
    }
}
