// Stand-in for DotNetBrowser's handler types (namespace DotNetBrowser.Handlers): a handler answers one
// request of the engine, or just receives it.
using System;

namespace DotNetBrowser.Handlers
{
    public interface IHandler<in TParameters, out TResponse>
    {
        TResponse Handle(TParameters parameters);
    }

    public interface IHandler<in TParameters>
    {
        void Handle(TParameters parameters);
    }

    public class Handler<TParameters, TResponse> : IHandler<TParameters, TResponse>
    {
        private readonly Func<TParameters, TResponse> handle;

        public Handler(Func<TParameters, TResponse> handle)
        {
            this.handle = handle;
        }

        public TResponse Handle(TParameters parameters) => handle(parameters);
    }

    public class Handler<TParameters> : IHandler<TParameters>
    {
        private readonly Action<TParameters> handle;

        public Handler(Action<TParameters> handle)
        {
            this.handle = handle;
        }

        public void Handle(TParameters parameters) => handle(parameters);
    }
}
