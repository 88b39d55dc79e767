// Stand-in for Unity's WWW: an HTTP GET over one shared HttpClient (which honours HTTP_PROXY/NO_PROXY), run on a background task.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        byte[] data;
        string err;

        public WWW(string url)
        {
            this.url = url.Contains("://") ? url : "http://" + url;
            task = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(this.url))
                    {
                        data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e) { err = e.Message; }
            });
        }

        public string url { get; }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? err : null;
        public byte[] bytes => isDone ? data ?? new byte[0] : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public void Dispose() { data = null; }

        // A new texture on every call; bytes that are not a PNG give an 8x8 red placeholder.
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(8, 8);
                if (!tex.LoadImage(bytes)) tex.SetPixels32(Enumerable.Repeat(new Color32(255, 0, 0, 255), 64).ToArray());
                return tex;
            }
        }
    }
}
