/*
 * Customises the lobby manager. Once a non-lobby scene is active, each added connection gets a
 * game player at a random X. The lobby canvas is shown when a client enters and hidden when it
 * exits.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class NetworkLobbyCustom : NetworkLobbyManager
{

    void Start()
    {
        
    }
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        base.OnServerAddPlayer(conn, playerControllerId);

        Debug.Log( SceneManager.GetActiveScene().name);
        if (SceneManager.GetActiveScene().name != base.lobbyScene)
        {
            //ランダムX座標
            float x = Random.Range(-20, 20);
            // The int overload of Random.Range gives a whole number from -20 to 19, so a player
            // can start at x = 7 but never at x = 20.
            GameObject newPlayer = Instantiate(gamePlayerPrefab, new Vector2(x, 1), Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, newPlayer, playerControllerId);
        }
    }

    public override void OnLobbyClientExit()
    {
        base.OnLobbyClientExit();

        canvas.SetActive(false);
    }

    public override void OnLobbyClientEnter()
    {
        base.OnLobbyClientEnter();

        canvas.SetActive(true);
    }

}
