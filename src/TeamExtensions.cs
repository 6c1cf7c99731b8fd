/*
 * Keeps a player's team in the synced custom property "team". GetTeam reads it back and falls back
 * to none when the property is absent. SetTeam writes it as a byte, and only when connected and
 * ready.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public static class TeamExtensions
{
    public static PunTeams.Team GetTeam(this PhotonPlayer player)
    {
        object teamId = null;
        if (player.CustomProperties.TryGetValue("team", out teamId))
        {
            return (PunTeams.Team)teamId;
        }
        return PunTeams.Team.none;
    }

    public static void SetTeam(this PhotonPlayer player, PunTeams.Team team)
    {
        if (!PhotonNetwork.connectedAndReady)
        {
            Debug.LogWarning("JoinTeam was called in state: " + PhotonNetwork.connectionStateDetailed + ". Not connectedAndReady.");
            return;
        }
        
        PunTeams.Team currentTeam = player.GetTeam();
        // An unchanged team sends no property update.
        if (currentTeam != team)
        {
            player.SetCustomProperties(new Hashtable() { { "team", (byte)team } });
        }
    }
}
