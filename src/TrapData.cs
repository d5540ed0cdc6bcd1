/*
 * Trap record with price, attack and info text, plus id bounds and sell value.
 */
using UnityEngine;

public class TrapData
{
    public short id;
    public string name;
    public int m_price;
    public int m_attack;
    public string m_info;

    public const short ID_Store_Min = 0;
    public const short ID_Store_Max = 9;

    public const short ID_Cheat = 10;

    public int GetSellMoney()
    {
        // Multiplying before dividing keeps integer precision: price 100 gives 200 / 3 = 66.
        return m_price * 2 / 3;
    }
}
