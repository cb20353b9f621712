/*
 * Converts raw touches and mouse events into press, drag and click messages sent to clickable
 * controls under the pointer. Each event is raycast from this object's camera against
 * EventReceiverMask, and the message goes to the NGUIClickableControlBase on the hit object. A
 * press opens a short click window. A release inside that window is sent as OnClick, and a later
 * release is sent as OnPress(false). The window is one shared time value, so overlapping touches
 * overwrite each other's window.
 */
using UnityEngine;

public class NGUIClickEventManager : NGUIControlBase
{
	public LayerMask EventReceiverMask;
	float clickCheckTime =  0;

	/// <summary>
	/// For example, a press at time 10.0 sets clickCheckTime to 10.3. A release at 10.2 then
	/// becomes a click, while a release at 10.5 becomes a release press.
	/// </summary>
	float clickGapTime = 0.3f;

	
	protected override void OnControlUpdate()
	{
		if (camera == null)
		{
			// Without a camera no ray can be cast, so the component disables itself and stops
			// receiving Update.
			enabled = false;
			return;
		}
		
		base.OnControlUpdate();

		for (int i = 0; i < Input.touchCount; ++i)
		{
			if (Input.GetTouch(i).phase.Equals(TouchPhase.Began))
			{
				clickCheckTime = Time.time + clickGapTime;
				OnPress(Input.GetTouch(i).position, true);
			}
			else if (Input.GetTouch(i).phase.Equals(TouchPhase.Moved))
			{
				OnDrag(Input.GetTouch(i).position, Input.GetTouch(i).deltaPosition);
			}
			else if (Input.GetTouch(i).phase.Equals(TouchPhase.Ended))
			{
				if(clickCheckTime > Time.time)
				{
					// A quick release sends only OnClick. The control gets no OnPress(false) for
					// it.
					OnClick(Input.GetTouch(i).position);
				}
				else
				{
					OnPress(Input.GetTouch(i).position, false);
				}
			}
		}


		// Mouse input uses the same press, drag and release rules as touches, but reads GUI event
		// positions.
		if (Event.current != null)
		{
			Event evt = Event.current;
			
			if (evt.isMouse)
			{
				if (evt.type.Equals(EventType.MouseDrag))
				{
					OnDrag(evt.mousePosition, evt.delta);
				}
				else if (evt.type.Equals(EventType.MouseDown))
				{
					clickCheckTime = Time.time + clickGapTime;
					OnPress(evt.mousePosition, true);
				}
				else if (evt.type.Equals(EventType.MouseUp))
				{
					if(clickCheckTime > Time.time)
					{
						OnClick(evt.mousePosition);
					}
					else
					{
						OnPress(evt.mousePosition, false);
					}
				}
			}
		}
	}
	
	void OnHover(Vector2 _position)
	{
	}
	
	void OnPress(Vector2 _position, bool IsPress)
	{
		RaycastHit hit = new RaycastHit();
		Ray ray = camera.ScreenPointToRay(_position);
		// Only colliders on layers in EventReceiverMask and within the camera's far distance can
		// receive events.
		if (Physics.Raycast(ray, out hit, camera.far, EventReceiverMask))
		{
			NGUIClickableControlBase ctrl = hit.transform.gameObject.GetComponent<NGUIClickableControlBase>();
			if(ctrl)
			{
				// SendMessage reaches the protected virtual handlers of NGUIClickableControlBase
				// subclasses.
				ctrl.SendMessage("OnPress", IsPress);
			}
		}
	}
	
	void OnClick(Vector2 _position)
	{
		RaycastHit hit = new RaycastHit();
		Ray ray = camera.ScreenPointToRay(_position);
		if (Physics.Raycast(ray, out hit, camera.far, EventReceiverMask))
		{
			NGUIClickableControlBase ctrl = hit.transform.gameObject.GetComponent<NGUIClickableControlBase>();
			if(ctrl)
			{
				ctrl.SendMessage("OnClick");
			}
		}
	}
	
	void OnDoubleClick(Vector2 _position)
	{
		RaycastHit hit = new RaycastHit();
		Ray ray = camera.ScreenPointToRay(_position);
		if (Physics.Raycast(ray, out hit, camera.far, EventReceiverMask))
		{
			NGUIClickableControlBase ctrl = hit.transform.gameObject.GetComponent<NGUIClickableControlBase>();
			if(ctrl)
			{
				ctrl.SendMessage("OnDoubleClick");
			}
		}
	}
	
	void OnDrag(Vector2 _position, Vector2 _deltaPosition)
	{
		RaycastHit hit = new RaycastHit();
		Ray ray = camera.ScreenPointToRay(_position);
		if (Physics.Raycast(ray, out hit, camera.far, EventReceiverMask))
		{
			NGUIClickableControlBase ctrl = hit.transform.gameObject.GetComponent<NGUIClickableControlBase>();
			if(ctrl)
			{
				ctrl.SendMessage("OnDrag", _deltaPosition);
			}
		}
	}

}
