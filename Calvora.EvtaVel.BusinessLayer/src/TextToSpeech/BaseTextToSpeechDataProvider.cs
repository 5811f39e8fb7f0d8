/*
 * Defines the common base for text-to-speech data providers. Subclasses supply the voice list, the
 * format list and a typed data build. The public GetDataForComponentAsync forwards to that typed
 * hook and widens its DataType result to TextToSpeechData, so callers using the interface contract
 * need not know the concrete data type.
 */
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.TextToSpeech;

namespace Calvora.EvtaVel.BusinessLayer.TextToSpeech;

public abstract class BaseTextToSpeechDataProvider<DataType> : BaseDataProvider, ITextToSpeechComponentDataProvider where DataType : TextToSpeechData {

    public abstract Task<List<TextToSpeechVoice>> GetVoicesListAsync(IServiceProvider serviceProvider);
    public abstract List<TextToSpeechFormat> GetAvailableFormats(IServiceProvider serviceProvider);

    public BaseTextToSpeechDataProvider(ICalvoraLogger logger, IScheduler? scheduler = null) : base(logger, scheduler) {
        this.logger = logger;
    }

    public async Task<TextToSpeechData?> GetDataForComponentAsync(TextToSpeechComponent component, DisplayTemplateLink link, IServiceProvider serviceProvider) {
        return await _GetDataForComponentAsync(component, link, serviceProvider).ConfigureAwait(false);
    }

    /// <summary>
    /// Subclasses build the provider-specific data here, and may return null when there is nothing
    /// to return.
    /// </summary>
    protected abstract Task<DataType?> _GetDataForComponentAsync(TextToSpeechComponent component, DisplayTemplateLink link, IServiceProvider serviceProvider);

}
