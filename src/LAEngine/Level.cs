/*
 * Holds the level grid as 16 rows of LevelGrid, along with the static game-wide references the
 * other classes use. Rows are read by reference, so callers change cells in place through
 * GameState.Grid[y].NullBasedArray[x], while assigning a row through the indexer stores a clone.
 */
namespace LAEngine;

using Newtonsoft.Json.Linq;
using PABCSystem;
using WPFObjects;

// ОБЪЕКТ УРОВНЯ
public sealed partial class levelGridArr
{
    public const int LowerIndex = 0;
    /// <summary>
    /// Valid row indices run from 0 to 15; the loops below use the count 16 directly.
    /// </summary>
    public const int UpperIndex = 15;
    
    // Создание нового объекта
    public levelGridArr()
    {
        NullBasedArray = new LevelGrid[16];

        for (var index = 0; index < 16; ++index)
            NullBasedArray[index] = new LevelGrid();
    }

    // Клонирование объекта
    public levelGridArr Clone()
    {
        var cl = new levelGridArr();

        for (var index = 0; index < 16; ++index)
            cl.NullBasedArray[index] = NullBasedArray[index].Clone();

        return cl;
    }

    // Получение и вставка значения в массив по индексу
    [System.Runtime.CompilerServices.IndexerName("index")]
    internal LevelGrid this[int param]
    {
        get => NullBasedArray[param];
        set => NullBasedArray[param] = value.Clone();
    }
    
    // Проверка на равенство
    public static bool operator ==(levelGridArr a, levelGridArr b)
    {
        // Rows are compared pairwise with LevelGrid's own !=, and the first differing row decides
        // the result.
        for (var index = 0; index < 16; ++index)
            if (a.NullBasedArray[index] != b.NullBasedArray[index])
                return false;
        
        return true;
    }
    
    // Проверка на неравенство
    public static bool operator !=(levelGridArr a, levelGridArr b)
    {
        for (var index = 0; index < 16; ++index)
            if (a.NullBasedArray[index] != b.NullBasedArray[index])
                return true;

        return false;
    }
}

// Глобальные переменные
public static class GameState
{
    public static IPlayerWorld Player;
    public static levelGridArr Grid = new levelGridArr();
    public static PictureWPF LevelPic;
    public static PictureWPF CombatPic;
    public static PictureWPF BgPic;
    public static ITransitionPic TransPic;
    public static IDialogHandler DialogHandler;
}
