/*
 * Names four swipe directions, plus None as the zero default value.
 */
namespace DoozyUI.Gestures {
    public enum SimpleSwipe {
        None,
        Left,
        Right,
        Up,
        Down
    }
}
