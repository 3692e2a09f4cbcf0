/*
 * Opens the store or a play session with chosen PlayerPrefs pairs and checks what the store shows,
 * how choosing and buying work, and how bought cranes, forklifts and boost levels change play.
 * OpenStore always puts ADD_CONSENT False ahead of the caller's pairs and then clicks the menu's
 * store button. The small helpers read owned markers, the buy button's interactable flag and
 * background colours straight from the scene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class StoreTests
{
    static void OpenStore(params object[] prefs)
    {
        // The pairs are objects so ints and strings can mix, and the caller's pairs follow the
        // consent pair.
        Start(new object[] { "ADD_CONSENT", "False" }.Concat(prefs).ToArray());
        Click("MenuUI/StoreButton");
    }

    static bool Owned(string item) => GameObject.Find(item + "/AlreadyOwned") != null;

    static bool CanBuy => GameObject.Find("Description/BuyButton").GetComponent<Button>().interactable;

    static Color Background(string item) => GameObject.Find(item + "/Background").GetComponent<Graphic>().color;

    static Color Colour(string html)
    {
        // Turns the hex literals used below into Color values so they can be compared with the
        // Graphic colours.
        ColorUtility.TryParseHtmlString(html, out Color colour);
        return colour;
    }

    [Fact]
    public void StoreShowsPointsOwnedItemsAndNextBoostLevels()
    {
        OpenStore("POINTS", 150, "OWNS_CRANE_TWO", "true", "FORKLIFT_BOOST_LEVEL", 1);
        Assert.True(Shown("StoreUI"));
        Assert.False(Shown("MenuUI"));
        Assert.Equal("Points: 150", Text("StoreUI/PointsText"));
        // CraneOne shows as owned with no pref set, and FORKLIFT_BOOST_LEVEL 1 is shown as Level:
        // 2, the next level on offer.
        Assert.True(Owned("CraneOne"));
        Assert.True(Owned("CraneTwo"));
        Assert.False(Owned("CraneOneFLTwo"));
        Assert.False(Owned("CraneTwoFLTwo"));
        Assert.Equal("Level: 1", Text("CraneBoost/Value"));
        Assert.Equal("Level: 2", Text("FLBoost/Value"));
    }

    [Fact]
    public void ChoosingHighlightsAndDescribesUntilBack()
    {
        OpenStore("POINTS", 150);
        Click("CraneTwo");
        // #FFAB00 marks the chosen item, and #606060 marks every item that is not chosen.
        Assert.Equal(Colour("#FFAB00"), Background("CraneTwo"));
        Assert.Equal(Colour("#606060"), Background("CraneBoost"));
        Assert.Equal("Crane II", Text("DescriptionLabel"));
        Assert.NotEmpty(Text("DescriptionContent"));
        Assert.Equal("Price: 100 points", Text("Description/Price"));
        Assert.True(CanBuy);

        Click("Description/BackButton");
        Assert.True(Shown("MenuUI"));
        Assert.False(Shown("StoreUI"));
        // Going back clears the choice, leaving an empty label and a disabled buy button.
        Assert.Equal(Colour("#606060"), Background("CraneTwo"));
        Assert.Equal("", Text("DescriptionLabel"));
        Assert.False(CanBuy);
    }

    [Fact]
    public void BuyingSpendsPointsStoresTheItemAndReloads()
    {
        OpenStore("POINTS", 350);
        Click("CraneTwo");
        Click("Description/BuyButton");
        // Worked: 350 minus the Crane II price of 100 leaves 250, and the level 0 crane boost then
        // costs 200, leaving 50.
        Assert.Equal(250, PlayerPrefs.GetInt("POINTS"));
        Assert.Equal("true", PlayerPrefs.GetString("OWNS_CRANE_TWO"));
        Assert.False(Shown("StoreUI"));

        // Buying closes the store, so it is reopened to check the new points and ownership.
        Click("MenuUI/StoreButton");
        Assert.Equal("Points: 250", Text("StoreUI/PointsText"));
        Assert.True(Owned("CraneTwo"));
        Click("CraneBoost");
        Click("Description/BuyButton");
        Assert.Equal(1, PlayerPrefs.GetInt("CRANE_BOOST_LEVEL"));
        Assert.Equal(50, PlayerPrefs.GetInt("POINTS"));
    }

    [Fact]
    public void CraneTwoDropsWithQWAndEitherHalf()
    {
        InPlay("OWNS_CRANE_TWO", "true");
        Engine.Step();
        Assert.Equal(2, Tagged("TargetWrapper").Length);
        // Each pair drops the left crane and then the right one, first by Q and then by a touch at
        // x 600, then by a touch at x 100 and then W.
        foreach ((Action left, Action right) in new (Action, Action)[]
        {
            (() => Engine.Key(KeyCode.Q), () => Engine.Touch(600)),
            (() => Engine.Touch(100), () => Engine.Key(KeyCode.W)),
        })
        {
            InPlay("OWNS_CRANE_TWO", "true");
            GameObject leftContainer = Loaded("LeftCrane");
            GameObject rightContainer = Loaded("RightCrane");
            left();
            Engine.Step();
            // After one step the dropped container is at y 20 while the other is still at 21, so
            // each input moves only its own crane.
            Assert.Equal(20, leftContainer.transform.position.y, 3);
            Assert.Equal(21, rightContainer.transform.position.y, 3);
            right();
            Engine.Step();
            Assert.Equal(20, rightContainer.transform.position.y, 3);
        }
    }

    [Fact]
    public void SecondForkliftsDeliverToTheirOwnSlots()
    {
        InPlay("OWNS_CRANE_ONE_FORKLIFT", "true");
        Assert.NotNull(GameObject.Find("RightCrane/RightForklift"));
        ContainerSpawnController slot = GameObject.Find("RightCrane/RightContainerSpawn").GetComponent<ContainerSpawnController>();
        Until(() => slot.container != null, 6);

        InPlay("OWNS_CRANE_TWO", "true", "OWNS_CRANE_TWO_FORKLIFT", "true");
        // With Crane II owned, the second forklift and its spawn slot sit under LeftCrane instead
        // of RightCrane.
        Assert.Null(GameObject.Find("RightCrane/RightForklift"));
        Assert.Null(GameObject.Find("RightCrane/RightContainerSpawn"));
        Assert.NotNull(GameObject.Find("LeftCrane/RightForklift"));
        slot = GameObject.Find("LeftCrane/RightContainerSpawn").GetComponent<ContainerSpawnController>();
        Until(() => slot.container != null, 6);
    }

    [Fact]
    public void BoostsSpeedUpCranesAndForklifts()
    {
        for (int level = 0; level <= 3; level++)
        {
            InPlay("CRANE_BOOST_LEVEL", level, "FORKLIFT_BOOST_LEVEL", level);
            Transform forklift = GameObject.Find("RightCrane/LeftForklift").transform;
            // Waiting until z drops below 110 ensures the forklift is already moving before one
            // step is measured.
            Until(() => forklift.position.z < 110);
            float z = forklift.position.z;
            Engine.Step();
            // Each step moves the forklift 0.5 plus 0.1 per boost level, so level 3 gives 0.8.
            Assert.Equal(0.5f + 0.1f * level, z - forklift.position.z, 3);

            Transform tower = GameObject.Find("RightCrane/Tower").transform;
            Until(() => tower.rotation.y > 0.1f);
            // Taking the tower's rotation as being about y alone, the quaternion's y is sin of
            // half the angle, so 2·asin(y) gives the angle in radians.
            double angle = 2 * Math.Asin(tower.rotation.y);
            Engine.Step();
            // The expected turn is (40 + 10·level) degrees per second times the frame time, so
            // level 2 gives 60·deltaTime degrees.
            Assert.Equal((40 + 10 * level) * Time.deltaTime, (2 * Math.Asin(tower.rotation.y) - angle) * 180 / Math.PI, 3);
        }
    }

    [Fact]
    public void CannotBuyWhatCostsMoreThanThePoints()
    {
        OpenStore("POINTS", 99);
        Click("CraneTwo");
        Assert.Equal("Price: 100 points", Text("Description/Price"));
        Assert.False(CanBuy);
        // Engine.Click is expected to return false for the disabled buy button.
        Assert.False(Engine.Click("Description/BuyButton"));
    }

    [Fact]
    public void OwnedItemsAndBoostsAtLevelThreeCannotBeChosen()
    {
        OpenStore("POINTS", 1000, "CRANE_BOOST_LEVEL", 3);
        // A boost at level 3 carries the owned marker, and clicking it leaves the earlier Crane II
        // choice in place.
        Assert.True(Owned("CraneBoost"));
        Assert.Equal("Level: 3", Text("CraneBoost/Value"));
        Click("CraneTwo");
        Click("CraneBoost");
        Assert.False(CanBuy);
        Assert.Equal(Colour("#FFAB00"), Background("CraneTwo"));
        Assert.Equal("Crane II", Text("DescriptionLabel"));
    }
}
