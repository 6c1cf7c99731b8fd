/*
 * Singleton that, in Awake, loads the build-settings prefab and stores that prefab's active
 * configuration. If no configuration matches, it logs an error naming the expected configuration.
 */
using UnityEngine;

/// <summary>
/// this is the default configuration prefab used to assign configuration data
/// </summary>
[Prefab("")]
public class GameEngineConfiguration : GameEngineSingleton<GameEngineConfiguration> {
    [ReadOnly]
    public GameEngineBuildConfiguration buildConfiguration;

    #region Init
    public virtual void Awake() {
        GameEngineBuildSettings buildSettings = GameEngineBuildSettings.getPrefab();

        buildConfiguration = buildSettings.GetActiveConfiguration();

        // In this case buildConfiguration stays null, so code that reads it later must handle
        // null.
        if (buildConfiguration == null) {
            Debug.LogError("GameEngineConfiguration: Build error. No configuration active or missing. Built with: '" + buildSettings.activeConfigurationName + "'");
        } else {
            Debug.Log("GameEngineConfiguration: Active build configuration: " + buildConfiguration.configurationName);
        }
    }
    #endregion
}
