using System.Collections.Generic;

/// <summary>
/// The spawn lines of one batch of a wave and when they come out.
/// </summary>
public class MonsterEnterBatchData
{
    // seconds after the previous batch came out (or the wave started); -1 = when the field is clear
    public float m_fTime = 0.0f;
    public List<MonsterEnterEntry> m_vEntry = new List<MonsterEnterEntry>();
}
