namespace Calvora.EvtaVel.Components
{
    /// <summary>
    /// Address checks shared by web page clips and web components.
    /// </summary>
    public interface IWebComponentSharedConfigurations
    {
        bool MainAdressValidation { get; }

        int ValidationInterval { get; }

        int ValidationTimeout { get; }

        bool ValidateExtraURLs { get; }

        string ExtraUrls { get; }
    }
}
