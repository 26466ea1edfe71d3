// Stands in for Unity's networking (UNET), which can't run here: this process is the host, the server
// and the local client at once; a remote client is a connection whose objects live here too.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    public class CommandAttribute : Attribute { }

    public class ClientRpcAttribute : Attribute { }

    public struct NetworkInstanceId
    {
        public uint Value;
        public override string ToString() => Value.ToString();
    }

    public class NetworkConnection { }

    public class NetworkStartPosition : MonoBehaviour { }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer, isLocalPlayer;
        public NetworkInstanceId netId;
        Dictionary<string, object> synced = new Dictionary<string, object>();

        public virtual void OnStartServer() { }
        public virtual void OnStartLocalPlayer() { }

        // A synchronised field whose value changed since the last frame goes to its hook.
        internal void CheckHooks()
        {
            foreach (FieldInfo f in Engine.Fields(GetType()))
            {
                string hook = f.GetCustomAttribute<SyncVarAttribute>()?.hook;
                if (hook == null)
                    continue;
                object value = f.GetValue(this);
                // Here a hook runs later, in the frame loop, after the field already holds the new
                // value; on a UNET host it runs from the SyncVar's setter, before the field is
                // assigned.
                if (synced.TryGetValue(f.Name, out object was) && !Equals(was, value))
                    Engine.Send(this, hook, value);
                synced[f.Name] = value;
            }
        }
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator => GetComponent<Animator>();
    }

    public static class NetworkServer
    {
        internal static List<NetworkConnection> connections = new List<NetworkConnection>();
        static uint lastId;

        internal static void Reset()
        {
            connections.Clear();
            lastId = 0;
        }

        public static void Spawn(GameObject obj) => Spawn(obj, false);

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            Spawn(player, conn == connections[0]);
            return true;
        }

        static void Spawn(GameObject obj, bool local)
        {
            var id = new NetworkInstanceId { Value = ++lastId };
            NetworkBehaviour[] all = obj.GetComponentsInChildren<NetworkBehaviour>();
            foreach (NetworkBehaviour b in all)
            {
                b.netId = id;
                b.isServer = true;
                b.isLocalPlayer = local;
            }
            foreach (NetworkBehaviour b in all)
                b.OnStartServer();
            if (local)
                foreach (NetworkBehaviour b in all)
                    b.OnStartLocalPlayer();
        }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public bool readyToBegin;

        public virtual void OnClientEnterLobby() { }
        public virtual void OnClientReady(bool readyState) { }
        public void SendReadyToBeginMessage() => Ready(true);
        public void SendNotReadyToBeginMessage() => Ready(false);

        void Ready(bool state)
        {
            readyToBegin = state;
            OnClientReady(state);
            NetworkLobbyManager.singleton.CheckReadyToBegin();
        }
    }

    public class NetworkLobbyManager : MonoBehaviour
    {
        internal static NetworkLobbyManager singleton;
        public string lobbyScene, playScene;
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;

        public void StartHost()
        {
            singleton = this;
            SceneManager.LoadScene(lobbyScene);
            OnLobbyClientEnter();
            AddClient();
        }

        // Not Unity's: a client connects (the first is the host's own).
        public void AddClient()
        {
            var conn = new NetworkConnection();
            NetworkServer.connections.Add(conn);
            OnServerAddPlayer(conn, 0);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (SceneManager.GetActiveScene().name != lobbyScene)
                return;
            GameObject entry = Instantiate(lobbyPlayerPrefab.gameObject, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, entry, playerControllerId);
            entry.GetComponent<NetworkLobbyPlayer>().OnClientEnterLobby();
        }

        // When every lobby player is ready the game scene loads and each connection gets its player.
        internal void CheckReadyToBegin()
        {
            if (!Array.TrueForAll(FindObjectsOfType<NetworkLobbyPlayer>(), p => p.readyToBegin))
                return;
            // UNET's lobby changes scene through ServerChangeScene and then swaps each lobby
            // player for a copy of gamePlayerPrefab; here the scene loads at once and players come
            // only from OnServerAddPlayer, which in this base class adds nothing outside the lobby
            // scene.
            SceneManager.LoadScene(playScene);
            OnLobbyClientExit();
            foreach (NetworkConnection conn in NetworkServer.connections.ToArray())
                OnServerAddPlayer(conn, 0);
        }

        public virtual void OnLobbyClientEnter() { }
        public virtual void OnLobbyClientExit() { }
    }
}

// Named by a using directive only.
namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}
