/// <summary>
/// A state change of one NPC: its table row and whether it is in effect now.
/// </summary>
public class AIState
{
    public AIStateEntry m_pAIStateEntry = null;
    public bool m_bDoing = false;
}
