// Stand-in for the ProfilerRecording helper (a named stopwatch), written from its caller MProfile.cs: Start
// and Stop add the time between them to Seconds and count one call.
using System.Diagnostics;

public class ProfilerRecording
{
	public readonly string id;

	readonly Stopwatch m_Watch = new Stopwatch();
	int m_iCount = 0;

	public ProfilerRecording(string id)
	{
		this.id = id;
	}

	public void Start()
	{
		m_Watch.Start();
	}

	public void Stop()
	{
		if (!m_Watch.IsRunning) return;
		m_Watch.Stop();
		++m_iCount;
	}

	public void Reset()
	{
		m_Watch.Reset();
		m_iCount = 0;
	}

	// Time recorded since the last Reset.
	public float Seconds
	{
		get { return (float)m_Watch.Elapsed.TotalSeconds; }
	}

	// Start/Stop pairs since the last Reset.
	public int Count
	{
		get { return m_iCount; }
	}
}
