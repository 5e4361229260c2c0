/*
 * Runs a turn-based battle driven by two timers. Each combat tick adds agility to every living
 * entity's action points and collects those that reach 10. ProcessAttack then walks that list on
 * its own timer: enemies strike, and the walk pauses on the player's entry until the attack button
 * is pressed. Static fields in BattleHandler hold the enemies, the selected target, the UI panels
 * and the Stoptimer and isPlayerTurn flags that keep the two timers from overlapping. StartBattle
 * needs EnemyList and Player set first, and EndBattle tears everything down on a win, a loss or a
 * flight.
 */
namespace LAEngine;

using System;
using System.Collections.Generic;

// БОЕВАЯ СУЩНОСТЬ
public class BattleEntity : IBattleEntity
{
    internal int hp;
    internal int attackDmg;
    internal int agility;
    internal int actionPoint;
    internal int delay;
    internal bool isDeath;

    // Накопление очков действия ( Вернет true, если сущность может ходить )
    public bool AddAction()
    {
        var canAct = false;

        if (!isDeath)
        {
            // Points above 10 carry over, so agility sets the pace: with agility 3 the totals run
            // 3, 6, 9, 12, acting on the fourth tick with 2 left; agility 5 acts every second
            // tick. Dead entities never gain points or act.
            actionPoint += agility;
            if (actionPoint >= 10)
            {
                actionPoint -= 10;
                canAct = true;
            }
        }

        return canAct;
    }

    public virtual void Destroy() { }
    public virtual void Damage(int Dmg) { }
    public virtual void Attack() { }

    /// <summary>
    /// Milliseconds ProcessAttack waits after this entity's action before it handles the next
    /// entry.
    /// </summary>
    public int GetDelay => delay;
}

// ОБРАБОТЧИК БОЯ
public class BattleHandler
{
    internal static Timers.Timer ProcessTimer;
    /// <summary>
    /// True while an action list is being played out; OnCombatTick does nothing until ProcessAttack
    /// reaches the end of its list.
    /// </summary>
    internal static bool Stoptimer;
    /// <summary>
    /// Set when the player's entry is reached; ProcessAttack's timer idles on it and
    /// OnAttackClicked clears it.
    /// </summary>
    internal static bool isPlayerTurn;
    internal static WPFObjects.PictureWPF EnemyPanel;
    internal static WPFObjects.PictureWPF DamagePanel;
    internal static WPFObjects.PictureWPF ArmorPanel;
    internal static WPFObjects.PictureWPF HpPanel;
    internal static WPFObjects.PictureWPF TurnRect;
    internal static Button b_attack;
    internal static Button b_run;
    public static Timers.Timer CombatTimer;
    public static List<IEnemy> EnemyList;
    public static IBattlePlayer Player;
    public static IEnemy SelectedEnemy;
    public static Action OnBattleEndEvent;
    /// <summary>
    /// Count of living enemies: Enemy constructors add one, Enemy.Death removes one, and zero ends
    /// the battle as a win on the next combat tick.
    /// </summary>
    public static int enemyCount;

    // Поочередное выполнение действий участников боя
    internal static void ProcessAttack(List<IBattleEntity> ActionList)
    {
        // Position in ActionList, captured by the timer callback so each tick handles the next
        // entity.
        var i = 0;

        ProcessTimer = new Timers.Timer(100, () =>
        {
            // While the player chooses a target the timer keeps firing but does nothing, so the
            // list resumes only after OnAttackClicked.
            if (isPlayerTurn)
                return;

            if (i == ActionList.Count)
            {
                // End of the list: releases OnCombatTick to collect the next round.
                ProcessTimer.Stop();
                Stoptimer = false;
            }
            else
            {
                // The interval is set before acting, so the next entry is handled this entity's
                // delay later: 2000 ms after an enemy strike, 250 ms after the player's turn.
                ProcessTimer.Interval = ActionList[i].GetDelay;

                // The player's entry does not attack here; it only hands control to the attack
                // button, and the index moves past it so the turn is not repeated.
                if (ActionList[i] is IBattlePlayer)
                {
                    isPlayerTurn = true;
                    TurnRect.Text = "ВАШ ХОД";
                    i++;
                }
                else
                {
                    TurnRect.Text = "ХОД ПРОТИВНИКА";
                    ActionList[i].Attack();
                    i++;
                }
            }
        });
        ProcessTimer.Start();
    }

    // Конец боя ( Win, Lose или Run )
    public static void EndBattle(string Res)
    {
        // Buttons are disabled and both timers stopped first, so no further tick or click can act
        // while the result is pending.
        b_attack.isActive = false;
        b_run.isActive = false;
        CombatTimer.Stop();
        ProcessTimer.Stop();
        Stoptimer = false;
        isPlayerTurn = false;

        if (Res != "Run")
        {
            // On a win or a loss the object on the player's current grid cell is destroyed and
            // cleared; fleeing leaves it in place.
            GameState.Grid[GameState.Player.GetY].NullBasedArray[GameState.Player.GetX].GridObject.Destroy();
            GameState.Grid[GameState.Player.GetY].NullBasedArray[GameState.Player.GetX].GridObject = null;
        }

        // ShowResult runs 1250 ms later; the battle UI stays on screen until then.
        LAEngine.DelayAction(1250, () => ShowResult(Res));
    }

    // Показ результата боя и удаление интерфейса боя
    private static void ShowResult(string Res)
    {
        // Win and Run unblock the world player once the message finishes. Lose instead closes the
        // level, drops both player references and returns to the main menu.
        if (Res == "Win")
        {
            GameState.TransPic.Show("ПОБЕДА", 1000, () => GameState.Player.isBlocked = false);
        }
        else if (Res == "Lose")
        {
            GameState.TransPic.Show("ПОРАЖЕНИЕ", 1000, () =>
            {
                LAEngine.CloseLevel();
                GameState.Player.OnEnterBattleEvent = null;
                GameState.Player.Destroy();
                GameState.Player = null;
                GameState.BgPic.Visible = true;
                Player = null;
                LAEngine.DrawMainMenu();
            });
        }
        else if (Res == "Run")
        {
            GameState.TransPic.Show("ВЫ СБЕЖАЛИ", 1000, () => GameState.Player.isBlocked = false);
        }

        // The teardown below runs right away for every result, while the result message is still
        // showing.
        b_attack.Destroy();
        b_run.Destroy();
        EnemyPanel.Destroy();
        DamagePanel.Destroy();
        ArmorPanel.Destroy();
        HpPanel.Destroy();
        TurnRect.Destroy();

        foreach (var enemy in EnemyList)
            enemy.Destroy();

        // Emptying the list, clearing the selection and zeroing enemyCount leave the static state
        // ready for the next StartBattle.
        EnemyList.Clear();
        OnBattleEndEvent = null;
        SelectedEnemy = null;
        enemyCount = 0;
        GameState.CombatPic.Destroy();
    }

    // Начало боя
    public static void StartBattle()
    {
        b_attack = new Button(167, 692, "rect_button_battle.png", "rect_button_battle_click.png");
        b_attack.Text = "АТАКА";
        b_attack.OnClick += OnAttackClicked;

        b_run = new Button(656, 692, "rect_button_battle.png", "rect_button_battle_click.png");
        b_run.Text = "ПОБЕГ";
        b_run.OnClick += OnRunClicked;

        TurnRect = new WPFObjects.PictureWPF(327, 572, "img\\ui\\rect_battle_turn.png");
        TurnRect = LAEngine.ApplyFontSettings(TurnRect) as WPFObjects.PictureWPF;
        TurnRect.FontSize = 28;

        EnemyPanel = new WPFObjects.PictureWPF(167, 616, "img\\ui\\rect_panel_battle.png");
        EnemyPanel = LAEngine.ApplyFontSettings(EnemyPanel) as WPFObjects.PictureWPF;

        // Names are joined with a five-character separator and the trailing one is cut off, so two
        // enemies A and B show as "A  |  B".
        foreach (var enemy in EnemyList)
            EnemyPanel.Text = EnemyPanel.Text + (enemy.GetName + "  |  ");

        // Text shorter than the separator, as with an empty enemy list, becomes empty instead of
        // being cut.
        EnemyPanel.Text = EnemyPanel.Text.Length >= 5
            ? EnemyPanel.Text.Substring(0, EnemyPanel.Text.Length - 5)
            : "";

        HpPanel = new WPFObjects.PictureWPF(167, 572, "img\\ui\\hp_bar.png");
        ArmorPanel = new WPFObjects.PictureWPF(936, 572, "img\\ui\\rect_battle_mini.png");
        DamagePanel = new WPFObjects.PictureWPF(1041, 572, "img\\ui\\rect_battle_mini.png");

        // Each stat panel gets its icon at the top left before font settings are applied, then
        // shows a player value: HP as current/max, armor and damage as plain numbers.
        var icon = new WPFObjects.PictureWPF(0, 0, "img\\ui\\icon_hp.png");
        HpPanel.AddChild(icon, GraphWPF.Alignment.LeftTop);
        HpPanel = LAEngine.ApplyFontSettings(HpPanel) as WPFObjects.PictureWPF;
        HpPanel.Text = Player.GetHP + "/" + Player.GetMaxHP;

        icon = new WPFObjects.PictureWPF(0, 0, "img\\ui\\icon_armor.png");
        ArmorPanel.AddChild(icon, GraphWPF.Alignment.LeftTop);
        ArmorPanel = LAEngine.ApplyFontSettings(ArmorPanel) as WPFObjects.PictureWPF;
        ArmorPanel.Text = Player.SetGetArmor.ToString();

        icon = new WPFObjects.PictureWPF(0, 0, "img\\ui\\icon_damage.png");
        DamagePanel.AddChild(icon, GraphWPF.Alignment.LeftTop);
        DamagePanel = LAEngine.ApplyFontSettings(DamagePanel) as WPFObjects.PictureWPF;
        DamagePanel.Text = Player.GetDamage.ToString();

        // The combat timer is created here but not started; BattleCell starts it after the battle
        // transition finishes.
        CombatTimer = new Timers.Timer(250, OnCombatTick);
    }

    // << Кнопка атаки >>
    public static void OnAttackClicked()
    {
        // Works only during the player's turn with a target chosen. Clearing isPlayerTurn first
        // lets ProcessAttack move on, and the target is deselected after the hit.
        if (isPlayerTurn && SelectedEnemy != null)
        {
            isPlayerTurn = false;
            Player.Attack();
            SelectedEnemy.Deselect();
        }
    }

    // << Кнопка побега >>
    public static void OnRunClicked()
    {
        b_run.isActive = false;
        EndBattle("Run");
    }

    // Такт боя: сбор участников, готовых ходить
    public static void OnCombatTick()
    {
        // Ticks are skipped while an action list is playing.
        if (Stoptimer)
            return;

        // Checked before actions are gathered, so the win is declared on the first tick after the
        // last enemy dies.
        if (enemyCount <= 0)
        {
            EndBattle("Win");
            return;
        }

        var actionList = new List<IBattleEntity>();

        // Enemies are added in list order and the player last, so in a shared round every ready
        // enemy strikes before the player's turn.
        foreach (var enemy in EnemyList)
            if (enemy.AddAction())
                actionList.Add(enemy);

        if (Player.AddAction())
            actionList.Add(Player);

        // On a tick where nobody reaches 10 points, the points just accumulate until a later tick.
        if (actionList.Count > 0)
        {
            Stoptimer = true;
            ProcessAttack(actionList);
        }
    }
}

// ОБЪЕКТ ПРОТИВНИКА
public class Enemy : BattleEntity, IEnemy, IBattleEntity
{
    internal string name = "";
    internal LSprite Sprite;
    /// <summary>
    /// Set while this enemy is the selected target, so repeated clicks on it are ignored.
    /// </summary>
    internal bool LockThis;
    internal WPFObjects.PictureWPF CirclePic;
    internal WPFObjects.PictureWPF ShadowPic;

    // Создание нового противника
    public Enemy(int x, int y)
    {
        // Each enemy registers its own cleanup on the battle-end event, counts itself into
        // enemyCount and listens for mouse clicks; derived constructors then fill in stats and the
        // sprite.
        BattleHandler.OnBattleEndEvent += () => Destroy();
        BattleHandler.enemyCount++;
        WPFObjects.WPFObjects.OnMouseDown += OnEnemyClick;
    }

    // Выбор противника кликом мыши
    internal void OnEnemyClick(double x, double y, int mb)
    {
        // A click selects this enemy only with button code 1, inside its sprite, and when it is
        // not already selected; the null check covers an enemy whose sprite was destroyed.
        if (Sprite != null && mb == 1 && Sprite.PtInside(x, y) && !LockThis)
            Select();
    }

    // Смерть противника
    internal void Death()
    {
        // Dying marks the entity so AddAction and Attack skip it, drops it from the living count
        // and stops click selection; the sprite stays to play the death animation.
        isDeath = true;
        BattleHandler.enemyCount--;
        WPFObjects.WPFObjects.OnMouseDown -= OnEnemyClick;
        Sprite.PlayAnim("Death");
    }

    internal WPFObjects.PictureWPF GetCircle()
    {
        return CirclePic;
    }

    // Создание тени и круга выбора под спрайтом
    public void CreateCircleShadowPics(int yOffset)
    {
        // Needs Sprite set first. Both pictures sit 65 px left of the sprite position and are
        // measured from its vertical middle; the shadow uses the subclass's offset, the circle a
        // fixed 45, and the circle stays hidden until Select.
        System.Windows.Point pos = Sprite.Pos;
        ShadowPic = new WPFObjects.PictureWPF(pos.X - 65, pos.Y + Sprite.Height / 2.0 - yOffset, "img\\enemy\\shadow.png");
        CirclePic = new WPFObjects.PictureWPF(pos.X - 65, pos.Y + Sprite.Height / 2.0 - 45, "img\\enemy\\circle.png");
        CirclePic.Visible = false;
    }

    public void Select()
    {
        // Only one target at a time: the previous selection is cleared before this enemy is shown,
        // locked and stored.
        if (BattleHandler.SelectedEnemy != null)
            BattleHandler.SelectedEnemy.Deselect();

        CirclePic.Visible = true;
        LockThis = true;
        BattleHandler.SelectedEnemy = this;
    }

    public void Deselect()
    {
        // Acts on whichever enemy is currently selected: hides its circle, unlocks it for clicks
        // and clears the selection.
        BattleHandler.SelectedEnemy.GetCirclePic.Visible = false;
        BattleHandler.SelectedEnemy.SetLockThis = false;
        BattleHandler.SelectedEnemy = null;
    }

    public override void Attack()
    {
        // No strike comes from a dead enemy or once the player has no HP left.
        if (isDeath || BattleHandler.Player.GetHP <= 0)
            return;

        BattleHandler.Player.Damage(attackDmg);
        Sprite.PlayAnim("Attack");
    }

    public override void Damage(int Dmg)
    {
        // HP may go below zero, and any value at or under zero means death: a skeleton with 9 HP
        // hit for 8 keeps 1 and plays Hit, and a second hit leaves -7 and kills it.
        hp -= Dmg;
        if (hp <= 0)
            Death();
        else
            Sprite.PlayAnim("Hit");
    }

    public override void Destroy()
    {
        // Each part is destroyed only if present and then nulled, so a second call does nothing
        // further.
        if (Sprite != null) Sprite.Destroy();
        Sprite = null;
        if (ShadowPic != null) ShadowPic.Destroy();
        ShadowPic = null;
        if (CirclePic != null) CirclePic.Destroy();
        CirclePic = null;
    }

    public string GetName => name;

    public WPFObjects.PictureWPF GetCirclePic => GetCircle();

    public bool SetLockThis
    {
        set => LockThis = value;
    }
}

// СКЕЛЕТ
public class SkeletonEnemy : Enemy
{
    internal SkeletonEnemy(int x, int y) : base(x, y)
    {
        // Stats are set after the base constructor has already registered the enemy. Hit and
        // Attack animations go back to Idle when done; Death gets no follow-up, so nothing returns
        // it to Idle.
        name = "СКЕЛЕТОН";
        hp = 9;
        attackDmg = 5;
        agility = 3;
        delay = 2000;

        Sprite = new LSprite(x, y, "Idle", LAEngine.LoadSprites("enemy\\Skeleton\\idle", 6));
        Sprite.AddAnim("Hit", LAEngine.LoadSprites("enemy\\Skeleton\\hit", 4), 160, false, () => Sprite.PlayAnim("Idle"));
        Sprite.AddAnim("Attack", LAEngine.LoadSprites("enemy\\Skeleton\\attack", 10), 160, false, () => Sprite.PlayAnim("Idle"));
        Sprite.AddAnim("Death", LAEngine.LoadSprites("enemy\\Skeleton\\death", 5), 160, false, null);
        Sprite.PlayAnim("Idle");

        CreateCircleShadowPics(40);
    }
}

// ДРЕВО
public class TreeEnemy : Enemy
{
    internal TreeEnemy(int x, int y) : base(x, y)
    {
        name = "ДРЕВО";
        hp = 15;
        attackDmg = 4;
        // Agility 2 makes this the slowest enemy: it acts on every fifth tick.
        agility = 2;
        delay = 2000;

        Sprite = new LSprite(x, y, "Idle", LAEngine.LoadSprites("enemy\\Sprout\\idle", 4));
        Sprite.AddAnim("Hit", LAEngine.LoadSprites("enemy\\Sprout\\hit", 5), 160, false, () => Sprite.PlayAnim("Idle"));
        Sprite.AddAnim("Attack", LAEngine.LoadSprites("enemy\\Sprout\\attack", 6), 160, false, () => Sprite.PlayAnim("Idle"));
        Sprite.AddAnim("Death", LAEngine.LoadSprites("enemy\\Sprout\\death", 8), 160, false, null);
        Sprite.PlayAnim("Idle");

        CreateCircleShadowPics(45);
    }
}

// ГОЛЕМ
public class GolemEnemy : Enemy
{
    internal GolemEnemy(int x, int y) : base(x, y)
    {
        name = "ГОЛЕМ <БОСС>";
        hp = 30;
        attackDmg = 10;
        // Agility 8 acts on most ticks: 8, then 16 leaves 6, 14 leaves 4, 12 leaves 2, 10 leaves
        // 0, so four actions in five ticks.
        agility = 8;
        delay = 2000;

        Sprite = new LSprite(x, y, "Idle", LAEngine.LoadSprites("enemy\\Golem\\idle", 6));
        Sprite.AddAnim("Hit", LAEngine.LoadSprites("enemy\\Golem\\hit", 4), 160, false, () => Sprite.PlayAnim("Idle"));
        Sprite.AddAnim("Attack", LAEngine.LoadSprites("enemy\\Golem\\attack", 8), 160, false, () => Sprite.PlayAnim("Idle"));
        Sprite.AddAnim("Death", LAEngine.LoadSprites("enemy\\Golem\\death", 10), 160, false, null);
        Sprite.PlayAnim("Idle");

        CreateCircleShadowPics(45);
    }
}

// ИГРОК В БОЮ
public class BattlePlayer : BattleEntity, IBattlePlayer, IBattleEntity
{
    internal int max_hp;
    internal int armor;

    // Создание игрока из сохраненных данных
    public BattlePlayer()
    {
        // Current HP and armor come from the saved user data, while max HP, damage and agility are
        // fixed values.
        var loader = new LALoader("data/userdata.json");
        max_hp = 20;
        hp = loader.GetValue<int>("$.hp");
        armor = loader.GetValue<int>("$.armor");
        attackDmg = 8;
        agility = 5;
        delay = 250;
    }

    // Смерть игрока
    internal void Death()
    {
        PABCSystem.PABCSystem.Writeln("Игрок проиграл");
        // The loss is handled entirely by EndBattle; hp is already 0 when this runs.
        BattleHandler.EndBattle("Lose");
    }

    public override void Attack()
    {
        if (BattleHandler.SelectedEnemy != null)
            BattleHandler.SelectedEnemy.Damage(attackDmg);
    }

    public void AddHP(int val)
    {
        // Healing is capped at max_hp: 15 HP plus 10 gives 20.
        hp += val;
        if (hp > max_hp)
            hp = max_hp;
    }

    public override void Damage(int Dmg)
    {
        // Armor is subtracted from each hit, but at least 1 damage lands: a hit of 5 against armor
        // 3 deals 2, and against armor 10 it deals 1.
        Dmg -= armor;
        if (Dmg <= 0)
            Dmg = 1;

        hp -= Dmg;
        if (hp <= 0)
        {
            // HP is clamped to 0 and the panel updated before Death, so a lost battle shows 0/max.
            hp = 0;
            BattleHandler.HpPanel.Text = hp + "/" + max_hp;
            Death();
        }
        else
            BattleHandler.HpPanel.Text = hp + "/" + max_hp;
    }

    public int GetHP => hp;

    public int GetMaxHP => max_hp;

    public int GetDamage => attackDmg;

    public int SetGetArmor
    {
        get => armor;
        set => armor = value;
    }
}
