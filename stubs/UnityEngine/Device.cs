// Stands in for the Android device seen from Unity: the Java bridge (AndroidJavaClass/Object)
// answering the advertising id look-up that GameDataObject makes, and SystemInfo.deviceModel.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public const string AdvertisingIdVariable = "GRAVITYBENDER_ADVERTISING_ID";
		public const string DefaultAdvertisingId = "00000000-0000-4000-8000-000000000001";

		protected readonly string className;

		public AndroidJavaObject(string className)
		{
			this.className = className;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			if (className == "com.google.android.gms.ads.identifier.AdvertisingIdClient$Info" && methodName == "getId")
				return (T)(object)AdvertisingId();
			throw NoSuch("method", methodName);
		}

		protected Exception NoSuch(string what, string name)
		{
			return new Exception("AndroidJavaException: java.lang.NoSuchMethodError: no " + what + " " + name + " in " + className + " on this stand-in device");
		}

		/// <summary>
		/// The id comes from the environment variable, or the fixed default when that is unset or
		/// empty, not from Google Play services as on a real device.
		/// </summary>
		static string AdvertisingId()
		{
			string id = Environment.GetEnvironmentVariable(AdvertisingIdVariable);
			return string.IsNullOrEmpty(id) ? DefaultAdvertisingId : id;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
			if (className != "com.unity3d.player.UnityPlayer" && className != "com.google.android.gms.ads.identifier.AdvertisingIdClient")
				throw new Exception("AndroidJavaException: java.lang.ClassNotFoundException: " + className + " on this stand-in device");
		}

		public T GetStatic<T>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
			throw NoSuch("field", fieldName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (className == "com.google.android.gms.ads.identifier.AdvertisingIdClient" && methodName == "getAdvertisingIdInfo")
				return (T)(object)new AndroidJavaObject("com.google.android.gms.ads.identifier.AdvertisingIdClient$Info");
			throw NoSuch("static method", methodName);
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }
	}
}
