// Stand-in for DotNetBrowser's keyboard input (namespaces DotNetBrowser.Input,
// DotNetBrowser.Input.Keyboard, DotNetBrowser.Input.Keyboard.Events): a raised key event goes to the
// handler set on it; without a page nothing else receives it.
using DotNetBrowser.Handlers;
using DotNetBrowser.Input.Keyboard.Events;

namespace DotNetBrowser.Input
{
    /// <summary>Windows virtual-key codes; letters and digits equal their upper-case character.</summary>
    public enum KeyCode
    {
        Escape = 0x1B,
        F1 = 0x70,
        F12 = 0x7B
    }

    public enum InputEventResponse
    {
        Proceed,
        Suppress
    }

    public interface IKeyModifiers
    {
        bool ShiftDown { get; }
    }

    public class KeyModifiers : IKeyModifiers
    {
        public bool ShiftDown { get; set; }
    }
}

namespace DotNetBrowser.Input.Keyboard
{
    public class InputEvent<TArgs>
    {
        public IHandler<TArgs, InputEventResponse> Handler { get; set; }

        /// <summary>The handler may suppress the event; with no page the answer has no further effect.</summary>
        public InputEventResponse Raise(TArgs args)
        {
            return Handler?.Handle(args) ?? InputEventResponse.Proceed;
        }
    }

    public class BrowserKeyboard
    {
        public InputEvent<IKeyPressedEventArgs> KeyPressed { get; } = new InputEvent<IKeyPressedEventArgs>();
        public InputEvent<KeyTypedEventArgs> KeyTyped { get; } = new InputEvent<KeyTypedEventArgs>();
        public InputEvent<KeyReleasedEventArgs> KeyReleased { get; } = new InputEvent<KeyReleasedEventArgs>();
    }
}

namespace DotNetBrowser.Input.Keyboard.Events
{
    public interface IKeyPressedEventArgs
    {
        string KeyChar { get; }
        KeyCode VirtualKey { get; }
        IKeyModifiers Modifiers { get; }
    }

    public class KeyPressedEventArgs : IKeyPressedEventArgs
    {
        public string KeyChar { get; set; }
        public KeyCode VirtualKey { get; set; }
        public IKeyModifiers Modifiers { get; set; }
    }

    public class KeyTypedEventArgs
    {
        public string KeyChar { get; set; }
        public KeyCode VirtualKey { get; set; }
        public IKeyModifiers Modifiers { get; set; }
    }

    public class KeyReleasedEventArgs
    {
        public KeyCode VirtualKey { get; set; }
        public IKeyModifiers Modifiers { get; set; }
    }
}
