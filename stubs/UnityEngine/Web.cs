// Stand-in for Unity's WWW and WWWForm (UnityEngine): the form goes out as a real HTTP POST.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
	}

	public class WWW
	{
		static HttpClient gClient = new HttpClient();
		Task<string> pTask;

		public WWW(string url, WWWForm form)
		{
			pTask = Post(url, form);
		}

		static async Task<string> Post(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage r = await gClient.PostAsync(url, new FormUrlEncodedContent(form.fields));
				return await r.Content.ReadAsStringAsync();
			}
			catch (HttpRequestException e)
			{
				Debug.Log("WWW: " + e.Message);
				return "";
			}
		}

		public bool isDone { get { return pTask.IsCompleted; } }
		public string text { get { return isDone ? pTask.Result : ""; } }
		public void Dispose() { }
	}
}
