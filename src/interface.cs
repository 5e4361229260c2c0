using GraphWPF;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PABCSystem;

namespace GraphWPF
{
    /// <summary>
    /// BoldItalic is 3, which equals Bold | Italic (1 | 2).
    /// </summary>
    public enum FontStyle
    {
        Normal = 0,       //Обычный текст
        Bold = 1,         //Утолщённый текст
        Italic = 2,       //Курсив
        BoldItalic = 3    //Утолщённый курсив
    }
    /// <summary>
    /// Values are row * 3 + column (rows top to bottom, columns left to right), e.g. RightCenter =
    /// 1 * 3 + 2 = 5.
    /// </summary>
    public enum Alignment
    {
        LeftTop = 0,     //Сверху слева
        CenterTop = 1,   //Сверху по центру
        RightTop = 2,    //Сверху справа
        LeftCenter = 3,  //По середине слева
        Center = 4,      //По середине по центру
        RightCenter = 5, //По середине справа
        LeftBottom = 6,  //Снизу слева
        CenterBottom = 7,//Снизу по центру
        RightBottom = 8  //Снизу справа
    };
}
namespace PABCSystem
{
    /// <summary>
    /// Each Read overload fills the caller's variable through ref, one per supported type.
    /// </summary>
    public interface IOSystem
    {
        void Read(ref BigInteger x);

        void Read(ref int x);

        void Read(ref double x);

        void Read(ref char x);

        void Read(ref string x);

        void Read(ref byte x);

        void Read(ref sbyte x);

        void Read(ref short x);

        void Read(ref ushort x);

        void Read(ref uint x);

        void Read(ref long x);

        void Read(ref ulong x);

        void Read(ref float x);

        void Read(ref bool x);

        void readln();

        char read_symbol();

        string ReadLine();

        string ReadLexem();

        int Peek();

        void writeln();

        void write(object obj);

        unsafe void write(void* p);
    }
}
