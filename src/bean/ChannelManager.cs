using System;

namespace LanleVio.bean
{
	/// <summary>
	/// Process-wide holder of the busy-overlay text. Writers set loadMsg, then send
	/// Common.COMMON_LOAD to MainWindow, which shows it.
	/// </summary>
	public class ChannelManager
	{
		private static ChannelManager instance;
		private static readonly object locker = new object();

		/// <summary>
		/// Text shown on MainWindow's loading overlay.
		/// </summary>
		public volatile string loadMsg = "";

		private ChannelManager()
		{
		}

		public static ChannelManager getInstance()
		{
			lock (locker)
			{
				if (instance == null)
				{
					instance = new ChannelManager();
				}
				return instance;
			}
		}
	}
}
