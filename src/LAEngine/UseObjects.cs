/*
 * Defines the things a player can use on the map: a base that does nothing, a message that opens a
 * dialogue, a level exit, one-time pickups that change player stats and report it in a dialogue,
 * and a battle point. The battle point listens for player moves and, when the player steps on its
 * cell, builds the enemy list and starts the battle.
 */
namespace LAEngine;

using System.Collections.Generic;


// ОБЪЕКТ ИСПОЛЬЗУЕМОГО ПРЕДМЕТА
public class UseObject : IUseObject
{
    public UseObject() { }
    
    public virtual void Use() { }
    public virtual void Destroy() { }
}

// КЛАСС ИГРОВОГО ДИАЛОГА
public class MessageCell : UseObject
{
    internal string[] messages;
    
    public MessageCell(string[] messages)
    {
        this.messages = messages;
    }
    
    // << Чтение диалога >>
    public override void Use()
    {
        if (GameState.DialogHandler != null) GameState.DialogHandler.StartDialog(messages);
    }
}

// КЛАСС ПЕРЕХОДА НА ДРУГОЙ УРОВЕНЬ
public class NextLevelCell : UseObject
{
    internal string levelName;

    public NextLevelCell(string levelName)
    {
        this.levelName = levelName;
    }

    // << Переход на уровень >>
    public override void Use()
    {
        LAEngine.ChangeLevel(levelName);
    }
}

// КЛАСС ПОДБИРАЕМОГО ПРЕДМЕТА
public class Pickup : UseObject
{
    internal int amount;
    internal WPFObjects.PictureWPF pic;

    public Pickup(int x, int y, int amount, string image)
    {
        this.amount = amount;
        // Tile coordinates become pixels at 48 per tile, so tile 3 is drawn at 144.
        pic = new WPFObjects.PictureWPF(x * 48, y * 48, image);
    }

    // Действие предмета ( вернет строку для диалога )
    internal virtual string Take() => "";

    // << Подбор предмета ( один раз ) >>
    public override void Use()
    {
        // pic doubles as a used flag: Destroy nulls it, so a second Use does nothing.
        if (pic == null)
            return;
        Destroy();
        GameState.DialogHandler.StartDialog(Take());
    }

    public override void Destroy()
    {
        if (pic != null) pic.Destroy();
        pic = null;
    }
}

// КЛАСС ЗЕЛЬЯ
public class PotionPickup : Pickup
{
    public PotionPickup(int x, int y, int amount) : base(x, y, amount, "img\\items\\potion.png") { }

    internal override string Take()
    {
        // Healing goes through AddHP, so it cannot exceed max HP.
        BattleHandler.Player.AddHP(amount);
        return "ВЫ ВЫПИЛИ ЗЕЛЬЕ: +" + amount + " ЗДОРОВЬЯ";
    }
}

// КЛАСС БРОНИ
public class ArmorPickup : Pickup
{
    public ArmorPickup(int x, int y, int amount) : base(x, y, amount, "img\\items\\armor.png") { }

    internal override string Take()
    {
        // Armor is replaced, not added: picking up 2 after 3 leaves 2.
        BattleHandler.Player.SetGetArmor = amount;
        return "ВЫ НАДЕЛИ БРОНЮ: " + amount + " ЗАЩИТЫ";
    }
}

// КЛАСС ТОЧКИ БОЯ
public class BattleCell : UseObject
{
    internal int x;
    internal int y;
    internal string[] enemyNames;
    internal WPFObjects.PictureWPF pic;

    public BattleCell(int x, int y, string[] enemyNames)
    {
        (this.x, this.y, this.enemyNames) = (x, y, enemyNames);
        pic = new WPFObjects.PictureWPF(x * 48, y * 48, "img\\enemy\\marker.png");
        GameState.Player.OnMoveEvent += OnPlayerMove;
    }

    // Начало боя, когда игрок встал на клетку
    internal void OnPlayerMove()
    {
        // Every player move reaches every battle point; only the one on the player's cell reacts.
        if (GameState.Player.GetX != x || GameState.Player.GetY != y)
            return;

        GameState.Player.isBlocked = true;
        if (GameState.Player.OnEnterBattleEvent != null) GameState.Player.OnEnterBattleEvent();
        GameState.CombatPic = new WPFObjects.PictureWPF(0, 0, "img\\BattleField1.png");

        // Enemies are spaced six apart on row 5, at x 6, 12 and 18 for the first three names, and
        // any name other than Skeleton or Tree makes a golem. The list must be built before
        // StartBattle, which reads it for the name panel.
        BattleHandler.EnemyList = new List<IEnemy>();
        for (var i = 0; i < enemyNames.Length; i++)
            BattleHandler.EnemyList.Add(enemyNames[i] switch
            {
                "Skeleton" => new SkeletonEnemy(6 + i * 6, 5),
                "Tree" => new TreeEnemy(6 + i * 6, 5),
                _ => new GolemEnemy(6 + i * 6, 5)
            });

        BattleHandler.StartBattle();
        // Combat ticks begin only after the transition message finishes.
        GameState.TransPic.Show("БОЙ!", 1000, () => BattleHandler.CombatTimer.Start());
    }

    public override void Destroy()
    {
        if (pic != null) pic.Destroy();
        pic = null;
        // Unsubscribing keeps a destroyed battle point from starting a battle.
        GameState.Player.OnMoveEvent -= OnPlayerMove;
    }
}
