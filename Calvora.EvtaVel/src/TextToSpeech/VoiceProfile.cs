/*
 * Holds one language's voice, style, rate and pitch, with rate and pitch defaulting to 1.
 */
namespace Calvora.EvtaVel.TextToSpeech
{
    public class VoiceProfile
    {
        public string LanguageCode { get; set; }
        public string Voice { get; set; }
        public string Style { get; set; }
        public decimal Rate { get; set; } = 1;
        public decimal Pitch { get; set; } = 1;
    }
}
