// Stand-in for the RestSharp.Portable HTTP client library, which no registry serves: only the
// members RequestService calls. Posts a JSON body through System.Net.Http and reads the reply
// body back with Newtonsoft.Json; a non-success status throws, as the real library does by default.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace RestSharp.Portable
{
    public enum Method { POST }

    public interface IRestResponse<T>
    {
        T Data { get; }
    }

    public class RestRequest
    {
        public RestRequest(string resource, Method method)
        {
            Resource = resource;
            Method = method;
        }

        public string Resource { get; }
        public Method Method { get; }
        public string Body { get; private set; }

        public void AddBody(object body)
        {
            Body = JsonConvert.SerializeObject(body);
        }
    }
}

namespace RestSharp.Portable.HttpClient
{
    public class RestClient
    {
        private static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient();
        private readonly Uri baseUri;

        public RestClient(Uri baseUri)
        {
            this.baseUri = baseUri;
        }

        public async Task<IRestResponse<T>> Execute<T>(RestRequest request)
        {
            var content = new StringContent(request.Body ?? string.Empty, Encoding.UTF8, "application/json");
            using (var reply = await Http.PostAsync(new Uri(baseUri, request.Resource), content))
            {
                reply.EnsureSuccessStatusCode();
                var text = await reply.Content.ReadAsStringAsync();
                return new Response<T>(JsonConvert.DeserializeObject<T>(text));
            }
        }

        private class Response<T> : IRestResponse<T>
        {
            public Response(T data) { Data = data; }
            public T Data { get; }
        }
    }
}
