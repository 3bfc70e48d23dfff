/*
 * Authoring data for one shot pattern, read by ShootingSequence; the angle curve's last key time
 * sets the pattern's length.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewShootingSequence", menuName = "Enemies/ShootingSequence")]
public class ShootingSequenceData : ScriptableObject
{
    [SerializeField] public GameObject bullet;
    [SerializeField] public int shotsAmount;
    [SerializeField] public ShootingSequenceType type;
    [SerializeField] public AnimationCurve angleCurve, startDistanceCurve, speedCurve;
    /// <summary>
    /// Number of times a timed pattern repeats; burst patterns fire once no matter what this is.
    /// </summary>
    [SerializeField] public int cycles = 1;
    [SerializeField] public bool relativeToShootDir = true;
    [SerializeField] public bool relativeToWeapon = true;
}
