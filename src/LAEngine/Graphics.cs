/*
 * Builds screen objects on PictureWPF. Button listens to the global WPFObjects mouse events, swaps
 * an idle and a pressed image and raises OnClick when a left press inside it ends inside it.
 * TransitionPic is one overlay that shows a message, blocks the player and runs a stored callback
 * when hidden, either after a delay or by the space key. LSprite plays frame animations on a
 * 48-pixel grid, driven by a timer.
 */
namespace LAEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using WPFObjects;

// ОБЪЕКТ КНОПКИ
public class Button
{
    internal PictureWPF pic;
    internal string idleImage;
    internal string pressedImage;
    internal bool isPressed;
    internal bool isActive = true;
    public event Action OnClick;

    public Button(int x, int y, string idleImage, string pressedImage)
    {
        (this.idleImage, this.pressedImage) = ("img\\ui\\" + idleImage, "img\\ui\\" + pressedImage);
        pic = LAEngine.ApplyFontSettings(new PictureWPF(x, y, this.idleImage)) as PictureWPF;
        // These are static events, so the button gets every mouse event until Destroy detaches
        // these handlers.
        WPFObjects.OnMouseDown += OnMouseDown;
        WPFObjects.OnMouseUp += OnMouseUp;
    }

    // Смена изображения с сохранением текста
    internal void SetPicture(string image)
    {
        // ChangePicture takes pic by ref and may replace it, so the text is read first and then
        // set on the resulting pic.
        var text = pic.Text;
        LAEngine.ChangePicture(ref pic, image);
        pic.Text = text;
        LAEngine.ApplyFontSettings(pic);
    }

    internal void OnMouseDown(double x, double y, int mb)
    {
        if (pic == null || !isActive || mb != 1 || !LAEngine.PtInside(x, y, pic))
            return;
        isPressed = true;
        SetPicture(pressedImage);
    }

    internal void OnMouseUp(double x, double y, int mb)
    {
        // The idle image returns on any release, but OnClick fires only if the release is inside:
        // pressing inside and releasing outside gives no click.
        if (pic == null || !isActive || !isPressed)
            return;
        isPressed = false;
        SetPicture(idleImage);
        if (LAEngine.PtInside(x, y, pic) && OnClick != null)
            OnClick();
    }

    public string Text
    {
        set => pic.Text = value;
    }

    public bool Active
    {
        set
        {
            isActive = value;
            // An inactive button shows the pressed image and ignores the mouse.
            SetPicture(value ? idleImage : pressedImage);
        }
    }

    public void Destroy()
    {
        WPFObjects.OnMouseDown -= OnMouseDown;
        WPFObjects.OnMouseUp -= OnMouseUp;
        if (pic != null) pic.Destroy();
        pic = null;
    }
}

// ОБЪЕКТ ЭКРАНА ПЕРЕХОДА
public class TransitionPic : ITransitionPic
{
    internal PictureWPF pic;
    internal Action onHide;
    internal bool canHide;

    public TransitionPic()
    {
        pic = LAEngine.ApplyFontSettings(new PictureWPF(0, 0, "img\\ui\\rect_transition.png")) as PictureWPF;
        pic.Visible = false;
    }

    // Загрузка, затем ожидание пробела ( delay = -1 )
    public void Show(Action p = null, int delay = -1)
    {
        // With delay -1 no timed Hide is scheduled; after 500 ms the space prompt appears, and
        // canHide lets OnKeyDown hide it.
        Show("ЗАГРУЗКА...", delay, p);
        if (delay == -1)
            LAEngine.DelayAction(500, () =>
            {
                pic.Text = "НАЖМИТЕ ПРОБЕЛ";
                canHide = true;
                ToFront();
            });
    }

    // Сообщение на delay мс, затем скрытие
    public void Show(string message, int delay = -1, Action p = null)
    {
        (onHide, canHide, pic.Text, pic.Visible) = (p, false, message, true);
        ToFront();
        // Hide does not clear isBlocked.
        if (GameState.Player != null) GameState.Player.isBlocked = true;
        if (delay != -1) LAEngine.DelayAction(delay, Hide);
    }

    public void Hide()
    {
        // The callback is copied and cleared before the call, so a callback that calls Show again
        // keeps its new callback.
        var p = onHide;
        (onHide, canHide, pic.Visible) = (null, false, false);
        if (p != null) p();
    }

    public void ToFront() => pic.ToFront();

    public bool CanHide => canHide;
}

// ОБЪЕКТ АНИМИРОВАННОГО СПРАЙТА ( на клетке 48 px )
public class LSprite
{
    internal Dictionary<string, (PictureWPF[] frames, int ms, bool loop, Action onEnd)> anims = new();
    internal (PictureWPF[] frames, int ms, bool loop, Action onEnd) anim;
    internal int frame;
    internal int x, y;
    internal Timers.Timer timer;

    public LSprite(int x, int y, string name, string[] frames)
    {
        (this.x, this.y) = (x * 48, y * 48);
        timer = new Timers.Timer(160, NextFrame);
        AddAnim(name, frames, 160, true, null);
        PlayAnim(name);
    }

    public void AddAnim(string name, string[] frames, int ms, bool loop, Action onEnd)
    {
        // There is one hidden picture per frame; only the current frame of the playing animation
        // is visible.
        var pics = frames.Select(f => new PictureWPF(x, y, f) { Visible = false }).ToArray();
        anims[name] = (pics, ms, loop, onEnd);
    }

    public void PlayAnim(string name)
    {
        // anim has null frames before the first PlayAnim; the old frame is hidden before anim and
        // frame change.
        if (anim.frames != null) anim.frames[frame].Visible = false;
        (anim, frame) = (anims[name], 0);
        anim.frames[0].Visible = true;
        timer.Interval = anim.ms;
        timer.Start();
    }

    // Следующий кадр; у незацикленной анимации после последнего кадра -- onEnd
    internal void NextFrame()
    {
        // A non-looping animation stops with its last frame shown and calls onEnd; a looping one
        // wraps, e.g. with 4 frames it goes from 3 to 0.
        if (frame == anim.frames.Length - 1 && !anim.loop)
        {
            timer.Stop();
            if (anim.onEnd != null) anim.onEnd();
            return;
        }
        anim.frames[frame].Visible = false;
        frame = (frame + 1) % anim.frames.Length;
        anim.frames[frame].Visible = true;
    }

    public void MoveTo(int x, int y)
    {
        (this.x, this.y) = (x * 48, y * 48);
        // The frames of all animations move, so a later PlayAnim appears at the new place.
        foreach (var pic in anims.Values.SelectMany(a => a.frames))
            pic.MoveTo(this.x, this.y);
    }

    public bool PtInside(double x, double y) => LAEngine.PtInside(x, y, anim.frames[frame]);

    public System.Windows.Point Pos => new((anim.frames[frame].LeftTop.X + anim.frames[frame].RightBottom.X) / 2, (anim.frames[frame].LeftTop.Y + anim.frames[frame].RightBottom.Y) / 2);

    public double Height => anim.frames[frame].RightBottom.Y - anim.frames[frame].LeftTop.Y;

    public void Destroy()
    {
        timer.Stop();
        foreach (var pic in anims.Values.SelectMany(a => a.frames))
            pic.Destroy();
    }
}
