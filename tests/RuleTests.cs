/*
 * Tests single engine rules inside the test process, without starting the game. The screen is read
 * by sending the stub's "screen" command into a StringWriter.
 */
using System.IO;
using System.Linq;
using LAEngine;
using Xunit;

namespace LittleAdventure.Tests;

// Правила, на которых стоят задачи, и подменю подтверждения -- в процессе теста
public class RuleTests
{
    static string Screen()
    {
        var output = new StringWriter();
        WPFObjects.WPFObjects.Command("screen", output);
        return output.ToString();
    }

    [Fact]
    public void ConfirmMenu_EachButtonRunsItsCallbackAndCloses()
    {
        // At y 456, x 512 lands on ОК and x 784 on ОТМЕНА. Each run checks the callback that fired
        // and that the whole menu closed.
        foreach (var (x, expected) in new[] { (512, "ok"), (784, "cancel") })
        {
            var ran = "";
            LAEngine.LAEngine.DrawConfirmMenu("ТОЧНО?", () => ran = "ok", () => ran = "cancel");
            Assert.Contains("img/ui/rect_confirm.png \"ТОЧНО?\"", Screen());
            WPFObjects.WPFObjects.Command($"click {x} 456", TextWriter.Null);
            Assert.Equal(expected, ran);
            Assert.DoesNotMatch("ТОЧНО|\"ОК\"|\"ОТМЕНА\"", Screen());
        }
    }

    [Fact]
    public void BattlePlayer_ArmorLeavesAtLeastOneDamageAndHealStopsAtMax()
    {
        // Damage writes its result to HpPanel, so a panel must exist first.
        BattleHandler.HpPanel = new WPFObjects.PictureWPF(0, 0, "img\\ui\\hp_bar.png");
        var player = new BattlePlayer { hp = 20, armor = 2 };
        // A hit of 5 minus armor 2 takes 3, so 20 - 3 = 17.
        player.Damage(5);
        Assert.Equal("17/20", BattleHandler.HpPanel.Text);
        player.SetGetArmor = 10;
        // A hit of 5 against armor 10 would be negative, yet at least 1 gets through: 17 - 1 = 16.
        player.Damage(5);
        Assert.Equal(16, player.GetHP);
        player.AddHP(10);
        // Healing 10 from 16 stops at the maximum of 20.
        Assert.Equal(20, player.GetHP);
    }

    [Fact]
    public void AddAction_ActsEachTenPointsAndNeverWhenDead()
    {
        var entity = new BattleEntity { agility = 3 };
        // Consistent with adding 3 per call and acting on reaching 10, keeping the rest: 3, 6, 9,
        // 12 → act, then 2, 5, 8, 11 → act.
        Assert.Equal(new[] { false, false, false, true, false, false, true }, Enumerable.Range(0, 7).Select(_ => entity.AddAction()));
        entity.isDeath = true;
        Assert.DoesNotContain(true, Enumerable.Range(0, 10).Select(_ => entity.AddAction()));
    }

    [Fact]
    public void LALoader_SavedValueIsReadBack()
    {
        var path = Path.GetTempFileName();
        // The copy keeps data/userdata.json in the test output unchanged. A new LALoader then
        // proves the values are read back from disk, and that armor stays 0.
        File.Copy("data/userdata.json", path, true);
        var loader = new LALoader(path);
        loader.SetValue("$.current_level", "level1");
        loader.SetValue("$.hp", 7);
        loader.SaveFile();
        loader = new LALoader(path);
        Assert.Equal(("level1", 7, 0), (loader.GetValue<string>("$.current_level"), loader.GetValue<int>("$.hp"), loader.GetValue<int>("$.armor")));
        File.Delete(path);
    }
}
