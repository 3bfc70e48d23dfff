public enum LiftDir { Up, Down };

[System.Serializable]
public struct LiftDirection
{
    /// <summary>
    /// There are only two values, so applying reverseDir twice gives side back.
    /// </summary>
    public LiftDir side;

    // Направление лифта, от 1 этажа к локации
    public int heightInc => side == LiftDir.Up ? 1 : -1;

    // Направление лифта в обратную сторону - от нижней локации к 1 этажу
    public LiftDir reverseDir => side == LiftDir.Up ? LiftDir.Down : LiftDir.Up;
}
