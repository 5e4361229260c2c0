/*
 * Keeps the player's grid position and facing, turns and steps it one cell at a time, and lets it
 * use the object on its own cell or on the cell it faces. MoveOn and UseGrid both read
 * GameState.Grid, indexed row first as [y][x]. SetPos moves x, y and the sprite together.
 * isBlocked and isUsing stop all movement, and OnMoveEvent fires only after a step really happens.
 */
namespace LAEngine;

using System;

// ОБЪЕКТ ИГРОКА В МИРЕ
public class PlayerWorld : IPlayerWorld
{
    internal LSprite Sprite;
    internal int x;
    internal int y;
    internal int dirX;
    /// <summary>
    /// Facing starts as (0, 1), so before any key is pressed UseGrid looks at the cell below.
    /// </summary>
    internal int dirY = 1;
    internal bool isUsing;

    // Новый игрок стоит, пока экран перехода не скрыт
    public PlayerWorld(int x, int y)
    {
        Sprite = new LSprite(x, y, "down", LAEngine.LoadSprite("player\\down"));
        foreach (var dir in new[] { "up", "left", "right" })
            Sprite.AddAnim(dir, LAEngine.LoadSprite("player\\" + dir), 160, true, null);
        (this.x, this.y, isBlocked) = (x, y, true);
    }

    /// <summary>
    /// Columns 0 to 26 inclusive; rows use levelGridArr's own bounds. Callers check this before
    /// indexing the grid.
    /// </summary>
    internal static bool InGrid(int x, int y) => x >= 0 && x <= 26 && y >= levelGridArr.LowerIndex && y <= levelGridArr.UpperIndex;

    // Поворот в сторону dir и шаг на одну клетку
    public void MoveOn(int x, int y, string dir)
    {
        // While blocked or using, the player neither turns nor steps.
        if (isBlocked || isUsing)
            return;

        (dirX, dirY) = (x, y);
        Sprite.PlayAnim(dir);

        // Facing is already updated here, so a step into a wall or edge still turns the player,
        // and UseGrid then targets that cell. Example: at (1, 2), MoveOn(1, 0, "right") checks
        // Grid[2][2].
        if (!InGrid(this.x + x, this.y + y) || GameState.Grid[this.y + y][this.x + x].CantGet)
            return;

        SetPos(this.x + x, this.y + y);
        if (OnMoveEvent != null) OnMoveEvent();
    }

    // << Использование объекта на своей клетке, иначе на клетке впереди >>
    public void UseGrid()
    {
        var obj = GameState.Grid[y][x].GridObject;
        // The player's own cell wins. The cell in front is only used if the own cell is empty and
        // the front cell lies inside the grid.
        if (obj == null && InGrid(x + dirX, y + dirY))
            obj = GameState.Grid[y + dirY][x + dirX].GridObject;
        if (obj != null)
            obj.Use();
    }

    public void SetPos(int x, int y)
    {
        (this.x, this.y) = (x, y);
        Sprite.MoveTo(x, y);
    }

    public void Destroy() => Sprite.Destroy();

    public int GetX => x;
    public int GetY => y;
    public bool isBlocked { get; set; }
    public bool SetUsing { set => isUsing = value; }
    public Action OnMoveEvent { get; set; }
    public Action OnEnterBattleEvent { get; set; }
}
