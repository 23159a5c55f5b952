namespace BestHTTP
{
    /// <summary>
    /// All supported method by the plugin.
    /// </summary>
    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }
}
