/*
 * Shows each lobby player as an entry in the lobby's player list and sets up its ready button. On
 * entering the lobby, the entry is moved under the object tagged PlayerList. The local player's
 * entry then gets a blue name and a button that toggles readiness. Other entries get only a name
 * and a button with no listeners.
 */
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class LobbyPlayerCustom : NetworkLobbyPlayer
{

    public GameObject playerList;


    public override void OnClientEnterLobby()
    {
        base.OnClientEnterLobby();


        //생성된 로비플레이어를 LoadingScene의 UICanvas 밑의 플레이어리스트에 포함시켜준다.


        playerList = GameObject.FindGameObjectWithTag("PlayerList");  //playerList라는 오브젝트를 태그를 기준으로 찾아준다.

        // Passing false keeps the entry's local position and scale, so it sits inside the list
        // instead of keeping its world position.
        gameObject.transform.SetParent(playerList.transform, false);  // this 오브젝트(LobbyPlayer)의 부모를 playerList로 설정한다.


        // Called here by hand so remote entries are named too; for them the isLocalPlayer check
        // routes to SetOtherPlayer.
        OnStartLocalPlayer(); // 모든 Lobby 오브젝트가 시작될 때 설정해주기 위해 추가

    }

    public override void OnStartLocalPlayer()
    {

        base.OnStartLocalPlayer();

        if(!isLocalPlayer)
        {
            SetOtherPlayer();
            return;
        }

        SetPlayer();
    }

    void SetPlayer()
    {
        // Assumes the name Text is the entry's second child.
        Text playerNameText = gameObject.transform.GetChild(1).GetComponent<Text>();

        playerNameText.text = "Player"+netId.ToString();

        if (isLocalPlayer)
        {
            playerNameText.color = Color.blue;
        }

        //버튼 이벤트 콜백 설정
        SetReadyButton();
    }

    void SetOtherPlayer()
    {
        gameObject.transform.GetChild(1).GetComponent<Text>().text = "Player"+netId.ToString();
        // Removing the listeners means clicks on another player's button do nothing.
        gameObject.GetComponentInChildren<Button>().onClick.RemoveAllListeners();

    }

    void SetReadyButton()
    {
        if (!isLocalPlayer) return;

        Button button = gameObject.GetComponentInChildren<Button>();
        // Clearing first leaves exactly one listener, so repeated calls never stack the ready and
        // not-ready handlers.
        button.onClick.RemoveAllListeners();
        if (!readyToBegin)
        {
            button.onClick.AddListener(()=>SendReadyToBeginMessage());
        }
        else
        {
            button.onClick.AddListener(()=>SendNotReadyToBeginMessage());



        }
    }

    public override void OnClientReady(bool readyState)
    {
        base.OnClientReady(readyState);


        // The button's first child holds the label, which shows 준비중 when not ready and 준비완료 when
        // ready; rebinding afterwards makes the next click send the opposite message.
        gameObject.GetComponentInChildren<Button>().transform.GetChild(0).GetComponent<Text>().text
            = (readyState == false) ? "준비중" : "준비완료";

        SetReadyButton();
    }

    void TestCallbackOnReady()
    {
        SendReadyToBeginMessage();
    }

    void TestCallbackOnNotReady()
    {
        SendNotReadyToBeginMessage();
    }
}
