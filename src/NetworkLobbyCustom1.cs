/*
 * Customises the lobby manager so that, outside the lobby scene, each connection also gets a game
 * player placed at a random X. The canvas follows whether the client is in the lobby.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class NetworkLobbyCustom1 : NetworkLobbyManager
{
    void Start()
    {
        
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        base.OnServerAddPlayer(conn, playerControllerId);

        Debug.Log( SceneManager.GetActiveScene().name);

        // While the lobby scene is active only the base lobby behaviour runs, and no game player
        // is created.
        if (SceneManager.GetActiveScene().name != base.lobbyScene)
        {
            // Integer arguments select the int overload, so x ranges over whole numbers from -20
            // to 19.
            float x = Random.Range(-20, 20);
            GameObject newPlayer = Instantiate(gamePlayerPrefab, new Vector2(x, 1), Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, newPlayer, playerControllerId);
        }
    }

    public override void OnLobbyClientExit()
    {
        //Called on the client when existing from the lobby.
        base.OnLobbyClientExit();

        canvas.SetActive(false);
    }

    public override void OnLobbyClientEnter()
    {
        //Called on the client when entering a lobby.
        base.OnLobbyClientEnter();

        canvas.SetActive(true);
    }
}
