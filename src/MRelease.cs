/*
 * Sets every public instance field whose type derives from System.Object to null on an object,
 * walking its type and each base type through reflection; value-type and static fields keep their
 * values.
 */
using UnityEngine;
using System;
using System.Reflection;

public class MRelease {

    static public void ClearAllObjectPoint(object obj)
    {
        //迭代超类
        for (Type temp = obj.GetType(); temp != null; temp = temp.BaseType)
        {
            //迭代字段            
            foreach (FieldInfo info in temp.GetFields())
            {
                if (info.IsStatic != true) {
                    if (!info.FieldType.IsValueType && info.FieldType.IsSubclassOf(typeof(System.Object))) {
                        info.SetValue(obj, null);
                    }
                }                
            }
        }
    }
}
