/*
 * Scene component holding shared prefab and sprite sets for random room decoration, exposed
 * through a static Instance. ExecuteInEditMode makes OnEnable run in the editor too, so Instance
 * is also set there.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RandomObjectList : MonoBehaviour
{
    private static RandomObjectList instance;

    [Header("Общие случайные элементы комнат")]
    [Space]
    [Header("Пол", order = 1)]
    [Tooltip("Кровь")]
    public GameObject[] bloodFloor;
    [Tooltip("Надписи")]
    public GameObject[] signsFloor;
    [Tooltip("Крупные объекты")]
    public GameObject[] bigObjsFloor;
    [Tooltip("Мелкий мусор")]
    public GameObject[] smallObjsFloor;
    [Space]
    [Header("Стены")]
    [Tooltip("Кровь")]
    public SpriteProps[] bloodSpritesForWalls;


    private void OnEnable()
    {
        // Instance is null until some instance is enabled, and the most recently enabled one
        // replaces any earlier one.
        instance = this;
    }

    public static RandomObjectList Instance
    {
        get
        {
            return instance;
        }
    }
}
