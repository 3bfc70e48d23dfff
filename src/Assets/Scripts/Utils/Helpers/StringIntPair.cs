using System;

// An option of a switcher: the text shown and the number it stands for
[Serializable]
public class StringIntPair
{
    public int value;
    public string text;

    public StringIntPair() { }

    public StringIntPair(int value, string text)
    {
        this.value = value;
        this.text = text;
    }
}
