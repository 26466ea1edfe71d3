/*
 * Drives a networked agent that wanders between random waypoints, changes speed at random, opens
 * and closes doors it walks into, attacks players straight ahead and dies when its synced life
 * count runs out. Movement, door and attack logic run only on the server, while each sound plays
 * on the server and is echoed to clients through ClientRpc calls that skip the host. Start must
 * run on the server before Update, because it fills the waypoints, sets up the agent and starts
 * the speed coroutine. Death handling runs on every peer, since it reads the synced lifecount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;


public partial class MoveAgent : NetworkBehaviour
{
    /// <summary>
    /// Filled on the server from the children of WayPointGroup; MoveWayPoint picks from it, so it
    /// must hold at least one entry.
    /// </summary>
    public List<Transform> wayPoints;
    /// <summary>
    /// Origin and direction of the one-unit player ray in Update.
    /// </summary>
    public Transform front;
    public int nextIdx;
    private Animator anim;
    

    public AudioSource audiosource;
    public AudioClip DeathAudio;
    public AudioClip doorOpen;
    public AudioClip doorClose;
    public AudioClip AttackAudio;
    public AudioClip footSound;


    public NavMeshAgent agent;
    private IEnumerator coroutine;

    /// <summary>
    /// Synced from server to clients, so every peer sees it reach zero and runs Death in Update.
    /// </summary>
    [SyncVar]
    public int lifecount = 3;


    public bool isDeath = false;

    [SerializeField]
    float walkSpeed = 2.5f;


    //////////// DoorCheck ////////////
    [SerializeField]
    private int doorCheckNum;
    //////////////////////////////////////
    private int playerLayer;
    /// <summary>
    /// Seconds spent facing a player; it keeps its value when the ray misses, so separate sightings
    /// add up toward the two-second attack threshold.
    /// </summary>
    private bool isFire;
    private float nextFire;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
        // Clients only need the Animator; all navigation state below exists only on the server.
        if (!isServer)
            return;

        agent = GetComponent<NavMeshAgent>();
        // Without braking the agent keeps full speed near a waypoint, and Update switches target
        // once it is within one unit.
        agent.autoBraking = false;


        GameObject group = GameObject.Find("WayPointGroup");
        if (group != null)
        {
            // The list includes the group's own Transform, which comes first, so RemoveAt(0)
            // leaves just the child waypoints.
            group.GetComponentsInChildren<Transform>(wayPoints);
            wayPoints.RemoveAt(0);
        }


        if (isServer)
        {
            MoveWayPoint();
            coroutine = RandomMove(Random.Range(2.0f, 3.5f));
            StartCoroutine(coroutine);
        }
        playerLayer = LayerMask.NameToLayer("PLAYER");
    }

    [Command]
    public void Cmdfoot()
    {
        PlayAudioClip(footSound, transform.position, 1f);

    }

    [ClientRpc]
    public void Rpcfoot()
    {
        // The host already played the clip in foot, so it skips the echo to avoid hearing it
        // twice.
        if (!isServer)
            PlayAudioClip(footSound, transform.position, 1f);

    }

    public void foot()
    {

        PlayAudioClip(footSound, transform.position, 1f);
        Rpcfoot();
    }


    void OnTriggerEnter(Collider other)
    {
        if (!isServer)
            return;

        if (other.tag == "DoorCube")
        {
            MoveWayPoint();

        }

        // Each Door entry is counted, so OnTriggerExit can toggle a door after three or more
        // entries; a door already in its doorClose state is handled at once.
        if (other.tag == "Door")
        {
            doorCheckNum++;
            GameObject door = other.gameObject;
            if (door.gameObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("doorClose"))
            {
                StartCoroutine(Doorcoroutine(door));

            }
        }

        if (footL.layer == LayerMask.NameToLayer("Ground") || footR.layer == LayerMask.NameToLayer("Ground"))
        {
            foot();
        }

    }
    void OnTriggerStay(Collider other)
    {

    }
    void OnTriggerExit(Collider other)
    {
        if (!isServer)
            return;

        // The counter is reset after the toggle, so the next toggle on exit needs three more Door
        // entries.
        if (doorCheckNum >= 3 && other.tag == "Door")
        {
            GameObject door = other.gameObject;

            StartCoroutine(Doorcoroutine(door));
            doorCheckNum = 0;
        }
    }

    [Command]
    public void CmdDoorOpenAudio()
    {
        PlayAudioClip(doorOpen, transform.position, 1f);
    }
    [ClientRpc]
    public void RpcDoorOpenAudio()
    {
        if (!isServer)
            PlayAudioClip(doorOpen, transform.position, 1f);
    }


    [Command]
    public void CmdDoorCloseAudio()
    {
        PlayAudioClip(doorClose, transform.position, 1f);
    }
    [ClientRpc]
    public void RpcDoorCloseAudio()
    {
        if (!isServer)
            PlayAudioClip(doorClose, transform.position, 1f);
    }



    public void doorCloseAudio()
    {
        PlayAudioClip(doorClose, transform.position, 1f);
        RpcDoorCloseAudio();
    }

    public void doorOpenAudio()
    {
        PlayAudioClip(doorOpen, transform.position, 1f);
        RpcDoorOpenAudio();
    }

    /// <summary>
    /// A door in its doorOpen state gets State 2 with the open clip, any other state gets State 1
    /// with the close clip; after two seconds State returns to 0.
    /// </summary>
    IEnumerator Doorcoroutine(GameObject door)
    {
        if (door.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("doorOpen"))
        {
            door.GetComponent<Animator>().SetInteger("State", 2);
            doorOpenAudio();
            yield return new WaitForSeconds(2.0f);
            door.GetComponent<Animator>().SetInteger("State", 0);
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            door.GetComponent<Animator>().SetInteger("State", 1);

            doorCloseAudio();
            yield return new WaitForSeconds(2.0f);
            door.GetComponent<Animator>().SetInteger("State", 0);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void MoveWayPoint()
    {

        // Any index may come up, including the current one, so the agent can be sent to the
        // waypoint it just reached.
        nextIdx = Random.Range(0, wayPoints.Count);
        agent.destination = wayPoints[nextIdx].position;
        agent.isStopped = false;
    }


    IEnumerator RandomMove(float waitTime)
    {
        while (true)
        {
            // The cast floors a value in 0.1 to 3.9, giving 0 to 3; for example 2.7 becomes 2 and
            // sets speed 2.5. A 0 matches no case, so the loop draws again at once without
            // waiting.
            switch ((int)Random.Range(0.1f, 3.9f))
            {
                case 1:
                    walkSpeed = 0f;
                    yield return new WaitForSeconds(waitTime);

                    break;

                case 2:
                    walkSpeed = 2.5f;
                    yield return new WaitForSeconds(waitTime);

                    break;
                case 3:
                    walkSpeed = 4.5f;
                    yield return new WaitForSeconds(waitTime);

                    break;
            }

        }

    }


    [Command]
    public void CmdDeathAudio()
    {
        PlayAudioClip(DeathAudio, transform.position, 1f);
    }
    [ClientRpc]
    public void RpcDeathAudio()
    {
        PlayAudioClip(DeathAudio, transform.position, 1f);
    }


    public void deathAudio()
    {
        PlayAudioClip(DeathAudio, transform.position, 1f);
    }

    IEnumerator death()
    {

        // Update calls Death every frame, so this coroutine restarts each frame until the animator
        // reaches its Death state.
        anim.SetInteger("State", 3);
        yield return new WaitForSeconds(0.1f);
        deathAudio();

        anim.SetInteger("State", 0);
        yield return new WaitForSeconds(1.0f);

    }


    [Command]
    public void CmdAttackAudio()
    {
        PlayAudioClip(AttackAudio, transform.position, 1f);
    }




    [ClientRpc]
    public void RpcAttackAudio()
    {
        if (!isServer)
            PlayAudioClip(AttackAudio, transform.position, 1f);
    }



    public void attackAudio()
    {
        PlayAudioClip(AttackAudio, transform.position, 1f);
        RpcAttackAudio();
    }

    IEnumerator Attack()
    {
        anim.SetInteger("State", 1);
        attackAudio();
        yield return new WaitForSeconds(0.1f);
        anim.SetInteger("State", 0);
        yield return new WaitForSeconds(2.7f);

    }



    public void hpDecrease()
    {
        // Clamped so the count never goes below zero.
        if (lifecount > 0)
            lifecount--;

    }

    public void Death()
    {
        gameObject.GetComponent<NavMeshAgent>().enabled = false;
        gameObject.GetComponent<Reaction>().enabled = false;
        gameObject.GetComponent<BoxCollider>().isTrigger = true;

        // Once the Death state is more than 90 percent played, this component and the Animator are
        // disabled, which stops Update and so stops further Death calls.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Death"))
        {
            StopCoroutine("death");
            StartCoroutine("death");
        }
        else
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
            {
                gameObject.GetComponent<MoveAgent>().enabled = false;
                gameObject.GetComponent<Animator>().enabled = false;

            }
        }
    }

    /// <summary>
    /// Each call makes a temporary fully 3D source audible to seven units and destroys it after the
    /// clip's length, so overlapping sounds do not cut each other off.
    /// </summary>
    private AudioSource PlayAudioClip(AudioClip clip, Vector3 position, float volume)
    {
        GameObject audioSourceGameObject = new GameObject("One shot audio");
        audioSourceGameObject.transform.position = position;
        AudioSource audioSourceComponent = audioSourceGameObject.AddComponent<AudioSource>();
        audioSourceComponent.clip = clip;
        audioSourceComponent.volume = volume;
        audioSourceComponent.maxDistance = 7f;
        audioSourceComponent.spatialBlend = 1f;
        audioSourceComponent.Play();
        Destroy(audioSourceGameObject, clip.length);
        return audioSourceComponent;
    }



    // Update is called once per frame
    void Update()
    {

        if (lifecount < 1)
        {
            isDeath = true;
            if (isDeath)
                Death();
        }



        // The death check above runs on every peer, but steering and attacking are server only.
        if (!isServer)
            return;

        if (isDeath == false)
        {

            GetComponent<NavMeshAgent>().speed = walkSpeed;
            anim.SetFloat("WalkSpeed", walkSpeed);

            if (walkSpeed == 0)
            {
                agent.isStopped = true;

            }
            else
            {
                agent.isStopped = false;

            }



            // Picks a new random waypoint whenever the agent is within one unit of its
            // destination.
            if (agent.remainingDistance <= 1.0f)
                MoveWayPoint();

            Debug.DrawRay(front.position, front.forward * 1, Color.green);

            if (walkSpeed == 4.5f)
            {
                audiosource.maxDistance = 10f;
            }
            else
            {
                audiosource.maxDistance = 7f;
            }


            RaycastHit hit;
            // Only colliders on the PLAYER layer within one unit in front are hit.
            if (Physics.Raycast(front.position, front.forward, out hit, 1f, 1 << playerLayer))
            {
                isFire = true;
            }
            else
            {
                isFire = false;
            }

            if (isFire == true)
            {
                nextFire += Time.deltaTime;
                if (nextFire >= 2.0f)
                {
                    // The integer Random.Range excludes its upper bound and yields 1, so the
                    // attack starts whenever the timer has reached two seconds.
                    if (Random.Range(1, 2) != 2)
                    {
                        StartCoroutine("Attack");
                        nextFire = 0.0f;
                    }
                }

            }


        }
    }
}
