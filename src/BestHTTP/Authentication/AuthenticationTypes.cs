namespace BestHTTP.Authentication
{
    /// <summary>
    /// All supported authentication types by the plugin. See: http://www.iana.org/assignments/http-authschemes/http-authschemes.xhtml
    /// </summary>
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}
