using UnityEngine;

/// <summary>
/// For a KJObject subject, x, y and z are written one by one.
/// </summary>
public class KJMoveTween : KJV3Tween
{
	#region base handlers
	
	protected override void OnProgress(float progress)
	{
		base.OnProgress(progress);
		
		if (gameObject != null)
		{
			gameObject.transform.localPosition = currentVector;
		}
		
		if (kjObject != null)
		{
			kjObject.x = currentVector.x;
			kjObject.y = currentVector.y;
			kjObject.z = currentVector.z;
			
			// Project is called here only when the object does not project itself.
			if (!kjObject.AutoProjection)
			{
				kjObject.Project();
			}
		}
	}
	
	#endregion
	
	#region run methods
	
	/// <summary>
	/// The end point is recomputed from the new subject's current position, using this model's
	/// modVector, type and axis. The copy's own axis is not consulted.
	/// </summary>
	public override KJTween CopyTo(KJObject kjObject, KJTween tween = null)
	{
		KJMoveTween moveTween = new KJMoveTween();
		base.CopyTo(kjObject, moveTween);
		
		//OriginalPosition을 SetTarget으로 넣어준다...  그 좌표는 KJTween.cs 에서 position값을 setting한다.
		moveTween.SetTarget(kjObject.Position, GetLocalEndVector(kjObject.Position));
		return moveTween;
	}
	
	public override KJTween CopyTo(GameObject gameObject, KJTween tween = null)
	{
		KJMoveTween moveTween = new KJMoveTween();
		base.CopyTo(gameObject, moveTween);
		
		//KJTween.cs에서 GameObject를 Setting해줄 시 GameObject.transform.localPosition을 렌더시 할당해줌.
		//모바일과 웹버전에서 동일한 픽셀좌표계를 만들어 주기 위하여 북스토어에서 사용하고 있는 KJ좌표계 시스템을 적용시키지 않고 Unity시스템상의 픽셀좌표계에 의존!
		moveTween.SetTarget(gameObject.transform.localPosition, GetLocalEndVector(gameObject.transform.localPosition));		
		return moveTween;
	}
	
	private Vector3 GetLocalEndVector(Vector3 originalPosition)
	{
		return GetEndVector(originalPosition, modVector, type, axis);
	}
	
	/// <summary>
	/// For SingleTo, only the chosen axis is replaced: (3,4,5) with mod (10,0,0) on axis X gives
	/// (10,4,5). For By, (3,4,5) + (1,2,0) gives (4,6,5). Any other type returns zero.
	/// </summary>
	public static Vector3 GetEndVector(Vector3 originalPosition, Vector3 modVector, KJTween.Type type, KJ.Axis axis)
	{
		switch(type) // 순서대로 Tween이름, To개념에 의한 좌표 설정, By개념에 의한 좌표설정
		{
			case KJTween.Type.SingleTo:       // x축 혹은 y축 으로 이동할 수 있도록 한다.
				if (axis == KJ.Axis.X) { originalPosition.x = modVector.x; }
				if (axis == KJ.Axis.Y) { originalPosition.y = modVector.y; }
				if (axis == KJ.Axis.Z) { originalPosition.z = modVector.z; }
				return originalPosition;
			
			case KJTween.Type.To:             //MoveTo는 targetObject.Position으로 From된다.
				return modVector;
				
			case KJTween.Type.By:			//MoveBy의 경우에는 지정된 targetObject.Position 값에 by 하여 이동한다.  + + 
				return originalPosition + modVector;
		}
		
		return Vector3.zero;
	}
	
	#endregion
}
