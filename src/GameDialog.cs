/*
 * A named dialog sequence of lines; OnCompleteAction is a runtime callback kept out of
 * serialization.
 */
using System;

[System.Serializable]
public class GameDialog
{
    public string DialogSequenceName;
    public DIALOG_SEQUENCE DialogSequence;
    public DialogLine[] DialogLines;
    [NonSerialized] public Action OnCompleteAction;
}
