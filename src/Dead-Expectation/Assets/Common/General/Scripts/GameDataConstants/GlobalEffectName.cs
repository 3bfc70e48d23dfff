/*
 * Global effect names as combinable flags, powers of two from Common = 1 to AzathothCurse = 16384.
 */
using System;

[Serializable]
[Flags]
public enum GlobalEffectName
{
    Common = 1,
    AtlachNachaCurse = 2,
    DagonCurse = 4,
    CthulhuCurse = 8,
    NodensCurse = 16,
    NyarlahothepCurse = 32,
    UbboSatthlaCurse = 64,
    BrokenLeg = 128,
    BrokenArm = 256,
    InnerBleeding = 512,
    Parasite =1024,
    Madness=2048,
    Smoke=4096,
    ShubNigghurathCurse=8192,
    AzathothCurse=16384
}
