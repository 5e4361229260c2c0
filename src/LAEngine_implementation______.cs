/*
 * Declares an empty class tagged with a parameterless marker attribute defined alongside it.
 */
namespace LAEngine_implementation______
{
    [Implementation]
    public class LAEngine_implementation______
    {
    }

    public class ImplementationAttribute : System.Attribute
    {
        public ImplementationAttribute()
        {
        }
    }
}
