namespace Sage.Desktop
{
    /// <summary>
    /// Contract of a provider that updates the desktop shell's configuration on upgrade.
    /// </summary>
    public interface IConfigUpdateProvider
    {
        /// <summary>
        /// Updates the configuration.
        /// </summary>
        /// <param name="configXml">The configuration XML to update.</param>
        /// <returns>True if the configuration was changed.</returns>
        bool Update(string configXml);

        /// <summary>
        /// Gets the updated configuration XML.
        /// </summary>
        string UpdatedConfig { get; }
    }
}
