/*
 * Holds the list of build configurations on a prefab loaded from Resources, and picks the active
 * one by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameEngineBuildSettings : MonoBehaviour {
    [SerializeField]
    [ReadOnly]
    public string activeConfigurationName;

    [SerializeField]
    public List<GameEngineBuildConfiguration> configurations;

    /// <summary>
    /// Not serialized, so its value is not stored in the asset. GetActiveConfiguration neither sets
    /// nor reads it.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public GameEngineBuildConfiguration activeConfiguration;

    public static GameEngineBuildSettings getPrefab() {
        return (Resources.Load("GameEngineBuildSettings") as GameObject).GetComponent<GameEngineBuildSettings>();

    }

    /// <summary>
    /// Linear search by name: if names repeat, the first match wins. Returns null when no name
    /// equals activeConfigurationName.
    /// </summary>
    public GameEngineBuildConfiguration GetActiveConfiguration() {
        foreach (GameEngineBuildConfiguration configuration in configurations) {
            if (configuration.configurationName == activeConfigurationName) {
                return configuration;
            }
        }

        return null;
    }
}
