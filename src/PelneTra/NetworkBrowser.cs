namespace PelneTra
{
    /// <summary>
    /// Network browser of the settings window; settingForm creates it.
    /// </summary>
    public class NetworkBrowser
    {
    }
}
