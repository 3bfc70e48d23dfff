using UnityEngine;

[System.Serializable]
public class CastProperty
{
    public AnimationStateName anim;
    public SpellData          spell;
    // Первый элемент для позиции каста влево, второй вправо
    [Tooltip("Первый элемент для позиции каста влево, второй вправо")]
    public Transform[]        castPositions = new Transform[2];
    public int                probability   = 100;
}
