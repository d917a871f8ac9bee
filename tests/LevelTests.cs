/*
 * These xUnit tests drive levels through Program.Load and Engine.Frame. They check GameMaster and
 * FunctionScript state, panel visibility, time scale, player preferences, and the console lines
 * that SDK and audio calls write. Each test instance captures the console in its own writer, so
 * call sequences are checked as exact runs of lines. A test that depends on a preference sets it
 * before loading.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One class, so the tests run one at a time over the stand-ins' static state.
public class LevelTests
{
    readonly StringWriter output = new StringWriter();
    GameMaster master => Program.master;
    FunctionScript screen => Program.screen;

    public LevelTests()
    {
        // Each test gets a fresh writer, so Count and the substring check see only that test's
        // calls.
        Console.SetOut(output);
        // Sound 0 is the unmuted setting. The assertions expect the AudioSource to stay enabled
        // only while it is 0.
        PlayerPrefs.SetInt("Sound", 0);
    }

    void Play(int level)
    {
        Program.Load(level);
        // A zero-length frame starts the level without using clock time, so level 1 still has its
        // full 20 seconds.
        Engine.Frame(0);
    }

    void Frames(int count)
    {
        // Each frame is 0.1 s, so Frames(10) is one second of game time.
        for (; count > 0; count--) Engine.Frame(0.1f);
    }

    void ClearTrucksAndAnimals()
    {
        // The completion tests expect the level to count as cleared on the next frame once these
        // values are set.
        master.tTrucks = 0;
        master.totalAnimals = -1;
    }

    /// <summary>
    /// Gives the active panel names and the time scale, such as "pausePanel 0" while paused.
    /// </summary>
    string Panels() => string.Join(" ", new[] { screen.gamePanel, screen.pausePanel, screen.completePanel, screen.failPanel, screen.controls }
        .Where(g => g.activeSelf).Select(g => g.name)) + " " + Time.timeScale;

    /// <summary>
    /// Counts exact occurrences of the text in the output. Joining calls with newlines checks that
    /// they ran back to back in that order.
    /// </summary>
    int Count(string calls) => Regex.Matches(output.ToString(), Regex.Escape(calls)).Count;

    [Fact]
    public void LevelStartSetsTheLevelsRow()
    {
        // Each row holds the level, trucks, seconds and animals. Health starts at 360 on every
        // level.
        int[][] rows = { new[] { 1, 2, 20, 2 }, new[] { 2, 3, 30, 4 }, new[] { 3, 4, 40, 5 }, new[] { 4, 6, 50, 6 } };
        foreach (var row in rows)
        {
            // Level 4 runs muted to check that this setting disables its AudioSource.
            PlayerPrefs.SetInt("Sound", row[0] == 4 ? 1 : 0);
            Play(row[0]);
            Assert.Equal(new[] { row[1], row[1], row[2], row[3], 360 },
                new[] { master.totalTrucks, master.tTrucks, (int)master.totalTime, master.totalAnimals, master.healthPower });
            Assert.Equal("Truck1Position1 Truck1Position2 Truck2Position1 Truck2Position2 TruckSpawnPoint1 TruckSpawnPoint2",
                string.Join(" ", master.truck1Position1.name, master.truck1Position2.name, master.truck2Position1.name, master.truck2Position2.name, master.spawnPoint1.tag, master.spawnPoint2.tag));
            Assert.Equal(row[0] != 4, master.GetComponent<AudioSource>().enabled);
            // HideBanner must come directly before the level's LogScreen, exactly once.
            Assert.Equal(1, Count("GSSdk.HideBanner()\nGSSdk.LogScreen(Level Name: Level" + row[0] + ")"));
        }
    }

    [Fact]
    public void HudShowsRoundedSecondsAndHealth()
    {
        Play(1);
        master.healthPower = 80;
        // 20 s minus 0.4 s leaves 19.6, which the label shows rounded as 20.
        Engine.Frame(0.4f);
        Assert.Equal("20", screen.TimeLabel.GetComponent<UILabel>().text);
        Assert.Equal(80, screen.healthBar.GetComponent<UISprite>().width);
    }

    [Fact]
    public void ClockRunsOutToGameOverAndClearingTheLevelCompletesIt()
    {
        Play(1);
        // 201 frames make 20.1 s, just past level 1's 20 seconds.
        Frames(201);
        Assert.True(master.isGameOver);
        Play(1);
        ClearTrucksAndAnimals();
        Frames(1);
        Assert.True(master.isLevelCompleted && !master.isGameOver);
    }

    [Fact]
    public void OutcomeBranches()
    {
        Play(1);
        // With a clock shorter than one frame and the level cleared, the asserts expect neither
        // outcome after the frame.
        master.totalTime = 0.01f;
        ClearTrucksAndAnimals();
        Frames(1);
        Assert.False(master.isGameOver || master.isLevelCompleted);
        Play(1);
        master.healthPower = 3;
        ClearTrucksAndAnimals();
        Frames(1);
        Assert.True(master.isLevelCompleted && !master.isGameOver);
        Play(1);
        // Health 4 with the level not cleared ends the game. Health 3 with the level cleared
        // completed it above.
        master.healthPower = 4;
        Frames(1);
        Assert.True(master.isGameOver);
    }

    [Fact]
    public void EscapeAndPauseStopTimeAndResumeGoesOn()
    {
        Play(1);
        Input.Press(KeyCode.Escape);
        Frames(2);
        // Only one of the two 0.1 s frames counts, leaving 19.9 of the 20 seconds, because the
        // pause takes hold after the first.
        Assert.Equal(19.9f, master.totalTime, 3);
        Assert.Equal("pausePanel 0", Panels());
        screen.Resume();
        Frames(1);
        Assert.Equal("gamePanel controls 1", Panels());
        screen.Pause();
        Frames(1);
        Assert.Equal("pausePanel 0", Panels());
        // The SDK calls from the Escape pause, Resume and the Pause button must appear once each,
        // back to back in this order.
        Assert.Equal(1, Count("GSSdk.ShowSequence(4)\nGSSdk.HideBanner()\nGSSdk.ShowBanner()\nGSSdk.ShowSequence(2)\n"));
    }

    [Fact]
    public void GameOverScreenShowsOnceOnlyAndWinsOverPause()
    {
        Play(1);
        Input.Press(KeyCode.Escape);
        // Health reaches 0 in the same frames as the Escape press, and the fail panel must win
        // over the pause panel.
        master.healthPower = 0;
        Frames(3);
        Assert.Equal("failPanel 0", Panels());
        // Everything after the first ShowBanner must be exactly these three lines, so the banner,
        // the death sound and the ad each run once across three frames.
        Assert.Equal("GSSdk.ShowBanner()\nAudioSource.PlayOneShot(playerDeathSound)\nGSSdk.ShowSequence(3)\n",
            output.ToString().Substring(output.ToString().IndexOf("GSSdk.ShowBanner()")));
    }

    [Fact]
    public void LevelCompleteScreenShowsOnceSavesTheLevelAndWinsOverPause()
    {
        // The flag is reset first, so any 1 read later was written by this test.
        PlayerPrefs.SetInt("L2", 0);
        Play(2);
        Input.Press(KeyCode.Escape);
        ClearTrucksAndAnimals();
        Frames(3);
        Assert.Equal("completePanel 0", Panels());
        Assert.Equal(1, PlayerPrefs.GetInt("L2"));
        Assert.Equal(1, Count("GSSdk.ShowBanner()\nGSSdk.ShowSequence(3)\n"));
        // ShowBanner appears only once overall, so the Escape press adds no banner call here.
        Assert.Equal(1, Count("GSSdk.ShowBanner()"));
        Assert.True(screen.next.activeSelf);
        Play(4);
        // Level 4 has no next level, so its next button stays hidden.
        Assert.False(screen.next.activeSelf);
    }

    [Fact]
    public void RestartMenuAndNextLoadTheirScenes()
    {
        Play(2);
        master.healthPower = 0;
        Frames(1);
        screen.Restart();
        // Restart sets the time scale back to 1 at once. The test runs a frame before checking the
        // reloaded level.
        Assert.Equal(1f, Time.timeScale);
        Frames(1);
        Assert.True(Application.loadedLevel == 2 && master.healthPower == 360);
        screen.Menu();
        Frames(1);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Play(2);
        screen.Next();
        Frames(1);
        // Next from level 2 stores level 3 and opens the description scene instead of Level3.
        Assert.True(PlayerPrefs.GetInt("Level") == 3 && Application.loadedLevelName == "LevelDescription");
        Play(4);
        screen.Next();
        Frames(1);
        // From level 4, Next changes neither the stored level, still 3 from above, nor the loaded
        // level.
        Assert.True(PlayerPrefs.GetInt("Level") == 3 && Application.loadedLevel == 4);
    }

    [Fact]
    public void QuitDialogYesQuitsAndNoStays()
    {
        Play(1);
        screen.No();
        Assert.False(Application.quitting);
        screen.Yes();
        Assert.True(Application.quitting);
    }

    [Fact]
    public void SpawnTrucksAtTheirSpawnPoints()
    {
        Play(1);
        master.SpawnTruck1Position1();
        master.SpawnTruck1Position2();
        master.SpawnTruck2Position1();
        master.SpawnTruck2Position2();
        Transform one = master.spawnPoint1.transform, two = master.spawnPoint2.transform;
        // The position 1 trucks spawn at the first point and the position 2 trucks at the second,
        // each taking that point's position and rotation, in call order.
        Assert.Equal(new[] { "Truck1Position1(Clone)" + one.position + one.rotation, "Truck1Position2(Clone)" + two.position + two.rotation,
                "Truck2Position1(Clone)" + one.position + one.rotation, "Truck2Position2(Clone)" + two.position + two.rotation },
            Engine.scene.Where(g => g.name.EndsWith("(Clone)")).Select(c => c.name + c.transform.position + c.transform.rotation));
    }

    [Fact]
    public void SoundsPlayTheirClipsUnlessMuted()
    {
        Play(1);
        string[] sounds = { "EnemyDeathSound", "PlayerImpactSound", "PlayerDeathSound", "ElephantSound", "RhinoSound", "HippoSound" };
        // The first pass runs with Sound 0 and the second with Sound 1, so only one play per clip
        // is expected.
        foreach (var sound in sounds) Engine.Send(master, sound);
        PlayerPrefs.SetInt("Sound", 1);
        foreach (var sound in sounds) Engine.Send(master, sound);
        // Event names map to clip fields by lowering the first letter, which matches the clip
        // names the scene builds from field names.
        Assert.Equal(sounds.Select(sound => "PlayOneShot(" + char.ToLower(sound[0]) + sound.Substring(1)),
            Regex.Matches(output.ToString(), @"PlayOneShot\(\w+").Select(m => m.Value));
        Assert.False(master.GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void BloodShowsFor07SecondsOfGameTimeAndTweenEndHidesIt()
    {
        Play(1);
        master.Blood();
        // The blood is still on at 0.6 s and gone by 0.8 s.
        Frames(6);
        Assert.True(master.blood.activeSelf);
        Frames(2);
        Assert.False(master.blood.activeSelf);
        master.Blood();
        screen.Pause();
        // With the time scale at 0, ten frames add no game time, so the blood stays until TweenEnd
        // hides it.
        Frames(10);
        Assert.True(master.blood.activeSelf);
        screen.TweenEnd();
        Assert.False(master.blood.activeSelf);
    }
}
