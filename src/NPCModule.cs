using UnityEngine;

//Behavier for both npc and hero module
[RequireComponent(typeof(HealthController))]
[RequireComponent(typeof(CCharacterAttr))]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(NPCAI))]
[RequireComponent(typeof(NPCAnimation))]
[RequireComponent(typeof(NPCWalkAround))]
public class NPCModule : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Objects left untagged are retagged "corpse" on start; an object with any other tag keeps
		// it.
		if(tag == "Untagged") tag = "corpse";
		
		// The slope limit is set only when a CharacterController is found, so a missing one is
		// skipped without error.
		CharacterController controller = GetComponent<CharacterController>();
		if(controller)
			controller.slopeLimit = 5.0f;
	}
}
