// Stand-in for the Unity engine: WWW and WWWForm, doing real HTTP through one shared HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// The request starts on construction and completes in the background; a coroutine that yields
	// it resumes once isDone is true. Requests go out one at a time in the order they were made, and
	// each frame of the player loop first waits for the requests in flight, so an answer arrives
	// within the frame and runs repeat exactly. error is the exception
	// message when no answer came; an answer of any HTTP status comes with its STATUS header and
	// no error, for the caller routes the status itself.
	public class WWW : IDisposable
	{
		private static readonly HttpClient _client = new HttpClient();
		private static readonly List<Task> _inFlight = new List<Task>();
		private static Task _last = Task.CompletedTask;

		private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		private volatile bool _isDone;
		private string _error;
		private byte[] _bytes = new byte[0];
		private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public bool isDone => _isDone;
		public float progress => _isDone ? 1f : 0f;
		public string error => _isDone ? _error : null;
		public byte[] bytes => _isDone ? _bytes : new byte[0];
		public string text => _isDone ? Encoding.UTF8.GetString(_bytes) : "";
		public Dictionary<string, string> responseHeaders => _isDone ? _responseHeaders : new Dictionary<string, string>();
		// Asset bundles cannot be read here, so a download never yields one.
		public AssetBundle assetBundle => null;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			// A device with no network gets no answer.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				_error = "Cannot resolve destination host";
				_isDone = true;
				return;
			}
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> header in headers)
				{
					if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						request.Content.Headers.Remove(header.Key);
						request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
					else
					{
						request.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
			}
			lock (_inFlight)
			{
				Task previous = _last;
				_last = Task.Run(async () =>
				{
					await previous;
					await Send(request);
				});
				_inFlight.Add(_last);
			}
		}

		// Called by the player loop before each frame.
		internal static void WaitForRequestsInFlight()
		{
			Task[] tasks;
			lock (_inFlight)
			{
				tasks = _inFlight.ToArray();
				_inFlight.Clear();
			}
			Task.WaitAll(tasks, TimeSpan.FromSeconds(30));
		}

		private async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await _client.SendAsync(request, _cancel.Token))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync();
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					int code = (int)response.StatusCode;
					string reason = string.IsNullOrEmpty(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase;
					headers["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + code + " " + reason;
					foreach (var header in response.Headers)
						headers[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
					foreach (var header in response.Content.Headers)
						headers[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
					_responseHeaders = headers;
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			finally
			{
				request.Dispose();
				_isDone = true;
			}
		}

		public void Dispose()
		{
			if (!_isDone)
				_cancel.Cancel();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public static string EscapeURL(string s)
		{
			return WWWTranscoder.Encode(s, "+");
		}
	}

	// An url-encoded form, as Unity sends it by default.
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public byte[] data
		{
			get
			{
				var body = new StringBuilder();
				foreach (KeyValuePair<string, string> pair in _fields)
				{
					if (body.Length > 0)
						body.Append('&');
					body.Append(WWWTranscoder.Encode(pair.Key, "%20")).Append('=').Append(WWWTranscoder.Encode(pair.Value, "%20"));
				}
				return Encoding.UTF8.GetBytes(body.ToString());
			}
		}

		// A new dictionary on every read, as in Unity, so callers may add to it.
		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
	}

	// Unity's url escaping: UTF-8 bytes, lower-case hex, its own set of forbidden characters.
	internal static class WWWTranscoder
	{
		private const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

		public static string Encode(string s, string space)
		{
			var result = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ')
					result.Append(space);
				else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0)
					result.Append('%').Append(b.ToString("x2"));
				else
					result.Append((char)b);
			}
			return result.ToString();
		}
	}
}
