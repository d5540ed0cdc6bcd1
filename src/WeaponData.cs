/*
 * Weapon record with price, sell value and id ranges, plus a count of how many master and gen
 * entries reference each weapon id, read from the shared GameData.get() tables.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponData
{
    public short id;
    public string name;
    public int m_price;
    public int m_add;
    public int m_num;

    public const short ID_Store_Min = 0;
    public const short ID_Store_Max = 27;
    
    public const short ID_Box_Min = 29;
    public const short ID_Box_Max = 43;

    public const short ID_Begger_Min = 44;
    public const short ID_Begger_Max = 54;

    public const short ID_Cheat = 28;

    public int GetSellMoney()
    {
        // Same truncating two-thirds rule as traps: price 50 gives 100 / 3 = 33.
        return m_price * 2 / 3;
    }

    public static Dictionary<short, int> Num_using_list()
    {
        Dictionary<short, int> ret = new Dictionary<short, int>();
        foreach (var pair in GameData.get().weapon_info)
        {
            // Seeding every weapon_info key with zero lets ret[id]++ work below; an id missing
            // from weapon_info would throw KeyNotFoundException there.
            ret[pair.Key] = 0;
        }

        foreach (var pair in GameData.get().master_info)
        {
            short[] ids = pair.Value.m_id_weapon;
            // A master whose slots are {3, -1, 3} adds 2 to id 3.
            foreach (short id in ids)
            {
                if (id >= 0)
                    ret[id]++;
            }
        }

        foreach (var gen in GameData.get().gen_info)
        {
            // Each gen holds at most one weapon, counted once when non-negative.
            short id = gen.Value.m_weapon;
            if (id >= 0)
            {
                ret[id] ++;
            }
        }

        return ret;
    }
}
