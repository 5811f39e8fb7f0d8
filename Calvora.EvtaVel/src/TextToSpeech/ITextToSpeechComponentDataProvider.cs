/*
 * Declares a text-to-speech data provider that builds on the component data contract for
 * TextToSpeechComponent and TextToSpeechData. It adds two calls, each given an IServiceProvider:
 * one lists voices asynchronously and one lists output formats synchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Components;

namespace Calvora.EvtaVel.TextToSpeech
{
	public interface ITextToSpeechComponentDataProvider : IComponentDataProvider<TextToSpeechComponent, TextToSpeechData>, IDataProvider
	{
		public Task<List<TextToSpeechVoice>> GetVoicesListAsync( IServiceProvider serviceProvider );
		public List<TextToSpeechFormat> GetAvailableFormats( IServiceProvider serviceProvider );
	}
}
