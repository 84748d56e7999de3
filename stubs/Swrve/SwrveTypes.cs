// Stand-in for the Swrve Unity SDK (analytics, remote resources, in-app messages, push): listener interfaces,
// message format and the resource manager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Swrve
{
	public interface ISwrvePushNotificationListener
	{
		void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
	}
}

namespace Swrve.Messaging
{
	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}

	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}

	// The format of an in-app message; the game reads nothing from it.
	public class SwrveMessageFormat
	{
	}
}

namespace Swrve.ResourceManager
{
	public class SwrveResourceManager
	{
		// The attribute from the file SwrveSDK.ResourcesFile names, converted to T; the default when
		// no file is named, the file is missing, or it has no such resource or attribute.
		public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
		{
			string path = SwrveSDK.ResourcesFile;
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return defaultValue;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				JsonElement resource;
				JsonElement attribute;
				if (!doc.RootElement.TryGetProperty(resourceId, out resource) || !resource.TryGetProperty(attributeName, out attribute))
				{
					return defaultValue;
				}
				string text = attribute.ValueKind == JsonValueKind.String ? attribute.GetString() : attribute.GetRawText();
				return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
			}
		}
	}
}
