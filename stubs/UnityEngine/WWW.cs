// Stand-in for Unity's legacy WWW and WWWForm: the form is really POSTed over HTTP (urlencoded). The request is
// done when the constructor returns, so a coroutine that yields it goes on in the next frame.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        public string text { get; private set; }
        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }

        public WWW(string url, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage r = client.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) }))
                {
                    text = r.Content.ReadAsStringAsync().Result;
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                text = string.Empty;
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }
    }
}
