/*
 * Serializable theme choice between Forest and Snow, with Forest as zero.
 */
using UnityEngine;

[System.Serializable]
public enum ThemeId {
    Forest,
    Snow,
}
