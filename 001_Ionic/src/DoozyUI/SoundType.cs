/*
 * Names the sound categories: all sounds, UI buttons or UI elements.
 */
namespace DoozyUI {
    public enum SoundType {
        All,
        UIButtons,
        UIElements
    }
}
