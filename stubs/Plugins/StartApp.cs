// Stand-in for the StartApp ad plug-in (an ad service): no banner is shown; its state is recorded.
namespace StartApp
{
	public static class StartAppWrapper
	{
		/// <summary>Whether the banner would be on screen (it is until removed).</summary>
		public static bool bannerShown = true;

		static StartAppWrapper()
		{
			StandIn.Host.AtReset += () => bannerShown = true;
		}

		public static void addBanner()
		{
			bannerShown = true;
		}

		public static void removeBanner()
		{
			bannerShown = false;
		}
	}
}
