/*
 * Names the top-level game states: paused, startup, world map, level, and the transitions between
 * map and level.
 */
using UnityEngine;

public enum GlobalState {
    Paused,
    Startup,
    WorldMap,
    TransitionToLevel,
    TransitionToWorldMap,
    Level
}
