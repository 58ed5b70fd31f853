// Stand-in for the Unity engine's WWW: a real HTTP GET, done in the background; a coroutine that
// yields it is resumed once it is done.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false });
        private Task<string> m_request;

        public WWW(string url)
        {
            m_request = Get(url);
        }

        private async Task<string> Get(string url)
        {
            try
            {
                return await s_client.GetStringAsync(url);
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }

        public bool isDone
        {
            get { return m_request.IsCompleted; }
        }

        public string text
        {
            get { return isDone ? m_request.Result : string.Empty; }
        }
    }
}
