/*
 * Each test gets a fresh game from Game.Start and drives it only through Game.Run, one input line
 * at a time, then checks the scene objects and the captured console text. xUnit builds a new
 * JobTests instance per test, so the constructor's redirect and restart run before every test. The
 * engine's object lists, Console.Out and Physics.contacts are static, so the assembly attribute
 * turns off parallel runs to keep tests from mixing state. Helpers set up the common situations:
 * StartGame puts a single host into the game scene, and Pin holds the player at a chosen spot in
 * front of an enemy.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's game and plays it by input lines, as shared/JOBS.md numbers the jobs.
public class JobTests
{
    /// <summary>
    /// Collects all console text since this test began, so Play and Count see a running total
    /// rather than only the latest lines.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        // Console.SetOut replaces the process-wide writer, which is one reason tests must not run
        // in parallel.
        Console.SetOut(output);
        Game.Start();
    }

    /// <summary>
    /// Returns the whole log so far; Play() with no lines is just a way to read it.
    /// </summary>
    string Play(params string[] lines)
    {
        foreach (string line in lines)
            Game.Run(line);
        return output.ToString();
    }

    /// <summary>
    /// Splitting on the text gives one more piece than there are non-overlapping matches, e.g. "♪ A
    /// ♪ A" split on "♪ A" gives 3 pieces, so the count is 2.
    /// </summary>
    int Count(string text) => Play().Split(text).Length - 1;
    /// <summary>
    /// GameObject.Find only sees active objects, so a hidden or removed name makes this throw a
    /// NullReferenceException.
    /// </summary>
    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static T[] All<T>() => UnityEngine.Object.FindObjectsOfType<T>();
    static string State(Component c) => c.GetComponent<Animator>().state;
    /// <summary>
    /// Invariant formatting keeps "0.5" from becoming "0,5" in other locales, so the text parses as
    /// move coordinates.
    /// </summary>
    static string At(Vector3 p) => FormattableString.Invariant($"{p.x} {p.y} {p.z}");

    // The host alone gets ready; its player is moved away from the enemies.
    Player StartGame()
    {
        Play("click ReadyButton", "move Player 50 1 50", "");
        return Get<Player>("Player");
    }

    // Holds the first enemy at (0, 0, 20) and the player `ahead` units in front of it.
    MoveAgent Pin(float ahead, int frames, string keys = "")
    {
        MoveAgent enemy = Get<MoveAgent>("Enemy");
        // Both are placed again on every frame, and the enemy's forward is read each time, so the
        // player stays in front even if the enemy turns; with ahead 1 and the enemy facing +z the
        // player goes to (0, 1, 21).
        for (int i = 0; i < frames; i++)
            Play("move Enemy 0 0 20", "move Player " + At(new Vector3(0, 1, 20) + enemy.transform.forward * ahead), keys);
        return enemy;
    }

    [Fact]
    public void LobbyList()
    {
        Play("join");
        LobbyPlayerCustom[] entries = All<LobbyPlayerCustom>();
        Assert.True(GameObject.Find("LobbyCanvas").activeSelf);
        Assert.All(entries, e => Assert.Equal("PlayerList", e.transform.parent.gameObject.name));
        // The name label is the second child of each entry and carries the entry's netId.
        Assert.Equal(new[] { "Player" + entries[0].netId, "Player" + entries[1].netId }, entries.Select(e => e.transform.GetChild(1).GetComponent<Text>().text));
        // Only the first entry is colored blue.
        Assert.Equal(Color.blue, entries[0].transform.GetChild(1).GetComponent<Text>().color);
        Assert.NotEqual(Color.blue, entries[1].transform.GetChild(1).GetComponent<Text>().color);
        // Every entry's button is clicked, yet only the first entry becomes ready, so the other
        // entry's button has no effect on it.
        foreach (LobbyPlayerCustom e in entries)
            e.GetComponentInChildren<Button>().onClick.Invoke();
        Assert.True(entries[0].readyToBegin);
        Assert.False(entries[1].readyToBegin);
    }

    [Fact]
    public void GettingReady()
    {
        Play("join", "click ReadyButton");
        Assert.Equal("준비완료", Get<Text>("Label").text);
        // One ready player out of two is not enough to leave the lobby.
        Assert.Equal("Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Play("click ReadyButton");
        Assert.Equal("준비중", Get<Text>("Label").text);
        Assert.False(All<LobbyPlayerCustom>()[0].readyToBegin);
    }

    [Fact]
    public void StartingTheGame()
    {
        Play("click ReadyButton");
        // A lone host who is ready starts the game scene at once.
        Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("LobbyCanvas"));
        Player player = Assert.Single(All<Player>());
        Assert.True(player.isLocalPlayer);
        Assert.InRange(player.transform.position.x, -20, 19);
        // Spawn x must be a whole number.
        Assert.Equal(Math.Round(player.transform.position.x), player.transform.position.x);
        Assert.Equal(1, player.transform.position.y);
        Play("join");
        // A player who joins after the start is not the local one.
        Assert.False(All<Player>()[1].isLocalPlayer);
    }

    [Fact]
    public void EnemySpawner()
    {
        Play("click ReadyButton");
        MoveAgent[] enemies = All<MoveAgent>();
        Assert.Equal(2, enemies.Length);
        foreach (MoveAgent e in enemies)
        {
            Vector3 p = e.transform.position, angles = e.transform.rotation.eulerAngles;
            Assert.NotEqual(0u, e.netId.Value);
            Assert.InRange(p.x, -20, 8);
            Assert.Equal(0, p.y);
            Assert.InRange(p.z, -60, 8);
            Assert.InRange(angles.y, 0, 179);
            // Each enemy's yaw must be a whole number of degrees.
            Assert.Equal(Math.Round(angles.y), angles.y, 2);
        }
    }

    [Fact]
    public void Walking()
    {
        Player player = StartGame();
        Play("W", "W", "W", "W", "W", "W", "W", "W", "W", "W", "W");
        // Eleven W frames move the player from z 50 to 52.5.
        Assert.Equal(52.5f, player.transform.position.z, 3);
        Play("LeftShift W", "LeftShift W");
        // Two sprinting frames add 0.7 together.
        Assert.Equal(53.2f, player.transform.position.z, 3);
        Assert.Equal(10, player.audiosource.maxDistance);
        Play("", "MouseX=2");
        // A frame without input lowers the footstep range from 10 to 7, and MouseX=2 turns the
        // player 20 degrees.
        Assert.Equal(7, player.audiosource.maxDistance);
        Assert.Equal(20, player.transform.rotation.eulerAngles.y, 2);
        Play("P", "MouseX=1", "O", "", "O", "MouseX=1");
        Assert.Equal(40, player.transform.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void LookingUpAndDown()
    {
        Player player = StartGame();
        Play("MouseY=10");
        // MouseY=10 tilts the camera 15 degrees, since sin(π/12) is sin 15°.
        Assert.Equal(Math.Sin(Math.PI / 12), player.personalCamera.transform.forward.y, 3);
    }

    [Fact]
    public void AttackStartsOncePerSwing()
    {
        Player player = StartGame();
        Play("Mouse0");
        Assert.Equal("Attack", State(player));
        Assert.Equal(1, Count("♪ AttackAudio"));
        // The second press comes during the swing and starts no new sound; the count is still the
        // running total.
        Play("", "Mouse0", "wait 1.5");
        Assert.Equal("Idle", State(player));
        Assert.Equal(1, Count("♪ AttackAudio"));
    }

    [Fact]
    public void Flashlight()
    {
        Player player = StartGame();
        Play("Mouse1");
        Assert.Equal(7, player.GetComponentInChildren<Light>().intensity);
        // The empty line between presses lets the second Mouse1 count as a new press, which turns
        // the light off.
        Play("", "Mouse1");
        Assert.Equal(0, player.GetComponentInChildren<Light>().intensity);
    }

    [Fact]
    public void Doors()
    {
        StartGame();
        Animator door = Get<Animator>("Door");
        // At the starting spot (50, 1, 50) F does nothing to the door.
        Play("F", "");
        Assert.Equal("doorClose", door.state);
        Play("move Player 30 1 0", "F", "");
        Assert.Equal("doorOpen", door.state);
        // The door's "State" parameter reads 0 once it is open.
        Assert.Equal(0, door.parameters["State"]);
        Assert.Contains("♪ door", Play());
        Play("F", "");
        Assert.Equal("doorClose", door.state);
    }

    [Fact]
    public void HelpPanels()
    {
        Player player = StartGame();
        Canvas canvas = Get<Canvas>("Canvas");
        Play("F1");
        // F1 shows both the player's and the canvas's keyboard help.
        Assert.True(player.Keyboard.activeSelf && canvas.Keyboard.activeSelf);
        Play("", "F1");
        Assert.False(player.Keyboard.activeSelf || canvas.Keyboard.activeSelf);
        Play("click ManualButton");
        Assert.True(canvas.manual.activeSelf);
        Play("click ManualButton");
        Assert.False(canvas.manual.activeSelf);
    }

    [Fact]
    public void TakingHits()
    {
        Player player = StartGame();
        Color red = Color.clear;
        // The last frame with a visible blood screen is kept, since it may already have faded by
        // the end.
        for (int i = 0; i < 25; i++)
        {
            Pin(1, 1, "Mouse0");
            if (player.bloodScreen.color.a > 0)
                red = player.bloodScreen.color;
        }
        // Being hit while attacking costs each side one life.
        Assert.Equal(2, Get<MoveAgent>("Enemy").lifecount);
        Assert.Equal(2, player.lifecount);
        Assert.Equal("Damage", State(player));
        Assert.InRange(red.a, 0.2f, 0.3f);
        Assert.Equal(1, red.r);
        Play("wait 1.5");
        Assert.Equal(Color.clear, player.bloodScreen.color);
    }

    [Fact]
    public void PlayerDeath()
    {
        Player player = StartGame();
        player.lifecount = 2;
        // Two lives run out within 46 pinned frames.
        Pin(1, 46);
        Play("wait 1.5");
        Assert.Equal(0, player.lifecount);
        Assert.False(player.personalCamera.activeSelf);
        Assert.True(player.DeathCam.activeSelf);
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        Assert.False(player.GetComponentInChildren<Reaction>().enabled || player.GetComponent<BoxCollider>().enabled);
        Assert.Equal("Death", State(player));
        // The count covers the whole test, so this is every DeathAudio line since the start.
        Assert.Equal(3, Count("♪ DeathAudio"));
        Assert.False(player.enabled || player.GetComponent<Animator>().enabled);
        Assert.True(player.KillLog.activeSelf);
        // The kill message is sent once.
        Assert.Equal(1, Count("RpcKill"));
        Assert.Equal("Computer가 Player" + player.pid + "를 죽였습니다", player.KillLog.GetComponent<Text>().text);
        Play("wait 4");
        Assert.False(player.KillLog.activeSelf);
    }

    [Fact]
    public void JRunsTheDeathStepsButKeepsTheLives()
    {
        Player player = StartGame();
        // J plays the death steps but leaves the lives at 3 and the player enabled.
        Play("J", "wait 2");
        Assert.True(player.DeathCam.activeSelf);
        Assert.Equal("Death", State(player));
        Assert.Equal(3, player.lifecount);
        Assert.True(player.enabled);
        Pin(1, 25);
        // After J, 25 pinned frames no longer cost a life.
        Assert.Equal(3, player.lifecount);
    }

    [Fact]
    public void KillLogNamesTheHostWhoKilledAJoinedPlayer()
    {
        Player host = StartGame();
        Play("join", "");
        Player joined = All<Player>()[1];
        joined.lifecount = 2;
        // The joined player stands 0.8 units along +z from the host, where the host's swings
        // reach.
        joined.transform.position = host.transform.position + new Vector3(0, 0, 0.8f);
        // Two swings, split by a wait longer than one swing, take both of the joined player's
        // lives.
        Play("Mouse0", "wait 1.5", "Mouse0", "wait 0.5");
        Assert.Equal(0, joined.lifecount);
        Assert.Equal("Player" + host.pid + "가 Player" + joined.pid + "를 죽였습니다", joined.KillLog.GetComponent<Text>().text);
    }

    [Fact]
    public void LifecountStopsAtZero()
    {
        Player player = StartGame();
        MoveAgent enemy = Get<MoveAgent>("Enemy");
        player.lifecount = enemy.lifecount = 0;
        player.hpDecrease();
        enemy.hpDecrease();
        // Both start at 0, and a further hit must leave the sum at 0.
        Assert.Equal(0, player.lifecount + enemy.lifecount);
    }

    [Fact]
    public void DeathCamera()
    {
        Player player = StartGame();
        player.lifecount = 0;
        Play("wait 1.5", "W");
        Transform cam = player.DeathCam.transform;
        float z = cam.position.z;
        Play("W");
        // After death the W key moves the death camera by 0.5 per frame.
        Assert.Equal(z + 0.5f, cam.position.z, 3);
        Play("LeftShift W", "LeftShift W");
        // Two sprinting frames add 1.3.
        Assert.Equal(z + 1.8f, cam.position.z, 3);
        Play("MouseX=10");
        // MouseX=10 turns the death camera 15 degrees.
        Assert.Equal(15, cam.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void EnemyPatrol()
    {
        StartGame();
        MoveAgent enemy = Get<MoveAgent>("Enemy");
        NavMeshAgent agent = enemy.agent;
        // Skip(1) drops the group's own Transform, which GetComponentsInChildren lists first.
        Vector3[] wayPoints = GameObject.Find("WayPointGroup").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position).ToArray();
        for (int i = 0; i < 40; i++)
        {
            Vector3 before = enemy.transform.position;
            Play("");
            Assert.Contains(agent.destination, wayPoints);
            Assert.Contains(agent.speed, new[] { 0, 2.5f, 4.5f });
            // Each frame advances 0.1 seconds of speed, but never past the destination; e.g. speed
            // 4.5 gives 0.45 unless less remains.
            float step = agent.speed == 0 ? 0 : Math.Min(agent.speed * 0.1f, (agent.destination - before).magnitude);
            Assert.Equal(step, (enemy.transform.position - before).magnitude, 3);
        }
        // A destination outside the waypoints must be replaced by a waypoint after the enemy is
        // moved around.
        agent.destination = new Vector3(100, 0, 100);
        Play("move Enemy 40 0 3", "", "move Enemy 30 0 3", "");
        Assert.Contains(agent.destination, wayPoints);
        // A destination 0.5 away must likewise give way to a waypoint after one frame.
        agent.destination = enemy.transform.position + new Vector3(0.5f, 0, 0);
        Play("");
        Assert.Contains(agent.destination, wayPoints);
    }

    [Fact]
    public void EnemyOpensADoorAndShutsItAfterTheThirdEntry()
    {
        StartGame();
        Animator door = Get<Animator>("Door");
        Play("move Enemy 30 0 0", "", "");
        Assert.Equal("doorOpen", door.state);
        Assert.Equal(1, Count("♪ doorClose"));
        Assert.Equal(1, Count("♪ footSound"));
        // The enemy steps in and out of the door twice more, and the door stays open.
        Play("move Enemy 30 0 9", "", "move Enemy 30 0 0", "", "move Enemy 30 0 9", "", "move Enemy 30 0 0", "");
        Assert.Equal("doorOpen", door.state);
        Play("move Enemy 30 0 9", "", "");
        // The next entry makes the door close.
        Assert.Equal("doorClose", door.state);
    }

    [Fact]
    public void EnemyAttacksEveryTwoSecondsWhatIsAhead()
    {
        StartGame();
        // At 3 units ahead no attack starts in 25 frames.
        Pin(3, 25);
        Assert.Equal(0, Count("♪ AttackAudio"));
        Pin(1.5f, 45);
        // At 1.5 units, 45 frames give exactly two attacks.
        Assert.Equal(2, Count("♪ AttackAudio"));
    }

    [Fact]
    public void EnemyDeath()
    {
        Player player = StartGame();
        MoveAgent enemy = Pin(5, 1);
        enemy.lifecount = 0;
        Play("wait 1.5");
        Assert.False(enemy.agent.enabled || enemy.GetComponent<Reaction>().enabled);
        // The dead enemy's collider becomes a trigger, so the player can walk onto the body.
        Assert.True(enemy.GetComponent<BoxCollider>().isTrigger);
        Assert.Equal("Death", State(enemy));
        Assert.Equal(1, Count("♪ DeathAudio"));
        Assert.False(enemy.enabled || enemy.GetComponent<Animator>().enabled);
        Play("move Player " + At(enemy.transform.position), "");
        Assert.True(player.KillLog.activeSelf);
        Assert.Equal("Player" + player.pid + "가 Computer 를 죽였습니다", player.KillLog.GetComponent<Text>().text);
        // Walking onto the body shows the kill log and drops the enemy's lifecount to -1.
        Assert.Equal(-1, enemy.lifecount);
    }

    [Fact]
    public void Candles()
    {
        StartGame();
        Light light = GameObject.Find("Candle").GetComponentInChildren<Light>();
        Play("move Player 40 1 0", "");
        Assert.Equal(1, light.intensity);
        Play("Mouse0");
        Assert.Equal(0, light.intensity);
        // Putting out the candle also removes or hides the object named Fire.
        Assert.Null(GameObject.Find("Fire"));
    }

    [Fact]
    public void Footsteps()
    {
        StartGame();
        Play("move Player 30 1 0", "");
        // Three footSound sources sit at x 30.
        Assert.Equal(3, All<AudioSource>().Count(a => a.clip?.name == "footSound" && a.transform.position.x == 30));
    }

    [Fact]
    public void BulletsAndHealth()
    {
        StartGame();
        MoveAgent enemy = Pin(5, 1);
        Health health = enemy.GetComponent<Health>();
        Play("move Bullet " + At(enemy.transform.position), "", "");
        // One bullet hit takes 10 health, and the slider follows.
        Assert.Equal(90, health.currentHealth);
        Assert.Equal(90, health.healthSlider.value);
        // The bullet that hit is gone, leaving 9.
        Assert.Equal(9, All<Bullet>().Length);
        health.currentHealth = 10;
        Play("move Bullet " + At(enemy.transform.position), "");
        // A hit at 10 health kills the enemy, leaving a single MoveAgent.
        Assert.Single(All<MoveAgent>());
    }

    [Fact]
    public void BulletsMeetingNoHealthAndPlayersRespawning()
    {
        Player player = StartGame();
        Play("move Bullet 104 0 100", "");
        // A bullet that reaches a point with no health is also used up.
        Assert.Equal(8, All<Bullet>().Length);
        player.GetComponent<Health>().currentHealth = 10;
        Play("move Bullet 50 1 50", "");
        Assert.Equal(100, player.GetComponent<Health>().currentHealth);
        // At 10 health, a hit restores the player to 100 and moves them to one of two spawn
        // points.
        Assert.Contains(At(player.transform.position), new[] { "-5 1 10", "5 1 10" });
    }

    [Fact]
    public void Billboards()
    {
        StartGame();
        foreach (NavMeshAgent agent in All<NavMeshAgent>())
            agent.enabled = false;
        Play("");
        Vector3 cam = UnityEngine.Object.FindObjectOfType<Camera>().transform.position;
        foreach (BillBoard bar in All<BillBoard>())
        {
            Vector3 way = cam - bar.transform.position;
            // Dividing by the magnitude gives the unit direction to the camera; each bar's forward
            // must lie within 0.05 of it.
            Assert.True((bar.transform.forward - way * (1 / way.magnitude)).magnitude < 0.05f);
        }
    }
}
