// Stand-in for BestHTTP's HTTPResponse (a finished reply held in memory).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private Texture2D texture;

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public byte[] Data { get; private set; }
        public Dictionary<string, List<string>> Headers { get; private set; }
        public bool IsFromCache { get; private set; }
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
        public string DataAsText { get { return Data == null ? string.Empty : Encoding.UTF8.GetString(Data); } }

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (texture == null && Data != null)
                {
                    texture = new Texture2D(0, 0);
                    texture.LoadImage(Data);
                }
                return texture;
            }
        }

        internal HTTPResponse(int statusCode, string message, byte[] data, Dictionary<string, List<string>> headers, bool fromCache)
        {
            StatusCode = statusCode;
            Message = message ?? string.Empty;
            Data = data;
            Headers = headers ?? new Dictionary<string, List<string>>();
            IsFromCache = fromCache;
        }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values;
            return Headers.TryGetValue(name.ToLowerInvariant(), out values) && values.Count > 0 ? values[0] : null;
        }
    }
}
