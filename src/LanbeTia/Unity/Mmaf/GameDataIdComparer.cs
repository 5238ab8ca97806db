/*
 * GameDataIdComparer treats two IGameData items as equal when their Id strings are equal.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	public class GameDataIdComparer<T> : IEqualityComparer<T> where T : IGameData 
	{
		public bool Equals(T x, T y)
		{			
			return x.Id == y.Id;
		}

		public int GetHashCode(T obj)
		{
			return obj.Id.GetHashCode ();
		}
	}
}
