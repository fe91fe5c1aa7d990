// Stand-in for the InputSimulator package (WindowsInput, not served). Keyboard injection is a device: this
// stand-in raises the key-down event on the element that has keyboard focus in this program, instead of
// sending the key through the operating system.
using System.Windows;
using System.Windows.Input;
using WindowsInput.Native;

namespace WindowsInput.Native
{
    public enum VirtualKeyCode
    {
        ESCAPE = 0x1B,
        DOWN = 0x28,
    }
}

namespace WindowsInput
{
    public class KeyboardSimulator
    {
        public KeyboardSimulator KeyDown(VirtualKeyCode keyCode)
        {
            var target = Keyboard.FocusedElement as UIElement;
            var source = target == null ? null : PresentationSource.FromVisual(target);
            if (source != null)
            {
                Key key = KeyInterop.KeyFromVirtualKey((int)keyCode);
                target.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, source, 0, key) { RoutedEvent = Keyboard.KeyDownEvent });
            }
            return this;
        }
    }

    public class InputSimulator
    {
        public KeyboardSimulator Keyboard { get; } = new KeyboardSimulator();
    }
}
