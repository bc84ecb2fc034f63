/*
 * Keeps one static list, shared by every NavigationManager, of the last two visited paths so a
 * page can send the user back. EnableNavigationHistory must be called first to subscribe to
 * location changes.
 */
using Microsoft.AspNetCore.Components;

namespace SystemManagement.Client.Extensions;

public static class NavigationManagerExtensions
{
		private static List<string> _previousPages = new List<string>();

		public static void EnableNavigationHistory(this NavigationManager navigationManager)
		{
			navigationManager.LocationChanged += OnLocationChanged;
		}

		public static string GetPreviousPageUrl(this NavigationManager navigationManager)
		{
			// Returns the root path until two pages have been recorded.
			if (_previousPages == null || _previousPages.Count <= 1)
				return "/";

			int lastIndex = _previousPages.Count - 1;
			return _previousPages[lastIndex];
		}

		private static void OnLocationChanged(object sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
		{
			var uri = new Uri(e.Location);
			// Change-password paths are never recorded.
			if (!uri.LocalPath.Contains("/ChangePassword", StringComparison.OrdinalIgnoreCase))
			{
				// With two entries, the oldest is dropped: visiting /a, /b, /c leaves [/b, /c].
				if (_previousPages.Count == 2)
				{
					_previousPages[0] = _previousPages[1];
					_previousPages[1] = uri.LocalPath;
				}
				else
				{
					_previousPages.Add(uri.LocalPath);
				}
			}
		}
}
