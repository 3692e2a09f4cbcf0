/*
 * Plays single rounds through the Play helpers and checks the game's moving parts. These are ships
 * and targets, level and speed, the forklift and crane that load containers, dropping, scoring and
 * the miss. Each test begins with InPlay or Start, which reset the preferences and rebuild the
 * scene. Time moves in steps of 0.02 s, so a limit given to Until in seconds means 50 steps per
 * second. A key given with Engine.Key counts during the next step only.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class PlayTests
{
    [Fact]
    public void ShipsSailPastWithOneTarget()
    {
        InPlay();
        // After one step the ship is at x = -100 and turned -90° about y (y component -sin 45° =
        // -0.7071). There is one target, 8 units from the ship in x and at z = 0.
        Engine.Step();
        GameObject ship = GameObject.Find("Ship");
        Assert.Equal(new Vector3(-100, 0, 0), ship.transform.position);
        Assert.Equal(-0.7071f, ship.transform.rotation.y, 3);
        GameObject target = Assert.Single(Tagged("TargetWrapper"));
        Assert.Equal(8, Math.Abs(target.transform.position.x + 100), 3);
        Assert.Equal(0, target.transform.position.z, 3);

        Engine.Step();
        // The next step moves the ship exactly 1 unit along x.
        Assert.Equal(-99, ship.transform.position.x, 3);
        // After 5.1 s there is still one target, and the ship found then is again below x = -90.
        Engine.Wait(5.1f);
        Assert.Single(Tagged("TargetWrapper"));
        Assert.True(GameObject.Find("Ship").transform.position.x < -90);
    }

    [Fact]
    public void LevelRisesWithShipSpeed()
    {
        InPlay();
        // 15 s bring level 2 and speed 10.5, and 30 s more bring level 3. A speed then set by hand
        // to 18 stays at 18, and the level holds at 3 for another 30 s.
        Engine.Wait(15);
        Assert.Equal("Level: 2", Text("InGameUI/LevelText"));
        Assert.Equal(10.5f, GameController.curShipSpeed);
        Engine.Wait(30);
        Assert.Equal("Level: 3", Text("InGameUI/LevelText"));

        GameController.curShipSpeed = 18;
        Engine.Wait(30);
        Assert.Equal("Level: 3", Text("InGameUI/LevelText"));
        Assert.Equal(18, GameController.curShipSpeed);
    }

    [Fact]
    public void ForkliftBringsContainersToItsSlot()
    {
        InPlay();
        GameObject forklift = GameObject.Find("RightCrane/LeftForklift");
        ContainerSpawnController slot = GameObject.Find("RightCrane/LeftContainerSpawn").GetComponent<ContainerSpawnController>();
        // From the first step, the one container rides on LeftForklift. Once placed in the slot it
        // sits at the slot's position. The forklift then drives to z = 8 and out to z = 110, and
        // two steps later it carries a container again.
        Engine.Step();
        Assert.Equal(forklift.transform, Assert.Single(Tagged("Container")).transform.parent);

        Until(() => slot.container != null, 6);
        GameObject container = slot.container;
        Engine.Step();
        Assert.Equal(slot.transform.position, container.transform.position);
        Until(() => forklift.transform.position.z == 8);
        Until(() => forklift.transform.position.z == 110);
        Engine.Step(2);
        Assert.Contains(Tagged("Container"), c => c.transform.parent == forklift.transform);
    }

    [Fact]
    public void CraneTurnsToTheSlotAndBack()
    {
        InPlay();
        ContainerSpawnController slot = GameObject.Find("RightCrane/LeftContainerSpawn").GetComponent<ContainerSpawnController>();
        Transform tower = GameObject.Find("RightCrane/Tower").transform;
        Until(() => slot.container != null, 6);
        GameObject container = slot.container;
        // Two steps after the slot fills, it is empty again. A y component over 0.7071 means the
        // tower has turned more than 90° about y, and after that the container hangs on the hook.
        Engine.Step(2);
        Assert.Null(slot.container);
        Until(() => tower.rotation.y > 0.7071f);
        Engine.Step(2);
        Assert.Equal(GameObject.Find("Tower/Hook").transform, container.transform.parent);

        // Loaded returns the same container once the tower is back to nearly no turn.
        Assert.Same(container, Loaded());
        Assert.InRange(Math.Abs(tower.rotation.y), 0, 0.01f);
    }

    [Fact]
    public void DropFallsOneUnitAStep()
    {
        InPlay();
        GameObject container = Loaded();
        // A hanging container rests at y = 21, as the paused test shows. Released with W, it falls
        // to 19 in two steps; released with a touch, it falls to 20 in one step.
        Engine.Key(KeyCode.W);
        Engine.Step(2);
        Assert.Equal(19, container.transform.position.y, 3);

        InPlay();
        container = Loaded();
        Engine.Touch(100);
        Engine.Step();
        Assert.Equal(20, container.transform.position.y, 3);
    }

    [Fact]
    public void HitScoresAndRidesAway()
    {
        InPlay();
        GameObject container = Loaded();
        // The container is released over a target at x = -17. 20 steps later the hit gives 3
        // points, shown as "+3" on the container, and each part of the target is hidden and has no
        // collider.
        DropAt(-17);
        Engine.Step(20);
        Assert.Equal("Score: 3", Text("InGameUI/ScoreText"));
        Assert.Equal(3, PlayerPrefs.GetInt("POINTS"));
        Assert.Equal("+3", container.GetComponentsInChildren<TextMesh>().Single().text);
        foreach (Transform part in Assert.Single(Tagged("TargetWrapper")).transform)
        {
            Assert.False(part.GetComponent<MeshRenderer>().enabled);
            Assert.Null(part.GetComponent<Collider>());
        }

        // After the hit, the container moves 1 unit per step along x, so 10 units over 10 steps.
        float x = container.transform.position.x;
        Engine.Step(10);
        Assert.Equal(x + 10, container.transform.position.x, 2);
    }

    [Fact]
    public void MissExplodesAndEndsTheGame()
    {
        InPlay();
        Loaded();
        // The first drop scores, so the high score becomes 3. The second drop, at x = -60, misses:
        // it hides the container and puts an explosion under Lane 20 units above it. The explosion
        // is gone when the game-over screens show 1.5 s later.
        DropAt(-17);
        Engine.Step(30);
        GameObject container = Loaded();
        DropAt(-60);
        Until(() => GameController.isGamePaused, 1);
        Assert.False(container.GetComponent<MeshRenderer>().enabled);
        GameObject explosion = GameObject.Find("Lane/Explosion");
        Assert.Equal(container.transform.position.y + 20, explosion.transform.position.y, 3);

        Engine.Wait(1.5f);
        Assert.Equal(3, PlayerPrefs.GetInt("HIGHSCORE"));
        Assert.Equal("High Score: 3", Text("MenuUI/HighScoreText"));
        Assert.True(Shown("RewardAddUI"));
        Assert.Null(GameObject.Find("Lane/Explosion"));
    }

    [Fact]
    public void NoDropWhileTheCraneIsLoading()
    {
        InPlay();
        Transform tower = GameObject.Find("RightCrane/Tower").transform;
        // After passing 0.5 and coming back below it, the tower is mid-turn; pressing W then
        // leaves the container on the hook.
        Until(() => tower.rotation.y > 0.5f);
        Until(() => tower.rotation.y < 0.5f);
        Engine.Key(KeyCode.W);
        Engine.Step(3);
        GameObject hook = GameObject.Find("Tower/Hook");
        Assert.Equal(hook.transform.position, Assert.Single(Tagged("Container"), c => c.transform.parent == hook.transform).transform.position);
    }

    [Fact]
    public void OnlyTheFirstTargetPartScores()
    {
        InPlay();
        Loaded();
        // Max and Mid are first met in the same step.
        DropAt(-19);
        // Meeting two parts in the same step still scores 3, the same as a single hit.
        Engine.Step(30);
        Assert.Equal("Score: 3", Text("InGameUI/ScoreText"));
    }

    [Fact]
    public void NothingSpawnsOrDropsWhilePaused()
    {
        Start("ADD_CONSENT", "False", "READ_TUTORIAL", "True");
        // Before Start is pressed, 6 s bring no container and no ship. Once the game is paused by
        // hand, W leaves the hanging container at y = 21.
        Engine.Wait(6);
        Assert.Empty(Tagged("Container"));
        Assert.Null(GameObject.Find("Ship"));

        Click("MenuUI/StartButton");
        GameObject container = Loaded();
        GameController.isGamePaused = true;
        Engine.Key(KeyCode.W);
        Engine.Step(3);
        Assert.Equal(21, container.transform.position.y, 3);
    }
}
