/*
 * Plain record pairing a map position with a MapDir direction.
 */
using UnityEngine;

public class ArrowData
{
    public int map_pos;
    public MapDir dir;
}
