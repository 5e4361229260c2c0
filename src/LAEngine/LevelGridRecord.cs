/*
 * Describes one level cell by its CantGet flag and GridObject; == compares both, and compares
 * GridObject by reference because it has an interface type.
 */
namespace LAEngine;

// КЛЕТКА УРОВНЯ
public struct levelGridRecord
{
    public bool CantGet;
    public IUseObject GridObject;

    public void init()
    {
        CantGet = false;
        GridObject = null;
    }

    public static bool operator ==(levelGridRecord a, levelGridRecord b) => a.CantGet == b.CantGet && a.GridObject == b.GridObject;
    public static bool operator !=(levelGridRecord a, levelGridRecord b) => !(a == b);
}

// ОБЪЕКТ УРОВНЯ ( строки клеток )
public sealed partial class levelGridArr
{
    public LevelGrid[] NullBasedArray;
}
