/*
 * Shows one held item object chosen by id and a separate key power object. Each LateUpdate moves
 * them onto the transforms given to SetItem and SetMetamorphKeyPower. Disp decides whether the
 * chosen item is visible and is applied only while an item target is set.
 */
using System.Collections.Generic;
using UnityEngine;


public class PlayerCharaItem : MonoBehaviour
{
    [System.Serializable]
    private class Data
    {
        public int id;
        public GameObject obj;
    }

    [SerializeField]
    private List<Data> dataList;
    [SerializeField]
    private GameObject objMetamorphKeyPower;

    private Data activeData;

    private Transform m_Target;
    private Transform m_TargetMetamorphKeyPower;


    public bool Disp;



    /// <summary>
    /// Hides everything at start; an item activated by SetItem is hidden again at the next
    /// LateUpdate unless Disp is true.
    /// </summary>
    private void Start()
    {
        Disp = false;
        foreach (var d in dataList)
        {
            d.obj.SetActive(false);
        }

        objMetamorphKeyPower.SetActive(false);

        activeData = null;
    }

    /// <summary>
    /// Every object whose id matches is activated, and the last match becomes the followed item; an
    /// unknown id hides all of them.
    /// </summary>
    public void SetItem(int id, Transform target)
    {
        activeData = null;
        foreach (var d in dataList)
        {
            if (d.id == id)
            {
                d.obj.SetActive(true);
                activeData = d;
            }
            else
            {
                d.obj.SetActive(false);
            }
        }
        m_Target = target;
    }


    void LateUpdate()
    {
        if (m_Target != null)
        {
            if (activeData != null)
            {
                if (activeData.obj.activeSelf != Disp)
                {
                    activeData.obj.SetActive(Disp);
                }

                activeData.obj.transform.SetPositionAndRotation(m_Target.position, m_Target.rotation);
            }
        }

        if (m_TargetMetamorphKeyPower != null)
        {
            objMetamorphKeyPower.transform.SetPositionAndRotation(m_TargetMetamorphKeyPower.position, m_TargetMetamorphKeyPower.rotation);
        }
    }


    /// <summary>
    /// A null target hides the object and stops it following.
    /// </summary>
    public void SetMetamorphKeyPower(Transform target)
    {
        objMetamorphKeyPower.SetActive((target == null) ? false : true);
        m_TargetMetamorphKeyPower = target;
    }
}
