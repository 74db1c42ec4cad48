// Stand-in for Firebase Cloud Messaging (push service; plain stand-in): a topic subscription is
// reported, as the other SDK stand-ins report what they did.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		public static Task SubscribeAsync(string topic)
		{
			Host.Report("[Firebase] subscribed to topic " + topic);
			return Task.CompletedTask;
		}
	}
}
