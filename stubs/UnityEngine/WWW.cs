// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm, a real HTTP POST of a form.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW : CustomYieldInstruction, System.IDisposable
	{
		static readonly HttpClient _client = new HttpClient();
		readonly Task _request;

		public WWW(string url, WWWForm form)
		{
			_request = Post(url, form);
		}

		// The scripts only wait for the request to end, whether or not it succeeded; the answer is not read.
		async Task Post(string url, WWWForm form)
		{
			try
			{
				using (await _client.PostAsync(url, new FormUrlEncodedContent(form.Fields))) { }
			}
			catch (System.Exception)
			{
			}
		}

		public override bool keepWaiting { get { return !_request.IsCompleted; } }

		// The request holds nothing once it has ended.
		public void Dispose() { }
	}
}
