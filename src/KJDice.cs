using UnityEngine;
using System.Collections.Generic;

public static class KJDice {

	// the member picked last, by member type
	private static Dictionary<System.Type, object> lastPicked;

	/// <summary>
	/// True with a chance of percent in 100.
	/// </summary>
	public static bool Roll(int percent) {
		return Random.Range(0, 100) < percent;
	}

	// avoidRepeat (default true): never give back the member that the previous TrueRandomMemberOf call for this type picked,
	// unless it is the only choice; false picks among all members alike (KJCanary's sets may repeat).
	public static T TrueRandomMemberOf<T>(List<T> list, bool avoidRepeat = true) {
		return Pick<T>(list, avoidRepeat);
	}

	public static T TrueRandomMemberOf<T>(T[] array, bool avoidRepeat = true) {
		return Pick<T>(array, avoidRepeat);
	}

	private static T Pick<T>(IList<T> members, bool avoidRepeat) {
		if(members.Count == 0) {
			return default(T);
		}
		if(lastPicked == null) {
			lastPicked = new Dictionary<System.Type, object>();
		}
		List<T> candidates = new List<T>(members);
		object last;
		if(avoidRepeat && lastPicked.TryGetValue(typeof(T), out last)) {
			candidates.RemoveAll(member => EqualityComparer<T>.Default.Equals(member, (T)last));
			if(candidates.Count == 0) {
				candidates.AddRange(members);
			}
		}
		T picked = candidates[Random.Range(0, candidates.Count)];
		lastPicked[typeof(T)] = picked;
		return picked;
	}
}
