/*
 * UIManager specialised for Menu; it adds no members of its own.
 */
using UnityEngine;

public class HudManager : UIManager<Menu>
{
}
