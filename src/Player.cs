/*
 * Drives a networked player character: the local player's Update calls Move, which reads keyboard
 * and mouse input to walk, turn, attack, toggle a light, open the key overlay and trigger death.
 * Sounds, doors, the light and the kill log are run locally and then sent as a ClientRpc to
 * clients and as a Command to the server. lifecount is a SyncVar; once it drops below 1, every
 * copy of the player calls Death each frame until the death animation is nearly done, then
 * disables itself. Trigger and collision handlers extinguish candles, open doors on F, record kill
 * text while in the Damage state, and log kills of enemies whose lifecount reaches 0.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;


public partial class Player : NetworkBehaviour
{
	private string killText;
	[SyncVar]
	public int lifecount = 3;

	private Animator anim;
	
	/// <summary>
	/// Shared by every Player in this process; Start copies it and then increments it, so the first
	/// player started gets pid 1, the next 2, and so on in local start order.
	/// </summary>
	public static int pnum = 1;
	public int pid;
	
	public AudioClip walkAudio;
	public AudioClip AttackAudio;
	public AudioClip DeathAudio;
	public AudioClip doorOpen;
	public AudioClip doorClose;
	public AudioClip footSound;

	public Image bloodScreen;
	public AudioSource audiosource;
	[SerializeField]
	private float walkSpeed;
    [SerializeField]
	private float mouseSensitivity = 100.0f;
	
	/// <summary>
	/// Set by Update after the first Death call, so Kill runs on only the first dead frame.
	/// </summary>
	private bool isDeath;
    void Start()
	{
		pid = pnum;
		pnum++;
		anim = GetComponent<Animator>();
		bloodScreen.color = Color.clear;
	}
	IEnumerator ShowBloodScreen()
	{
		// Flashes a red overlay at a random alpha of 0.2 to 0.3 for 0.1 seconds.
		bloodScreen.color = new Color(1, 0, 0, Random.Range(0.2f, 0.3f));
		yield return new WaitForSeconds(0.1f);
		bloodScreen.color = Color.clear;
	}

	IEnumerator Attack()
	{
		anim.SetTrigger("AttackTrigger"); // == GetComponent<Animator>.SetTrigger("AttackTrigger")
		PlayAudioClip(AttackAudio, transform.position, 1.0f);
		CmdAttackAudio();

		// Nothing follows this wait; Move blocks repeat attacks by checking the Attack animator
		// state instead.
		yield return new WaitForSeconds(2.5f);
	}

	[Command]
	public void CmdAttackAudio()
	{
		RpcAttackAudio();
	}
	[ClientRpc]
	public void RpcAttackAudio()
	{
		// The local player already played this clip in Attack, so it is skipped here to avoid
		// playing it twice.
		if (!isLocalPlayer)
			PlayAudioClip(AttackAudio, transform.position, 1.0f);
	}

	public void attackAudio()
	{
		PlayAudioClip(AttackAudio, transform.position, 1.0f);

		RpcAttackAudio();
		CmdAttackAudio();
	}
	[Command]
	public void CmdDoorOpenAudio()
	{
		PlayAudioClip(doorOpen, transform.position, 1.0f);
	}
	[ClientRpc]
	public void RpcDoorOpenAudio()
	{
		PlayAudioClip(doorOpen, transform.position, 1.0f);
	}
	[Command]
	public void CmdDoorCloseAudio()
	{
		PlayAudioClip(doorClose, transform.position, 1.0f);
	}
	[ClientRpc]
	public void RpcDoorCloseAudio()
	{
		PlayAudioClip(doorClose, transform.position, 1.0f);
	}
	public void doorCloseAudio()
	{
		PlayAudioClip(doorClose, transform.position, 1.0f);

		RpcDoorCloseAudio();
		CmdDoorCloseAudio();
	}
	public void doorOpenAudio()
	{
		PlayAudioClip(doorOpen, transform.position, 1.0f);

		RpcDoorOpenAudio();
		CmdDoorOpenAudio();
	}
	IEnumerator doorcoroutine(GameObject door)
	{
		// If the door is in its doorOpen state, State is set to 2 with the open clip; otherwise it
		// is set to 1 with the close clip. After 0.1 s, State is reset to 0, so the value acts as
		// a short pulse.
		if (door.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("doorOpen"))
		{
			door.GetComponent<NetworkAnimator>().animator.SetInteger("State", 2);
			doorOpenAudio();
			yield return new WaitForSeconds(0.1f);
			door.GetComponent<NetworkAnimator>().animator.SetInteger("State", 0);
			yield return new WaitForSeconds(2.0f);
		}
		else
		{
			door.GetComponent<NetworkAnimator>().animator.SetInteger("State", 1);
			doorCloseAudio();
			yield return new WaitForSeconds(0.1f);
			door.GetComponent<NetworkAnimator>().animator.SetInteger("State", 0);
			yield return new WaitForSeconds(2.0f);
		}

	}

	private AudioSource PlayAudioClip(AudioClip clip, Vector3 position, float volume)
	{
		// Each call makes a temporary object at the position with a fully 3D source audible up to
		// 7 units, and destroys it after clip.length seconds.
		GameObject audioSourceGameObject = new GameObject("One shot audio");
		audioSourceGameObject.transform.position = position;
		AudioSource audioSourceComponent = audioSourceGameObject.AddComponent<AudioSource>();
		audioSourceComponent.clip = clip;
		audioSourceComponent.volume = volume;
		audioSourceComponent.maxDistance = 7f;
		audioSourceComponent.spatialBlend = 1.0f;
		audioSourceComponent.Play();
		Destroy(audioSourceGameObject, clip.length);
		return audioSourceComponent;
	}

	private void OnCollisionStay(Collision collision)
	{
		// Uses the root so that a hit on any child collider resolves to the whole character.
		GameObject other = collision.transform.root.gameObject;

		// Kill text is only recorded while this player is in the Damage state; Killcoroutine shows
		// it later.
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("Damage"))
        {
			if (other.tag == "Player")
			{
				

				Debug.Log("Player에게 공격당함");
				killText ="Player"+ other.GetComponent<Player>().pid+"가 Player"+this.pid+"를 죽였습니다";
            }

			if (other.tag == "Enemy")
			{
				
				Debug.Log("Computer에게 공격당함");
				killText = "Computer가 Player" + this.pid + "를 죽였습니다";
			}
		}
	}

	[Command]
	public void Cmdfoot()
	{
		PlayAudioClip(footSound, transform.position, 1.0f);
	}
	[ClientRpc]
	public void Rpcfoot()
	{
		PlayAudioClip(footSound, transform.position, 1.0f);
	}
	public void foot()
	{
		PlayAudioClip(footSound, transform.position, 1.0f);
	
		Rpcfoot();
		Cmdfoot();
	}
	void OnTriggerEnter(Collider other)
	{	
		// The Ground-layer test is on this player's foot objects, not on the collider that was
		// entered.
		if(footL.layer==LayerMask.NameToLayer("Ground") || footR.layer == LayerMask.NameToLayer("Ground") )
        {
				foot();

		}
	}

	void OnTriggerStay(Collider other)
	{
		GameObject otherObject = other.transform.root.gameObject;
		if (other.gameObject.tag=="Door")
		{
             
			GameObject door = other.gameObject;
			if (Input.GetKeyDown(KeyCode.F))
			{
                CmdDoor(door);

			}
		}

		if (otherObject.tag == "Enemy")
		{
			
			// After logging the kill, the enemy's lifecount is taken from 0 to -1, so later stay
			// calls do not log it again.
			if (otherObject.GetComponent<MoveAgent>().lifecount == 0)
			{

				killText = "Player" + this.pid + "가 Computer 를 죽였습니다";
				Kill();

				MoveAgent enemyobject = otherObject.GetComponent<MoveAgent>();
				enemyobject.lifecount = enemyobject.lifecount - 1;

			}

		}
		if (other.gameObject.tag == "Candle")
		{
			
			if (anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
			{
				

				// A candle is only put out during the first half of the Attack state
				// (normalizedTime below 0.5): its light goes to 0 and its child Fire is destroyed.
				if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
				{
					other.gameObject.GetComponentInChildren<Light>().intensity = 0.0f;
					Destroy(other.gameObject.transform.Find("Fire").gameObject);
				}

			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		
	}
	public void hpDecrease()
	{
		if (lifecount > 0 )
		{
			lifecount = lifecount - 1;

		}
		
	}

	public void Death()
	{
		// Camera swaps apply only to the local player.
		if (isLocalPlayer)
		{
			personalCamera.SetActive(false);
			DeathCam.SetActive(true);
		}
		gameObject.GetComponent<Rigidbody>().isKinematic = true;
		gameObject.GetComponentInChildren<Reaction>().enabled = false;
        GetComponent<BoxCollider>().enabled = false;
		// Death is called every frame while dead; isDeath limits Kill to the first of these calls.
		if (!isDeath)
			Kill();
		
		// Until the animator reaches Death, the string-started death coroutine is stopped and
		// restarted. Once Death passes 90%, the Animator and this component are disabled, which
		// ends the Update calls.
		if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Death"))
        {
			StopCoroutine("death");
			StartCoroutine("death");
		}
		else
        {
			if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
			{
				gameObject.GetComponent<Animator>().enabled = false;
				gameObject.GetComponent<Player>().enabled = false;
			}
		}
		

	}
	public void OnCollisionEnter(Collision collision)
	{
		
	}

	[Command]
	public void CmdDeathAudio()
	{
		PlayAudioClip(DeathAudio, transform.position, 1.0f);
	}
	[ClientRpc]
	public void RpcDeathAudio()
	{
		PlayAudioClip(DeathAudio, transform.position, 1.0f);
	}
	public void deathAudio()
	{
		PlayAudioClip(DeathAudio, transform.position, 1.0f);

		RpcDeathAudio();
		CmdDeathAudio();
	}
	IEnumerator death()
	{
		// State 3 is held for 0.1 s, then the death sound plays and State returns to 0.
		anim.SetInteger("State", 3);
		yield return new WaitForSeconds(0.1f);
		deathAudio();
		
		anim.SetInteger("State", 0);
		yield return new WaitForSeconds(1.0f);
	}

	[Command]
	public void CmdDeath()
    {
		anim.SetTrigger("Die");

	}
	[ClientRpc]
	public void RpcDeath()
	{
		anim.SetTrigger("Die");

	}
	IEnumerator Killcoroutine()
	{
		// Shows the last recorded killText for 4 seconds.
		KillLog.GetComponentInChildren<Text>().text = killText;
		KillLog.SetActive(true);
		yield return new WaitForSeconds(4.0f);
		KillLog.SetActive(false);
	}
	
	void Move()
	{
		
		anim.SetFloat("WalkSpeed", walkSpeed);

		// x and z use the walkSpeed from the previous frame, because it is updated further down.
		// On the first frame a key is pressed the speed is 0, so there is no movement; after that,
		// at 60 fps with the axis at 1, the player moves 2.5/60 ≈ 0.042 units per frame.
		float x = Input.GetAxis("Horizontal") * Time.deltaTime * walkSpeed;	// Input.GetAxis( "Horizontal" )  : ← → 컨트롤을 위한 것, Time.DeltaTime : 리프레시 타임당 속도 변경
		float z = Input.GetAxis("Vertical") * Time.deltaTime * walkSpeed;		// Input.GetAxis( "Vertical" )		: ↑ ↓ 컨트롤을 위한 것
		float rotX = Input.GetAxis("Mouse X") * Time.deltaTime * mouseSensitivity;

		transform.localRotation *= Quaternion.Euler(0f, rotX, 0f);

		if (Input.GetAxis("Vertical") != 0 || Input.GetAxis("Horizontal") != 0)
		{
			walkSpeed = 2.5f;
		}
		else
		{
			walkSpeed = 0;
		}

		transform.Translate(x, 0, 0);
		transform.Translate(0, 0, z);

		// Holding Shift sets 4.5 even with no axis input, and that value reaches the animator on
		// the next frame.
		if (Input.GetKey(KeyCode.LeftShift))
		{
			walkSpeed = 4.5f;
		}
		if (Input.GetKeyUp(KeyCode.LeftShift))
		{
			walkSpeed = 2.5f;
		}
		// Running widens the player's audio range from 7 to 10 units.
		if (walkSpeed == 4.5f)
		{
			audiosource.maxDistance = 10.0f;
		}
		else
		{
			audiosource.maxDistance = 7.0f;
		}
		if (Input.GetMouseButtonDown(0))
		{
			if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"))     
			{

				StartCoroutine("Attack");
			}
		}
		if (Input.GetMouseButtonDown(1))
		{
			Light();
		}
		if (Input.GetKeyDown(KeyCode.P))
		{
			// Each press changes sensitivity by 15, with no clamp in either direction.
			mouseSensitivity = mouseSensitivity + 15.0f;
		}
		if (Input.GetKeyDown(KeyCode.O))
		{
			mouseSensitivity = mouseSensitivity - 15.0f;
		}
		if (Input.GetKeyDown(KeyCode.J))
		{
			Death();
		}
		if (Input.GetKeyDown(KeyCode.F1))
		{
			if (Keyboard.active)
				Keyboard.SetActive(false);
			else
				Keyboard.SetActive(true);
		}

        // Starts a new flash on every frame the Damage state lasts.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Damage"))
		{

			StartCoroutine("ShowBloodScreen");
			
		}
		

	}
	public void Light()
	{
		
		// Toggles between 7 and 0; any intensity other than exactly 7 switches to 7.
		if (gameObject.GetComponentInChildren<Light>().intensity ==7.0f)
        {
			gameObject.GetComponentInChildren<Light>().intensity = 0.0f;
		}
        else
        {
			gameObject.GetComponentInChildren<Light>().intensity = 7.0f;
		}
		// RpcLight and CmdLight run the same toggle on clients and on the server.
		RpcLight();
		CmdLight();
		Debug.Log("Light");

		Debug.Log(gameObject.GetComponentInChildren<Light>().intensity);

	}

	public void Door(GameObject door)
	{
		
		RpcDoor(door);
		CmdDoor(door);
	}
	
	public void Kill()
	{
		StartCoroutine("Killcoroutine");
		RpcKill();
		CmdKill();
	}

	[ClientRpc]
	public void RpcLight()
	{
		if (gameObject.GetComponentInChildren<Light>().intensity ==7.0f)
		{
			gameObject.GetComponentInChildren<Light>().intensity = 0.0f;
		}
		else
		{
			gameObject.GetComponentInChildren<Light>().intensity = 7.0f;
		}
	}
	[ClientRpc]
	public void RpcKill()
	{
		StartCoroutine("Killcoroutine");
		Debug.Log("RpcKill");
	}
	[ClientRpc]
	public void RpcDoor(GameObject door)
	{
		StartCoroutine(doorcoroutine(door));
	}

	[Command]
	public void CmdLight()
    {
		if (gameObject.GetComponentInChildren<Light>().intensity ==7.0f)
		{
			gameObject.GetComponentInChildren<Light>().intensity = 0.0f;
		}
		else
		{
			gameObject.GetComponentInChildren<Light>().intensity = 7.0f;
		}

	}
	[Command]
	public void CmdDoor(GameObject door)
	{
		StartCoroutine(doorcoroutine(door));
	}
	[Command]
	public void CmdKill()
	{
		StartCoroutine("Killcoroutine");
		Debug.Log("CmdKill");
	}

	void Update()
	{
		// Runs on every copy, not only the local one, so remote players also play their death; the
		// local-only return comes after.
		if (lifecount < 1)
		{
			Death();
			isDeath = true;
		}
		if (!isLocalPlayer){
			return;
		}
		// Input and the personal camera are only handled while at least one life remains.
		if (lifecount > 0)
		{
			personalCamera.SetActive(true);

			Move();
		}


	}
}
