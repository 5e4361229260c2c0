/*
 * Starts the game through Redraw, then feeds the keys read by the input loop to the game state.
 */
namespace LAEngine;

using System.Windows.Input;

// Функция, вызываемая кнопкой подменю
public delegate void ActionCallback();

// ЗАПУСК ИГРЫ
public partial class LAEngine
{
    public static void Main()
    {
        WPFObjects.WPFObjects.Redraw(StartGame);
        WPFObjects.WPFObjects.OnKeyDown += OnKeyDown;
        WPFObjects.WPFObjects.ReadInput();
    }

    // << Нажатие клавиши >>
    internal static void OnKeyDown(Key key)
    {
        // Space is checked before the block test: a shown transition blocks the player, yet space
        // must still hide it.
        if (key == Key.Space && GameState.TransPic.CanHide)
            GameState.TransPic.Hide();

        if (GameState.Player == null || GameState.Player.isBlocked)
            return;

        // E advances an open dialog first; the player uses the grid only when NextMessage returns
        // false.
        if (key == Key.E && !GameState.DialogHandler.NextMessage())
            GameState.Player.UseGrid();
        else if (key == Key.Up || key == Key.W)
            GameState.Player.MoveOn(0, -1, "up");
        else if (key == Key.Down || key == Key.S)
            GameState.Player.MoveOn(0, 1, "down");
        else if (key == Key.Left || key == Key.A)
            GameState.Player.MoveOn(-1, 0, "left");
        else if (key == Key.Right || key == Key.D)
            GameState.Player.MoveOn(1, 0, "right");
    }
}
