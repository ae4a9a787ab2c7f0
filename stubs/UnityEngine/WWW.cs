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

	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient _client = new HttpClient();
		readonly Task _request;
		string _text = "";
		string _error;

		public WWW(string url, WWWForm form)
		{
			_request = Post(url, form);
		}

		async Task Post(string url, WWWForm form)
		{
			try
			{
				using (var response = await _client.PostAsync(url, new FormUrlEncodedContent(form.Fields)))
				{
					_text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (System.Exception e)
			{
				_error = e.Message;
			}
		}

		public bool isDone { get { return _request.IsCompleted; } }
		public string error { get { return isDone ? _error : null; } }
		public string text { get { return isDone ? _text : ""; } }
		public override bool keepWaiting { get { return !isDone; } }
	}
}
