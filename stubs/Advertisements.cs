// Stand-in for Unity's ad service: it shows no ad and prints that one is shown.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		static bool initialized;

		public static void Initialize(string gameId) => initialized = true;

		public static bool IsReady() => initialized;

		public static void Show() => Debug.Log("ad shown");
	}
}
