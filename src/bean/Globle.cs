/*
 * Lazy singleton holding the ChannelManager instance and a shared channel position; the first
 * getInstance call creates it.
 */
namespace LanleVio.bean
{
	class Globle
	{
		private static Globle gb;
		public ChannelManager chManager;
		public int chPos;

		private Globle()
		{
			chManager = ChannelManager.getInstance();
		}


		public static Globle getInstance()
		{
			if (gb == null) gb = new Globle();
			return gb;
		}

	}
}
