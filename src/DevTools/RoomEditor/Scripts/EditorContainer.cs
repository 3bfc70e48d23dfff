using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class EditorContainer : MonoBehaviour
{
    private bool         init;
    private Transform    trans;
    private Vector3      iniPosition;
    private Quaternion   iniRotation;
    private List<Transform> objList;

    private void Update()
    {
        if(!init)
        {
            trans = transform;
            iniPosition = trans.localPosition;
            iniRotation = trans.localRotation;
            init = true;
        }

        trans.localPosition = iniPosition;
        trans.localRotation = iniRotation;
        trans.localScale = Vector3.one;
    }

    public void AddObjToList(Transform objTransform)
    {
        if(!IsObjExist(objTransform)) return;
        if(objList == null) objList = new List<Transform>();
        objList.Add(objTransform);
    }

    public Transform[] MonitorObjs()
    {
        var addedObjs = new List<Transform>();
        
        RemoveNonExistingObjsFromList();
        
        foreach(Transform obj in transform)
        {
            if (objList == null) objList = new List<Transform>();
            if (!objList.Contains(obj))
            {
                objList.Add(obj);
                addedObjs.Add(obj);
            }
        }
        

        return addedObjs.ToArray();
    }

    public bool IsNameMatch(string name) 
    {
        return gameObject.name == name;
    }

    private bool IsObjExist(Transform objTransform)
    {
        foreach(Transform obj in transform)
        {
            if(obj == objTransform)
            {
                return true;
            }
        }
        return false;
    }

    private void RemoveNonExistingObjsFromList()
    {
        if (objList == null) return;
        for(int i = objList.Count - 1; i >= 0; --i)
        {
            var obj = objList[i];
            if((obj == null) || !IsObjExist(obj))
            {
                objList.RemoveAt(i);
            }
        }
    }
}
