/*
 * Base class for palette items that create a new map object by dragging. A drag counts only if it
 * starts on this item's currentCollider. It then creates an object named by BaseName through the
 * player, moves it with the finger, and on release either keeps it as placed or destroys it,
 * depending on PlaceActiveObject. Each frame, Update copies this item's remaining count from the
 * map into balanceIndicator, and UpdateActive calls SetActive whenever that text crosses zero.
 */
using UnityEngine;
using System;

public class GraphicsMenuScript : MonoBehaviour 
{
	public DragGestureRecognizer	dragRecognizer;
	
	public GameObject				currentCollider;
	
	public TextMesh					balanceIndicator;
	
	public Camera					gameCamera;
	
	public Player					player;
	
	//The created object.
	protected GameObject			newObject;
	
	/// <summary>
	/// Set only by DragBegin, so move and end events from drags that started elsewhere are ignored.
	/// </summary>
	protected bool					isDragEnabled;
	
	protected bool					balanceActive = true;

	/// <summary>
	/// Remembers the last state sent to SetActive, so SetActive runs only when the indicator
	/// crosses zero rather than on every frame.
	/// </summary>
	protected bool					activity = true;

	public virtual string BaseName()
	{
		return string.Empty;
	}

	public virtual void Start()
	{
		transform.localScale *= player.settings.scale;
		InitAntiAliasing();
	}

	public virtual void OnEnable()
	{
		dragRecognizer.OnDragBegin	+= OnDragBeginEvent;
		dragRecognizer.OnDragMove	+= OnDragMoveEvent;		
		dragRecognizer.OnDragEnd	+= OnDragEndEvent;
	}
	
	public virtual void OnDisable()
	{
		dragRecognizer.OnDragBegin	-= OnDragBeginEvent;
		dragRecognizer.OnDragMove	-= OnDragMoveEvent;		
		dragRecognizer.OnDragEnd	-= OnDragEndEvent;
	}

	public virtual void Update()
	{
		UpdateBalanceIndicator();
		UpdateActive();
	}

	public virtual void InitAntiAliasing()
	{
		RageSpline[] allSpline = GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < allSpline.Length; i++)
		{
			allSpline[i].SetAntialiasingWidth(0.5f * player.settings.scale);
			allSpline[i].RefreshMesh();
		}
	}

	public virtual void OnDragBeginEvent(DragGestureRecognizer recognizer)
	{
		Vector2	position;
		position = recognizer.Position;
		GameObject findObject = null;
		findObject = PickObject(position);
		// Every item listens to the same recognizer; comparing the hit with its own collider lets
		// only the touched item start a drag.
		if (null!=findObject)
		{
			if (currentCollider == findObject)
			{
				DragBegin(position);
			}
		}
	}

	public virtual void DragBegin(Vector2 position)
	{
		SoundManager.DefaultManager.PopObjectSound();
		isDragEnabled = true;
		player.DisactiveComponent();
		player.DisactiveComponent();
		newObject = player.GetNewObject(BaseName());
		// The new object follows the touch point plus moveOffset, both here and in DragMove.
		newObject.transform.position = position + player.settings.moveOffset;
	}

	public virtual void OnDragMoveEvent(DragGestureRecognizer recognizer)
	{
		Vector2	position;
		position = recognizer.Position;
		DragMove(position);
	}

	public virtual void DragMove(Vector2 position)
	{
		if (isDragEnabled && newObject != null)
			newObject.transform.position = position + player.settings.moveOffset;
	}

	public virtual void OnDragEndEvent(DragGestureRecognizer recognizer)
	{
		Vector2	position;
		position = recognizer.Position;
		DragEnd(position);
	}

	public virtual void DragEnd(Vector2 position)
	{
		if (isDragEnabled)
		{
			// A true result keeps the object and marks it placed; otherwise it is destroyed at
			// once. Either way, the drag state is reset so that stray move or end events do
			// nothing.
			bool breakCall = player.PlaceActiveObject(BaseName());
			if (breakCall)
			{
				newObject.GetComponent<GraphicsComponent>().objectPlaced = true;
			}
			else
			{
				DestroyImmediate(newObject);
			}
			newObject = null;
			isDragEnabled = false;
		}
	}
	
	public virtual void UpdateBalanceIndicator()
	{
		// A failed balance lookup, for example when the map has no entry for BaseName(), is logged
		// and Update carries on, leaving the text unchanged.
		try
		{
			if (balanceIndicator != null && balanceActive)
			{
				if (balanceIndicator.text != player.map.availableComponentBalance[BaseName()].ToString())
				{
					balanceIndicator.text = player.map.availableComponentBalance[BaseName()].ToString();
				}
			}
		}
		catch (Exception ex)
		{
			Debug.Log(ex.ToString());
		}
	}

	public virtual void UpdateActive()
	{
		if (balanceIndicator != null)
		{
			// This relies on the exact text "0", so it depends on UpdateBalanceIndicator having
			// run first in the same Update.
			if (balanceIndicator.text == "0" && activity)
			{
				SetActive(false);
				activity = false;
			}
			else if (balanceIndicator.text != "0" && !activity)
			{
				SetActive(true);
				activity = true;
			}
		}
	}

    public virtual void SetActive(bool flag)
    {

    }

	public GameObject PickObject(Vector2 screenPos)
	{
		// Ray through touch position.
		Ray ray = gameCamera.ScreenPointToRay(screenPos);
		
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit))
		{
			return hit.collider.gameObject;
		}
		return null;
	}
}
