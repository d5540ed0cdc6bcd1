/*
 * Plain record holding an id, name, price and three further integers.
 */
using UnityEngine;

public class BookData
{
    public short id;
    public string name;
    public int m_price;
    public int m_ground;
    public int m_tree;
    public int m_water;
}
