// Replacement for the Firebase Functions client: the callable protocol at FUNCTIONS_URL.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Functions
{
	public class FirebaseFunctions
	{
		public static FirebaseFunctions DefaultInstance { get; } = new FirebaseFunctions();

		/// <summary>
		/// The address is FUNCTIONS_URL or a local default joined with the name, whereas the
		/// Firebase SDK derives it from the app's project and region.
		/// </summary>
		public HttpsCallableReference GetHttpsCallable(string name) => new HttpsCallableReference(new Uri(new Uri(Environment.GetEnvironmentVariable("FUNCTIONS_URL") ?? "http://127.0.0.1:5001/"), name));
	}

	public class HttpsCallableReference(Uri address)
	{
		static readonly HttpClient client = new();

		public async Task<HttpsCallableResult> CallAsync(object data)
		{
			JObject answer;
			try
			{
				var response = await client.PostAsync(address, new StringContent(JsonConvert.SerializeObject(new { data }), Encoding.UTF8, "application/json"));
				answer = JObject.Parse(await response.Content.ReadAsStringAsync());
			}
			catch (Exception e) when (e is HttpRequestException or JsonException)
			{
				throw new FunctionsException("UNAVAILABLE", e.Message);
			}
			if (answer["error"] is JToken error)
			{
				throw new FunctionsException((string)error["status"], (string)error["message"]);
			}
			return new HttpsCallableResult { Data = answer["result"]?.ToObject<object>() };
		}
	}

	public class HttpsCallableResult
	{
		public object Data;
	}

	public class FunctionsException(string errorCode, string message) : Exception(message)
	{
		public string ErrorCode { get; } = errorCode;
	}
}
