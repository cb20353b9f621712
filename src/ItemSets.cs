/*
 * A plain holder for an item's id, type, part, set id and count, all filled by the constructor.
 */
using UnityEngine;

public class ItemSets  {
    public int m_iItemID;
    public int m_iItemType;
    public int m_iItemPart;
    public int m_iItemSet;
    public int m_iCount;
    public ItemSets(int id, int type, int part, int set_id,int count){
        m_iItemID = id;
        m_iItemType = type;
        m_iItemPart = part;
        m_iItemSet = set_id;
        m_iCount = count;
    }
}
