// Stand-in for the engine's WWW: http and https through HttpClient, files from disk.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();

        private volatile bool m_isDone;
        private byte[] m_bytes;
        private string m_error;

        public readonly string url;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Task.Run(Fetch);
            }
            else
            {
                // A local file is read inside the constructor, so isDone is already true when it
                // returns; Unity's WWW completes such a load on a later frame.
                Read();
            }
        }

        private async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await s_client.GetAsync(url))
                {
                    if (response.IsSuccessStatusCode)
                        m_bytes = await response.Content.ReadAsByteArrayAsync();
                    else
                        m_error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                m_error = e.GetType().Name + ": " + e.Message;
            }
            m_isDone = true;
        }

        // "file://" or "file:///" before an absolute path; a query is dropped.
        private void Read()
        {
            string path = url;
            if (path.StartsWith("file:"))
            {
                path = path.Substring(5);
                int query = path.IndexOf('?');
                if (query >= 0) path = path.Substring(0, query);
                path = "/" + path.TrimStart('/');
            }
            try
            {
                m_bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                m_error = e.GetType().Name + ": " + e.Message;
            }
            m_isDone = true;
        }

        public bool isDone
        {
            get { return m_isDone; }
        }

        public float progress
        {
            // Only 0 or 1 here; Unity's WWW also reports fractions while a load runs.
            get { return m_isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return m_isDone ? m_error : null; }
        }

        public byte[] bytes
        {
            get { return m_bytes ?? new byte[0]; }
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(bytes); }
        }

        public void Dispose()
        {
        }
    }
}
