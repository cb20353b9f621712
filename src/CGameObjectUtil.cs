/*
 * Keeps static reference counts of texture, audio clip and animation names used by GameObject
 * hierarchies. An asset is unloaded through Resources.UnloadAsset once its count falls to zero or
 * below. Awake counts the whole hierarchy under the component's object and OnDestroy releases it,
 * so the two must pair up for the counts to stay balanced. The hierarchy walks share one
 * list-based loop. Other helpers print the maps and hierarchies to the console and search a
 * hierarchy by tag or name.
 */
using UnityEngine;
using System.Collections.Generic;


public class CGameObjectUtil : MonoBehaviour
{
    /// <summary>
    /// These texture names start at 1, one above their counted uses. Releasing every counted user
    /// therefore leaves them at 1, and they are not unloaded.
    /// </summary>
    private static Dictionary<string, int> s_mapTexCounter = new Dictionary<string, int>() {
        {
            "Default-Particle",
            1
        },
        {
            "alhpa_0",
            1
        },
        {
            "alpha_50",
            1
        },
        {
            "alpha_60",
            1
        },
        {
            "black",
            1
        },
        {
            "white",
            1
        }
    };
    /// <summary>
    /// The audio and animation maps start empty, and a name is added on its first count.
    /// </summary>
    private static Dictionary<string, int> s_mapAudioCounter = new Dictionary<string, int>();
    private static Dictionary<string, int> s_mapAnimateCounter = new Dictionary<string, int>();


    #region log
    /// <summary>
    /// Prints a heading, then one line per entry with the count right-aligned in six columns before
    /// the name.
    /// </summary>
    private static void _ReportMap(Dictionary<string, int> map, string sname)
    {
        System.Console.Write("===={0}\n", sname);
        foreach (KeyValuePair<string, int> node in map)
        {
            System.Console.Write("   {0,6}  {1}\n", node.Value, node.Key);
        }
    }
    /// <summary>
    /// Dumps the texture, audio and animation maps in that order.
    /// </summary>
    public static void Report()
    {
        _ReportMap(CGameObjectUtil.s_mapTexCounter, "texture");
        _ReportMap(CGameObjectUtil.s_mapAudioCounter, "audio");
        _ReportMap(CGameObjectUtil.s_mapAnimateCounter, "animate");
    }
    #endregion log

    /// <summary>
    /// Counts resources for this object and every descendant, not only this one. The Unity bool
    /// check skips a destroyed object.
    /// </summary>
    public void Awake()
    {
        if (this.gameObject)
        {
            CGameObjectUtil.CountResource(this.gameObject);
        }
    }
    /// <summary>
    /// Releases the hierarchy as it stands at destroy time. Children added or removed since Awake
    /// therefore change what is decremented and unloaded.
    /// </summary>
    public void OnDestroy()
    {
        if (this.gameObject)
        {
            CGameObjectUtil.ReleaseObj(this.gameObject);
        }
    }

    /// <summary>
    /// A missing name is added with a count of 1.
    /// </summary>
    private static void _Counter(Dictionary<string, int> map, string name)
    {
        if (map.ContainsKey(name))
        {
            map[name]++;
        }
        else
        {
            map.Add(name, 1);
        }
    }
    /// <summary>
    /// Returns the new count. An unknown name returns 0 and is not added, so callers testing &lt;=
    /// 0 treat it as ready to unload. Counts can drop below zero.
    /// </summary>
    private static int _DeCounter(Dictionary<string, int> map, string name)
    {
        if (!map.ContainsKey(name))
        {
            return 0;
        }
        return (--map[name]);
    }

    /// <summary>
    /// Adds one count per animation state name, per audio clip and per main texture. The first
    /// material's texture is counted twice: once through sharedMaterial, which is the first entry
    /// of sharedMaterials, and once in the loop. The release methods decrement the same way, so the
    /// numbers stay matched.
    /// </summary>
    private static void _CountRes(GameObject objGo)
    {
        #region animation
        if (objGo.animation != null)
        {
            foreach (AnimationState animateState in objGo.animation)
            {
                _Counter(CGameObjectUtil.s_mapAnimateCounter, animateState.name);
            }
        }
        #endregion animation

        #region audio
        if (objGo.audio && objGo.audio.clip)
        {
            _Counter(CGameObjectUtil.s_mapAudioCounter, objGo.audio.clip.name);
        }
        #endregion audio

        #region mesh
        if (objGo.renderer)
        {
            if (objGo.renderer.sharedMaterial && objGo.renderer.sharedMaterial.mainTexture)
            {
                _Counter(CGameObjectUtil.s_mapTexCounter, objGo.renderer.sharedMaterial.mainTexture.name);
            }

            foreach (Material material in objGo.renderer.sharedMaterials)
            {
                if (material.mainTexture)
                {
                    _Counter(CGameObjectUtil.s_mapTexCounter, material.mainTexture.name);
                }
            }
        }
        #endregion mesh
    }
    /// <summary>
    /// Decrements the counts for the whole hierarchy without unloading anything.
    /// </summary>
    public static void ReleaseResCount(GameObject go)
    {

        Transform tran = go.transform;
        // Children are inserted at the front and taken from the front, so the list works as a
        // stack. The walk is depth-first and visits siblings in reverse order. For root A with
        // children B and C, and D under B, the order is A, C, B, D.
        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        // The root is at depth 0, and each child stores its parent's depth plus one. Only the
        // listing methods read the depth.
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(tran, 0);
        bool inloop = true;

        while (inloop)
        {
            depth = node.Value + 1;

            //队列中插入所有子物件
            foreach (Transform objTran in node.Key)
            {
                //子物体结点
                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            //资源释放
            if (node.Key.gameObject)
            {
                CGameObjectUtil._ReleaseCounter(node.Key.gameObject);
            }

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }
        }
    }

    /// <summary>
    /// Adds counts for the root and every descendant. ReleaseObj or ReleaseResCount must later walk
    /// the same objects to bring the counts back down.
    /// </summary>
    public static void CountResource(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(tran, 0);
        bool inloop = true;

        while (inloop)
        {
            depth = node.Value + 1;

            //队列中插入所有子物件
            foreach (Transform objTran in node.Key)
            {
                //子物体结点
                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            //资源计数
            if (node.Key.gameObject)
            {
                _CountRes(node.Key.gameObject);
            }

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }
        }
    }
    /// <summary>
    /// Prints each node in walk order, prefixed by one '+' per depth level, followed by its name
    /// and the runtime type of its Transform.
    /// </summary>
    public static void ListObjectHierarchy(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(tran, 0);
        bool inloop = true;

        while (inloop)
        {
            depth = node.Value + 1;

            //队列中插入所有子物件
            foreach (Transform objTran in node.Key)
            {
                //子物体结点
                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            //显示--
            string sFmt = string.Empty;
            // Depth 2 gives the prefix "++"; the root gets an empty prefix.
            for (int i = 0; i < node.Value; ++i)
            {
                sFmt += "+";
            }
            System.Console.Write(string.Format("{0} {1} {2}\n", sFmt, node.Key.name, node.Key.GetType()));

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }
        }
    }
    /// <summary>
    /// The decrement-only counterpart of _CountRes, touching the same names the same number of
    /// times.
    /// </summary>
    public static void _ReleaseCounter(GameObject objGo)
    {
        #region animation
        if (objGo.animation && objGo.animation)
        {
            foreach (AnimationState animateState in objGo.animation)
            {
                _DeCounter(CGameObjectUtil.s_mapAnimateCounter, animateState.name);
            }
        }
        #endregion animation

        #region audio
        if (objGo.audio && objGo.audio.clip)
        {
            _DeCounter(CGameObjectUtil.s_mapAudioCounter, objGo.audio.clip.name);
        }
        #endregion audio

        #region mesh
        if (objGo.renderer)
        {
            if (objGo.renderer.sharedMaterial && objGo.renderer.sharedMaterial.mainTexture)
            {
                _DeCounter(CGameObjectUtil.s_mapTexCounter, objGo.renderer.sharedMaterial.mainTexture.name);
            }

            foreach (Material material in objGo.renderer.sharedMaterials)
            {
                if (material.mainTexture)
                {
                    _DeCounter(CGameObjectUtil.s_mapTexCounter, material.mainTexture.name);
                }
            }
        }
        #endregion mesh
    }
    /// <summary>
    /// Decrements the same names as _CountRes and unloads each asset whose new count is zero or
    /// below. An asset that was never counted is therefore unloaded on its first release. Returns
    /// true if the object has an Animation component, or if an audio clip or a texture from the
    /// sharedMaterials loop was unloaded. A texture unloaded only through sharedMaterial does not
    /// set the result.
    /// </summary>
    public static bool _ReleaseRes(GameObject objGo)
    {
        bool bReleaseRes = false;

        #region animation
        if (objGo.animation != null)
        {
            foreach (AnimationState animateState in objGo.animation)
            {
                if (_DeCounter(CGameObjectUtil.s_mapAnimateCounter, animateState.name) <= 0)
                {
                    System.Console.Write("animation releaseed : " + animateState.name + "\n");
                    // The clip is looked up by state name. Its animation events are released
                    // through AnimationManager before the asset is unloaded.
                    if (objGo.animation[animateState.name].clip)
                    {
                        AnimationManager.ReleaseAnimationEvent(objGo.animation[animateState.name].clip);
                        UnityEngine.Resources.UnloadAsset(objGo.animation[animateState.name].clip);
                    }
                }
            }
            // Set whenever an Animation component exists, even if no clip was unloaded.
            bReleaseRes = true;
        }
        #endregion animation

        #region audio
        if (objGo.audio && objGo.audio.clip)
        {
            if (_DeCounter(CGameObjectUtil.s_mapAudioCounter, objGo.audio.clip.name) <= 0)
            {
                System.Console.Write("audio releaseed : " + objGo.audio.clip.name + "\n");
                // Unloading leaves the AudioSource still referencing the clip object.
                UnityEngine.Resources.UnloadAsset(objGo.audio.clip);

                {
                    bReleaseRes = true;
                }
            }
        }
        #endregion audio

        #region mesh
        if (objGo.renderer)
        {
            if (objGo.renderer.sharedMaterial && objGo.renderer.sharedMaterial.mainTexture)
            {
                if (_DeCounter(CGameObjectUtil.s_mapTexCounter, objGo.renderer.sharedMaterial.mainTexture.name) <= 0)
                {
                    System.Console.Write("tex releaseed : " + objGo.renderer.sharedMaterial.mainTexture.name + "\n");
                    UnityEngine.Resources.UnloadAsset(objGo.renderer.sharedMaterial.mainTexture);
                }
            }

            foreach (Material material in objGo.renderer.sharedMaterials)
            {
                if (material.mainTexture)
                {
                    // Reached again for the first material's texture, which was already
                    // decremented once above.
                    if (_DeCounter(CGameObjectUtil.s_mapTexCounter, material.mainTexture.name) <= 0)
                    {
                        Texture tex = material.mainTexture;
                        System.Console.Write("tex releaseed : " + tex.name + "\n");
                        UnityEngine.Resources.UnloadAsset(tex);

                        {
                            bReleaseRes = true;
                        }
                    }
                }
            }
        }
        #endregion mesh

        return bReleaseRes;
    }
    /// <summary>
    /// Releases the whole hierarchy, unloading assets as their counts drop. Each node is released
    /// before its children are pushed, which doesn't change which nodes are visited. The result of
    /// _ReleaseRes is ignored.
    /// </summary>
    public static void ReleaseObj(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(tran, 0);
        bool inloop = true;

        while (inloop)
        {
            depth = node.Value + 1;

            //资源释放
            if (node.Key.gameObject)
            {
                CGameObjectUtil._ReleaseRes(node.Key.gameObject);
            }

            //队列中插入所有子物件
            foreach (Transform objTran in node.Key)
            {
                //子物体结点
                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }
        }
    }

    /// <summary>
    /// Optionally unloads the current texture, then loads path from Resources. tex is overwritten
    /// either way and becomes null when nothing is found. The return value says whether loading
    /// succeeded.
    /// </summary>
    public static bool LoadTexture(string path, ref Texture tex, bool bReleaseOld)
    {
        // The Unity bool check skips a null or destroyed texture.
        if (tex && bReleaseOld)
        {
            UnityEngine.Resources.UnloadAsset(tex);
        }

        // The type argument restricts the load to Texture assets, so the cast does not fail on a
        // mismatched asset.
        tex = (Texture)Resources.Load(path, typeof(Texture));
        return tex != null;
    }

    #region query

    /// <summary>
    /// 获取结点下指定的子物件
    /// </summary>
    /// <param name="tran">指定的结点</param>
    /// <param name="sTag">指定的Tag</param>
    public static GameObject FindObjectWithTag(Transform tran, string sTag)
    {
        Transform rootTran = tran;

        //it-self
        if (rootTran.gameObject && rootTran.gameObject.tag == sTag)
        {
            return rootTran.gameObject;
        }

        // Each child is tested as it is enumerated, before it is pushed. All direct children of a
        // node are therefore checked before any of their descendants. The first match in that
        // order is returned, otherwise null.
        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(rootTran, 0);
        bool inloop = true;

        while (inloop)
        {
            depth = node.Value + 1;

            //find in curr node, add into queue
            foreach (Transform objTran in node.Key)
            {
                // A matching tag on a deeper node is only reached once its parent is popped from
                // the stack.
                if (null != objTran.gameObject && objTran.gameObject.tag == sTag)
                {
                    return objTran.gameObject;
                }

                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }
        }

        return null;
    }

    /// <summary>
    /// 获取结点下指定的子物件
    /// </summary>
    /// <param name="tran">指定的结点</param>
    /// <param name="sName">指定的NAME</param>
    public static GameObject FindObjectWithName(Transform tran, string sName)
    {
        Transform rootTran = tran;

        //it-self
        if (rootTran.gameObject && rootTran.gameObject.name == sName)
        {
            return rootTran.gameObject;
        }

        // Same search order as FindObjectWithTag, but compares GameObject names exactly. The first
        // of several same-named objects in that order wins.
        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(rootTran, 0);
        bool inloop = true;

        while (inloop)
        {
            depth = node.Value + 1;

            //find in curr node, add into queue
            foreach (Transform objTran in node.Key)
            {
                if (null != objTran.gameObject && objTran.gameObject.name == sName)
                {
                    return objTran.gameObject;
                }

                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }
        }

        return null;
    }

    /// <summary>
    /// Like FindObjectWithName but compares Transform names, returns the Transform and makes no
    /// GameObject checks.
    /// </summary>
    public static Transform FindTransformWithName(Transform tran, string sName)
    {
        Transform rootTran = tran;

        //it-self
        if (rootTran.name == sName)
        {
            return rootTran;
        }

        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(rootTran, 0);
        bool inloop = true;

        while (inloop)
        {
            depth = node.Value + 1;

            //find in curr node, add into queue
            foreach (Transform objTran in node.Key)
            {
                if (objTran.name == sName)
                {
                    return objTran;
                }

                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }
        }

        return null;

    }
    #endregion query
    #region
    /// <summary>
    /// Prints the hierarchy, with subtree sizes, of every parentless GameObject that
    /// FindObjectsOfTypeAll returns.
    /// </summary>
    public static void ListGameObjectStrut()
    {
        List<GameObject> rootObjArray = new List<GameObject>();
        // FindObjectsOfTypeAll also returns inactive objects, so their hierarchies are listed too.
        GameObject[] allObjArray = (GameObject[])GameObject.FindObjectsOfTypeAll(typeof(GameObject));

        foreach (GameObject obj in allObjArray)
        {
            if (obj.transform.parent == null)
            {
                rootObjArray.Add(obj);
            }
        }

        foreach (GameObject obj in rootObjArray)
        {
            _ListObjectHierarchyWithCount(obj);
        }
    }

    /// <summary>
    /// Counts every node in the subtree including go itself, so a leaf returns 1. For the A, B, C,
    /// D example, A returns 4 and B returns 2.
    /// </summary>
    static private int _CountSubGameObjects(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        int iRet = 0;
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(tran, 0);
        bool inloop = true;

        while (inloop)
        {
            iRet++;

            depth = node.Value + 1;

            //队列中插入所有子物件
            foreach (Transform objTran in node.Key)
            {
                //子物体结点
                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }

        }

        return iRet;
    }
    /// <summary>
    /// Like ListObjectHierarchy but prints each node's subtree size instead of its type. Calling
    /// _CountSubGameObjects per node walks every subtree again, so the cost grows roughly with
    /// nodes times depth.
    /// </summary>
    static private void _ListObjectHierarchyWithCount(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(tran, 0);
        bool inloop = true;

        while (inloop)
        {
            depth = node.Value + 1;

            //队列中插入所有子物件
            foreach (Transform objTran in node.Key)
            {
                //子物体结点
                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            //显示--
            string sFmt = string.Empty;
            for (int i = 0; i < node.Value; ++i)
            {
                sFmt += "+";
            }
            System.Console.Write(string.Format("{0} {1} ( {2} )\n", sFmt, node.Key.name, _CountSubGameObjects(node.Key.gameObject)));

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }

        }
    }

    /// <summary>
    /// Returns the root and all descendants in walk order. A node whose GameObject fails the Unity
    /// bool check is left out.
    /// </summary>
    public static GameObject[] GetChildObjects(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> queue = new List<KeyValuePair<Transform, int>>();
        int depth = 0;
        KeyValuePair<Transform, int> node = new KeyValuePair<Transform, int>(tran, 0);
        bool inloop = true;

        List<GameObject> retList = new List<GameObject>();
        while (inloop)
        {
            depth = node.Value + 1;

            //队列中插入所有子物件
            foreach (Transform objTran in node.Key)
            {
                //子物体结点
                queue.Insert(0, new KeyValuePair<Transform, int>(objTran, depth));
            }

            if (node.Key.gameObject)
            {
                retList.Add(node.Key.gameObject);
            }

            if (queue.Count > 0)
            {
                node = queue[0];
                queue.RemoveAt(0);
            }
            else
            {
                inloop = false;
            }

        }

        return retList.ToArray();
    }
    #endregion
}
