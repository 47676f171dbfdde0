/*
 * Empty ScriptableObject type with no fields and no menu entry.
 */
using UnityEngine;

public class EnemyTemplate : ScriptableObject {

}
