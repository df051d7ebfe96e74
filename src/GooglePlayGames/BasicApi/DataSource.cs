namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Where to retrieve some resource from.
    /// </summary>
    public enum DataSource
    {
        // Read from cache if it's fresh (according to the cache policy).
        // Otherwise, read from the network. 
        ReadCacheOrNetwork,

        // Read from the network. Results will still be cached if the request
        // completes successfully.
        ReadNetworkOnly, 
    }
}
