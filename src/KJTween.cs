/*
 * Drives one value from 0 to 1 over a duration, eases it and hands the eased value to OnProgress,
 * which subclasses override to apply it to a KJObject or a GameObject. The static factories build
 * a subclass instance, pick its subject, store its target and then call SetCalibrateStart, so what
 * they return is already registered with KJTime and running. While registered, KJTime calls
 * RunTween on each tick. RunTween advances progressValue by progressPerSecond times the time
 * space's delta, clamps it, and then either bounces between the ends when looping or completes
 * once. CopyTo clones the shared settings onto a new subject without starting it, and
 * SequenceTween uses that to stagger one template over many objects.
 */
using UnityEngine;

public class KJTween
{
	#region 선언 변수
	
	/// <summary>
	/// Reset sets this to Start, and Start and Reverse set it to Mid.
	/// </summary>
	public	State				state;
	/// <summary>
	/// Stored from the factory arguments and copied to clones; the move factories also use it to
	/// compute the end position.
	/// </summary>
	public	Type				type;
	
	/// <summary>
	/// Seconds for one pass between 0 and 1; Calibrate turns it into progressPerSecond.
	/// </summary>
	private	float				duration			= 0.5f;
	
	/// <summary>
	/// Raw, un-eased position in the pass. RunTween keeps it within 0..1 and Reset zeroes it.
	/// </summary>
	private	float				progressValue;
	
	/// <summary>
	/// Example: a duration of 0.5 gives 2, so a 0.1 s frame adds 0.2. A zero duration gives 0, so
	/// progress never moves and the base loop cannot reach an end by itself.
	/// </summary>
	private	float				progressPerSecond;
	
	/// <summary>
	/// Defaults to true, but every factory goes through SetCommonVars, which replaces it with the
	/// isLoop argument, and that argument defaults to false.
	/// </summary>
	private	bool				isLooping			= true;
	
	/// <summary>
	/// Direction of travel: false counts up toward 1 and true counts down toward 0. Reverse and the
	/// looping branch of RunTween flip it, and Reset leaves it unchanged.
	/// </summary>
	private	bool				isReversing;
	
	private	KJ.EaseType			easeType			= KJ.EaseType.Out;
	
	/// <summary>
	/// Only one subject is kept at a time, because each SetSubject overload clears the other field.
	/// Both may be null for a tween that only drives a callback.
	/// </summary>
	protected	KJObject			kjObject;
	
	protected	UnityEngine.GameObject		gameObject;
	
	/// <summary>
	/// Read by the SingleTo end-point calculation and by the move copy; SetCommonVars does not copy
	/// it.
	/// </summary>
	protected	KJ.Axis				axis;
	
	/// <summary>
	/// Receives the eased value on every tick, after any subclass work that calls the base
	/// OnProgress.
	/// </summary>
	private	KJ.FloatDelegate	onProgress;
	
	/// <summary>
	/// Runs once per finished non-looping pass, because OnComplete unregisters the tween first.
	/// </summary>
	private	KJ.VoidDelegate		onComplete;
	
	/// <summary>
	/// Null until Calibrate runs; RunTween calls it without a check, so Calibrate must come before
	/// the first tick.
	/// </summary>
	private	KJ.EaseDelegate		ease;
	
	/// <summary>
	/// Kept in step with _TimeSpace through the TimeSpaceType setter.
	/// </summary>
	private	KJTime.TimeSpaceType _TimeSpaceType;
	
	private	KJTime.TimeSpace	_TimeSpace;
	
	#endregion
	
	#region value to
	
	/// <summary>
	/// Animates only the callback: with no subject, Start registers the tween only because
	/// onProgress is given, and a null onProgress leaves it idle.
	/// </summary>
	public static KJTween ValueTo(KJ.FloatDelegate onProgress, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false)
	{
		KJTween tween = new KJTween();
		tween.SetCalibrateStart(onProgress, duration, onComplete, easeType, timeSpaceType, isLoop, Type.To);
		
		return tween;
	}
	
	#endregion
	
	#region move
	
	/// <summary>
	/// Shared builder behind every MoveTo, MoveBy and single-axis move overload. The start point
	/// comes from the KJObject's Position, else from the GameObject's localPosition, else zero.
	/// </summary>
	private static KJMoveTween _MoveTo(KJObject kjObject, UnityEngine.GameObject gameObject, Vector3 modPosition, Type type,
		float duration = 0.5f, KJ.VoidDelegate onComplete = null, KJ.EaseType easeType = KJ.EaseType.Out, 
		KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false, KJ.FloatDelegate onProgress = null,
		KJ.Axis _axis = KJ.Axis.X)
	{
		KJMoveTween tween = new KJMoveTween();
		// Stored so the move copy can recompute an end point for another subject with the same
		// axis.
		tween.axis = _axis;
		
		Vector3 startPosition;
		
		// A KJObject wins over a GameObject. With neither, SetSubject(null) leaves both fields
		// null, and the tween starts only when onProgress is set.
		if (kjObject == null)
		{
			//gameObject가 null이면 Vector3.zero를 리턴
			//      object가 null이 아니고 object의 gameObject를 tween에 setting.  위치값을 gameObject.transform.localPosition 값으로 setting
			if(gameObject == null)
			{
				startPosition = Vector3.zero;
			} 
			else
			{
				startPosition = gameObject.transform.localPosition;
			}
			
			tween.SetSubject(gameObject);
		}
		else
		{
			startPosition = kjObject.Position;
			tween.SetSubject(kjObject);
		}
		
		// Example: from a start of (10, 20, 0), MoveXBy with 5 gives modifier (5, 0, 0) and end
		// (15, 20, 0), while MoveYTo with 7 and axis Y gives end (10, 7, 0).
		Vector3 endPosition = KJMoveTween.GetEndVector(startPosition, modPosition, type, _axis);
		// Both endpoints go in before SetCalibrateStart, because that call starts the tween right
		// away.
		tween.SetTarget(startPosition, endPosition);
		
		tween.SetCalibrateStart(onProgress, duration, onComplete, easeType, timeSpaceType, isLoop, type);
		
		return tween;
	}
	
	/// move v3 To
	public static KJMoveTween MoveTo(KJObject kjObject, Vector3 moveVector, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(kjObject, null, moveVector, Type.To, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move v3 To
	public static KJMoveTween MoveTo(UnityEngine.GameObject gameObject, Vector3 moveVector, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, gameObject, moveVector, Type.To, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move v3 To
	public static KJMoveTween MoveTo(Vector3 moveVector, float duration = 0.5f, KJ.VoidDelegate onComplete = null, 
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, null, moveVector, Type.To, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move v3 By
	public static KJMoveTween MoveBy(KJObject kjObject, Vector3 moveVector, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(kjObject, null, moveVector, Type.By, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move v3 By
	public static KJMoveTween MoveBy(UnityEngine.GameObject gameObject, Vector3 moveVector, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, gameObject, moveVector, Type.By, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move v3 By
	public static KJMoveTween MoveBy(Vector3 moveVector, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, null, moveVector, Type.By, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}

	
	/// move x By
	public static KJMoveTween MoveXBy(KJObject kjObject, float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		// By adds the whole modifier vector, so the default axis X passed along has no effect on
		// the result.
		return _MoveTo(kjObject, null, GetVectorForAxis(amount, KJ.Axis.X), Type.By, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move x By
	public static KJMoveTween MoveXBy(UnityEngine.GameObject gameObject, float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, gameObject, GetVectorForAxis(amount, KJ.Axis.X), Type.By, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move x By
	public static KJMoveTween MoveXBy(float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, null, GetVectorForAxis(amount, KJ.Axis.X), Type.By, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move x To
	public static KJMoveTween MoveXTo(KJObject kjObject, float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		// SingleTo with the default axis X copies only the modifier's x into the start point; y
		// and z stay as they are.
		return _MoveTo(kjObject, null, GetVectorForAxis(amount, KJ.Axis.X), Type.SingleTo, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move x To
	public static KJMoveTween MoveXTo(UnityEngine.GameObject gameObject, float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, gameObject, GetVectorForAxis(amount, KJ.Axis.X), Type.SingleTo, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move x To
	public static KJMoveTween MoveXTo(float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, null, GetVectorForAxis(amount, KJ.Axis.X), Type.SingleTo, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move y By
	public static KJMoveTween MoveYBy(KJObject kjObject, float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(kjObject, null, GetVectorForAxis(amount, KJ.Axis.Y), Type.By, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move y By
	public static KJMoveTween MoveYBy(UnityEngine.GameObject gameObject, float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, gameObject, GetVectorForAxis(amount, KJ.Axis.Y), Type.By, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move y By
	public static KJMoveTween MoveYBy(float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, null, GetVectorForAxis(amount, KJ.Axis.Y), Type.By, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// move y To
	public static KJMoveTween MoveYTo(KJObject kjObject, float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false, 
		KJ.FloatDelegate onProgress = null)
	{
		// The explicit KJ.Axis.Y is required: with the default X, SingleTo would copy the
		// modifier's zero x instead of the y amount.
		return _MoveTo(kjObject, null, GetVectorForAxis(amount, KJ.Axis.Y), Type.SingleTo, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress, KJ.Axis.Y);
	}
	
	/// move y To
	public static KJMoveTween MoveYTo(UnityEngine.GameObject gameObject, float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false, 
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, gameObject, GetVectorForAxis(amount, KJ.Axis.Y), Type.SingleTo, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress, KJ.Axis.Y);
	}
	
	/// move y To
	public static KJMoveTween MoveYTo(float amount, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _MoveTo(null, null, GetVectorForAxis(amount, KJ.Axis.Y), Type.SingleTo, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress, KJ.Axis.Y);
	}
	
	/// <summary>
	/// Example: amount 5 with axis Y gives (0, 5, 0). Any axis value other than X, Y or Z returns
	/// the zero vector.
	/// </summary>
	private static Vector3 GetVectorForAxis(float amount, KJ.Axis axis)
	{
		Vector3 v = Vector3.zero;
		
		switch (axis)
		{
			case KJ.Axis.X:
				v.x = amount;
				break;
				
			case KJ.Axis.Y:
				v.y = amount;
				break;
				
			case KJ.Axis.Z:
				v.z = amount;
				break;
		}
		
		return v;
	}
	
	#endregion
	
	#region scale to
	
	/// <summary>
	/// Always uses Type.To. The scale target is stored before SetCalibrateStart, which starts the
	/// tween at once. A null kjObject hands the GameObject, which may also be null, to SetSubject.
	/// </summary>
	private static KJScaleTween _ScaleTo(KJObject kjObject, UnityEngine.GameObject gameObject, float scaleTarget, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false, 
		KJ.FloatDelegate onProgress = null)
	{
		KJScaleTween tween = new KJScaleTween();
		
		if (kjObject == null)
		{
			tween.SetSubject(gameObject);
		}
		else
		{
			tween.SetSubject(kjObject);
		}
		
		tween.SetScaleTarget(scaleTarget);
		tween.SetCalibrateStart(onProgress, duration, onComplete, easeType, timeSpaceType, isLoop, Type.To);
		
		return tween;
	}
	
	/// scale To
	public static KJScaleTween ScaleTo(float scaleTarget, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _ScaleTo(null, null, scaleTarget, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// scale To
	public static KJScaleTween ScaleTo(KJObject kjObject, float scaleTarget, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _ScaleTo(kjObject, null, scaleTarget, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// scale To
	public static KJScaleTween ScaleTo(UnityEngine.GameObject gameObject, float scaleTarget, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false, 
		KJ.FloatDelegate onProgress = null)
	{
		return _ScaleTo(null, gameObject, scaleTarget, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	#endregion
	
	#region shake
	
	/// <summary>
	/// Passes a zero duration, so progressPerSecond is 0 and the base progress never advances.
	/// Linear easing and no looping are fixed, and the shake settings are stored before the tween
	/// starts.
	/// </summary>
	private static KJShakeTween _Shake(KJObject kjObject, UnityEngine.GameObject gameObject, float magnitude = 10f, float frequency = 10f,
		float decay = 0.9f, KJ.Axis shakeAxis = KJ.Axis.Y, KJ.VoidDelegate onComplete = null, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, 
		KJ.FloatDelegate onProgress = null)
	{
		KJShakeTween tween = new KJShakeTween();
		
		if (kjObject == null)
		{
			tween.SetSubject(gameObject);
		}
		else
		{
			tween.SetSubject(kjObject);
		}
		
		tween.SetShake(magnitude, frequency, decay, shakeAxis);
		tween.SetCalibrateStart(onProgress, 0f, onComplete, KJ.EaseType.Linear, timeSpaceType, false, Type.To);
		
		return tween;
	}
	
	/// shaker
	public static KJShakeTween Shake(KJObject kjObject, float magnitude = 10f, float frequency = 10f, float decay = 0.9f,
		KJ.Axis shakeAxis = KJ.Axis.Y, KJ.VoidDelegate onComplete = null, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, 
		KJ.FloatDelegate onProgress = null)
	{
		return _Shake(kjObject, null, magnitude, frequency, decay, shakeAxis, onComplete, timeSpaceType, onProgress);
	}

	/// shaker
	public static KJShakeTween Shake(UnityEngine.GameObject gameObject, float magnitude = 10f, float frequency = 10f, float decay = 0.9f,
		KJ.Axis shakeAxis = KJ.Axis.Y, KJ.VoidDelegate onComplete = null, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, 
		KJ.FloatDelegate onProgress = null)
	{
		return _Shake(null, gameObject, magnitude, frequency, decay, shakeAxis, onComplete, timeSpaceType, onProgress);
	}

	/// shaker
	public static KJShakeTween Shake(float magnitude = 10f, float frequency = 10f, float decay = 0.9f, KJ.Axis shakeAxis = KJ.Axis.Y,
		KJ.VoidDelegate onComplete = null, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, KJ.FloatDelegate onProgress = null)
	{
		return _Shake(null, null, magnitude, frequency, decay, shakeAxis, onComplete, timeSpaceType, onProgress);
	}
	
	#endregion
	
	#region color to
	
	/// <summary>
	/// The target color is stored before SetCalibrateStart, so it is in place when Start registers
	/// the tween.
	/// </summary>
	private static KJColorTween _ColorTo(KJObject kjObject, UnityEngine.GameObject gameObject, Color colorTarget,
		float duration = 0.5f, KJ.VoidDelegate onComplete = null, KJ.EaseType easeType = KJ.EaseType.Out,
		KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false, KJ.FloatDelegate onProgress = null)
	{
		KJColorTween tween = new KJColorTween();
		
		if (kjObject == null)
		{
			tween.SetSubject(gameObject);
		}
		else
		{
			tween.SetSubject(kjObject);
		}
		
		tween.SetColor(colorTarget);
		tween.SetCalibrateStart(onProgress, duration, onComplete, easeType, timeSpaceType, isLoop, KJTween.Type.To);
		
		return tween;
	}
	
	/// color To
	public static KJColorTween ColorTo(KJObject kjObject, Color colorTarget, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _ColorTo(kjObject, null, colorTarget, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// color To
	public static KJColorTween ColorTo(UnityEngine.GameObject gameObject, Color colorTarget, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false,
		KJ.FloatDelegate onProgress = null)
	{
		return _ColorTo(null, gameObject, colorTarget, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	/// color To
	public static KJColorTween ColorTo(Color colorTarget, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false, 
		KJ.FloatDelegate onProgress = null)
	{
		return _ColorTo(null, null, colorTarget, duration, onComplete, easeType, timeSpaceType, isLoop, onProgress);
	}
	
	#endregion
	
	#region sequence
	
	//이렇게 해서 만들어지는 tween들은 총 Length만큼의 갯수 개별적 Tween들이 만들어지고.....
	//만들어진 Tween은 delay값 만큼 쌓여진다.......무엇을 위한 쌓임??? 어 그랬구나......Sequence Tween이 구나.......그래..
	/// 쌓인것들을 Sequence하게     ---->  Count가 아닌  Lenght로 넣어준다.
	public static KJTween[] SequenceTween(KJObject[] objectList, KJTween tween, float delay = 0.15f)
	{	
		// Makes one copy per element, in array order; an empty array gives an empty result and
		// queues nothing.
		KJTween[] tweenList = new KJTween[objectList.Length];
		// A new sequencer is made on each call and is not returned, so the caller reaches the
		// copies only through the returned array.
		KJSequencer sqr = new KJSequencer("Tween Sequencer");
		
		for (int i = 0; i < objectList.Length; i++)
		{
			// Copies come back calibrated and reset but not running, so the Start calls queued on
			// the sequencer are what set them going.
			KJTween newTween = tween.CopyTo(objectList[i]);
			
			sqr.Add(newTween.Start, delay);
			tweenList[i] = newTween;
		}
		
		return tweenList;
	}
	
	#endregion
	
	#region velocity
	
	/// <summary>
	/// Copies settings, not progress. The copy gets the callbacks, duration, ease, looping, type
	/// and time space from this tween, then its own subject, a fresh Calibrate and a Reset, and it
	/// is returned stopped. Subclasses pass in their own new instance so that their Calibrate
	/// override runs on it.
	/// </summary>
	public virtual KJTween CopyTo(KJObject kjObject, KJTween tween = null)
	{
		if (tween == null)
		{
			tween = new KJTween();
		}
		
		tween.SetCommonVars(this);
		
		
		tween.SetSubject(kjObject);
		
		// Calibrate runs after SetSubject so subclass overrides read the new subject; Reset then
		// zeroes progress and unregisters the copy.
		tween.Calibrate();
		tween.Reset();
		
		return tween;
	}
	
	public virtual KJTween CopyTo(UnityEngine.GameObject gameObject, KJTween tween = null)
	{
		if (tween == null)
		{
			tween = new KJTween();
		}
		
		tween.SetCommonVars(this);
		
		tween.SetSubject(gameObject);
		
		tween.Calibrate();
		tween.Reset();
		
		return tween;	
	}
	
	#endregion
	
	#region handlers
	
	/// <summary>
	/// Order matters: Calibrate needs the duration and ease type just stored, and Reset clears
	/// progress before Start registers RunTween with KJTime.
	/// </summary>
	private void SetCalibrateStart(KJ.FloatDelegate onProgress, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false, KJTween.Type type = KJTween.Type.To)
	{
		SetCommonVars(onProgress, duration, onComplete, easeType, timeSpaceType, isLoop, type);
		
		Calibrate();
		Reset();
		Start();
	}
	
	/// <summary>
	/// Field-by-field copy used by CopyTo; axis, subject, progress and direction are not copied.
	/// </summary>
	protected void SetCommonVars(KJTween model)
	{
		this.onComplete = model.onComplete;
		this.onProgress = model.onProgress;
		this.duration = model.duration;
		this.easeType = model.easeType;
		this.isLooping = model.isLooping;
		this.type = model.type;
		// Going through the property also refreshes the cached TimeSpace for this instance.
		this.TimeSpaceType = model.TimeSpaceType;
	}
	
	private void SetCommonVars(KJ.FloatDelegate onProgress, float duration = 0.5f, KJ.VoidDelegate onComplete = null,
		KJ.EaseType easeType = KJ.EaseType.Out, KJTime.TimeSpaceType timeSpaceType = KJTime.TimeSpaceType.Game, bool isLoop = false, KJTween.Type type = KJTween.Type.To)
	{
		this.onComplete = onComplete;
		this.onProgress = onProgress;
		this.duration = duration;
		this.easeType = easeType;
		this.isLooping = isLoop;
		this.type = type;
		this.TimeSpaceType = timeSpaceType;
	}
	
	/// <summary>
	/// Clearing gameObject keeps a single subject for OnProgress overrides to act on.
	/// </summary>
	protected void SetSubject(KJObject kjObject)
	{
		
		this.kjObject = kjObject;
		
		gameObject = null;
	}
	
	protected void SetSubject(UnityEngine.GameObject gameObject)
	{
		this.gameObject = gameObject;
		kjObject = null;
	}
	
	protected virtual void Calibrate()
	{
		// Resolves easeType into the delegate that RunTween calls on every tick.
		ease = KJEase.FunctionFor(easeType);
		
		// Avoids dividing by zero; a zero duration freezes the base progress instead.
		if (duration == 0f)
		{
			progressPerSecond = 0f;
		}
		else
		{
			progressPerSecond = 1f / duration;	
		}
	}
	
	#endregion
	
	#region running methods
	
	public virtual void Start()
	{
		// With no subject and no callback there is nothing to drive, so the tween is never
		// registered.
		if (gameObject == null && kjObject == null && onProgress == null)
		{
			return;
		}
		
		state = KJTween.State.Mid;
		// Progress is not reset here, so Start after Stop resumes from where progress stood.
		KJTime.Add(TimeSpaceType, RunTween);
	}
	
	/// <summary>
	/// Flips direction from the current progress and registers again. A non-looping tween reversed
	/// at 0.6 runs back down and completes at 0.
	/// </summary>
	public virtual void Reverse()
	{
		isReversing = !isReversing;
		state = KJTween.State.Mid;
		
		KJTime.Add(TimeSpaceType, RunTween);
	}
	
	public virtual void Reset()
	{
		// Leaves isReversing unchanged, so a reversed non-looping tween still counts down after
		// Reset and completes on its first tick from 0.
		state = KJTween.State.Start;
		progressValue = 0f;
		
		KJTime.Remove(RunTween);
	}
	
	/// <summary>
	/// Only unregisters: progress, direction and state stay as they are, so Start continues the
	/// same pass.
	/// </summary>
	public virtual void Stop()
	{
		KJTime.Remove(RunTween);
	}
	
	protected virtual void RunTween()
	{
		if (isReversing)
		{
			// Example: a duration of 0.5 and a 0.1 s delta subtract 0.2 per tick, so a reversed
			// pass from 1 reaches 0 in five ticks.
			progressValue -= progressPerSecond * TimeSpace.DeltaTime;
			
			if (progressValue <= 0f)
			{
				progressValue = 0f;	
			}
		}
		else
		{
			// Example: a duration of 0.5 and a 0.1 s delta add 0.2 per tick, so five ticks reach
			// the clamp at 1.
			progressValue += progressPerSecond * TimeSpace.DeltaTime;
			
			if (progressValue >= 1f)
			{
				// Clamping to exactly 1 here, and to 0 above, is what lets the equality tests
				// below detect the ends.
				progressValue = 1f;	
			}
		}
		
		
		// The ease maps raw progress in 0..1 to the value passed on, and OnProgress still fires on
		// the tick that reaches an end.
		float projectedValue = ease(0f, 1f, progressValue);
		OnProgress(projectedValue);
		
		// Looping bounces between the ends and never calls OnComplete, so it runs until Stop or
		// Reset.
		if (isLooping)
		{
			if (progressValue == 0f && isReversing)
			{
				isReversing = false;
			}
			
			if (progressValue == 1f && !isReversing)
			{
				isReversing = true;
			}
		}
		else
		{
			// A forward pass ends at 1 and a reversed pass ends at 0, and each calls OnComplete
			// only once because OnComplete unregisters RunTween.
			if (progressValue == 1f && !isReversing)
			{
				OnComplete();
			}
			
			if (progressValue == 0f && isReversing)
			{
				OnComplete();
			}
		}
	}
	
	/// <summary>
	/// Subclasses call this base first and then apply the same eased value to their subject.
	/// </summary>
	protected virtual void OnProgress(float projectedValue)
	{
		if (onProgress != null)
		{
			onProgress(projectedValue);
		}
	}
	
	protected virtual void OnComplete()
	{
		// Unregistering before the callback means a callback that calls Start or Reverse registers
		// the tween again rather than being undone.
		KJTime.Remove(RunTween);
		
		if (onComplete != null)
		{
			onComplete();
		}
	}
	
	/// <summary>
	/// The setter also looks up the matching TimeSpace, so RunTween reads that space's delta.
	/// </summary>
	protected KJTime.TimeSpaceType TimeSpaceType
	{
		get
		{
			return _TimeSpaceType;
		}
		set
		{
			_TimeSpaceType = value;
			_TimeSpace = KJTime.GetTimeSpaceOf(_TimeSpaceType);
		}
	}
	
	protected KJTime.TimeSpace TimeSpace
	{
		get
		{
			// Fallback for instances that never went through SetCommonVars, such as a bare new
			// KJTween.
			if (_TimeSpace == null)
			{
				TimeSpaceType = KJTime.TimeSpaceType.Game;
			}
			
			return _TimeSpace;
		}
	}
	
	#endregion
	
	#region enums
	
	public enum State			{ Start, Mid, End }
	/// <summary>
	/// To sets an absolute end, By adds the modifier to the start, and SingleTo replaces the one
	/// coordinate chosen by axis.
	/// </summary>
	public enum Type			{ To, By, SingleTo }
	
	#endregion
}
