/*
 * Health changes only on the server and is synchronised to clients, whose hook updates the slider.
 * At zero, the object is either destroyed or refilled, and the owning client respawns it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Health : NetworkBehaviour {

	public const int maxHealth = 100;

	public bool destroyOnDeath;

    public Slider healthSlider;



    [SyncVar(hook = "OnChangeHealth")]
	public int currentHealth = maxHealth;




	NetworkStartPosition[] spawnPoints;







	public void TakeDamage(int amount)
	{
		if (!isServer)

			return;

		
		currentHealth -= amount;
		if (currentHealth <= 0)
		{
			if (destroyOnDeath)
			{
				Destroy(gameObject);
			} else
			{
                // Health is reset on the server before the RPC, so clients also receive full
                // health.
                currentHealth = maxHealth;

                RpcRespawn();
            }
		}
	}

    void OnChangeHealth(int health)
    {

        healthSlider.value = health;
    }

	[ClientRpc]
	void RpcRespawn()
	{
		if(isLocalPlayer)
		{
			Vector3 spawnPoint = Vector3.zero;

			if (spawnPoints.Length > 0)
			{
				spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)].transform.position;
			}

			transform.position = spawnPoint;
		}
	}


	void Start()
	{
		if(isLocalPlayer)
		{
			// Only the local player's instance fills spawnPoints, and that is the only instance
			// where RpcRespawn reads it.
			spawnPoints = FindObjectsOfType<NetworkStartPosition>();
		}
	}
	void Update()
	{
		
	}
}
