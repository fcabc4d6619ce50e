/*
 * Keeps a virtual camera position that other objects project themselves against; it renders
 * nothing. A singleton, found or created on first use, registers Run with KJTime. Each Run updates
 * shake, the follow target, smoothed movement and jitter, then sums them with the punch offset
 * into finalPosition and derives tFactor. Static methods forward to private counterparts, so
 * callers only set targets and effects, and Run applies them later.
 */
using UnityEngine;

public class KJCamera : MonoBehaviour
{
  /// <summary>
  /// Looked up by the GameObject name KJCamera; if no such object exists, one is created with this
  /// component.
  /// </summary>
  private static KJCamera _Singleton;
  public static KJCamera Singleton
  {
    get
    {
      if(_Singleton == null) 
      {
        GameObject managerObj = GameObject.Find("KJCamera");
        if(managerObj == null)
        {
          managerObj = new GameObject();
          managerObj.name = "KJCamera";
          managerObj.AddComponent<KJCamera>();
        }
        _Singleton = managerObj.GetComponent<KJCamera>();
      }
      return _Singleton;
    }
  }

  // positions
  [HideInInspector]
  public Vector3 cameraPosition;
  [HideInInspector]
  public Vector3 shakePosition;
  [HideInInspector]
  public Vector3 targetPosition;
  [HideInInspector]
  public Vector3 finalPosition;

  // jitter values
  [HideInInspector]
  public Vector3 currentJitterPos;
  [HideInInspector]
  public Vector3 targetJitterPos;

  // tween values
  private KJTweenManager tweenManager;
  
  // public values
  public float FocalLength = 100f;
  public float cameraSpeed = 0.1f;

  // tFactor
  private float _tFactor;
  /// <summary>
  /// The scale for objects at z zero: with FocalLength 100 and a final z of 20, 100 / 80 gives
  /// 1.25. It is updated only in Run.
  /// </summary>
  public float tFactor
  {
    get { return _tFactor; }
  }

  // added camera values;
  private float sinAdder = 0f;
  private float shakeDecay = 0.9f;
  private float shakeSpeed = 0.85f;
  private float sinAdder2;
  private float shakeRotationFactor = 0.1f;

  // punch values
  private float currentPunchZ;
  private float startPunchZ;
  private float differencePunchZ;

  // follow values
  private KJCameraSubject followTarget;
  private bool isFollowing;

  // jitter values
  private float jitterDirection;
  private float targetJitterDirection;
  private float jitterSpeed;
  private float targetJitterSpeed;

  // camera lerp factor
  private float camLerpFactor;

  private void Awake()
  {
    this.cameraPosition = Vector3.zero;
    this.shakePosition = Vector3.zero;
    this.targetPosition = Vector3.zero;
    this.finalPosition = Vector3.zero;
    this.currentJitterPos = Vector3.zero;
    this.targetJitterPos = Vector3.zero;

    this.tweenManager = new KJTweenManager();

    // Deploy runs last so that tweenManager and the zeroed positions exist before Run first fires.
    Deploy();
  }

  public void Deploy()
  {
    SetCameraSpeed(this.cameraSpeed);

    KJTime.Add(Run, 0f, 0);
  }
  
  private void Run()
  {
    // Shake and follow update their inputs before movement and jitter use them.
    if(isShaking)
      RunShake();
    if(isFollowing)
      RunFollow();

    RunMovement();
    RunJitter();

    this.finalPosition = cameraPosition + shakePosition + currentJitterPos;
    this.finalPosition.z += currentPunchZ;

    this._tFactor = FocalLength / (FocalLength - this.finalPosition.z);
  }

  #region Punch 

  public static void Punch(float targetZ = 20f, float punchTime = 0.3f)
  {
    Singleton._Punch(targetZ, punchTime);
  }

  private void _Punch(float targetZ = 20f, float punchTime = 0.3f)
  {
    // Starting from the current offset lets a new punch begin in the middle of a tween without a
    // jump.
    this.startPunchZ = this.currentPunchZ;
    this.differencePunchZ = targetZ - startPunchZ;

    this.tweenManager.Run(KJTween.ValueTo(
                            RunPunch,
                            punchTime,
                            null,
                            KJ.EaseType.InOut,
                            KJTime.TimeSpaceType.Game,
                            false));
  }

  private void RunPunch(float progress)
  {
    // Progress runs through the eased 0..1 range: punching from 0 to 20, a progress of 0.5 gives
    // 10.
    this.currentPunchZ = this.startPunchZ + progress * this.differencePunchZ;
  }

  #endregion

  #region Follow

  public static void StartFollow(KJCameraSubject _followTarget)
  {
    Singleton._StartFollow(_followTarget);
  }

  private void _StartFollow(KJCameraSubject _followTarget)
  {
    isFollowing = true;
    this.followTarget = _followTarget;
  }

  public static void EndFollow()
  {
    Singleton._EndFollow();
  }

  public void _EndFollow()
  {
    isFollowing = false;
  }

  void RunFollow()
  {
    // Only x and y are followed; the target z stays as it was.
    this.targetPosition.x = followTarget.x;
    this.targetPosition.y = followTarget.y;
  }

  #endregion 

  #region Jitter
  public static void StartJitter(float jitterSpeed = 0.5f, float jitterTime = 0.5f)
  {
    Singleton._StartJitter(jitterSpeed, jitterTime);
  }

  private void _StartJitter(float jitterSpeed = 0.5f, float jitterTime = 0.5f)
  {
    // Registers SetJitterTarget with jitterTime so that it picks new random directions, while
    // RunJitter eases the speed toward jitterSpeed.
    KJTime.Add(SetJitterTarget, jitterTime, 0);
    this.targetJitterSpeed = jitterSpeed;
  }

  public static void StopJitter()
  {
    Singleton._StopJitter();
  }

  private void _StopJitter()
  {
    // Only the target speed drops. RunJitter eases the speed down and unregisters SetJitterTarget
    // once the offset settles.
    this.targetJitterSpeed = 0f;
  }

  void SetJitterTarget()
  {
    this.targetJitterDirection = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
  }

  #endregion

  #region Camera Movement
  void RunJitter()
  {
    KJMath.ConvergeToTarget(ref jitterSpeed, targetJitterSpeed, 0.3f, 0.01f);
    KJMath.ConvergeToTarget(ref jitterDirection, targetJitterDirection, 0.1f, 0.05f);
    
    currentJitterPos.x += Mathf.Sin(jitterDirection) * jitterSpeed;
    currentJitterPos.y += Mathf.Cos(jitterDirection) * jitterSpeed;

    // Each call pulls the offset 3% back toward zero, so it stays bounded while the speed is
    // constant.
    currentJitterPos = Vector3.Lerp(currentJitterPos, Vector3.zero, 0.03f);

    // A speed of exactly zero and an offset within 1 unit end the jitter and clear the offset.
    if(jitterSpeed == 0f && currentJitterPos.sqrMagnitude < 1f)
    {
      KJTime.Remove(SetJitterTarget);
      currentJitterPos = Vector3.zero;
    }
  }

  private void RunMovement()
  {
    // Smoothing that does not depend on frame rate: the remaining distance after t seconds is
    // camLerpFactor to the power t. With a factor of 0.1/60 and a 1/60-second step, lerpFactor is
    // about 0.1.
    float lerpFactor = 1f - Mathf.Pow(camLerpFactor, KJTime.DeltaTime);
    this.cameraPosition = Vector3.Lerp(cameraPosition, targetPosition, lerpFactor);  
  }

  public static void SetCameraTo(Vector3 targetPosition)
  {
    Singleton._SetCameraTo(targetPosition);
  }

  private void _SetCameraTo(Vector3 targetPosition)
  {
    this.targetPosition = targetPosition;
    // Sets all three positions so the camera jumps with no easing.
    this.cameraPosition = targetPosition;
    this.finalPosition = targetPosition;
  }

  public static void SetCameraSpeed(float speed = 0.1f)
  {
    Singleton._SetCameraSpeed(speed);
  }

  private void _SetCameraSpeed(float speed)
  {
    this.cameraSpeed = speed;
    // Reads Application.targetFrameRate at call time; a later change to it has no effect until
    // this runs again.
    camLerpFactor = this.cameraSpeed / Application.targetFrameRate;
  }

  public static void MoveCameraTo(Vector2 position)
  {
    // Keeps the current target z.
    Singleton._MoveCameraTo(position, Singleton.targetPosition.z);
  }

  public static void MoveCameraTo(Vector2 position, float z)
  {
    Singleton._MoveCameraTo(position, z);
  }

  private void _MoveCameraTo(Vector2 position, float z)
  {
    this.targetPosition = new Vector3(position.x, position.y, z);
  }
  #endregion

  #region Shake 
  private bool isShaking;
  private float shakeMagnitude;
  private float shakeSin;
  private ShakeAxis shakeAxis;
  
  void RunShake()
  {
    // The phase advances once per call, not by frame time, so the shake rate follows the call
    // rate.
    shakeSin += shakeSpeed;
    float shakeValue = Mathf.Sin(shakeSin) * shakeMagnitude;
    
    this.shakePosition = Vector3.zero;
    switch(shakeAxis)
    {
    case ShakeAxis.X:
      this.shakePosition.x = shakeValue;
      break;
    case ShakeAxis.Y:
      this.shakePosition.y = shakeValue;
      break;
    case ShakeAxis.Z:
      this.shakePosition.z = shakeValue;
      break;
    }

    // Magnitude 30 with decay 0.85 drops under 0.1 on the 36th call, which ends the shake.
    shakeMagnitude *= shakeDecay;

    if(shakeMagnitude < 0.1f)
    {
      this.isShaking = false;
      this.shakePosition = Vector3.zero;
    }
  }

  public enum ShakeAxis
  {
    X,
    Y,
    Z
  }

  public static void Shake(float magnitude = 30f, ShakeAxis axis = ShakeAxis.Y, float speed = 0.95f, float decay = 0.85f)
  {
    Singleton._Shake(magnitude, axis, speed, decay);
  }
  
  private void _Shake(float magnitude, ShakeAxis axis, float speed, float decay)
  {
    this.isShaking = true;
    // The phase is advanced before its first use, so with speed 0.95 the first offset is the sine
    // of -0.05, close to zero.
    this.shakeSin = -1f;
    this.shakeMagnitude = magnitude;
    this.shakeSpeed = speed;
    this.shakeDecay = decay;
    this.shakeAxis = axis;
  }
  #endregion
}
