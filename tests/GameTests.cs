/*
 * Drives the game through `Program.Handle` commands and checks the scene, player, camera, spawners
 * and menus through the static `Program`, `Engine` and `Player` state. A bare number such as "60"
 * steps the game that many frames, since `RunUntil` steps one frame per "1". A command can carry a
 * count too, as in "w 30". Each test calls `Program.Start` first, through `StartGame` or directly,
 * so no state carries over from the test before it.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// These accessors look up the current objects on every read, so they stay correct after Play
    /// Again or a scene change replaces the player.
    /// </summary>
    static ThirdPersonController Player => Program.player.GetComponent<ThirdPersonController>();
    static Transform Camera => Program.cameraObject.transform;
    static Vector3 Head => Program.player.transform.position + Vector3.up * 1.5f;
    /// <summary>
    /// The tests expect 0 while idle, 1 while running, 2 while jumping and 3 to 6 for the steps of
    /// the E combo.
    /// </summary>
    static int State => Player.anim.GetInteger("State");
    /// <summary>
    /// A full bar is 1, and one alien hit takes it to 0.95.
    /// </summary>
    static float Health => Player.healthBar.fillAmount;
    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);
    /// <summary>
    /// Rocks are found by name because the tests never look them up by tag.
    /// </summary>
    static GameObject[] Rocks => Engine.objects.Where(o => o.name == "Rock").ToArray();
    static float Distance(GameObject o) => Vector3.Distance(o.transform.position, Program.player.transform.position);

    static void StartGame()
    {
        Program.Start();
        Program.Handle("click:StartGame 2");
    }

    /// <summary>
    /// Steps one frame at a time, for at most 3600 frames, then asserts the condition again so a
    /// timeout fails the test.
    /// </summary>
    static void RunUntil(Func<bool> condition)
    {
        for (int frame = 0; frame < 3600 && !condition(); frame++)
        {
            Program.Handle("1");
        }
        Assert.True(condition());
    }

    /// <summary>
    /// For example, "Collected: speedBoost (+3)" gives group 1 "speedBoost" and group 2 "3". Any
    /// other text fails to match, and `Value` is then empty.
    /// </summary>
    static Match Message => Regex.Match(Program.messageText.text, @"^Collected: (\w+) \(\+(\d+)\)$");

    static GameObject Asteroid(Vector3 position)
    {
        // `First` throws when no `AsteroidSpawner` exists, so this helper only works after
        // `StartGame` has loaded the game scene.
        GameObject prefab = Engine.objects.Select(o => o.GetComponent<AsteroidSpawner>()).First(s => s != null).prefab;
        return UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
    }

    // Puts an asteroid on the player.
    static Match Collect()
    {
        // The asteroid is placed at head height, as in `Head`, and one frame lets the pickup
        // register.
        Asteroid(Program.player.transform.position + Vector3.up * 1.5f);
        Program.Handle("1");
        return Message;
    }

    [Fact]
    public void StartGameLoadsTheGameScene()
    {
        Program.Start();
        Assert.Equal("MainMenu", Program.scene);
        Program.Handle("click:StartGame 2");
        Assert.Equal("Game", Program.scene);
        Assert.Single(Tagged("Player"));
        Assert.Contains(Engine.objects, o => o.GetComponent<AlienSpawner>() != null);
        Assert.Contains(Engine.objects, o => o.GetComponent<AsteroidSpawner>() != null);
        // The game scene is expected to hold exactly 30 rocks.
        Assert.Equal(30, Rocks.Length);
    }

    [Fact]
    public void WRunsWithTheCameraHeadingAndSpaceJumps()
    {
        StartGame();
        Program.Handle("mouse:20,0 30");
        Program.Handle("60");
        // The player starts at the origin, so its position's direction can be compared with the
        // flattened camera heading.
        Vector3 heading = Program.player.transform.position - Camera.position;
        heading.y = 0;
        Program.Handle("w 30");
        Assert.Equal(1, State);
        Assert.True(Vector3.Distance(Program.player.transform.position.normalized, heading.normalized) < 0.01f);
        Program.Handle("space 20");
        Assert.Equal(2, State);
        Assert.True(Program.player.transform.position.y > 1);
        Program.Handle("60");
        // After 60 more frames the jump has ended exactly on the ground.
        Assert.Equal(0, Program.player.transform.position.y);
        Assert.Equal(0, State);
    }

    [Fact]
    public void CameraSettlesBehindHoldsPitchAndPullsInBeforeARock()
    {
        StartGame();
        // Moving every rock far away keeps rocks from blocking the camera until the test places
        // one itself.
        Array.ForEach(Rocks, rock => rock.transform.position = new Vector3(100, 0, 100));
        Program.Handle("120");
        // Once settled, the camera sits 3 units behind the head at head height and looks straight
        // at it.
        Assert.True(Vector3.Distance(new Vector3(0, 1.5f, -3), Camera.position) < 0.01f);
        Assert.True(Vector3.Distance((Head - Camera.position).normalized, Camera.rotation * Vector3.forward) < 0.01f);
        Program.Handle("mouse:0,-50 120");
        // Pitch stops at 45 degrees, and 315 stands for -45, so it is limited both ways while the
        // distance stays 3.
        Assert.Equal(45, Camera.eulerAngles.x, 0.1f);
        Program.Handle("mouse:0,50 120");
        Assert.Equal(315, Camera.eulerAngles.x, 0.1f);
        Assert.Equal(3, Vector3.Distance(Head, Camera.position), 0.01f);
        Rocks[0].transform.position = new Vector3(0, 0, -1.5f);
        Program.Handle("120");
        // A rock between the head and the camera pulls the camera in to about 0.82 units.
        Assert.Equal(0.82f, Vector3.Distance(Head, Camera.position), 0.01f);
    }

    [Fact]
    public void TerrainDropsItsRocksFromHeight20()
    {
        StartGame();
        Assert.All(Rocks, rock =>
        {
            Assert.Same(Program.terrain.transform, rock.transform.parent);
            Assert.InRange(rock.transform.position.x, -75, 75);
            Assert.InRange(rock.transform.position.z, -75, 75);
            // Rocks start within 0.1 below height 20 and reach the ground within 180 frames.
            Assert.InRange(rock.transform.position.y, 19.9f, 20);
            Assert.True(rock.transform.localScale == Vector3.one);
        });
        Program.Handle("180");
        Assert.All(Rocks, rock => Assert.Equal(0, rock.transform.position.y));
    }

    [Fact]
    public void AnAsteroidSpawnsEveryFiveSecondsWhileAtMostOneExistsAndSpins()
    {
        StartGame();
        // Moving the player keeps it from touching and collecting the asteroid that spawns.
        Program.player.transform.position = new Vector3(40, 0, 40); // out of the asteroids' reach
        Program.Handle("310");
        Transform asteroid = Assert.Single(Tagged("Asteroid")).transform;
        Assert.InRange(asteroid.position.x, -30, 30);
        Assert.InRange(asteroid.position.z, -30, 30);
        float yaw = asteroid.eulerAngles.y;
        Program.Handle("60");
        // The asteroid turns by about 50 degrees over 60 frames. The modulo handles wrap-around,
        // so a yaw of 330 expects 20.
        Assert.Equal((yaw + 50) % 360, asteroid.eulerAngles.y, 0.5f);
        Program.Handle("310");
        Assert.Equal(2, Tagged("Asteroid").Length);
        Program.Handle("310");
        // A third asteroid never appears, because spawning needs at most one asteroid to exist.
        Assert.Equal(2, Tagged("Asteroid").Length);
    }

    [Fact]
    public void WalkingIntoAnAsteroidAppliesItsBoost()
    {
        StartGame();
        // The asteroid sits 2.5 units ahead of the player, and running forward for 30 frames
        // reaches it. The returned output has to include a sound.
        GameObject asteroid = Asteroid(new Vector3(0, 1.5f, 2.5f));
        Assert.Contains("sound", Program.Handle("w 30"));
        Match message = Message;
        Assert.True(message.Success);
        string type = message.Groups[1].Value;
        int value = int.Parse(message.Groups[2].Value);
        // Base speed is 5. A speed boost adds its value with a cap of 10, then a 1.5 extra
        // applies, so +3 gives min(8, 10) * 1.5 = 12.
        Assert.Equal(type == "speedBoost" ? Math.Min(5 + value, 10) * 1.5f : 5, Player.runSpeed);
        Assert.Equal(type == "pointsBoost" ? $"Points: {value}" : "Points: 0", Player.pointsText.text);
        Assert.Equal(1, Health);
        Program.Handle("120");
        // The message clears within 120 frames, and the asteroid is gone after 60 more.
        Assert.Equal("", Program.messageText.text);
        Assert.True(asteroid != null);
        Program.Handle("60");
        Assert.True(asteroid == null);
    }

    [Fact]
    public void AliensSpawnNearTheOriginWhileFewerThanFourExist()
    {
        StartGame();
        Program.Handle("310");
        GameObject alien = Assert.Single(Tagged("Alien"));
        // The first alien appears within 7.2 units of the origin.
        Assert.True(alien.transform.position.magnitude < 7.2f);
        Program.Handle("1240");
        // More frames bring the count up to four but never past it.
        Assert.Equal(4, Tagged("Alien").Length);
        Program.Handle("310");
        Assert.Equal(4, Tagged("Alien").Length);
    }

    [Fact]
    public void AnAlienChasesThePlayerAndAHitCostsFiveHealth()
    {
        StartGame();
        Program.Handle("310");
        GameObject alien = Tagged("Alien")[0];
        // The alien closes in until a hit lands, and it must be within 1.5 units when that
        // happens.
        RunUntil(() => Health < 1);
        Assert.True(Distance(alien) <= 1.5f);
        Assert.Equal(0.95f, Health);
    }

    [Fact]
    public void TheEComboTurnsToTheNearestAlienAndItsThirdHitKills()
    {
        StartGame();
        RunUntil(() => Tagged("Alien").Any(a => Distance(a) <= 1.5f));
        GameObject alien = Tagged("Alien")[0];
        Program.Handle("e 65");
        Assert.Equal(3, State);
        Vector3 toAlien = alien.transform.position - Program.player.transform.position;
        toAlien.y = 0;
        // The first E press turns the player toward the alien on the flat plane.
        Assert.True(Vector3.Distance(toAlien.normalized, Program.player.transform.rotation * Vector3.forward) < 0.05f);
        Program.Handle("e 65");
        Assert.Equal(4, State);
        Assert.True(alien != null);
        Program.Handle("e 65");
        Assert.Equal(5, State);
        // The third hit kills the alien, a fourth press still moves the combo on to 6, and the
        // dead alien is removed within 120 frames.
        Assert.True(alien.GetComponent<AlienController>().isDead);
        Program.Handle("e 65");
        Assert.Equal(6, State);
        Program.Handle("120");
        Assert.True(alien == null);
    }

    [Fact]
    public void AtZeroHealthTheEndPanelShowsTheScoreAndPlayAgainStartsAfresh()
    {
        StartGame();
        RunUntil(() => Program.endPanel.activeSelf);
        Assert.Equal("Your Score: " + Player.points, Program.scoreText.text);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Program.Handle("60");
        // After the game ends, aliens do no more damage, so health stays the same over 300 frames.
        float health = Health;
        Program.Handle("300");
        Assert.Equal(health, Health);
        Program.Handle("click:PlayAgain 2");
        Assert.False(Program.endPanel.activeSelf);
        Assert.Equal(1, Health);
        Assert.Empty(Tagged("Alien"));
    }

    [Fact]
    public void EscapePausesAndTheMenuResumesLeavesOrQuits()
    {
        StartGame();
        Program.Handle("esc");
        Assert.True(Program.pausePanel.activeSelf);
        float time = Time.time;
        // While paused, time stands still, and no alien spawns in 600 frames.
        Program.Handle("600");
        Assert.Equal(time, Time.time);
        Assert.Empty(Tagged("Alien"));
        Program.Handle("esc");
        Assert.False(Program.pausePanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Program.Handle("esc");
        Program.Handle("click:Resume");
        Assert.False(Program.pausePanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Program.Handle("esc");
        // Leaving through the menu must also restore the time scale to 1.
        Program.Handle("click:LoadMainMenu");
        Assert.Equal("MainMenu", Program.scene);
        Assert.Equal(1, Time.timeScale);
        Program.Handle("click:StartGame");
        Program.Handle("esc");
        Program.Handle("click:QuitGame");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void BoostsAreCappedAndTheSpeedExtraLastsThreeSeconds()
    {
        StartGame();
        // A base of 9 makes any speed boost hit the cap of 10, so the test expects 10 * 1.5 = 15.
        // Each failed try resets the base to 9 before the next pickup.
        Player.runSpeed = 9;
        for (int tries = 0; tries < 50 && !Collect().Value.Contains("speedBoost"); tries++)
        {
            Player.runSpeed = 9;
        }
        Assert.Equal(15, Player.runSpeed);
        // After 190 frames the extra has run out, and the capped base of 10 remains.
        Program.Handle("190");
        Assert.Equal(10, Player.runSpeed);
        // Pickups repeat until a health boost comes up, and that boost must not lift full health
        // above 1.
        for (int tries = 0; tries < 50 && !Collect().Value.Contains("healthBoost"); tries++)
        {
        }
        Assert.Contains("healthBoost", Program.messageText.text);
        Assert.Equal(1, Health);
    }

    [Fact]
    public void AnAlienAttackOutOfRangeDoesNoDamage()
    {
        StartGame();
        // The test waits until an alien's `Animator` shows state 2, the start of an attack. It
        // then runs along the larger axis of the vector away from that alien, with w as +z, s as
        // -z, d as +x and a as -x, to get out of reach.
        RunUntil(() => Tagged("Alien").Any(a => a.GetComponent<Animator>().GetInteger("State") == 2));
        Vector3 away = Program.player.transform.position - Tagged("Alien")[0].transform.position;
        Program.Handle((Math.Abs(away.z) >= Math.Abs(away.x) ? (away.z > 0 ? "w" : "s") : (away.x > 0 ? "d" : "a")) + " 40");
        Assert.Equal(1, Health);
    }

    [Fact]
    public void AClickOnAButtonThatIsNotShowingChangesNothing()
    {
        StartGame();
        GameObject player = Program.player;
        float time = Time.time;
        // The click is refused with this message and has no effect: time does not advance, and the
        // player object is still the same one after a frame.
        Assert.Equal("No button playagain shows.", Program.Handle("click:PlayAgain"));
        Assert.Equal(time, Time.time);
        Program.Handle("1");
        Assert.Same(player, Program.player);
    }
}
