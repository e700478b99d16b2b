// Stand-in for InputSimulator (WindowsInput), which sends keystrokes to Windows and is served by
// no registry here. The keyboard is a device, so each keystroke is written to the console instead;
// Sleep really waits.
using System;
using System.Collections.Generic;
using System.Threading;
using WindowsInput.Native;

namespace WindowsInput.Native
{
    /// <summary>
    /// Windows' virtual key codes of the keys that AldeLor presses.
    /// </summary>
    public enum VirtualKeyCode
    {
        RETURN = 0x0D,
        ESCAPE = 0x1B,
        VK_M = 0x4D,
        VK_R = 0x52,
        LWIN = 0x5B,
        LSHIFT = 0xA0
    }
}

namespace WindowsInput
{
    /// <summary>
    /// Presses keys as if on the keyboard.
    /// </summary>
    public interface IKeyboardSimulator
    {
        IKeyboardSimulator KeyPress(VirtualKeyCode keyCode);
        IKeyboardSimulator ModifiedKeyStroke(VirtualKeyCode modifierKeyCode, VirtualKeyCode keyCode);
        IKeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, IEnumerable<VirtualKeyCode> keyCodes);
        IKeyboardSimulator Sleep(int millisecondsTimeout);
    }

    /// <summary>
    /// Simulates input devices.
    /// </summary>
    public class InputSimulator
    {
        public IKeyboardSimulator Keyboard { get; } = new KeyboardSimulator();
    }

    /// <summary>
    /// Writes each keystroke to the console.
    /// </summary>
    internal class KeyboardSimulator : IKeyboardSimulator
    {
        public IKeyboardSimulator KeyPress(VirtualKeyCode keyCode)
        {
            Console.WriteLine($"Keyboard: {keyCode}");
            return this;
        }

        public IKeyboardSimulator ModifiedKeyStroke(VirtualKeyCode modifierKeyCode, VirtualKeyCode keyCode)
        {
            return ModifiedKeyStroke(new[] { modifierKeyCode }, new[] { keyCode });
        }

        public IKeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, IEnumerable<VirtualKeyCode> keyCodes)
        {
            Console.WriteLine($"Keyboard: {string.Join("+", modifierKeyCodes)}+{string.Join("+", keyCodes)}");
            return this;
        }

        public IKeyboardSimulator Sleep(int millisecondsTimeout)
        {
            Thread.Sleep(millisecondsTimeout);
            return this;
        }
    }
}
