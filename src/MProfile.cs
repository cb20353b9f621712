/*
 * Runtime performance overlay with console memory dumps. Update counts frames, and every 1.5 real
 * seconds _OnInterval rebuilds a text block in m_sInfo with FPS and milliseconds per frame. In
 * detail mode it adds device data, loaded-object counts, memory figures and the timing records
 * gathered by the static Begin and End calls. OnGUI shows the block in a draggable window with
 * buttons for detail and for texture, animation and audio dumps, which print size-sorted lists to
 * System.Console. The active flag and the recording tables are static, records are kept only while
 * active, and they are cleared on deactivation and on each level load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System;

public class MProfile : CDaemon<MProfile>
{
    /// <summary>
    /// Set next to the smallest int; since Unity draws lower GUI depths on top, the overlay sits
    /// above other GUI.
    /// </summary>
    private static int m_iGUIDepth = -2147483647;
    private static bool m_bActive = false;
    private static bool m_bDetail = false;
    /// <summary>
    /// Built on the first active OnGUI call, because GUI.skin is only reachable inside OnGUI.
    /// </summary>
    private static GUIStyle m_GUIStyle = null;
    /// <summary>
    /// Holds a copy of the last text built by _OnInterval and is used only to measure the window.
    /// </summary>
    private static GUIContent m_GUIContent = new GUIContent();

    /// <summary>
    /// Timing records keyed by id. recordingKeys mirrors the keys so they can be sorted by time on
    /// each refresh.
    /// </summary>
    private static Dictionary<string, ProfilerRecording> recordings = new Dictionary<string, ProfilerRecording>();
    private static List<string> recordingKeys = new List<string>();
    /// <summary>
    /// Optional source of monster counts for the detail view; while it is null, those lines are
    /// left out.
    /// </summary>
    public static MainController m_MainController = null;

    private static bool m_bProfileToConsole = false;

    /// <summary>
    /// Write-only switch; when set, each refresh also writes the record table to System.Console.
    /// </summary>
    public static bool ProfileToConsole
    {
        set
        {
            m_bProfileToConsole = value;
        }
    }

    public static bool IsActive
    {
        get
        {
            return false;
        }
    }

    private StringBuilder m_sInfo = new StringBuilder();

    /// <summary>
    /// Seconds of real time between refreshes of the overlay text.
    /// </summary>
    private float m_fUpdateInterval = 1.5F;
    private float m_fNextInterval;
    private float m_fTimeNow;
    private int m_iFrames;
    private float m_fFPS;

    // 总计时间
    private float m_fTotalSec;

    private Rect m_rWindowRect;
    private int m_iWindowID = CUICommon.iWindowID;

    /// <summary>
    /// m_bBtnPressed and m_fBtnPressedTime time a held state for the 3-second toggle in Update.
    /// </summary>
    private bool m_bBtnPressed = false;
    private float m_fBtnPressedTime;

    private int m_iProfilerHitCount; // 打印次数，方便记录

    /// <summary>
    /// Names seen by any dump, shared by the texture, animation and audio dumps; a name missing
    /// here is printed as new.
    /// </summary>
    private Dictionary<string, int> m_mapTextureRecord = new Dictionary<string, int>();

    void OnLevelWasLoaded(int level)
    {
        // Timing records are dropped on every level load.
        _ClearRecordings();
    }

    void Awake()
    {
        // The window starts 190 wide and centred at the top; OnGUI later resizes it to fit the
        // text.
        m_rWindowRect.width = 190f;
        m_rWindowRect.x = (Screen.width - m_rWindowRect.width) * 0.5f;
        m_rWindowRect.y = 0f;
    }

    // Use this for initialization
    void Start()
    {
        // The first refresh is due 1.5 seconds after start.
        m_fNextInterval = Time.realtimeSinceStartup + m_fUpdateInterval;
        m_iFrames = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // While m_bBtnPressed holds for more than 3 seconds of real time, the overlay toggles, is
        // recentred at the top, and the timer restarts, so a further toggle needs another 3
        // seconds. Otherwise the timer follows the current time, so a hold is measured from when
        // it begins.
        if (m_bBtnPressed)
        {
            if (Time.realtimeSinceStartup - m_fBtnPressedTime > 3f)
            {
                _Active(!m_bActive);
                m_rWindowRect.x = (Screen.width - m_rWindowRect.width) * 0.5f;
                m_rWindowRect.y = 0f;

                m_fBtnPressedTime = Time.realtimeSinceStartup;
                _OnInterval();
            }
        }
        else
        {
            m_fBtnPressedTime = Time.realtimeSinceStartup;
        }

        m_iFrames++;

        // _OnInterval reads m_fTimeNow, the old m_fNextInterval and m_iFrames, so it must run
        // before the boundary moves and the count resets.
        if ((m_fTimeNow = Time.realtimeSinceStartup) > m_fNextInterval)
        {
            _OnInterval();
            m_fNextInterval = m_fTimeNow + m_fUpdateInterval;
            m_iFrames = 0;
        }
    }

    public void DumpAnimationInfo()
    {
        // Lists every loaded AnimationClip, largest first, as runtime bytes, length in seconds and
        // the new mark, then the name.
        AnimationClip[] objs = Resources.FindObjectsOfTypeAll(typeof(AnimationClip)) as AnimationClip[];

        _WriteTitle("Animations", objs);
       
        Array.Sort(objs, new CSortAnimation());
        foreach (UnityEngine.AnimationClip objAni in objs)
        {
            string sRecord = string.Empty;
            // Marked new when no earlier dump stored the name. Names are stored only after the
            // listing, so duplicates within one run are all marked new.
            if (!m_mapTextureRecord.ContainsKey(objAni.name))
            {
                sRecord = "new";
            }

            System.Console.Write(string.Format("{2,12:n0} {1:00.0000} {3,3}  {0}\n", objAni.name, objAni.length, Profiler.GetRuntimeMemorySize(objAni), sRecord));
        }

        _StoreObjName(objs);
    }

    public void DumpAudio()
    {
        // Same layout as the animation dump, with the channel count after the length.
        AudioClip[] objs = Resources.FindObjectsOfTypeAll(typeof(AudioClip)) as AudioClip[];
        
        _WriteTitle("Audios", objs);
       
        Array.Sort(objs, new CSortAudio());
        foreach (UnityEngine.AudioClip objAdio in objs)
        {
            string sRecord = string.Empty;
            if (!m_mapTextureRecord.ContainsKey(objAdio.name))
            {
                sRecord = "new";
            }

            System.Console.Write(string.Format("{3,12:n0} {1:00.00}/{2,4} {4,3}  {0}\n", objAdio.name, objAdio.length, objAdio.channels, Profiler.GetRuntimeMemorySize(objAdio), sRecord));
        }

        _StoreObjName(objs);
    }

    // 保存对象名称
    private void _StoreObjName(UnityEngine.Object[] objs)
    {
        // Adds each name once; a name already present from this or an earlier dump is skipped, so
        // duplicates never reach Add.
        foreach (UnityEngine.Object objName in objs)
        {
            if (m_mapTextureRecord.ContainsKey(objName.name))
            {
                continue;
            }
            m_mapTextureRecord.Add(objName.name, 1);
        }
    }

    public void DumpTextureInfo()
    {
        // The full Object array goes to _StoreObjName after the listing, so this run's new marks
        // are printed first.
        UnityEngine.Object[] objs = Resources.FindObjectsOfTypeAll(typeof(Texture));

        _DumpTextureInfo(objs as Texture[]);

        _StoreObjName(objs);
    }

    private void _WriteTitle( string sTitle, UnityEngine.Object[] objs )
    {
        // Sums the runtime memory of every object for the header. The header also carries a
        // running dump number, the object count, the total in KB and the local time.
        int iTotal = 0;
        foreach (UnityEngine.Object objO in objs)
        {
            iTotal += Profiler.GetRuntimeMemorySize(objO);
        }

        System.Console.WriteLine(string.Format("\n###{0,3}  {1}({2}) ###{3}KB ###{4}", m_iProfilerHitCount++, sTitle, objs.Length, iTotal / 1024.0f, String.Format("{0:HH:mm:ss}", DateTime.Now)));
    }

    private void _DumpTextureInfo( Texture[] objs )
    {
        _WriteTitle( "Textures", objs );

        Array.Sort(objs, new CSortTexture());
        // Copy of the known names. Each name seen now is removed from it, so whatever remains was
        // recorded earlier but is no longer loaded.
        Dictionary<string, int> tempMap = new Dictionary<string, int>(m_mapTextureRecord);

        foreach (Texture objTex in objs)
        {
            string sRecord = string.Empty;
            if (!m_mapTextureRecord.ContainsKey(objTex.name))
            {
                sRecord = "new";
            }
            else
            {
                tempMap.Remove(objTex.name);
            }

            // Prints only textures over 5000 bytes or with a new name; a known 4096-byte texture,
            // for example, is skipped.
            if (Profiler.GetRuntimeMemorySize(objTex) > 5000 || sRecord != string.Empty)
            {
                System.Console.Write(string.Format("{3,12:n0} {1,4}/{2,4} {4,3}  {0}\n", objTex.name, objTex.width, objTex.height, Profiler.GetRuntimeMemorySize(objTex), sRecord));
            }            
        }

        // 打印释放的
        if (tempMap.Count > 0)
        {
            System.Console.Write("###Released\n");
            foreach (string strName in tempMap.Keys)
            {
                System.Console.Write(string.Format("{0,12} {1}\n", "---", strName));
                // Released names are forgotten, so they are marked new again if they load later.
                m_mapTextureRecord.Remove(strName);
            }
        }
    }

    private void _OnInterval()
    {
        // Nothing is computed while the overlay is off, and m_GUIContent keeps its previous text.
        if (!m_bActive)
        {
            return;
        }

        // 记录总计时间
        m_fTotalSec = m_fTimeNow - m_fNextInterval + m_fUpdateInterval;
        // m_fTotalSec, set just above, is the time since the previous boundary. With a boundary at
        // 10.0, next 11.5 and now 11.52 it is 1.52 s, and 90 frames give 59.21 FPS and 16.89 ms
        // per frame.
        m_fFPS = m_iFrames / m_fTotalSec;
        float fFrameMS = m_fTotalSec * 1000;
        float fMSperFrame = fFrameMS / m_iFrames;

        // _SetInfo clears the buffer, so every refresh starts from the FPS line; later calls add
        // lines or extend the current one.
        _SetInfo(m_fFPS.ToString("f2") + " FPS");
        _ConcatInfo(" (" + fMSperFrame.ToString("f2") + " ms/frame)");

        if (m_bDetail)
        {
            _AppendSeparator();

            // Labels are padded to the longest label's length so the values line up in one column.
            int iPadLength = "SystemInfo.graphicsMemorySize: ".Length;

            _AppendInfo("SystemInfo.deviceUID: ".PadRight(iPadLength) + SystemInfo.deviceUniqueIdentifier);
            _AppendInfo("SystemInfo.deviceModel: ".PadRight(iPadLength) + SystemInfo.deviceModel);
            _AppendInfo("SystemInfo.processorType: ".PadRight(iPadLength) + SystemInfo.processorType);
            _AppendInfo("SystemInfo.processorCount: ".PadRight(iPadLength) + SystemInfo.processorCount);
            _AppendInfo("SystemInfo.graphicsMemorySize: ".PadRight(iPadLength) + SystemInfo.graphicsMemorySize + " MB");
            _AppendInfo("SystemInfo.systemMemorySize: ".PadRight(iPadLength) + SystemInfo.systemMemorySize + " MB");

            _AppendSeparator();

            // Counts come from Resources.FindObjectsOfTypeAll, which returns loaded assets and
            // inactive objects as well as scene objects.
            GameObject[] objGos = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
            Texture[] objTextures = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
            Component[] objComponents = Resources.FindObjectsOfTypeAll(typeof(Component)) as Component[];
            AudioClip[] objAudioClips = Resources.FindObjectsOfTypeAll(typeof(AudioClip)) as AudioClip[];
            Material[] objMaterials = Resources.FindObjectsOfTypeAll(typeof(Material)) as Material[];
            
            _AppendInfo("All: ".PadRight(iPadLength) + Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object)).Length);
            _AppendInfo("Textures: ".PadRight(iPadLength) + objTextures.Length);
            _AppendInfo("AudioClips: ".PadRight(iPadLength) + objAudioClips.Length);
            _AppendInfo("Meshes: ".PadRight(iPadLength) + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length);
            _AppendInfo("Materials: ".PadRight(iPadLength) + objMaterials.Length);
            _AppendInfo("Animations: ".PadRight(iPadLength) + Resources.FindObjectsOfTypeAll(typeof(AnimationClip)).Length);
            _AppendInfo("GameObjects: ".PadRight(iPadLength) + objGos.Length);
            _AppendInfo("Components: ".PadRight(iPadLength) + objComponents.Length);
            _AppendInfo("SFXs: ".PadRight(iPadLength) + PlaySFX.GetMapCount());
            _AppendInfo("SFXs Play: ".PadRight(iPadLength) + PlaySFX.GetPlayCount());
            _AppendInfo("Sounds: ".PadRight(iPadLength) + PlaySound.GetMapCount());
            _AppendInfo("Sounds Play: ".PadRight(iPadLength) + PlaySound.GetPlayCount());
            if (m_MainController != null) {
                _AppendInfo("Monster Types: ".PadRight(iPadLength) + m_MainController.GetMonsterTypeCount());
                _AppendInfo("Monster Count: ".PadRight(iPadLength) + m_MainController.GetMonsterAllCount());
            }            

            _AppendSeparator();

            // A shorter pad for the memory block, whose longest label is this one.
            iPadLength = "Profiler.usedHeapSize: ".Length;
            Process proc = System.Diagnostics.Process.GetCurrentProcess();
            // Three views of memory: the process's private bytes, the managed heap as reported by
            // the GC without forcing a collection, and Unity's used heap size.
            _AppendInfo("PrivateMemorySize64: ".PadRight(iPadLength) + _MemorySizeToString(proc.PrivateMemorySize64));
            _AppendInfo("GC.GetTotalMemory: ".PadRight(iPadLength) + _MemorySizeToString(System.GC.GetTotalMemory(false)));
            _AppendInfo("Profiler.usedHeapSize: ".PadRight(iPadLength) + _MemorySizeToString(UnityEngine.Profiler.usedHeapSize));

            // The record table appears only in detail mode, and only when some id has been passed
            // to Begin since the last clear.
            if (recordings.Count > 0)
            {
                _AppendProfilerRecords();
            }
        }

        // Copied for OnGUI to measure with; the label itself draws m_sInfo.
        m_GUIContent.text = m_sInfo.ToString();
    }

    private void _AppendProfilerRecords()
    {
        _AppendSeparator();
        // Fixed 10-character columns: share of the interval, ms per frame, calls per frame and ms
        // per call, followed by the id.
        int iPadLength = 10;

        _AppendInfo("Total".PadRight(iPadLength));
        _ConcatInfo("MS/frame".PadRight(iPadLength));      
        _ConcatInfo("Calls/fra".PadRight(iPadLength));
        _ConcatInfo("MS/call".PadRight(iPadLength));
        _ConcatInfo("Label");

        string sProfileToConsole = string.Empty;
        if (m_bProfileToConsole)
        {          
            sProfileToConsole = string.Format("{0,10}{1,10}{2,10}{3,10}{4}", "Total", "MS/frame", "Call/fra", "MS/call", "Label");
            System.Console.Write("\n" + sProfileToConsole);
        }

        // Sorts ids by accumulated Seconds, largest first, by comparing the second key's value
        // against the first's.
        recordingKeys.Sort(new Comparison<string>(delegate(string firstKey, string nextKey)
        {
            return recordings[nextKey].Seconds.CompareTo(recordings[firstKey].Seconds);
        }));
        List<string> delObjs = new List<string>();
        foreach (string key in recordingKeys)
        {
            ProfilerRecording recording = recordings[key];

            // A record with no calls this interval is queued for removal; Begin recreates it if
            // the id is used again.
            if (recording.Count <= 0)
            {
                delObjs.Add(key);
                continue;
            }

            // fSeconds holds milliseconds. For 0.3 s over a 1.5 s interval with 90 frames and 180
            // calls, it is 300 ms, giving 20.000%, 3.333 ms per frame, 2.000 calls per frame and
            // 1.6667 ms per call.
            float fSeconds = recording.Seconds * 1000;
            float fPercent = fSeconds * 100 / (m_fTotalSec * 1000);
            float fPerFrame = fSeconds / m_iFrames; // Time per frame
            float fName = fSeconds / recording.Count; // Time per call
            float fPf = (float)recording.Count / m_iFrames; // Calls per frame

            _AppendInfo((fPercent.ToString("0.000") + "%").PadRight(iPadLength));
            _ConcatInfo((fPerFrame.ToString("0.000") + "ms").PadRight(iPadLength));
            _ConcatInfo((fPf.ToString("0.000")).PadRight(iPadLength));
            _ConcatInfo((fName.ToString("0.0000") + "ms").PadRight(iPadLength));
            _ConcatInfo(recording.id);
            if (m_bProfileToConsole)
            {
                sProfileToConsole = string.Format("{0,9:n3}%{1,8:n3}ms{2,10:n3}{3,8:n4}ms {4}", fPercent, fPerFrame, fPf, fName, recording.id);
                System.Console.Write("\n" + sProfileToConsole);
            }

            // Reset after reporting so the next interval is measured from zero.
            recording.Reset();
        }
        // 删除不再更新的消息
        for (int i = 0; i < delObjs.Count; ++i)
        {
            // Removal waits until after the loop, because changing recordingKeys while the foreach
            // enumerates it would throw.
            recordings.Remove(delObjs[i]);
            recordingKeys.Remove(delObjs[i]);
        }
    }

    /// <summary>
    /// Builds a graphics capability section in the same padded-column layout.
    /// </summary>
    private void _AppendGraphicSystemInfo()
    {
        _AppendSeparator();

        int iPadLength = "RenderTargetFormat ARGB1555: ".Length;

        _AppendInfo("graphicsMemorySize:".PadRight(iPadLength) + SystemInfo.graphicsMemorySize);
        _AppendInfo("graphicsDeviceName:".PadRight(iPadLength) + SystemInfo.graphicsDeviceName);
        _AppendInfo("graphicsDeviceVendor:".PadRight(iPadLength) + SystemInfo.graphicsDeviceVendor);
        _AppendInfo("graphicsDeviceID:".PadRight(iPadLength) + SystemInfo.graphicsDeviceID);
        _AppendInfo("graphicsDeviceVendorID:".PadRight(iPadLength) + SystemInfo.graphicsDeviceVendorID);
        _AppendInfo("graphicsDeviceVersion:".PadRight(iPadLength) + SystemInfo.graphicsDeviceVersion);
        _AppendInfo("graphicsShaderLevel:".PadRight(iPadLength) + SystemInfo.graphicsShaderLevel);
        _AppendInfo("graphicsPixelFillrate:".PadRight(iPadLength) + SystemInfo.graphicsPixelFillrate);

        _AppendInfo("supportsShadows:".PadRight(iPadLength) + SystemInfo.supportsShadows);
        _AppendInfo("supportsRenderTextures:".PadRight(iPadLength) + SystemInfo.supportsRenderTextures);
        _AppendInfo("supportsImageEffects:".PadRight(iPadLength) + SystemInfo.supportsImageEffects);
        _AppendInfo("supportsVertexPrograms:".PadRight(iPadLength) + SystemInfo.supportsVertexPrograms);

        _AppendInfo("RenderTargetFormat ARGB1555:".PadRight(iPadLength) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB1555));
        _AppendInfo("RenderTargetFormat ARGB32:".PadRight(iPadLength) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB32));
        _AppendInfo("RenderTargetFormat ARGB4444:".PadRight(iPadLength) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB4444));
        _AppendInfo("RenderTargetFormat ARGBHalf:".PadRight(iPadLength) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf));
        _AppendInfo("RenderTargetFormat Default:".PadRight(iPadLength) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Default));
        _AppendInfo("RenderTargetFormat Depth:".PadRight(iPadLength) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth));
        _AppendInfo("RenderTargetFormat RGB565:".PadRight(iPadLength) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565));
    }

    void OnGUI()
    {
        // Depth is set on every call, before the active check.
        GUI.depth = m_iGUIDepth;

        if (m_bActive)
        {
            if (m_GUIStyle == null)
            {
                // Box-style label with white, bottom-left, word-wrapped text in the font
                // CUICommon.GetFont returns for "CONSOLA".
                m_GUIStyle = new GUIStyle(GUI.skin.GetStyle("box"));
                m_GUIStyle.wordWrap = true;
                m_GUIStyle.alignment = TextAnchor.LowerLeft;
                m_GUIStyle.normal.textColor = Color.white;
                m_GUIStyle.font = CUICommon.GetFont("CONSOLA");
            }

            float fMinWidth, fMaxWidth;
            // The window takes the text's unwrapped width and the height needed at that width, so
            // it grows and shrinks with each refresh.
            m_GUIStyle.CalcMinMaxWidth(m_GUIContent, out fMinWidth, out fMaxWidth);
            m_rWindowRect.width = fMaxWidth;
            m_rWindowRect.height = m_GUIStyle.CalcHeight(m_GUIContent, fMaxWidth);
            
            // _WindowFunc makes the whole window draggable. The returned rect keeps the moved
            // position, and the label is drawn over it.
            m_rWindowRect = GUI.Window(m_iWindowID, m_rWindowRect, _WindowFunc, string.Empty, GUIStyle.none);
            GUI.Label(m_rWindowRect, m_sInfo.ToString(), m_GUIStyle);

            // The buttons sit in a row of 22-pixel squares to the right of the window. The first
            // toggles detail and rebuilds the text at once; the others start the texture,
            // animation and audio dumps.
            if (GUI.Button(new Rect(m_rWindowRect.xMax, m_rWindowRect.yMin, 22, 22), m_bDetail ? "-" : "+"))
            {
                m_bDetail = !m_bDetail;
                _OnInterval();
            }
            int iBtn = 1;
            int iOffset = 22;
            // texture dump
            if (GUI.Button(new Rect(m_rWindowRect.xMax + iBtn * iOffset, m_rWindowRect.yMin, 22, 22), "m"))
            {
                DumpTextureInfo();
            }
            
            iBtn++;
            // animate dump
            if (GUI.Button(new Rect(m_rWindowRect.xMax + iBtn * iOffset, m_rWindowRect.yMin, 22, 22), "a"))
            {
                DumpAnimationInfo();
            }           

            iBtn++;
            // audio resource dump
            if (GUI.Button(new Rect(m_rWindowRect.xMax + iBtn * iOffset, m_rWindowRect.yMin, 22, 22), "w"))
            {
                DumpAudio();
            }
        }
    }

    private void _WindowFunc(int iWindowID) {
        GUI.DragWindow();
    }

    private void _ClearInfo()
    {
        // Empties the buffer in place, keeping the same StringBuilder.
        m_sInfo.Remove(0, m_sInfo.Length);
    }

    private void _SetInfo(string sInfo)
    {
        _ClearInfo();
        m_sInfo.Append(sInfo);
    }

    private void _ConcatInfo(string sInfo)
    {
        m_sInfo.Append(sInfo);
    }

    private void _AppendInfo(string sInfo)
    {
        // Starts a new line, whereas _ConcatInfo continues the current one.
        m_sInfo.AppendFormat("\n{0}", sInfo);
    }

    private void _AppendSeparator()
    {
        // Appends a newline followed by 49 equals signs.
        m_sInfo.Append("\n".PadRight(50, '='));
    }

    private void _Active(bool bActive)
    {
        m_bActive = bActive;

        // Turning the overlay off drops all timing records, so a later reactivation starts with
        // empty tables.
        if (!m_bActive)
        {
            _ClearRecordings();
        }
    }

    private void _Create()
    {
       
    }

    private void _ClearRecordings()
    {
        recordings.Clear();
        recordingKeys.Clear();
    }

    private string _MemorySizeToString(long lBytes)
    {
        // Integer division truncates: 5,000,000 bytes gives "4,882 KB (5,000,000 Bytes)", with
        // group separators from the current culture.
        return (lBytes / 1024).ToString("N0") + " KB (" + lBytes.ToString("N0") + " Bytes)";
    }

    public static void Active(bool bActive)
    {
        // Goes through the shared CDaemon instance, so deactivation also clears the records.
        CDaemon<MProfile>.Instance._Active(bActive);
    }

    public static void Begin( string id )
    {
        // Both Begin and End return at once while inactive, so nothing is recorded then.
        if (!m_bActive)
        {
            return;
        }

        // The first Begin for an id creates its record and adds the id to the sort list; later
        // calls reuse that record.
        if (!recordings.ContainsKey( id ) )
        {
            recordings[id] = new ProfilerRecording( id );
            recordingKeys.Add( id );
        }

        recordings[id].Start();
    }

    public static void End( string id )
    {
        if( !m_bActive )
        {
            return;
        }

        // An id never begun, or cleared since, is ignored.
        if( recordings.ContainsKey( id ) )
        {
            recordings[id].Stop();
        }
    }

    public static string GetCallStack()
    {
        // Passes 1 so this overload is skipped as well and the list starts at its caller.
        return GetCallStack(1);
    }

    public static string GetCallStack(int iSkipFrame)
    {
        List<string> stacks = new List<string>();
        // Passing true asks for file information, which is only present with debug symbols; a
        // missing file name becomes an empty string.
        StackTrace st = new StackTrace(true);

        //0的时候为GetCallStack本身
        for (int i = 1 + iSkipFrame; i < st.FrameCount; i++)
        {
            string fileName = System.IO.Path.GetFileName(st.GetFrame(i).GetFileName());
            // Each frame becomes Method@file, and the frames are joined innermost first with " /
            // ".
            stacks.Add(String.Format("{0}@{1}", st.GetFrame(i).GetMethod().Name, fileName == null ? string.Empty : fileName));
        }

        return string.Join(" / ", stacks.ToArray());
    }
}

/// <summary>
/// CSortTexture, CSortAudio and CSortAnimation each order objects by Profiler runtime memory size,
/// largest first, by subtracting the left size from the right.
/// </summary>
public class CSortTexture : IComparer<Texture>
{
    #region IComparer<Texture> Members
    public int Compare(Texture lhs, Texture rhs)
    {
        return Profiler.GetRuntimeMemorySize(rhs) - Profiler.GetRuntimeMemorySize(lhs);
    }
    #endregion
}

public class CSortAudio : IComparer<AudioClip>
{
    #region IComparer<AudioClip> Members
    //大小
    public int Compare(AudioClip lhs, AudioClip rhs)
    {
        return Profiler.GetRuntimeMemorySize(rhs) - Profiler.GetRuntimeMemorySize(lhs);
    }
    #endregion
}

public class CSortAnimation : IComparer<AnimationClip>
{
    #region IComparer<AnimationClip> Members
    public int Compare(AnimationClip lhs, AnimationClip rhs)
    {
        return Profiler.GetRuntimeMemorySize(rhs) - Profiler.GetRuntimeMemorySize(lhs);
    }
    #endregion
}
