/// <summary>
/// Pairs two integers, m_iAI and m_iRate, as one drop entry.
/// </summary>
public struct CMonsterDrop
{
    public int m_iAI;
    public int m_iRate;
}
