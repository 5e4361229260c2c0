/*
 * Drives the game's menus and level flow through static methods on LAEngine. StartGame sets up the
 * window and creates shared GameState objects, then draws the main menu. Menu buttons lead to
 * ChangeLevel, which closes the current level, saves progress to userdata.json and calls
 * LoadLevel. LoadLevel reads the LDtk project file and fills GameState.Grid with cell objects.
 * Screens are built from buttons whose handlers destroy their own widgets before drawing the next
 * screen, so only one menu is live at a time. GameState and BattleHandler.Player are the state
 * shared across all of these.
 */
using System;
using System.Linq;
using GraphWPF;
using WPFObjects;
using Newtonsoft.Json.Linq;

namespace LAEngine
{
    /// <summary>
    /// Интерфейс обработчика диалогов.
    /// </summary>
    public interface IDialogHandler
    {
        void StartDialog(params string[] messages);
        bool NextMessage();
    }

    /// <summary>
    /// Интерфейс объекта сцены боя.
    /// </summary>
    public interface IBattleEntity
    {
        void Destroy();
        void Damage(int Dmg);
        void Attack();
        bool AddAction();
        int GetDelay { get; }
    }

    /// <summary>
    /// Интерфейс боевого игрока.
    /// </summary>
    public interface IBattlePlayer : IBattleEntity
    {
        void AddHP(int val);
        int GetHP { get; }
        int GetMaxHP { get; }
        int GetDamage { get; }
        int SetGetArmor { get; set; }
    }

    /// <summary>
    /// Интерфейс сущности босса.
    /// </summary>
    public interface IEnemy : IBattleEntity
    {
        void Select();
        void Deselect();
        string GetName { get; }
        WPFObjects.PictureWPF GetCirclePic { get; }
        bool SetLockThis { set; }
    }

    /// <summary>
    /// Интерфейс анимации.
    /// </summary>
    public interface ITransitionPic
    {
        void Show(Action p = null, int delay = -1);
        void Show(string message, int delay = -1, Action p = null);
        void Hide();
        void ToFront();
        bool CanHide { get; }
    }

    /// <summary>
    /// Интерфейс объекта карты, использующего игрока.
    /// </summary>
    public interface IUseObject
    {
        void Use();
        void Destroy();
    }

    /// <summary>
    /// Интерфейс объекта игрока в "мире".
    /// </summary>
    public interface IPlayerWorld
    {
        void UseGrid();
        void MoveOn(int x, int y, string dir);
        void Destroy();
        void SetPos(int x, int y);
        int GetX { get; }
        int GetY { get; }
        bool isBlocked { get; set; }
        bool SetUsing { set; }
        Action OnMoveEvent { get; set; }
        Action OnEnterBattleEvent { get; set; }
    }

    /// <summary>
    /// Класс с функциями для работы с игрой.
    /// </summary>
    [Engine]
    public partial class LAEngine
    {
        /// <summary>
        /// Функция для вызова функции с задержкой.
        /// </summary>
        /// <param name="delay">Задержка в миллисекундах.</param>
        /// <param name="p">Функция, которая будет вызвана (procedure).</param>
        public static void DelayAction(int delay, Action p)
        {
            // t is declared before it is assigned so the lambda can refer to its own timer.
            Timers.Timer t = null;
            t = new Timers.Timer(delay, () =>
            {
                // Stops the timer inside its own tick, before the callback runs.
                t.Stop();
                p();
            });
            t.Start();
        }
        /// <summary>
        /// Функция, проверяющая, находится ли точка внутри объекта.
        /// </summary>
        /// <param name="x">Координата x.</param>
        /// <param name="y">Координата y.</param>
        /// <param name="obj">Объект игры.</param>
        /// <returns>true, если точка таковая.</returns>
        public static bool PtInside(double x, double y, WPFObjects.ObjectWPF obj)
        {
            // Uses strict comparisons, so points on the edges count as outside. For example, with
            // LeftTop.X = 10 and RightTop.X = 20, x = 10 gives false and x = 15 gives true.
            return (x > obj.LeftTop.X) && (x < obj.RightTop.X) && (y > obj.LeftTop.Y) && (y < obj.RightBottom.Y);
        }
        /// <summary>
        /// Функция для изменения изображения.
        /// </summary>
        /// <param name="from">Исходный объект.</param>
        /// <param name="to">Строка, путь к новому изображению.</param>
        public static void ChangePicture(ref WPFObjects.PictureWPF from, string to)
        {
            // Keeps the old object so its LeftTop can be read for the new picture before the old
            // one is destroyed; through ref, the caller's variable ends up pointing at the
            // replacement.
            var t = from;
            from = new PictureWPF(t.LeftTop, to);
            t.Destroy();
        }
        /// <summary>
        /// Функция, возвращающая объект с изменёнными параметрами текста.
        /// </summary>
        /// <param name="obj">Объект.</param>
        /// <returns>Объект с настроенными параметрами шрифта.</returns>
        public static ObjectWPF ApplyFontSettings(ObjectWPF obj)
        {
            obj.FontName = "GranaPadano";
            obj.FontColor = WPFObjects.WPFObjects.ARGB(255, 255, 214, 0);
            obj.FontSize = 32;
            obj.TextAlignment = Alignment.Center;
            // Returns the same object it was given, which is why callers can cast the result back
            // with as PictureWPF.
            return obj;
        }
        /// <summary>
        /// Функция, освобождающая ресурсы от уровня.
        /// </summary>
        public static void CloseLevel()
        {
            // LevelPic acts as the marker that a level is loaded; it is set to null below, so a
            // second call does nothing.
            if (GameState.LevelPic != null)
            {
                GameState.LevelPic.Destroy();
                GameState.LevelPic = null;
                // Column bound 26 gives 27 columns per row; each existing grid object is destroyed
                // before the whole grid is replaced.
                for (var i = levelGridArr.LowerIndex; i <= levelGridArr.UpperIndex; i++)
                    for (var j = 0; j <= 26; j++)
                        if (GameState.Grid[i][j].GridObject != null) GameState.Grid[i][j].GridObject.Destroy();
                GameState.Grid = new levelGridArr();
            }
        }
        /// <summary>
        /// Функция, меняющая уровень.
        /// </summary>
        /// <param name="lname">Строка -- идентификатор будущего уровня.</param>
        public static void ChangeLevel(string lname)
        {
            // The old level is cleared before the new one fills GameState.Grid, because LoadLevel
            // only writes cells that have entities.
            CloseLevel();
            var loader = new LALoader("data/userdata.json");
            loader.SetValue<string>("$.current_level", lname);
            // Before the first level is loaded there is no battle player yet, so only the level
            // name is saved.
            if (BattleHandler.Player != null)
            {
                loader.SetValue<int>("$.hp", BattleHandler.Player.GetHP);
                loader.SetValue<int>("$.armor", BattleHandler.Player.SetGetArmor);
            }
            loader.SaveFile();
            // LoadLevel runs after SaveFile, so the saved file already names the level being
            // loaded.
            LoadLevel(lname);
        }
        public static void DrawMainMenu()
        {
            // All buttons are declared first so the delButtons closure and the handlers can refer
            // to each other's variables.
            Button b_continue = null, b_startNew = null, b_rules = null, b_about = null, b_exit = null;
            Action delButtons = () =>
            {
                b_continue.Destroy();
                b_startNew.Destroy();
                b_rules.Destroy();
                b_about.Destroy();
                b_exit.Destroy();
            };
            var loader = new LALoader("data/userdata.json");
            b_continue = new Button(32, 694, "rect_menu_wide.png", "rect_menu_wide_click.png");
            b_continue.Text = "ПРОДОЛЖИТЬ";
            // Continue is disabled when the saved current_level is empty.
            if (loader.GetValue<string>("$.current_level") == "") b_continue.Active = false;
            b_startNew = new Button(345, 694, "rect_menu_wide.png", "rect_menu_wide_click.png");
            b_startNew.Text = "НОВАЯ ИГРА";
            b_rules = new Button(656, 694, "rect_menu_short.png", "rect_menu_short_click.png");
            b_rules.Text = "ПРАВИЛА";
            b_about = new Button(864, 694, "rect_menu_short.png", "rect_menu_short_click.png");
            b_about.Text = "О ПРОЕКТЕ";
            b_exit = new Button(1072, 694, "rect_menu_short.png", "rect_menu_short_click.png");
            b_exit.Text = "ВЫХОД";
            // Обработчики
            b_continue.OnClick += () =>
            {
                delButtons();
                // A fresh loader rereads the file at click time instead of reusing the one created
                // when the menu was drawn.
                loader = new LALoader("data/userdata.json");
                ChangeLevel(loader.GetValue<string>("$.current_level"));
            };
            b_startNew.OnClick += () =>
            {
                delButtons();
                ChangeLevel("level0");
            };
            b_rules.OnClick += () =>
            {
                delButtons();
                DrawRulesMenu();
            };
            // About and Exit leave the menu buttons in place; About draws the confirm panel on top
            // of them.
            b_about.OnClick += OnAboutClicked;
            b_exit.OnClick += OnExitClicked;
        }
        /// <summary>
        /// Подменю для подтверждения.
        /// </summary>
        /// <param name="text">Текст, который будет отображён.</param>
        /// <param name="confirm">Функция, если выбрано подтверждение.</param>
        /// <param name="cancel">Функция, если выбрана отмена.</param>
        public static void DrawConfirmMenu(string text, ActionCallback confirm, ActionCallback cancel)
        {
            // Declared before construction so each click handler can destroy both buttons.
            Button b_confirm = null, b_cancel = null;
            var r_body = new PictureWPF(384, 280, "img\\ui\\rect_confirm.png");
            r_body.Text = text;
            // Text is set before ApplyFontSettings, which changes only the font, colour, size and
            // alignment.
            r_body = ApplyFontSettings(r_body) as PictureWPF;
            // Кнопки
            b_confirm = new Button(384, 424, "rect_menu_rules_wide.png", "rect_menu_rules_wide_click.png");
            b_confirm.Text = "ОК";
            b_cancel = new Button(656, 424, "rect_menu_rules_wide.png", "rect_menu_rules_wide_click.png");
            b_cancel.Text = "ОТМЕНА";
            // Обработчики
            b_confirm.OnClick += () =>
            {
                // Both handlers remove the panel and both buttons before running the callback, so
                // the callback can draw new UI on a clear screen.
                r_body.Destroy();
                b_confirm.Destroy();
                b_cancel.Destroy();
                confirm();
            };
            b_cancel.OnClick += () =>
            {
                r_body.Destroy();
                b_confirm.Destroy();
                b_cancel.Destroy();
                cancel();
            };
        }
        /// <summary>
        /// Функция, создающая массив путей на одно изображение.
        /// </summary>
        /// <param name="sname">Путь к данным спрайтам, начиная с директории "img".</param>
        /// <returns>Массив к библиотекам данных спрайтов.</returns>
        public static string[] LoadSprite(string sname)
        {
            var result = new string[1];
            // For example, "ui/icon" becomes "img/ui/icon.png".
            result[0] = "img/" + sname + ".png";
            return result;
        }
        /// <summary>
        /// Функция, создающая массив путей к определённому числу спрайтов, при условии, что их имена отличаются лишь последним символом.
        /// </summary>
        /// <param name="sname">Путь к данным спрайтам, начиная с директории "img".</param>
        /// <param name="count">Количество спрайтов.</param>
        /// <returns>Массив к библиотекам данных спрайтов.</returns>
        public static string[] LoadSprites(string sname, int count)
        {
            var result = new string[count];
            // Numbering starts at 1. For example, ("hero/walk", 3) yields img/hero/walk1.png,
            // walk2.png and walk3.png; a count of 0 yields an empty array.
            for (var i = 0; i <= count - 1; i++) result[i] = "img/" + sname + (i + 1) + ".png";
            return result;
        }
        /// <summary>
        /// Функция, загружающая уровень.
        /// </summary>
        /// <param name="lname">Строка -- идентификатор уровня.</param>
        public static void LoadLevel(string lname)
        {
            var loader = new LALoader("data/levels/LALevels.ldtk");
            // The transition is shown with UnblockPlayer as its callback, which is how the player
            // is allowed to move again after loading.
            GameState.TransPic.Show(UnblockPlayer, -1);
            var levelIndex = -1;
            // Linear search of the levels array for the entry whose identifier equals lname; the
            // first match wins.
            for (var i = 0; i <= loader.GetValue<JToken>("$.levels").Count() - 1; i++)
                if (loader.GetValue<string>("$.levels[" + i + "].identifier") == lname)
                {
                    levelIndex = i;
                    break;
                }
            // Only the entity list of the first layer instance is read.
            var levelObjects = loader.GetValue<JToken>("$.levels[" + levelIndex + "].layerInstances[0].entityInstances");
            // The world player is created once and reused across levels; a SpawnPoint entity later
            // moves it.
            if (GameState.Player == null) GameState.Player = new PlayerWorld(1, 1);
            for (var i = 0; i <= levelObjects.Count() - 1; i++)
            {
                var fields = levelObjects[i]["fieldInstances"];
                // __grid holds [x, y] cell coordinates, while the grid is indexed as row y, then
                // column x.
                var x = (int)levelObjects[i]["__grid"][0];
                var y = (int)levelObjects[i]["__grid"][1];
                var t_record = GameState.Grid[y][x];
                if (levelObjects[i]["__identifier"].ToString() == "Wall")
                    t_record.CantGet = true;
                else if (levelObjects[i]["__identifier"].ToString() == "SpawnPoint")
                    GameState.Player.SetPos(x, y);
                else if (levelObjects[i]["__identifier"].ToString() == "MessageObject")
                {
                    // fields are read by position, so this code depends on the order of each
                    // entity's fields in the project file. Here fields[1] set to False makes the
                    // cell impassable, and fields[0] supplies the message lines.
                    if (fields[1]["__value"].ToString() == "False") t_record.CantGet = true;
                    t_record.GridObject = new MessageCell(fields[0]["__value"].ToObject<string[]>());
                }
                else if (levelObjects[i]["__identifier"].ToString() == "NextLevel")
                    t_record.GridObject = new NextLevelCell(fields[0]["__value"].ToString());
                else if (levelObjects[i]["__identifier"].ToString() == "EnemyPoint")
                {
                    var names = fields[0]["__value"].ToObject<string[]>();
                    t_record.GridObject = new BattleCell(x, y, names);
                }
                else if (levelObjects[i]["__identifier"].ToString() == "Armor")
                    t_record.GridObject = new ArmorPickup(x, y, fields[0]["__value"].ToObject<int>());
                else if (levelObjects[i]["__identifier"].ToString() == "Potion")
                    t_record.GridObject = new PotionPickup(x, y, fields[0]["__value"].ToObject<int>());
                // Stores the record, possibly changed, back at row y, column x. Entities with any
                // other identifier leave it as it was.
                GameState.Grid[y][x] = t_record;
            }
            GameState.LevelPic = new PictureWPF(0, 0, "data/levels/LALevels/png/" + lname + ".png");
            // Sent to the back so it sits behind the sprites and cell objects.
            GameState.LevelPic.ToBack();
            GameState.BgPic.Visible = false;
            // The battle player is created only once, so HP and armour carry over between levels
            // in memory.
            if (BattleHandler.Player == null) BattleHandler.Player = new BattlePlayer();
        }
        /// <summary>
        /// Passed to TransPic.Show in LoadLevel as the callback that frees the player.
        /// </summary>
        public static void UnblockPlayer()
        {
            GameState.Player.isBlocked = false;
        }
        /// <summary>
        /// Меню "Правил".
        /// </summary>
        public static void DrawRulesMenu()
        {
            Button b_back = null, b_prev = null, b_next = null;
            var pages = new[]
            {
                "ПРАВИЛА (1/3)\n\nСТРЕЛКИ ИЛИ WASD -- ШАГ НА ОДНУ КЛЕТКУ.\nE -- ОСМОТРЕТЬ ИЛИ ВЗЯТЬ ТО, ЧТО ПОД ВАМИ\nИЛИ ПЕРЕД ВАМИ, И ЛИСТАТЬ ДИАЛОГ.\nПРОБЕЛ -- ПРОДОЛЖИТЬ ПОСЛЕ ЗАГРУЗКИ.",
                "ПРАВИЛА (2/3)\n\nЗЕЛЬЕ ЛЕЧИТ, НО НЕ ВЫШЕ 20 ЗДОРОВЬЯ.\nБРОНЯ ОТНИМАЕТСЯ ОТ УРОНА ПРОТИВНИКОВ,\nНО ХОТЯ БЫ 1 УРОН ОНИ НАНОСЯТ.\nКАЖДЫЙ ПРЕДМЕТ БЕРЁТСЯ ОДИН РАЗ.",
                "ПРАВИЛА (3/3)\n\nБОЙ НАЧИНАЕТСЯ НА МЕТКЕ ПРОТИВНИКА.\nВ СВОЙ ХОД ВЫБЕРИТЕ ПРОТИВНИКА ЩЕЛЧКОМ\nИ НАЖМИТЕ АТАКА. ПОБЕГ -- ВЫЙТИ ИЗ БОЯ.\nЗДОРОВЬЕ 0 -- ПОРАЖЕНИЕ."
            };
            var page = 0;
            // The text is set after ApplyFontSettings, and FontSize 24 after it as well, so it
            // overrides the 32 that method sets.
            var r_rules = new PictureWPF(309, 80, "img\\ui\\rect_rules.png");
            r_rules = ApplyFontSettings(r_rules) as PictureWPF;
            r_rules.FontSize = 24;
            r_rules.Text = pages[page];
            // Кнопки
            b_prev = new Button(309, 598, "rect_menu_rules_wide.png", "rect_menu_rules_wide_click.png");
            b_prev.Text = "ПРЕДЫДУЩИЙ";
            b_back = new Button(581, 598, "rect_menu_rules_short.png", "rect_menu_rules_short_click.png");
            b_back.Text = "В МЕНЮ";
            b_next = new Button(731, 598, "rect_menu_rules_wide.png", "rect_menu_rules_wide_click.png");
            b_next.Text = "СЛЕДУЮЩИЙ";
            // Обработчики
            b_back.OnClick += () =>
            {
                r_rules.Destroy();
                b_back.Destroy();
                b_prev.Destroy();
                b_next.Destroy();
                DrawMainMenu();
            };
            // page is clamped to 0..2. Prev on page 0 stays on page 0, and Next on page 2 stays on
            // page 2; the text is reassigned either way.
            b_prev.OnClick += () => r_rules.Text = pages[page = Math.Max(page - 1, 0)];
            b_next.OnClick += () => r_rules.Text = pages[page = Math.Min(page + 1, pages.Length - 1)];
        }
        public static void OnAboutClicked()
        {
            // Both callbacks are empty, so either button just removes the panel.
            DrawConfirmMenu("LITTLE ADVENTURE\nМАЛЕНЬКОЕ ПОШАГОВОЕ ПРИКЛЮЧЕНИЕ", () => { }, () => { });
        }
        public static void OnExitClicked()
        {
            // The message is written before Halt ends the program.
            PABCSystem.PABCSystem.Writeln("Игра закрыта!");
            PABCSystem.PABCSystem.Halt();
        }
        public static void StartGame()
        {
            WPFObjects.WPFObjects.Window.Caption = "Little Adventure";
            WPFObjects.WPFObjects.Window.IsFixedSize = true;
            // The window is fixed at 1296 by 768, which the absolute button and panel coordinates
            // used in the menus rely on.
            WPFObjects.WPFObjects.Window.SetSize(1296, 768);
            WPFObjects.WPFObjects.Window.CenterOnScreen();
            GameState.BgPic = new PictureWPF(0, 0, "img\\MainMenuField1.png");
            // TransPic and DialogHandler are created only if missing, so a repeated call reuses
            // them. LoadLevel depends on TransPic and BgPic, so this must run first.
            if (GameState.TransPic == null) GameState.TransPic = new TransitionPic();
            if (GameState.DialogHandler == null) GameState.DialogHandler = new DialogHandler();
            DrawMainMenu();
        }
    }

    /// <summary>
    /// Parameterless marker attribute with no members, applied to LAEngine.
    /// </summary>
    public class EngineAttribute : Attribute
    {
        public EngineAttribute()
        {
        }
    }
}
