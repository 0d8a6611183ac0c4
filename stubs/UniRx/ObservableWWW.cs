// Stand-in for UniRx (Reactive Extensions for Unity): ObservableWWW.Post, which posts a WWWForm
// (form-urlencoded) over HttpClient, so the http_proxy setting applies, and Subscribe(onNext, onError).
// Each subscription makes one request; its result arrives on the stand-in engine's frame loop.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx
{
	/// <summary>
	/// Carries only a message and an inner exception here; UniRx's version also exposes the status
	/// code and the response text.
	/// </summary>
	public class WWWErrorException : Exception
	{
		public WWWErrorException(string message, Exception inner = null) : base(message, inner) { }
	}

	public static class ObservableWWW
	{
		static readonly HttpClient client = new HttpClient();

		public static IObservable<string> Post(string url, WWWForm content) { return new PostRequest(url, content.data); }

		class PostRequest : IObservable<string>
		{
			readonly string url;
			readonly byte[] body;

			public PostRequest(string url, byte[] body) { this.url = url; this.body = body; }

			public IDisposable Subscribe(IObserver<string> observer)
			{
				Task.Run(async () =>
				{
					Action deliver;
					try
					{
						var form = new ByteArrayContent(body);
						form.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
						using (var response = await client.PostAsync(url, form))
						{
							string text = await response.Content.ReadAsStringAsync();
							if (response.IsSuccessStatusCode) deliver = () => { observer.OnNext(text); observer.OnCompleted(); };
							else
							{
								var error = new WWWErrorException((int)response.StatusCode + " " + response.ReasonPhrase);
								deliver = () => observer.OnError(error);
							}
						}
					}
					catch (Exception e)
					{
						var error = new WWWErrorException(e.Message, e);
						deliver = () => observer.OnError(error);
					}
					EngineLoop.Post(deliver);
				});
				// Returns null, unlike UniRx, whose disposable cancels the request; here nothing
				// can stop the request or its delivery.
				return null;
			}
		}
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
		{
			return source.Subscribe(new Observer<T>(onNext, onError));
		}

		class Observer<T> : IObserver<T>
		{
			readonly Action<T> onNext;
			readonly Action<Exception> onError;
			public Observer(Action<T> onNext, Action<Exception> onError) { this.onNext = onNext; this.onError = onError; }
			public void OnNext(T value) { onNext(value); }
			public void OnError(Exception error) { onError(error); }
			public void OnCompleted() { }
		}
	}
}
