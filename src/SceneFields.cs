/*
 * The scene's objects that the partial classes use, each set in the scene as the Inspector does.
 */
using UnityEngine;

public partial class Player
{
    public GameObject footL;
    public GameObject footR;
    public GameObject personalCamera;
    public GameObject DeathCam;
    public GameObject KillLog;
    public GameObject Keyboard;
}

public partial class MoveAgent
{
    public GameObject footL;
    public GameObject footR;
}

public partial class Canvas
{
    public GameObject manual;
    public GameObject Keyboard;
}

public partial class NetworkLobbyCustom
{
    public GameObject canvas;
}

public partial class NetworkLobbyCustom1
{
    public GameObject canvas;
}
