/*
 * Turns touches, or the mouse when there are no touches, into named messages sent with SendMessage
 * to the objects under each finger. Each touch is first tested against 2D colliders. A 3D raycast
 * runs only when 2D is off or found nothing. The started and overed arrays track each finger's
 * first-hit and hovered objects between frames, so tap, drag and over/out can be found. Every
 * result is also passed to the GameObjects registered for that finger id. Finger ids present last
 * frame but gone now get a leave message and an empty TouchData.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Syletix.Controllers{
	public class TouchController : MonoBehaviour {
	public Camera current_camera;
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so other code can reach the active controller.
	/// </summary>
	public static TouchController current;
	public bool mouseDebug = true;
	public bool anable3D = true;
	public bool anable2D = true;
	
	/// <summary>
	/// Message names the target objects implement; a missing method is allowed, since every send
	/// uses DontRequireReceiver.
	/// </summary>
	private string ON_BEGAN = "xOnTouchBegan";
	private string ON_TAP = "xOnTap";
	private string ON_ENDED = "xOnTouchEnded";
	private string ON_MOVED = "xOnTouchMoved";
	private string ON_STAY = "xOnTouchStay";
	private string ON_CANCEL = "xOnTouchCancelled";
	private string ON_OVER = "xOnTouchOver";
	private string ON_OUT = "xOnTouchOut";
	private string ON_LEAVE = "xOnTouchLeave";
	private string ON_DRAG_IN = "xOnTouchDragIn";
	private string ON_DRAG_OVER = "xOnTouchDragOver";
	private string ON_ANY_EVENT = "xOnTouchAnyEvent";
	
	/// <summary>
	/// Touches seen in the last processed frame, keyed by finger id; they show which fingers
	/// lifted.
	/// </summary>
	private Dictionary<int, Touch> last_touches = new Dictionary<int, Touch>();
	/// <summary>
	/// These are indexed by finger id, so an id must be below 100.
	/// </summary>
	private GameObject[] started = new GameObject[100];
	private GameObject[] overed = new GameObject[100];
	private List<GameObject>[] listeners2d = new List<GameObject>[100];
	private List<GameObject>[] listeners3d = new List<GameObject>[100];
	
	/// <summary>
	/// The listener lists exist only after this runs; adding a listener before Start would index a
	/// null list.
	/// </summary>
	void Start () {
		int num = listeners2d.Length;
		for(int i = 0; i < num; i++){
			listeners2d[i] = new List<GameObject>();
		}
		for(int i = 0; i < num; i++){
			listeners3d[i] = new List<GameObject>();
		}
		current = this;
	}
	void OnDestroy(){
		current = null;
	}

	void Update () {
		touchTest();
	}
	void touchTest(){
		// The first frame with no camera takes Camera.current and handles no input that frame.
		if(current_camera == null){
			current_camera = Camera.current;
			return;
		}
		
		// Ids seen this frame are removed from the copy. Whatever is left at the end has lifted
		// since the last frame.
		Dictionary<int, Touch> last_touches_clone = new Dictionary<int, Touch>(last_touches);
		last_touches.Clear();
		
		int count = Input.touchCount;
		Touch _touch;
		int _fingerId;
		bool trigger_touch2d = false;
		for(int i = 0; i < count; i++){
			_touch = Input.GetTouch(i);
			_fingerId = _touch.fingerId;
			if(last_touches_clone.ContainsKey(_fingerId)){
				last_touches_clone.Remove(_fingerId);
			}
			last_touches.Add(_fingerId, _touch);			
			
			// If 2D is off, trigger_touch2d stays true and the touch goes straight to 3D; if 2D
			// hits, 3D is skipped.
			trigger_touch2d = true;
			if(anable2D){
				trigger_touch2d = !touch2d(_touch.phase, _touch, i, _fingerId, _touch.position);
			}
			if(anable3D && trigger_touch2d){
				touch3d(_touch.phase, _touch, i, _fingerId, _touch.position);
			}
		}
		if(count == 0 && mouseDebug){
			// Canceled marks "no button activity", and that case is skipped. A held button is
			// reported as Moved even when the mouse is still.
			TouchPhase _phase = TouchPhase.Canceled;
			if(Input.GetMouseButtonDown(0))
				_phase = TouchPhase.Began;
			else if(Input.GetMouseButtonUp(0))
				_phase = TouchPhase.Ended;
			else if(Input.GetMouseButton(0))
				_phase = TouchPhase.Moved;
			
			if(_phase != TouchPhase.Canceled){
				// The mouse acts as finger 0 with a default Touch. The real position is passed
				// separately.
				Touch _touch_mouse = new Touch();
				_fingerId = 0;
				if(last_touches_clone.ContainsKey(_fingerId)){
					last_touches_clone.Remove(_fingerId);
				}
				last_touches.Add(_fingerId, _touch_mouse);
				trigger_touch2d = true;
				if(anable2D){
					trigger_touch2d = !touch2d(_phase, _touch_mouse, 0, _fingerId, Input.mousePosition);
				}
				if(anable3D && trigger_touch2d){
					touch3d(_phase, _touch_mouse, 0, _fingerId, Input.mousePosition);
				}
			}
		}
		
		// A lifted finger ends its started object's touch with a leave message, and its slots are
		// cleared. Both listener sets then get an empty TouchData, with is_2d set for each in
		// turn.
		foreach (KeyValuePair<int, UnityEngine.Touch> item in last_touches_clone) {
			int _clone_fingerId = item.Key;
			GameObject _gameobject = started[_clone_fingerId];
			TouchData _touch_data = new TouchData(_clone_fingerId);
			if(_gameobject != null){
				_gameobject.SendMessage(ON_LEAVE, _touch_data, SendMessageOptions.DontRequireReceiver);
				started[_clone_fingerId] = null;
				overed[_clone_fingerId] = null;
			}
			
			if(anable2D){
				_touch_data.is_2d = true;
				dispatchToListener(listeners2d, _clone_fingerId, _touch_data);
			}
			if(anable3D){
				_touch_data.is_2d = false;
				dispatchToListener(listeners3d, _clone_fingerId, _touch_data);
			}
		}
	}

	/// <summary>
	/// Listeners are kept per finger id and receive every event for that finger through
	/// dispatchToListener. Adding a listener twice makes it receive each event twice.
	/// </summary>
	public void add2DListener(GameObject _listener, int _touchId) {
		List<GameObject> _listeners = listeners2d[_touchId];
		_listeners.Add(_listener);
	}
	public void remove2DListener(GameObject _listener, int _touchId) {
		List<GameObject> _listeners = listeners2d[_touchId];
		_listeners.Remove(_listener);
	}
	public void add3DListener(GameObject _listener, int _touchId) {
		List<GameObject> _listeners = listeners3d[_touchId];
		_listeners.Add(_listener);
	}
	public void remove3DListener(GameObject _listener, int _touchId) {
		List<GameObject> _listeners = listeners3d[_touchId];
		_listeners.Remove(_listener);
	}
	/// <summary>
	/// Sends xOnTouchAnyEvent to each listener of _touchId, both on hits and on misses.
	/// </summary>
	public void dispatchToListener(List<GameObject>[] _listeners, int _touchId, TouchData _touch_data) {
		List<GameObject> _list = _listeners[_touchId];
		int num = _list.Count;
		for(int i = 0; i< num;i++){
			_list[i].SendMessage(ON_ANY_EVENT, _touch_data, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Returns true on a hit, after sending the phase messages and notifying the 3D listeners.
	/// </summary>
	private bool touch3d(TouchPhase _phase, Touch _touch, int _count, int _fingerId, Vector2 _position){
		RaycastHit _hit;
		Ray _ray = current_camera.ScreenPointToRay(_position);
		if (Physics.Raycast(_ray, out _hit)){
			GameObject _target = _hit.transform.gameObject;
			TouchData _touch_obj = new TouchData(_target, _phase, _touch, _position, _fingerId, _ray, _hit);
			touchEvent(_phase, _fingerId, _position, _target, _touch_obj);
			dispatchToListener(listeners3d, _fingerId, _touch_obj);
			return true;
		}else{
			GameObject _gameObject = overed[_fingerId];
			TouchData _empty_touch_data = new TouchData(null, _phase, _touch, _position, _fingerId, _ray, _hit);
			if(_gameObject != null){
				_gameObject.SendMessage(ON_OUT, _empty_touch_data, SendMessageOptions.DontRequireReceiver);
				overed[_fingerId] = null;
			}
			
			dispatchToListener(listeners3d, _fingerId, _empty_touch_data);
			return false;
		}
	}
	/// <summary>
	/// Same flow as touch3d, using Physics2D.OverlapPoint at the screen point's world x and y. A
	/// hit returns true, so touchTest skips the 3D raycast.
	/// </summary>
	private bool touch2d(TouchPhase _phase, Touch _touch, int _count, int _fingerId, Vector2 _position){
		Vector3 _world_position = current_camera.ScreenToWorldPoint(_position);
		Vector2 _world_position_2d = new Vector2(_world_position.x, _world_position.y);
		Collider2D _collider2d = Physics2D.OverlapPoint(_world_position_2d);
		if(_collider2d){
			GameObject _target = _collider2d.gameObject;
			TouchData _touch_obj = new TouchData(_target, _phase, _touch, _position, _fingerId, _world_position_2d);
			touchEvent(_phase, _fingerId, _position, _target, _touch_obj);
			dispatchToListener(listeners2d, _fingerId, _touch_obj);
			return true;
		}else{
			GameObject _gameObject = overed[_fingerId];
			TouchData _empty_touch_data = new TouchData(null, _phase, _touch, _position, _fingerId, _world_position_2d);
			if(_gameObject != null){
				_gameObject.SendMessage(ON_OUT, _empty_touch_data, SendMessageOptions.DontRequireReceiver);
				overed[_fingerId] = null;
			}
			
			dispatchToListener(listeners2d, _fingerId, _empty_touch_data);
			return false;
		}
	}
	/// <summary>
	/// Maps a touch phase on a hit object to messages. It also keeps started and overed up to date
	/// for that finger.
	/// </summary>
	void touchEvent(TouchPhase _phase, int _fingerId, Vector2 _position, GameObject _gameObject, TouchData _touch_data){
		switch(_phase){
		case TouchPhase.Began:
			started[_fingerId] = _gameObject;
			overed[_fingerId] = _gameObject;
			_gameObject.SendMessage(ON_BEGAN, _touch_data, SendMessageOptions.DontRequireReceiver);
			break;
		case TouchPhase.Ended:
			// Ending on the start object sends tap, ended and leave. Ending elsewhere sends
			// drag-in to the end object, with trans_object set to the start object. It sends
			// drag-over to the start object, with target set to the start object and trans_object
			// to the end object. Then leave goes to the start object and ended to the end object.
			// With no start object, only ended is sent.
			GameObject _begin_gameObject = started[_fingerId];
			if(_begin_gameObject == _gameObject){
				_gameObject.SendMessage(ON_TAP, _touch_data, SendMessageOptions.DontRequireReceiver);
				_gameObject.SendMessage(ON_ENDED, _touch_data, SendMessageOptions.DontRequireReceiver);
				_gameObject.SendMessage(ON_LEAVE, _touch_data, SendMessageOptions.DontRequireReceiver);
			}else if(_begin_gameObject != null){
				_gameObject.SendMessage(ON_DRAG_IN, _touch_data.cloneWithTransObject(_begin_gameObject), SendMessageOptions.DontRequireReceiver);
				_begin_gameObject.SendMessage(ON_DRAG_OVER, _touch_data.cloneWithTransObject(_gameObject, _begin_gameObject), SendMessageOptions.DontRequireReceiver);
				_begin_gameObject.SendMessage(ON_LEAVE, _touch_data, SendMessageOptions.DontRequireReceiver);
				_gameObject.SendMessage(ON_ENDED, _touch_data, SendMessageOptions.DontRequireReceiver);
			}else{
				_gameObject.SendMessage(ON_ENDED, _touch_data, SendMessageOptions.DontRequireReceiver);
			}
			started[_fingerId] = null;
			overed[_fingerId] = null;
			break;
		// When a moving touch reaches a new object, the old one gets out and the new one gets over
		// before the moved message.
		case TouchPhase.Moved:
			if(overed[_fingerId] != _gameObject){
				if(overed[_fingerId] != null){
					overed[_fingerId].SendMessage(ON_OUT, _touch_data, SendMessageOptions.DontRequireReceiver);
				}
				_gameObject.SendMessage(ON_OVER, _touch_data, SendMessageOptions.DontRequireReceiver);
			}
			overed[_fingerId] = _gameObject;
			_gameObject.SendMessage(ON_MOVED, _touch_data, SendMessageOptions.DontRequireReceiver);
			break;
		case TouchPhase.Stationary:
			_gameObject.SendMessage(ON_STAY, _touch_data, SendMessageOptions.DontRequireReceiver);
			break;
		case TouchPhase.Canceled:
			_gameObject.SendMessage(ON_CANCEL, _touch_data, SendMessageOptions.DontRequireReceiver);
			break;
		}
	}
}


/// <summary>
/// Describes one touch event. The 3D constructor fills ray and hit, the 2D constructor fills
/// world_point and sets is_2d, and the id-only constructor marks a lifted finger with is_empty.
/// </summary>
public class TouchData : System.ICloneable {
		public GameObject target;
		public GameObject trans_object;
		public TouchPhase phase;
		public Touch touch;
		public Vector2 screen_point;
		public int touchId;
		public bool is_2d;
		public bool is_empty;
		// For 3D
		public Ray ray;
		public RaycastHit hit;
		// For 2D
		public Vector2 world_point;
		public TouchData(GameObject _target, TouchPhase _phase, Touch _touch, Vector2 _screen_point, int _touchId, Ray _ray, RaycastHit _hit){
			target = _target;
			phase = _phase;
			touch = _touch;
			screen_point = _screen_point;
			touchId = _touchId;
			ray = _ray;
			hit = _hit;
		}
		public TouchData(GameObject _target, TouchPhase _phase, Touch _touch, Vector2 _screen_point, int _touchId, Vector2 _world_point){
			target = _target;
			phase = _phase;
			touch = _touch;
			screen_point = _screen_point;
			touchId = _touchId;
			world_point = _world_point;
			is_2d = true;
		}
		public TouchData(int _touchId){
			touchId = _touchId;
			is_empty = true;
		}
		/// <summary>
		/// Copies the data and sets trans_object, so each receiver of a drag gets its own view.
		/// </summary>
		public TouchData cloneWithTransObject(GameObject _trans_object){
			TouchData _newObj = this.Clone() as TouchData;
			_newObj.trans_object = _trans_object;
			return _newObj;
		}
		public TouchData cloneWithTransObject(GameObject _trans_object, GameObject _target){
			TouchData _newObj = this.Clone() as TouchData;
			_newObj.target = _target;
			_newObj.trans_object = _trans_object;
			return _newObj;
		}

		/// <summary>
		/// MemberwiseClone is shallow: the struct fields are copied, but GameObject references are
		/// shared.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
