// Stand-in for UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJavaRunnable (Unity's Android bridge), written for this project: a device that writes a shown toast's text to the log.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		readonly object[] args;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			this.args = args;
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (typeof(FieldType) == typeof(int)) return (FieldType)(object)(fieldName == "LENGTH_LONG" ? 1 : 0);
			return (FieldType)(object)new AndroidJavaObject(fieldName == "currentActivity" ? "android.app.Activity" : fieldName);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)(object)new AndroidJavaObject(methodName == "getApplicationContext" ? "android.content.Context" : methodName, args);

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => (ReturnType)(object)(methodName == "makeText" ? new AndroidJavaObject("android.widget.Toast", args) : new AndroidJavaObject(methodName, args));

		/// <summary>
		/// Only runOnUiThread, run at once on this thread, and a toast's show act here; other calls
		/// are ignored, whereas Unity forwards them to Java.
		/// </summary>
		public void Call(string methodName, params object[] args)
		{
			if (methodName == "runOnUiThread") ((AndroidJavaRunnable)args[0])();
			else if (methodName == "show" && className == "android.widget.Toast") Debug.Log("Toast: " + ((AndroidJavaObject)this.args[1]).args[0]);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
