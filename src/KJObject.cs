/*
 * Base for pooled game objects that keeps its own copies of local position, scale and color, read
 * from the transform once on Awake or on first access. Setting x, y or z moves the transform only
 * when AutoProjection is on; otherwise Project writes all three at once. Timers and flashes added
 * here are recorded so that deactivation or Terminate can remove them from KJTime. Deactivate goes
 * through a KJPoolObject when one is attached.
 */
using System.Collections.Generic;
using UnityEngine;

public class KJObject : MonoBehaviour {
	/// <summary>
	/// Both constants carry a minus sign, so a z angle of 90 degrees reads as -π/2 radians, and
	/// setting π/2 writes -90 degrees.
	/// </summary>
	private const float Eul2Rad = -Mathf.PI / 180f;
	private const float Rad2Eul = -180f / Mathf.PI;
	private static Vector3 VectorRad2Eul = new Vector3(0, 0, Rad2Eul);

	protected virtual void Awake() {
		SetFirstLocal();
	}

	private bool localInit = false;
	/// <summary>
	/// Runs once per object, and later calls return at once. The getters call it too, so values are
	/// valid even when read before Awake.
	/// </summary>
	protected void SetFirstLocal() {
		if(localInit) {
			return;
		}
		localInit = true;

		// Set Local
		SetLocalPosition();
		SetLocalScale();
		SetLocalColor();
	}

	private bool _AutoProjection;
	public bool AutoProjection {
		get { return _AutoProjection; }
		protected set { _AutoProjection = value; }
	}

	[SerializeField]
	protected float _x;
	public float x {
		get { return GetX(); }
		set { SetX(value); }
	}

	/// <summary>
	/// Overrides of GetX, GetY or GetZ need the same lazy SetFirstLocal call, or they may read the
	/// field before it is filled.
	/// </summary>
	protected virtual float GetX() {
		if(!localInit) {
			SetFirstLocal();
		}
		return _x;
	}
	protected virtual void SetX(float value) {
		_x = value;
		if(AutoProjection) {
			KJMath.SetX(gameObject.transform, _x);
		}
	}

	[SerializeField]
	protected float _y;
	public float y {
		get { return GetY(); }
		set { SetY(value); }
	}

	protected virtual float GetY() {
		if(!localInit) {
			SetFirstLocal();
		}
		return _y;
	}
	protected virtual void SetY(float value) {
		_y = value;
		if(AutoProjection) {
			KJMath.SetY(gameObject.transform, _y);
		}
	}

	[SerializeField]
	protected float _z;
	public float z {
		get { return GetZ(); }
		set { SetZ(value); }
	}

	protected virtual float GetZ() {
		if(!localInit) {
			SetFirstLocal();
		}
		return _z;
	}
	protected virtual void SetZ(float value) {
		_z = value;
		if(AutoProjection) {
			KJMath.SetZ(gameObject.transform, _z);
		}
	}

	/// <summary>
	/// Uses the x, y and z getters, so any overrides of GetX, GetY or GetZ decide what gets
	/// written.
	/// </summary>
	public virtual void Project() {
		gameObject.transform.localPosition = new Vector3(x, y, z);
	}

	protected virtual void SetLocalPosition() {
		_x = transform.localPosition.x;
		_y = transform.localPosition.y;
		_z = transform.localPosition.z;
	}

	/// <summary>
	/// Reads the fields directly, which skips both the lazy initialization and any getter
	/// overrides.
	/// </summary>
	public Vector3 Position {
		get { return new Vector3(_x, _y, _z); }
	}

	protected Color _Color;
	public Color Color {
		get {
			if(!localInit) {
				SetFirstLocal();
			}
			return GetColor();
		}
		set {
			_Color = value;
			SetColor();
		}
	}

	protected virtual void SetColor() { }
	protected virtual Color GetColor() { return _Color; }
	/// <summary>
	/// In this base class it stores _Color back into itself; a subclass that overrides GetColor
	/// makes this capture its real starting color.
	/// </summary>
	protected virtual void SetLocalColor() {
		_Color = GetColor();
	}

	[SerializeField]
	protected float _Scale = 1;
	public float Scale {
		get {
			if(!localInit) {
				SetFirstLocal();
			}
			return GetScale();
		}
		set {
			_Scale = value;
			SetScale();
		}
	}

	protected virtual void SetScale() {
		transform.localScale = Vector3.one * _Scale;
	}
	/// <summary>
	/// Scale is uniform: the getter reads only the x component, and SetScale writes the same value
	/// to all three axes.
	/// </summary>
	protected virtual float GetScale() {
		return transform.localScale.x;
	}
	protected virtual void SetLocalScale() {
		_Scale = GetScale();
	}

	public string KJName { get; private set; }

	public float RotationByRadians {
		get {
			return transform.localEulerAngles.z * Eul2Rad;
		}
		set {
			// Overwrites the whole Euler vector, so any x or y rotation is reset to 0.
			transform.localEulerAngles = VectorRad2Eul * value;
		}
	}

	// ------------------------------------------------------------
	//  Pooling
	// ------------------------------------------------------------

	private KJPoolObject _poolObject;
	private KJPoolObject PoolObject {
		get {
			if(_poolObject == null) {
				_poolObject = GetComponent<KJPoolObject>();
			}
			return _poolObject;
		}
	}

	/// <summary>
	/// Must be called for OnActivate and OnDeactivate to run from the pool; without a KJPoolObject
	/// it does nothing.
	/// </summary>
	public void InitializeDelegates() {
		if(PoolObject != null) {
			PoolObject.AddDelegates(OnActivate, OnDeactivate);
		}
	}

	protected virtual void OnActivate() {
		// Only forgets the recorded delegates; any timers still registered in KJTime are not
		// removed here.
		delegateList.Clear();
	}

	protected virtual void OnDeactivate() {
		RemoveAllTimers();
	}

	public virtual void Terminate() {
		RemoveAllTimers();
	}

	protected void Deactivate() {
		// Without a pool, the deactivation callback runs before the object is disabled.
		if(PoolObject != null) {
			PoolObject.Deactivate();
		} else {
			OnDeactivate();
			gameObject.SetActive(false);
		}
	}

	// ------------------------------------------------------------
	//  Timer
	// ------------------------------------------------------------

	private KJTime.TimeSpaceType _TimeSpaceType;
	protected KJTime.TimeSpaceType TimeSpaceType {
		get { return _TimeSpaceType; }
		set {
			_TimeSpaceType = value;
			_TimeSpace = KJTime.GetTimeSpaceOf(_TimeSpaceType);
		}
	}

	private KJTime.TimeSpace _TimeSpace;
	/// <summary>
	/// First access without a chosen type selects the Game time space.
	/// </summary>
	private KJTime.TimeSpace TimeSpace {
		get {
			if(_TimeSpace == null) {
				TimeSpaceType = KJTime.TimeSpaceType.Game;
			}
			return _TimeSpace;
		}
	}

	private List<KJ.VoidDelegate> delegateList = new List<KJ.VoidDelegate>();
	/// <summary>
	/// The delegate itself is the key for later removal, so adding the same delegate twice records
	/// it twice.
	/// </summary>
	protected void AddTimer(KJ.VoidDelegate timeDelegate, float gapInSeconds = 0, int repeatCount = 0) {
		KJTime.Add(TimeSpaceType, timeDelegate, gameObject, gapInSeconds, repeatCount);
		delegateList.Add(timeDelegate);
	}

	protected void AddFlash(KJ.VoidDelegate flashOn, KJ.VoidDelegate flashOff, float gap = .15f, int timesToFlash = 3, KJ.VoidDelegate onComplete = null) {
		KJTime.Flash(TimeSpaceType, flashOn, flashOff, gameObject, gap, timesToFlash, onComplete);
		// Only flashOn is recorded, so it is also the delegate to pass to RemoveTimerOrFlash.
		delegateList.Add(flashOn);
	}

	protected void RemoveTimerOrFlash(KJ.VoidDelegate timeDelegate) {
		KJTime.Remove(timeDelegate);
		delegateList.Remove(timeDelegate);
	}

	protected void RemoveAllTimers() {
		delegateList.ForEach(p => KJTime.Remove(p));
		delegateList.Clear();
	}

	protected float DeltaTime {
		get { return TimeSpace.DeltaTime; }
	}
}
