/*
 * Names three gesture kinds (tap, long tap and swipe), with Tap as zero.
 */
namespace DoozyUI.Gestures {
    public enum GestureType {
        Tap,
        LongTap,
        Swipe
    }
}
