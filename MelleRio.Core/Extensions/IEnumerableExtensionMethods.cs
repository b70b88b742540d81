using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleRio.Core
{
	public static class IEnumerableExtensionMethods
	{
		public static bool NullSafeSequenceEqual<T>(this IEnumerable<T> firstList, IEnumerable<T> secondList) {
			// If the first list is null and the second list is not null, return false
			if (firstList == null && secondList != null) {
				return false;
			}

			// If the first list is not null and the second list is null, return false
			if (firstList != null && secondList == null) {
				return false;
			}

			// Both null counts as equal; otherwise elements are compared with the default equality
			// comparer.
			return firstList == null || firstList.SequenceEqual (secondList);
		}
	}
}
