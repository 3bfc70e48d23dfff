using System;

/// <summary>
/// Bits, so one mask can cover several sectors, e.g. Dump|Base is 130.
/// </summary>
[Serializable]
[Flags]
public enum SpaceMapSector
{
    Obscurity = 1, //Мрак
    Dump = 2, //Свалка
    Prisons  = 4, //"Дзайбацу"
    Miners = 8, //"Рудники на коксе"
    Business = 16, //"Бизнес-центр "Старые боги""
    Luxury = 32,  //"Замок Роланда"
    Center = 64,
    Base = 128,
}
