// ЗАГЛУШКА: замена модуля WPFObjects из PascalABC.NET (и нужных ему типов WPF).
// Ничего не рисует: хранит сцену, читает ввод окна из стандартного ввода и печатает сцену по команде screen.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using GraphWPF;

namespace System.Windows
{
    public record struct Point(double X, double Y);
}

namespace System.Windows.Input
{
    /// <summary>
    /// Only ten keys exist in this stub, unlike WPF's Key enumeration, which has many more, so a
    /// key command naming any other key is reported as unknown.
    /// </summary>
    public enum Key { Space, Left, Up, Right, Down, A, D, E, S, W }
}

namespace WPFObjects
{
    using System.Windows;
    using System.Windows.Input;

    // ОБЪЕКТ СЦЕНЫ
    public class ObjectWPF
    {
        internal double x, y, width, height;
        internal string image = "-";
        internal bool visible = true;
        internal ObjectWPF parent;
        internal readonly List<ObjectWPF> children = new();

        internal ObjectWPF() => WPFObjects.Scene.Add(this);

        public Point LeftTop => new(x, y);
        public Point RightTop => new(x + width, y);
        public Point RightBottom => new(x + width, y + height);
        public string Text { get; set; } = "";
        public string FontName { get; set; }
        public Color FontColor { get; set; }
        public double FontSize { get; set; }
        public Alignment TextAlignment { get; set; }

        public bool Visible
        {
            get => visible && (parent == null || parent.Visible);
            set => visible = value;
        }

        public void MoveTo(double x, double y) => (this.x, this.y) = (x, y);
        public void ToFront() { WPFObjects.Scene.Remove(this); WPFObjects.Scene.Add(this); }
        public void ToBack() { WPFObjects.Scene.Remove(this); WPFObjects.Scene.Insert(0, this); }

        public void Destroy()
        {
            WPFObjects.Scene.Remove(this);
            foreach (var child in children)
                child.Destroy();
        }

        // Дочерний объект встаёт в родителя по выравниванию и живёт вместе с ним
        public void AddChild(ObjectWPF child, Alignment alignment)
        {
            child.MoveTo(x + (width - child.width) * ((int)alignment % 3) / 2, y + (height - child.height) * ((int)alignment / 3) / 2);
            child.parent = this;
            children.Add(child);
        }
    }

    // ОБЪЕКТ КАРТИНКИ ( размер читается из заголовка PNG )
    public class PictureWPF : ObjectWPF
    {
        public PictureWPF(double x, double y, string path)
        {
            image = path.Replace('\\', '/');
            var header = new byte[24];
            using (var file = File.OpenRead(image))
                file.ReadExactly(header);
            (this.x, this.y) = (x, y);
            width = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20));
        }

        public PictureWPF(Point p, string path) : this(p.X, p.Y, path) { }
    }

    // ОКНО
    public class WindowWPF
    {
        public string Caption = "";
        public bool IsFixedSize;
        internal int width, height;

        public void SetSize(int width, int height) => (this.width, this.height) = (width, height);
        /// <summary>
        /// Does nothing in this stub, whereas PascalABC.NET's WPFObjects centers the window on the
        /// screen.
        /// </summary>
        public void CenterOnScreen() { }
    }

    public static class WPFObjects
    {
        internal static readonly List<ObjectWPF> Scene = new();
        private static readonly object uiLock = new();

        public static readonly WindowWPF Window = new();
        public static Action<double, double, int> OnMouseDown;
        public static Action<double, double, int> OnMouseUp;
        public static Action<Key> OnKeyDown;

        // Код игры выполняется только под одной блокировкой, как в потоке интерфейса WPF
        public static void Redraw(Action p)
        {
            lock (uiLock) p();
        }

        public static Color ARGB(int a, int r, int g, int b) => Color.FromArgb(a, r, g, b);

        // Чтение ввода окна из стандартного ввода до его конца
        public static void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                Command(line, Console.Out);
        }

        internal static void Command(string line, TextWriter output) => Redraw(() =>
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var inv = CultureInfo.InvariantCulture;
            if (words.Length == 3 && words[0] == "click" && double.TryParse(words[1], inv, out var x) && double.TryParse(words[2], inv, out var y))
            {
                OnMouseDown?.Invoke(x, y, 1);
                OnMouseUp?.Invoke(x, y, 1);
            }
            else if (words.Length == 2 && words[0] == "key" && Enum.TryParse<Key>(words[1], out var key))
                OnKeyDown?.Invoke(key);
            else if (words.Length == 1 && words[0] == "screen")
            {
                output.WriteLine($"{Window.Caption} {Window.width}x{Window.height}");
                foreach (var o in Scene)
                    if (o.Visible)
                        output.WriteLine(FormattableString.Invariant($"{o.x} {o.y} {o.width} {o.height} {o.image} \"{o.Text.Replace("\n", "\\n")}\""));
                output.WriteLine();
            }
            else
                output.WriteLine("unknown command: " + line);
        });
    }
}
