// Stands in for the Firebase SDK for Unity (Firebase, Firebase.Messaging), an analytics and push-message
// service. A plain stand-in: the dependency check completes as Available; messaging accepts handlers and
// topic subscriptions, and no token or message ever arrives.
using System;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableOther }

	public sealed class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}

namespace Firebase.Messaging
{
	public sealed class MessageReceivedEventArgs : EventArgs { }

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public TokenReceivedEventArgs(string token) { Token = token; }
		public string Token { get; private set; }
	}

	public static class FirebaseMessaging
	{
		// No message or token is ever delivered, so handlers are accepted and not kept.
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived { add { } remove { } }
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived { add { } remove { } }

		public static void Subscribe(string topic) { }
	}
}
