/*
 * Pairs a message text with its duration. It is serializable so Unity can store and edit it in the
 * inspector.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TyperMessage
{
    public string Text;
    public float Duration;

    public TyperMessage(string text, float duration)
    {
        Text = text;
        Duration = duration;
    }
}
