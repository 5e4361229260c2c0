namespace LAEngine;


// ОБЪЕКТ ИСПОЛЬЗУЕМОГО ПРЕДМЕТА
public class UseObject : IUseObject
{
    public UseObject() { }
    
    public virtual void Use() { }
    public virtual void Destroy() { }
}

// КЛАСС ИГРОВОГО ДИАЛОГА
public class MessageCell : UseObject
{
    internal string[] messages;
    
    public MessageCell(string[] messages)
    {
        this.messages = messages;
    }
    
    // << Чтение диалога >>
    public override void Use()
    {
        if (GameState.DialogHandler != null) GameState.DialogHandler.StartDialog(messages);
    }
}
