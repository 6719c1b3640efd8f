namespace Buildistic.Properties
{
    /// <summary>
    /// User settings.
    /// </summary>
    internal sealed partial class Settings
    {
    }
}
