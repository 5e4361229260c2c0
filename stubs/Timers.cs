// ЗАГЛУШКА: замена модуля Timers из PascalABC.NET.
// Настоящий периодический таймер; каждый такт выполняется под блокировкой интерфейса (WPFObjects.Redraw).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Timers
{
    public class Timer
    {
        // Запущенные таймеры живут, пока их не остановят
        private static readonly HashSet<Timer> running = new();
        private readonly System.Threading.Timer timer;
        private int interval;

        public Timer(int ms, Action p)
        {
            interval = ms;
            timer = new System.Threading.Timer(_ => WPFObjects.WPFObjects.Redraw(() =>
            {
                if (Enabled) p();
            }));
        }

        public bool Enabled { get; private set; }

        public int Interval
        {
            get => interval;
            set
            {
                interval = value;
                if (Enabled) timer.Change(value, value);
            }
        }

        public void Start()
        {
            running.Add(this);
            Enabled = true;
            timer.Change(interval, interval);
        }

        public void Stop()
        {
            running.Remove(this);
            Enabled = false;
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
