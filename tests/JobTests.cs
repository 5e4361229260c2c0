/*
 * Checks whole game tasks from the outside, each test in its own Game process. Tests send keys and
 * clicks and then compare screen lines, the player's pixel position and the compact save JSON.
 * Positions move in 48-px cells from the start cell 48 96.
 */
using System.Linq;
using Xunit;

namespace LittleAdventure.Tests;

// Задачи игры, как их выполняет игрок: dotnet LittleAdventure.dll и ввод заглушки
public class JobTests
{
    /// <summary>
    /// Builds the same compact JSON that Saved returns, with keys in this order. Example:
    /// UserData("level0", 20, 0) gives {"current_level":"level0","hp":20,"armor":0}.
    /// </summary>
    static string UserData(string level, int hp, int armor) => $"{{\"current_level\":\"{level}\",\"hp\":{hp},\"armor\":{armor}}}";

    [Fact]
    public void Start_ShowsMenuWithInactiveContinue()
    {
        using var game = new Game();
        var screen = game.Screen();
        Assert.Contains("0 0 1296 768 img/MainMenuField1.png \"\"", screen);
        // Apart from the background, the menu consists of exactly these five buttons, listed
        // bottom to top.
        Assert.Equal(new[] { "ПРОДОЛЖИТЬ", "НОВАЯ ИГРА", "ПРАВИЛА", "О ПРОЕКТЕ", "ВЫХОД" }, screen.Skip(1).Select(line => line.Split('"')[1]));
        game.Click("ПРОДОЛЖИТЬ");
        // An unchanged screen shows that ПРОДОЛЖИТЬ does nothing with the default save.
        Assert.Equal(screen, game.Screen());
    }

    [Fact]
    public void NewGame_LoadsLevel0AndWaitsForSpace()
    {
        using var game = new Game();
        game.Click("НОВАЯ ИГРА");
        game.WaitFor("НАЖМИТЕ ПРОБЕЛ");
        Assert.Equal(UserData("level0", 20, 0), game.Saved());
        Assert.DoesNotContain(game.Screen(), line => line.Contains("MainMenuField1"));
        game.Send("key Right");
        // Before Space the player cannot move. After Space one Right moves it one cell, from 48 to
        // 96.
        Assert.Equal("48 96", game.Player());
        game.Send("key Space", "key Right");
        Assert.Equal("96 96", game.Player());
    }

    [Fact]
    public void Walk_StopsAtWallsEdgeAndBlockingMessage()
    {
        using var game = new Game();
        game.NewGame();
        // A and D act like Left and Right, and W and S like Up and Down. The presses that leave
        // the position unchanged are Up at the start, A at column 0 and D at 96 96.
        foreach (var (key, at) in new[] { ("Up", "48 96"), ("Left", "0 96"), ("A", "0 96"), ("D", "48 96"), ("Right", "96 96"), ("D", "96 96"), ("S", "96 144"), ("W", "96 96"), ("Down", "96 144") })
        {
            game.Send("key " + key);
            Assert.Equal(at, game.Player());
        }
    }

    [Fact]
    public void Message_TypesFinishesAndClosesWithE()
    {
        using var game = new Game();
        game.NewGame();
        // The first Right reaches 96 96. The second is blocked but turns the player right, so E
        // uses the object in front.
        game.Send("key Right", "key Right", "key E");
        game.WaitFor("\"ПРИВЕТ, ПУТНИК!\"");
        // The Down sent while the message is open does not move the player. The two E presses lead
        // to the second message, checked in full.
        game.Send("key Down", "key E", "key E");
        Assert.Contains(game.Screen(), line => line.EndsWith(" img/ui/rect_game_big.png \"ЗА ЭТОЙ ДВЕРЬЮ НАЧИНАЕТСЯ ТВОЁ НЕБОЛЬШОЕ ПРИКЛЮЧЕНИЕ. БЕРЕГИСЬ СКЕЛЕТОВ!\""));
        Assert.Equal("96 96", game.Player());
        game.Send("key E", "key Down");
        Assert.DoesNotContain(game.Screen(), line => line.Contains("rect_game_big"));
        Assert.Equal("96 144", game.Player());
    }

    [Fact]
    public void Pickups_HealAndArmorOnce()
    {
        // The starting hp of 10 is below 20, so the potion's +5 can be seen in the save.
        using var game = new Game(UserData("", 10, 0));
        game.NewGame();
        game.Send("key Down", "key Down", "key E");
        game.WaitFor("\"ВЫ ВЫПИЛИ ЗЕЛЬЕ: +5 ЗДОРОВЬЯ\"");
        game.Send("key E", "key E");
        // After closing, both the message and the potion sprite are gone, so the potion cannot be
        // used again.
        Assert.DoesNotContain(game.Screen(), line => line.Contains("rect_game_big") || line.Contains("potion"));
        game.Send("key Down", "key E");
        game.WaitFor("\"ВЫ НАДЕЛИ БРОНЮ: 2 ЗАЩИТЫ\"");
        game.Send("key E", "key Up", "key Up", "key Right", "key E");
        game.WaitFor("НАЖМИТЕ ПРОБЕЛ");
        // Reaching the next level saves the changed stats: hp 10 + 5 = 15 and armor 2.
        Assert.Equal(UserData("level1", 15, 2), game.Saved());
    }

    [Fact]
    public void Battle_WonWhenAllEnemiesDie()
    {
        using var game = new Game(UserData("", 20, 1));
        game.NewGame();
        var screen = game.EnterBattle();
        // The two spaces around the bar in the enemy names are part of the expected text. One
        // small panel shows the saved armor of 1.
        foreach (var text in new[] { "\"СКЕЛЕТОН  |  ДРЕВО\"", "img/ui/hp_bar.png \"20/20\"", "img/ui/rect_battle_mini.png \"1\"", "img/ui/rect_battle_mini.png \"8\"" })
            Assert.Contains(screen, line => line.EndsWith(text));
        game.Click("АТАКА");
        game.ClickOn(game.Screen().First(line => line.Contains("img/enemy/Skeleton/")));
        // Clicking a skeleton after АТАКА puts the selection circle on the screen.
        Assert.Contains(game.Screen(), line => line.Contains("img/enemy/circle.png"));
        game.Click("АТАКА");
        Assert.Contains(game.Screen(), line => line.Contains("img/enemy/Skeleton/hit"));
        // hp drops to 16/20 on some screen before victory.
        Assert.Contains("\"16/20\"", game.Fight("ПОБЕДА"));
        game.WaitFor("rect_transition", false);
        // After victory the battle marker is removed, so the cell can be crossed: Down moves on
        // from 96 192 to 96 240.
        Assert.DoesNotContain(game.Screen(), line => line.Contains("marker"));
        game.Send("key Down");
        Assert.Equal("96 240", game.Player());
    }

    [Fact]
    public void Battle_RunAway()
    {
        using var game = new Game();
        game.NewGame();
        game.EnterBattle();
        game.Click("ПОБЕГ");
        game.WaitFor("ВЫ СБЕЖАЛИ");
        game.WaitFor("rect_transition", false);
        game.Send("key Up");
        // After running away the marker stays, and the player is still on its cell at 96 192, so
        // Up gives 96 144.
        Assert.Equal("96 144", game.Player());
        Assert.Contains(game.Screen(), line => line.Contains("marker"));
    }

    [Fact]
    public void Battle_LostAtZeroHpBackToMenu()
    {
        // With 1 hp, any hit that gets through ends the fight in defeat.
        using var game = new Game(UserData("", 1, 0));
        game.NewGame();
        game.EnterBattle();
        game.Fight("ПОРАЖЕНИЕ");
        game.WaitFor("\"НОВАЯ ИГРА\"");
        Assert.Contains(game.Screen(), line => line.Contains("img/MainMenuField1.png"));
    }

    [Fact]
    public void NextLevel_SavesAndLoadsLevel1()
    {
        using var game = new Game();
        game.NewGame();
        game.Send("key Right", "key Down", "key E");
        game.WaitFor("НАЖМИТЕ ПРОБЕЛ");
        Assert.Equal(UserData("level1", 20, 0), game.Saved());
        game.Send("key Space");
        Assert.Contains(game.Screen(), line => line.Contains("level1.png"));
        // level1 places the player at 576 384, and the save keeps hp 20 and armor 0.
        Assert.Equal("576 384", game.Player());
    }

    [Fact]
    public void Continue_LoadsSavedLevelHpAndArmor()
    {
        using var game = new Game(UserData("level1", 13, 3));
        game.Click("ПРОДОЛЖИТЬ");
        game.WaitFor("НАЖМИТЕ ПРОБЕЛ");
        game.Send("key Space", "key Right");
        var screen = game.WaitFor("img/ui/hp_bar.png");
        Assert.Contains(screen, line => line.Contains("level1.png"));
        Assert.Contains(screen, line => line.EndsWith("img/ui/hp_bar.png \"13/20\""));
        // Both panels take the loaded values from the save, 13 and 3, rather than defaults.
        Assert.Contains(screen, line => line.EndsWith("img/ui/rect_battle_mini.png \"3\""));
    }

    [Fact]
    public void Rules_TurnPagesAndBackToMenu()
    {
        using var game = new Game();
        game.Click("ПРАВИЛА");
        game.WaitFor("ПРАВИЛА (1/3)");
        game.Click("СЛЕДУЮЩИЙ");
        game.WaitFor("ПРАВИЛА (2/3)");
        game.Click("ПРЕДЫДУЩИЙ");
        // The second ПРЕДЫДУЩИЙ is pressed on page 1, and the page stays 1/3.
        game.Click("ПРЕДЫДУЩИЙ");
        game.WaitFor("ПРАВИЛА (1/3)");
        game.Click("В МЕНЮ");
        var screen = game.WaitFor("\"НОВАЯ ИГРА\"");
        Assert.DoesNotContain(screen, line => line.Contains("rect_rules") || line.Contains("СЛЕДУЮЩИЙ"));
        // Six lines mean the background plus the five menu buttons, so nothing from the rules is
        // left.
        Assert.Equal(6, screen.Length);
    }

    [Fact]
    public void About_ShowsTextAndClosesWithOk()
    {
        using var game = new Game();
        game.Click("О ПРОЕКТЕ");
        game.WaitFor("LITTLE ADVENTURE");
        game.Click("ОК");
        game.WaitFor("LITTLE ADVENTURE", false);
        game.Click("ПРАВИЛА");
        // Opening the rules after ОК shows that the menu buttons work again.
        game.WaitFor("ПРАВИЛА (1/3)");
    }

    [Fact]
    public void Exit_PrintsAndEnds()
    {
        using var game = new Game();
        game.Click("ВЫХОД");
        // Screen inside Click has already consumed its listing, so the next line is the exit
        // message. Halt in the PABCSystem stub exits with code 0.
        Assert.Equal("Игра закрыта!", game.ReadLine());
        game.Process.WaitForExit(20000);
        Assert.Equal(0, game.Process.ExitCode);
    }
}
