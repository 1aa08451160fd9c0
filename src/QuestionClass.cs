using System;
using UnityEngine;

/// <summary>
/// A quiz question: localization keys of the question and its options, and the index of the
/// right option.
/// </summary>
[Serializable]
public class QuestionClass
{
    public string Question;
    public string[] Options = new string[0];
    public int CorrectAnswer;
    public Sprite Icon;
}
