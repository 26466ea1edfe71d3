/*
 * When the server starts, places numberOfEnemies enemies at random spots on the Y = 0 plane. Each
 * one is spawned over the network so all clients see it.
 */
using UnityEngine;
using UnityEngine.Networking;

public class EnemySpawner : NetworkBehaviour {

	public GameObject enemyPrefab;
	public int numberOfEnemies;

	public override void OnStartServer()
	{
		for(int i = 0; i < numberOfEnemies; i++)
		{
				// X falls in -20..8 and Z in -60..8.
				Vector3 spawnPosition = new Vector3(
					Random.Range(-20.0f, 8.0f),
					0.0f,
					Random.Range(-60.0f, 8.0f));
	
				// The int overload gives a yaw of 0 to 179 whole degrees.
				Quaternion spawnRotation = Quaternion.Euler(
					0.0f,
					Random.Range(0, 180),
					0.0f);
	
				var enemy = Instantiate(enemyPrefab, spawnPosition, spawnRotation);
                NetworkServer.Spawn(enemy);
		}
	}



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
