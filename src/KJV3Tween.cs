using UnityEngine;


/// <summary>
/// KJ vector 3 tween.
/// sets up general stuff for basic vector 3 movement
/// </summary>
public class KJV3Tween : KJTween
{
	protected Vector3 currentVector;
	protected Vector3 modVector;

	private Vector3 startVector;
	private Vector3 endVector;

	public void SetTarget(Vector3 startPosition, Vector3 endPosition)
	{
		startVector = startPosition;
		endVector = endPosition;
		// Full displacement. Example: (0,0,0) to (2,4,0) gives (2,4,0).
		modVector = endPosition - startPosition;
	}


	protected override void OnProgress(float progress)
	{
		// Vector3.Lerp clamps progress to 0..1, so progress past 1 stays at endVector.
		currentVector = Vector3.Lerp(startVector, endVector, progress);
		base.OnProgress(progress);
	}
}
