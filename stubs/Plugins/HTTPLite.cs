// Stand-in for the small native HTTP client the analytics code polls: a real request on .NET's HttpClient, run in
// the background. Any answer from the server, whatever its status, is a reply (Message holds its body, which
// carries the server's error message); HasError means no answer came (connection failed or aborted).
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class HTTPLite
{
	static readonly HttpClient client = new HttpClient();
	readonly HttpRequestMessage request;
	readonly CancellationTokenSource abort = new CancellationTokenSource();
	volatile bool done;

	public HTTPLite(string method, string url, string contentType, byte[] content)
	{
		request = new HttpRequestMessage(new HttpMethod(method), url);
		if (content != null)
		{
			request.Content = new ByteArrayContent(content);
			request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
		}
	}

	public bool IsDone { get { return done; } }
	public bool HasError { get; private set; }
	public string Error { get; private set; }
	public string Message { get; private set; }

	public void addHeader(string name, string value)
	{
		request.Headers.TryAddWithoutValidation(name, value);
	}

	public void Send()
	{
		Host.Track(Task.Run(Run));
	}

	public void Abort()
	{
		abort.Cancel();
	}

	async Task Run()
	{
		try
		{
			using HttpResponseMessage response = await client.SendAsync(request, abort.Token);
			Message = await response.Content.ReadAsStringAsync(abort.Token);
		}
		catch (Exception e)
		{
			Error = abort.IsCancellationRequested ? "aborted" : e.Message;
			HasError = true;
		}
		done = true;
	}
}
