namespace GDPR.Ux
{
    /// <summary>
    /// The user's answer to the consent request; Undefined until one is submitted.
    /// </summary>
    public enum GDPRResult
    {
        Undefined,
        OptIn,
        OptOut
    }
}
