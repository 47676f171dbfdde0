/*
 * Lists the controller input modes: none, key codes or virtual buttons.
 */
namespace DoozyUI {
    public enum ControllerInputMode {
        None,
        KeyCode,
        VirtualButton
    }
}
