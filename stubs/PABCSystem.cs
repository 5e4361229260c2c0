// ЗАГЛУШКА: замена модуля PABCSystem из PascalABC.NET (только то, что вызывает игра).
using System;

namespace PABCSystem
{
    public static class PABCSystem
    {
        public static void Writeln(object obj) => Console.WriteLine(obj);
        public static void Halt() => Environment.Exit(0);
    }
}
