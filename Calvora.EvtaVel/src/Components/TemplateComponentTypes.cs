namespace Calvora.EvtaVel.Components
{
    /// <summary>
    /// The kind of a template component. Components check a stored name against these with
    /// Enum.TryParse.
    /// </summary>
    public enum TemplateComponentTypes
    {
        Unknown,
        DyanmicContent,
        WebPage,
        WebComponent,
        ExternalData,
        Directory,
        RealEstate,
        MotionDetection,
        TextToSpeech,
        Transport
    }
}
