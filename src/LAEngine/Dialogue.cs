/*
 * Shows a sequence of messages in a dialog box, typing each one out. StartDialog resets the
 * position and calls NextMessage, which either finishes the message being typed or starts typing
 * the next one, and ends the dialogue after the last. A 16 ms timer appends one character per
 * tick, and the world player is kept in a using state for the whole dialogue.
 */
namespace LAEngine;

using PABCSystem;

// ОБЪЕКТ ДИАЛОГОВОГО ОКНА
public class DialogHandler : IDialogHandler
{
    // Переменные
    internal string[] messages;
    /// <summary>
    /// messageNum indexes messages and starts at -1 so the first NextMessage moves to 0;
    /// messageCount is 1-based, the number of the next character to type.
    /// </summary>
    internal int messageNum;
    internal int messageCount;
    internal Timers.Timer messageTimer;
    internal WPFObjects.PictureWPF dialogRect;
    internal bool isDialogue = false;
    
    // Создание нового диалога
    public DialogHandler()
    {
        if (dialogRect == null)
            WPFObjects.WPFObjects.Redraw(() =>
            {
                dialogRect = new WPFObjects.PictureWPF(0, 640, "img\\ui\\rect_game_big.png");
                dialogRect = LAEngine.ApplyFontSettings(dialogRect) as WPFObjects.PictureWPF;
                dialogRect.FontSize = 24;
                dialogRect.Visible = false;
            });
        
        messageTimer = new Timers.Timer(16, () =>
        {
            // Trace for "AB": count 1 appends A; count 2 appends B, equals the length and stops
            // the timer; count ends at 3.
            dialogRect.Text += messages[messageNum][messageCount - 1];
            
            if (messageCount == messages[messageNum].Length)
                messageTimer.Stop();
            
            messageCount += 1;
        });
    }
    
    // Конец диалога
    internal void EndDialogue()
    {
        GameState.Player.SetUsing = false;
        dialogRect.Visible = false;
        messageTimer.Stop();
        isDialogue = false;
    }
    
    // Запуск диалога
    public void StartDialog(string[] messages)
    {
        dialogRect.ToFront();
        
        (this.messageNum, this.messageCount, this.messages, this.isDialogue) = (
            -1, 1, messages, true);
        
        dialogRect.Visible = true;
        GameState.Player.SetUsing = true;
        
        NextMessage();
    }
    
    // Следующее сообщение диалога ( В случае успеха вернет true )
    public bool NextMessage()
    {
        if (!isDialogue)
            return false;
        
        // A call while typing shows the whole message at once instead of advancing.
        if (messageTimer.Enabled)
        {
            messageTimer.Stop();
            dialogRect.Text = this.messages[this.messageNum];
        }
        else
        {
            ++this.messageNum;
            if (this.messageNum == this.messages.Length)
            {
                this.EndDialogue();
                return true;
            }
            
            dialogRect.Text = "";
            this.messageCount = 1;
            messageTimer.Start();
        }
        return true;
    }
}
