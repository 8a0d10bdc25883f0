// Stand-in for the engine's KeyCode (the keys the code reads, plus Return and KeypadEnter for text input).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27,
        A = 97, D = 100, E = 101, Q = 113, S = 115, W = 119, X = 120, Y = 121,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281
    }
}
