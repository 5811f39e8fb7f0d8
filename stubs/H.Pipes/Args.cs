// Stand-in for the event argument types of H.Pipes (namespace H.Pipes.Args).
using System;

namespace H.Pipes.Args
{
    public class ConnectionEventArgs<T> : EventArgs
    {
        public PipeConnection<T> Connection { get; }

        public ConnectionEventArgs(PipeConnection<T> connection)
        {
            Connection = connection;
        }
    }

    public class ConnectionMessageEventArgs<T> : ConnectionEventArgs<T>
    {
        public T Message { get; }

        public ConnectionMessageEventArgs(PipeConnection<T> connection, T message) : base(connection)
        {
            Message = message;
        }
    }

    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; }

        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
