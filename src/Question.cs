using System;
using System.Collections.Generic;
using UnityEngine;

public class Question
{
    public string Id { get; set; }
    public string Text { get; set; }
    public string Theme { get; set; }
    public string Category { get; set; }
    public int Difficulty { get; set; }
    public Choice GetChoice(int choiceNum) { throw null; }
}
