/*
 * Runs the built game as a child process in a fresh temporary folder, so each test gets its own
 * save file. Tests drive the game through stdin commands such as "key Right" or "click X Y". They
 * read its stdout line by line through a queue filled by the asynchronous reader. Screen, WaitFor
 * and the click helpers build on Send and ReadLine, and Dispose kills the process and removes the
 * folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LittleAdventure.Tests;

// Игра в своём процессе, на своей копии data/; ввод и экран -- через заглушку WPFObjects
sealed class Game : IDisposable
{
    static readonly string Build = AppContext.BaseDirectory;
    /// <summary>
    /// Each Game gets its own folder, and Dispose deletes it.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory("little-adventure").FullName;
    readonly BlockingCollection<string> output = new();
    public readonly Process Process;

    public Game(string userdata = null)
    {
        Directory.CreateDirectory(Path.Combine(dir, "data"));
        // Levels and images are linked from the build output, while userdata.json is written as a
        // real file, so saves never touch the build copy.
        Directory.CreateSymbolicLink(Path.Combine(dir, "data", "levels"), Path.Combine(Build, "data", "levels"));
        Directory.CreateSymbolicLink(Path.Combine(dir, "img"), Path.Combine(Build, "img"));
        // With no argument, the save starts as a copy of the build's userdata.json.
        File.WriteAllText(UserData, userdata ?? File.ReadAllText(Path.Combine(Build, "data", "userdata.json")));
        // The working directory is the temporary folder, so the game's relative data and img paths
        // resolve there.
        Process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(Build, "LittleAdventure.dll"))
        {
            WorkingDirectory = dir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            StandardOutputEncoding = Encoding.UTF8,
        });
        // A null line marks the end of stdout. Completing the queue then makes TryTake fail at
        // once instead of waiting out its timeout.
        Process.OutputDataReceived += (_, e) => { if (e.Data == null) output.CompleteAdding(); else output.Add(e.Data); };
        Process.BeginOutputReadLine();
    }

    string UserData => Path.Combine(dir, "data", "userdata.json");

    // Сохранённые данные игрока одной строкой
    public string Saved() => JObject.Parse(File.ReadAllText(UserData)).ToString(Newtonsoft.Json.Formatting.None);

    public void Send(params string[] commands)
    {
        foreach (var command in commands)
            Process.StandardInput.WriteLine(command);
        // Without the flush, commands could sit in the buffer and the game would not see them yet.
        Process.StandardInput.Flush();
    }

    // Следующая строка вывода игры
    public string ReadLine()
    {
        Assert.True(output.TryTake(out var line, 20000), "the game printed nothing");
        return line;
    }

    // Видимые объекты, снизу вверх: "X Y W H IMAGE \"TEXT\""
    public string[] Screen()
    {
        Send("screen");
        // Lines printed before this header are skipped, which drops any stale output left in the
        // queue. The listing ends at the first empty line.
        while (ReadLine() != "Little Adventure 1296x768") { }
        var lines = new System.Collections.Generic.List<string>();
        for (var line = ReadLine(); line != ""; line = ReadLine())
            lines.Add(line);
        return lines.ToArray();
    }

    // Ждёт, пока text появится на экране ( или пропадёт, shown = false )
    public string[] WaitFor(string text, bool shown = true)
    {
        // The screen is polled every 50 ms for up to 20 s, and the screen that met the condition
        // is returned.
        var deadline = DateTime.Now.AddSeconds(20);
        while (true)
        {
            var screen = Screen();
            if (screen.Any(line => line.Contains(text)) == shown)
                return screen;
            Assert.True(DateTime.Now < deadline, (shown ? "not shown: " : "still shown: ") + text + "\n" + string.Join("\n", screen));
            Thread.Sleep(50);
        }
    }

    // Щелчок по середине объекта строки экрана
    public void ClickOn(string line)
    {
        // The first four fields are X, Y, W and H. Example: "0 0 1296 768 ..." gives a click at
        // 648 384.
        var f = line.Split(' ').Take(4).Select(double.Parse).ToArray();
        Send($"click {f[0] + f[2] / 2} {f[1] + f[3] / 2}");
    }

    /// <summary>
    /// Last picks the topmost object whose quoted text equals text exactly.
    /// </summary>
    public void Click(string text) => ClickOn(Screen().Last(line => line.EndsWith($"\"{text}\"")));

    // Где стоит игрок: "X Y"
    public string Player() => string.Join(' ', Screen().Single(line => line.Contains("img/player/")).Split(' ').Take(2));

    public void NewGame()
    {
        Click("НОВАЯ ИГРА");
        WaitFor("НАЖМИТЕ ПРОБЕЛ");
        Send("key Space");
    }

    // Шаг на метку противника уровня level0 и ожидание своего хода
    public string[] EnterBattle()
    {
        // From the start cell 48 96 with 48-px cells, this walks to 96 96, 96 144 and then 96 192.
        Send("key Right", "key Down", "key Down");
        return WaitFor("ВАШ ХОД");
    }

    // Выбор живого противника и атака, пока не появится text; вернёт все увиденные экраны
    public string Fight(string text)
    {
        var seen = new StringBuilder();
        var deadline = DateTime.Now.AddSeconds(60);
        // Each pass records the whole screen, then clicks an enemy, then clicks the topmost АТАКА.
        // The screen that finally shows text is not added to the result.
        for (var screen = Screen(); !screen.Any(line => line.Contains(text)); screen = Screen())
        {
            Assert.True(DateTime.Now < deadline, "the battle did not end with " + text);
            seen.AppendJoin('\n', screen);
            // Only sprites in the idle, hit or attack animation count as living enemies to target.
            var enemy = screen.FirstOrDefault(line => Regex.IsMatch(line, "img/enemy/\\w+/(idle|hit|attack)"));
            if (enemy != null)
                ClickOn(enemy);
            ClickOn(screen.Last(line => line.EndsWith("\"АТАКА\"")));
            Thread.Sleep(50);
        }
        return seen.ToString();
    }

    public void Dispose()
    {
        // The process is killed only if it is still running, so tests that end the game themselves
        // still dispose cleanly.
        if (!Process.HasExited) Process.Kill();
        Process.WaitForExit();
        Directory.Delete(dir, true);
    }
}
