/*
 * Provides a string-keyed event bus: components subscribe to event names, and firing an event
 * calls Unity's SendMessage with that name on each subscriber in subscription order. A handler is
 * a method on the subscribing GameObject named exactly like the event, with an optional single
 * argument. The static dictionary is shared by the whole app and keeps registrations until they
 * are removed or cleared.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PeakyKnives.Managers
{
	/// <summary>
	/// Manager that handles events.
	/// </summary>
	public static class NotificationManager
	{
		private static Dictionary<string, List<Component>> events = new Dictionary<string, List<Component>>();

		public static void Subscribe(Component comp, string eventName)
		{
			if (!events.ContainsKey(eventName))
			{
				events.Add(eventName, new List<Component>());
			}

			// A second subscription of the same component is ignored, so each event reaches a
			// subscriber at most once per fire.
			if (!events[eventName].Contains(comp))
			{
				events[eventName].Add(comp);
			}
		}

		public static void FireEvent(string eventName, object value = null)
		{
			// Events come into existence only through Subscribe, so firing one nobody has
			// subscribed to only logs a warning.
			if (!events.ContainsKey(eventName))
			{
				Debug.LogWarning($"Unable to fire {eventName} event. The event has not been registered yet.");
				return;
			}

			List<Component> components = events[eventName];
			for (int i = 0; i < components.Count; i++)
			{
				components[i].SendMessage(eventName, value);
			}
		}

		public static void UnsubscribeFromAllEvents(Component comp)
		{
			foreach (string key in events.Keys)
			{
				if (events[key].Contains(comp))
				{
					events[key].Remove(comp);
				}
			}
		}

		public static void Unsubscribe(Component comp, string eventName)
		{
			if (!events.ContainsKey(eventName) || !events[eventName].Contains(comp))
			{
				Debug.LogWarning($"The {comp} object has not been subscribed to {eventName} event.");
				return;
			}

			events[eventName].Remove(comp);
		}

		public static void RemoveEvent(string eventName)
		{
			if (events.ContainsKey(eventName))
			{
				// Drops every subscriber of the event, and a later fire of it logs the
				// missing-event warning.
				events.Remove(eventName);
			}
			else
			{
				Debug.LogWarning($"Unable to remove {eventName} event. The event has not been registered yet.");
			}
		}

		public static void ClearEvents()
		{
			events.Clear();
		}
	}
}
