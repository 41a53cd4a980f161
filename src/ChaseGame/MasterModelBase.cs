/*
 * Base asset for master tables, each of which keeps its rows as a list in param.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
	public class MasterModelBase<T> : ScriptableObject
	{
		public List<T>     param = new List<T>();//管理テーブル
	}
}
