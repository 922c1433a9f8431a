/// <summary>
/// One line of a dialog sequence: speaker, text, how it advances, and where it is shown.
/// </summary>
[System.Serializable]
public class DialogLine
{
    public DIALOG_CHARACTER Character;
    public string Dialog;
    public DIALOG_ADVANCE_CONDITION AdvanceCondition;
    public DIALOG_GAME_OBJECT DialogGameObject;
    public DIALOG_POSITION DialogPosition;
}
