// Stands in for the Everyplay SDK (gameplay recording and sharing): nothing records here;
// Show says that the Everyplay page opens.
using System;

public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);

	// never raised: this device does not record
#pragma warning disable 67
	public static event ReadyForRecordingDelegate ReadyForRecording;
#pragma warning restore 67

	static Everyplay()
	{
		UnityEngine.Host.Reset += () => { ReadyForRecording = null; };
	}

	public static void Show()
	{
		UnityEngine.Host.LogHandler?.Invoke("device", "the Everyplay page opens");
	}

	public static bool IsRecording()
	{
		return false;
	}

	public static void StopRecording() { }

	public static void PlayLastRecording() { }
}
