/*
 * Experimental list view: each AddItem instantiates the prefab under this object, fills its
 * WaveMiniInfo and tracks it in a list created in Start, so items can be added only after Start
 * has run.
 */
using System.Collections.Generic;
using CYNEBEX;
using UnityEngine;
using UnityEngine.UI;

/* ------------------------------------------------------------------- */
/**
 * @brief	オペレーション情報一覧。
 * @remark	実験用。
 */
public class WaveList : MonoBehaviour
{
	[SerializeField] GameObject prefab;

	List<WaveMiniInfo> m_item;
	
	void Start()
	{
		m_item = new List<WaveMiniInfo>();
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   操作情報を追加。
	 */
	public void AddItem( ByteArrayOutputType type, int index, float wait, int colorIndex )
	{
		var itemObj = Instantiate( prefab, transform );

		var itemInfo = itemObj.GetComponent<WaveMiniInfo>();
		itemInfo.SetInfo( type, index, wait, colorIndex );

		m_item.Add( itemInfo );
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   操作リストのリセット
	 */
	public void ResetItemList()
	{
		// Only the list is cleared; the instantiated item objects remain in the hierarchy.
		m_item.Clear();
	}
}
