/*
 * Enemy races as power-of-two values, AnyRace = 1 to Ghouls = 131072; zero names no member.
 */
using System;

[Serializable]
public enum EnemyRace
{
    AnyRace = 1,
    Cultist = 2,
    Slime = 4,
    Construct = 8,
    Zoog = 16,
    Zombie = 32,
    Goog = 64,
    Skeleton = 128,
    MagicCreatur = 256,
    Migo  =512,
    Beast = 1024,
    Undead = 2048,
    Alien= 4096,
    Mutant = 8192,
    Shoggoth =16384,
    Serpent = 32768,
    Spider = 65536,
    Ghouls =131072
}
