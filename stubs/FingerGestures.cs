// Stand-in for the FingerGestures 2.x input plug-in and its Toolbox (TBComponent): there is no touch
// screen here, so the host raises the fingers and gestures a device would report, and the scripts
// receive them through the plug-in's own events.
using UnityEngine;

public static class FingerGestures
{
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerUpEventHandler OnFingerUp;

	public static void RaiseFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		if (OnFingerDown != null) {
			OnFingerDown(fingerIndex, fingerPos);
		}
	}

	public static void RaiseFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if (OnFingerUp != null) {
			OnFingerUp(fingerIndex, fingerPos, timeHeldDown);
		}
	}
}

public class FGComponent : MonoBehaviour
{
	public delegate void EventDelegate<T>(T source) where T : FGComponent;
}

// A recognizer reports only while it is enabled on an active object.
public class GestureRecognizer : FGComponent
{
	public float MoveTolerance = 5f;
	public Vector2 Position { get; protected set; }
	public Vector2 StartPosition { get; protected set; }

	protected bool Listening { get { return enabled && gameObject.activeInHierarchy; } }
}

public class TapGestureRecognizer : GestureRecognizer
{
	public event EventDelegate<TapGestureRecognizer> OnTap;

	public void RaiseTap(Vector2 position)
	{
		StartPosition = Position = position;
		if (Listening && OnTap != null) {
			OnTap(this);
		}
	}
}

public class MultiTapGestureRecognizer : GestureRecognizer
{
	public int RequiredTaps = 2;
	public event EventDelegate<MultiTapGestureRecognizer> OnTap;

	public void RaiseTap(Vector2 position)
	{
		StartPosition = Position = position;
		if (Listening && OnTap != null) {
			OnTap(this);
		}
	}
}

public class DragGestureRecognizer : GestureRecognizer
{
	public event EventDelegate<DragGestureRecognizer> OnDragBegin;
	public event EventDelegate<DragGestureRecognizer> OnDragMove;
	public event EventDelegate<DragGestureRecognizer> OnDragEnd;

	public void RaiseDragBegin(Vector2 position)
	{
		StartPosition = Position = position;
		if (Listening && OnDragBegin != null) {
			OnDragBegin(this);
		}
	}

	public void RaiseDragMove(Vector2 position)
	{
		Position = position;
		if (Listening && OnDragMove != null) {
			OnDragMove(this);
		}
	}

	public void RaiseDragEnd(Vector2 position)
	{
		Position = position;
		if (Listening && OnDragEnd != null) {
			OnDragEnd(this);
		}
	}
}

public enum SwipeDirection { Right, Left, Up, Down }

public class SwipeGestureRecognizer : GestureRecognizer
{
	public SwipeDirection Direction { get; private set; }
	public event EventDelegate<SwipeGestureRecognizer> OnSwipe;

	public void RaiseSwipe(Vector2 start, Vector2 end)
	{
		StartPosition = start;
		Position = end;
		Vector2 move = end - start;
		if (Mathf.Abs(move.x) >= Mathf.Abs(move.y)) {
			Direction = move.x >= 0 ? SwipeDirection.Right : SwipeDirection.Left;
		}
		else {
			Direction = move.y >= 0 ? SwipeDirection.Up : SwipeDirection.Down;
		}
		if (Listening && OnSwipe != null) {
			OnSwipe(this);
		}
	}
}

// Toolbox base: a component that reports its gesture by event and by a message sent to a target.
public class TBComponent : MonoBehaviour
{
	public delegate void EventHandler<T>(T sender) where T : TBComponent;

	[System.Serializable]
	public class Message
	{
		public bool enabled = true;
		public string methodName;
		public GameObject target;

		public Message(string methodName)
		{
			this.methodName = methodName;
		}
	}

	public int FingerIndex { get; protected set; }
	public Vector2 FingerPos { get; protected set; }

	// The message goes to its target, or to this object when it has none, with this component as argument.
	protected bool Send(Message msg)
	{
		if (!msg.enabled) {
			return false;
		}
		GameObject target = msg.target != null ? msg.target : gameObject;
		target.SendMessage(msg.methodName, this);
		return true;
	}
}
