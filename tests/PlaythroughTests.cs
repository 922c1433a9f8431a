using System;
using System.Linq;
using Xunit;

// Faults a player met in a play-through from a new game.
public class PlaythroughTests
{
    static bool ProgressShown(string title)
    {
        ActionButtonController b = UnityEngine.Object.FindObjectsOfType<ActionButtonController>().First(c => c.TitleText == title);
        return b.ProgressBarLabel.gameObject.activeInHierarchy;
    }

    [Fact]
    public void AHatchButtonShowsNoLeftOverProgressAndTheFloatingAmountFades()
    {
        Play play = new Play();
        foreach (DIALOG_SEQUENCE d in Enum.GetValues(typeof(DIALOG_SEQUENCE))) play.GS.DialogsFinished.Add((int)d);
        play.Do("press AgreeButton");
        play.Do("wait 12");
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

    [Fact]
    public void AGameWithCrystalsAndGoldBugsOnTheHudLoadsAfterARestart()
    {
        Play play = Play.NewGame();
        play.GS.DialogsFinished.Add((int)DIALOG_SEQUENCE.WELCOME);           // its dialog would cover the HUD
        play.GS.AdjustPlayerStat(PLAYER_STAT_TYPE.CRYSTAL_EARNED, 1);
        play.GS.AdjustPlayerStat(PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED, 1);
        play.GS.Crystal.Count = 7;
        play.Do("wait 1");

        Play again = play.Restart();
        again.Do("wait 12");

        Assert.DoesNotContain(again.Log, l => l.StartsWith("Exception:"));
        Assert.Equal("Larva", again.Label("ScreenTitleLabel"));
        Assert.Equal("7", again.Label("CrystalCountLabel"));
    }
}
