/*
 * Plain record of an id, name, price, remark, hit rate and value, plus store id bounds.
 */
using UnityEngine;

public class MethodData
{
    public short id;
    public string name;
    public int m_price;
    public string m_remark;
    
    public int m_hitrate;
    public int m_value;

    public const short ID_Store_Min = 0;
    public const short ID_Store_Max = 44;
}
