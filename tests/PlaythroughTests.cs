/*
 * Checks, through a game played past its tutorial, that an action button shows a progress bar only
 * where its unit has progress to show, and that the floating amount a hatch raises is off the
 * screen three seconds later.
 */
using System;
using System.Linq;
using Xunit;

// The HUD's smaller pieces in play: a hatch button's progress bar and the floating amount.
public class PlaythroughTests
{
    static bool ProgressShown(string title)
    {
        // First throws when no live button has that title, so a missing button fails the test here
        // rather than at the assertion.
        ActionButtonController b = UnityEngine.Object.FindObjectsOfType<ActionButtonController>().First(c => c.TitleText == title);
        return b.ProgressBarLabel.gameObject.activeInHierarchy;
    }

    [Fact]
    public void AHatchButtonShowsNoLeftOverProgressAndTheFloatingAmountFades()
    {
        Play play = Play.PastTutorial();
        play.GS.MeatUnits.Find(u => u.UnitType == MEAT_UNIT_TYPE.QUEEN).Count = 10;
        play.GS.CheckTerritoryScreenUnlock();
        play.GS.Meat.Count = 1e6;
        play.Do("press ScreenItemsGrid/000/Button");
        Assert.True(ProgressShown("HATCHERIES"));
        play.Do("press LowerMenuController/MEAT/Button");
        play.Do("press ScreenItemsGrid/001/Button");
        Assert.False(ProgressShown("hatch"));
        play.Do("press hatch");
        play.Do("wait 3");
        Assert.DoesNotContain(play.Screen(), l => l.Contains("FloatingLabelControllerPrefab(Clone)"));
        play.Do("press LowerMenuController/TERRITORY/Button");
        play.Do("press ScreenItemsGrid/001/Button");
        Assert.True(ProgressShown("TWINS"));
        Assert.False(ProgressShown("hatch"));
    }
}
